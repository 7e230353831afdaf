using System.Linq;
using ConnectService;
using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The metadata layers over the Connect driver's stand-in server, and the replication's named lock.
public class MetadataLayerAndNamedLockTests : IDisposable
{
    private readonly ConnectServer serveur = new ConnectServer("lecteur", "secret");
    private readonly ConnectConnection connexion;

    public MetadataLayerAndNamedLockTests()
    {
        foreach (string nom in new[] { "ventes", "clients" })
        {
            DataTable table = new DataTable(nom);
            table.Columns.Add("id", typeof(int));
            table.Rows.Add(1);
            table.Rows.Add(2);
            serveur.AddTable("EvdeFen", "Connect", table, "id");
        }
        serveur.Start();
        connexion = new ConnectConnection("URL=" + serveur.Url + ";User=lecteur;Password=secret");
        connexion.Open();
    }

    public void Dispose()
    {
        connexion.Dispose();
        serveur.Dispose();
    }

    [Fact]
    public void Le_cache_de_metadonnees_ne_rend_que_la_table_demandee()
    {
        MetadataCacheContext cache = new MetadataCacheContext(connexion.DataConnection, connexion.DataConnection.GetReadAccess());
        cache.Connect();

        Assert.Equal(new[] { "clients" }, cache.GetTables(null, null, "clients", null).Select(t => t.GetTableName()));
    }

    [Fact]
    public void Le_cache_des_tables_rend_le_resultat_de_la_requete()
    {
        MetadataTableCache cache = new MetadataTableCache(connexion.DataConnection, connexion.DataConnection.GetReadAccess());
        IDataStatement instruction = cache.CreateStatement(new SQLQuery(SqlParser.Parse("SELECT id FROM ventes"), 1));

        IResultSet lignes = cache.ExecuteQuery(instruction, QueryParameterCollection.Empty, 0);

        Assert.NotNull(lignes);
        Assert.True(lignes.Next());
    }

    [Fact]
    public void Le_verrou_nomme_ne_laisse_passer_qu_un_appelant_a_la_fois()
    {
        string nom = "verrou-" + Guid.NewGuid();
        NamedLock tenu = NamedLock.Create(nom, 0);
        tenu.Wait(1000);

        Assert.Throws<ReplicateBusyException>(() => NamedLock.Create(nom, 0).Wait(50));
        tenu.Pulse();
        NamedLock.Create(nom, 0).Wait(50);
        Assert.Throws<ReplicateBusyException>(() => NamedLock.Create(nom, 0).Wait(50));
    }
}
