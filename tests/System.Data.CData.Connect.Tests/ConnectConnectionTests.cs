using System.ComponentModel;
using System.Linq;
using ConnectService;
using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// Item 8 of the issue: the Connect driver against its stand-in (stubs/ConnectService, loopback, Basic authentication), the
// connection's URL setting pointed at it. The connection opens (BatchDataAccess asks the server for its catalogs) and
// GetSchema lists the server's tables; a SELECT through ConnectCommand is refused by the licence check, which stays in force
// (no key is made). Behind the licence the queries run as ConnectCommand runs them past the check: the connection's
// statement (CreateLogEntry, the parser factory's executor) executed into a ConnectDataReader; the server runs the SQL.
// The table stands where the driver looks when the connection names no catalog or schema: EvdeFen.Connect.
public class ConnectConnectionTests : IDisposable
{
    private readonly ConnectServer serveur = new ConnectServer("lecteur", "secret");

    public ConnectConnectionTests()
    {
        DataTable ventes = new DataTable("ventes");
        ventes.Columns.Add("id", typeof(int));
        ventes.Columns.Add("region", typeof(string));
        ventes.Columns.Add("montant", typeof(double));
        ventes.Rows.Add(1, "Nord", 10.5);
        ventes.Rows.Add(2, "Sud", 4.0);
        ventes.Rows.Add(3, "Nord", 7.5);
        ventes.Rows.Add(4, "Est", 20.0);
        serveur.AddTable("EvdeFen", "Connect", ventes, "id");
        serveur.Start();
    }

    public void Dispose()
    {
        serveur.Dispose();
    }

    private ConnectConnection Ouvrir(string motDePasse = "secret")
    {
        ConnectConnection connexion = new ConnectConnection("URL=" + serveur.Url + ";User=lecteur;Password=" + motDePasse);
        connexion.Open();
        return connexion;
    }

    private object[][] Executer(string sql)
    {
        using ConnectConnection connexion = Ouvrir();
        SqlStatementExecutor instruction = connexion.CreateLogEntry(1, sql);
        using ConnectDataReader lecteur = new ConnectDataReader(instruction.ExecuteQuery2(instruction.GetParameters()), DataTypeSizing.DefaultAlias, QueryRewriter.ToExecutionMode(CommandBehavior.Default));
        lecteur.Initialize();
        var lignes = new Collections.Generic.List<object[]>();
        while (lecteur.Read())
        {
            object[] valeurs = new object[lecteur.FieldCount];
            lecteur.GetValues(valeurs);
            lignes.Add(valeurs);
        }
        return lignes.ToArray();
    }

    [Fact]
    public void La_connexion_s_ouvre_et_GetSchema_liste_les_tables_du_serveur()
    {
        using ConnectConnection connexion = Ouvrir();

        Assert.Equal(ConnectionState.Open, connexion.State);
        DataRow table = Assert.Single(connexion.GetSchema("Tables").Rows.Cast<DataRow>());
        Assert.Equal(("EvdeFen", "Connect", "ventes", "BASE TABLE"), ((string)table["TABLE_CATALOG"], (string)table["TABLE_SCHEMA"], (string)table["TABLE_NAME"], (string)table["TABLE_TYPE"]));
    }

    [Fact]
    public void GetSchema_liste_les_colonnes_de_la_table_du_serveur()
    {
        using ConnectConnection connexion = Ouvrir();

        DataRow[] colonnes = connexion.GetSchema("Columns").Rows.Cast<DataRow>().ToArray();
        Assert.Equal(new[] { "id", "region", "montant" }, colonnes.Select(c => (string)c["COLUMN_NAME"]));
        Assert.Equal("ventes", colonnes[2]["TABLE_NAME"]);
        Assert.Equal(3, Convert.ToInt32(colonnes[2]["ORDINAL_POSITION"]));
    }

    [Fact]
    public void Un_mauvais_mot_de_passe_est_refuse_par_le_serveur()
    {
        ConnectException refus = Assert.Throws<ConnectException>(() => Ouvrir("faux"));
        Assert.Contains("Authentication failed", refus.Message);
    }

    [Fact]
    public void Un_select_est_refuse_sans_cle_de_licence()
    {
        using ConnectConnection connexion = Ouvrir();
        using ConnectCommand commande = new ConnectCommand("SELECT id FROM ventes", connexion);

        LicenseException refus = Assert.Throws<LicenseException>(() => commande.ExecuteReader());
        Assert.Contains("No runtime license key (RTK) was given", refus.Message);
    }

    [Fact]
    public void Un_sql_mal_forme_est_refuse_par_l_analyseur()
    {
        using ConnectConnection connexion = Ouvrir();
        using ConnectCommand commande = new ConnectCommand("SELECT id FROM WHERE", connexion);

        Assert.Throws<SqlParseException>(() => commande.ExecuteReader());
    }

    [Fact]
    public void Derriere_la_licence_le_where_et_l_order_by_donnent_les_lignes_demandees()
    {
        object[][] lignes = Executer("SELECT id, montant FROM ventes WHERE montant > 5 ORDER BY montant DESC");

        Assert.Equal(new object[] { 4, 1, 3 }, lignes.Select(l => l[0]));
        Assert.Equal(new object[] { 20.0, 10.5, 7.5 }, lignes.Select(l => l[1]));
    }

    [Fact]
    public void Derriere_la_licence_un_group_by_donne_la_somme_de_chaque_groupe()
    {
        object[][] lignes = Executer("SELECT region, SUM(montant) AS total FROM ventes GROUP BY region ORDER BY region");

        Assert.Equal(new object[] { "Est", "Nord", "Sud" }, lignes.Select(l => l[0]));
        Assert.Equal(new object[] { 20.0, 18.0, 4.0 }, lignes.Select(l => l[1]));
    }

    [Fact]
    public void KILL_arrete_le_cache_en_cours_que_son_id_nomme()
    {
        using ConnectConnection connexion = Ouvrir();
        // A running CACHE registers and enables itself so (CacheStatementExecutor); its bulk copy stops once disabled.
        string id = ConnectionRegistry.GetOrRegisterId(connexion.CreateLogEntry(1, "SELECT id FROM ventes"), DateValue.Now());
        ConnectionRegistry.SetEnabled(id, true);

        SqlStatementExecutor kill = connexion.CreateLogEntry(1, "KILL '" + id + "'");
        kill.ExecuteQuery2(kill.GetParameters());

        Assert.False(ConnectionRegistry.IsEnabled(id));
    }

    [Fact]
    public void Derriere_la_licence_une_table_inconnue_du_serveur_finit_en_erreur_du_pilote()
    {
        ProviderException refus = Assert.Throws<ProviderException>(() => Executer("SELECT id FROM clients"));
        Assert.Contains("Table not found: clients", refus.Message);
    }
}
