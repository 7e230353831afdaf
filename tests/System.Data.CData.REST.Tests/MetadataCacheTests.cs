using EvdeFen.Sql;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The CSV driver's CREATE TABLE (DmD.cs's CreateTableOperation) makes its table known to the connection's metadata cache
// (IConnection.gR, a MemoryMetadataStorage shared by the connections of one connection string): the table under its
// .csv URI and its columns typed as declared. A column entry older than the cache duration has expired.
public class MetadataCacheTests : IDisposable
{
    private readonly string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "rest9-meta-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (IO.Directory.Exists(dossier)) IO.Directory.Delete(dossier, true);
    }

    // CREATE [type] TABLE ventes (id INT, region VARCHAR(20)), as the engine gives it to the operation.
    private static SqlParser CreerTable(string type)
    {
        SqlCreateTableStatement creation = new SqlCreateTableStatement(null);
        creation.SetTable(new SqlTable("ventes"));
        creation.SetTableType(type);
        SqlCollection<SqlColumnDefinition> colonnes = new SqlCollection<SqlColumnDefinition>();
        colonnes.Add(new SqlColumnDefinition("id") { DataType = "INT" });
        colonnes.Add(new SqlColumnDefinition("region") { DataType = "VARCHAR", ColumnSize = "20" });
        creation.SetColumnDefinition(colonnes);
        return new SqlParser(null, creation, EvdeFen.Sql.StatementType.CREATE);
    }

    private static PooledConnection Creer(string dossier, string duree, string type = null)
    {
        PooledConnection connexion = new PooledConnection("meta9");
        connexion.SS("URI=" + dossier + ";Catalog=CSV;Schema=CSV;schemacacheduration=" + duree);
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(null), null, null, null, 8);
        contexte.SetObject("connection", connexion);
        contexte.SetObject("query", CreerTable(type));
        contexte.SetObject("statestore", new StateStore());
        contexte.GetExecution().x().AssignAttribute("uri", dossier);
        new CreateTableOperation().Exec(contexte);
        return connexion;
    }

    [Fact]
    public void Une_table_creee_entre_dans_le_cache_de_metadonnees()
    {
        MemoryMetadataStorage cache = (MemoryMetadataStorage)Creer(dossier, "3600").gR();

        TableInfo table = Assert.Single(cache.GetTables("CSV", "CSV", "ventes", new[] { "TABLE" }));
        Assert.Equal("TABLE", table.GetTableType());
        ColumnInfo[] colonnes = cache.GetColumns("CSV", "CSV", "ventes");
        Assert.Equal(new[] { "id", "region" }, Array.ConvertAll(colonnes, c => c.GetColumnName()));
        Assert.Equal(20, colonnes[1].GetColumnSize());
    }

    [Fact]
    public void Des_colonnes_plus_vieilles_que_la_duree_du_cache_ont_expire()
    {
        MemoryMetadataStorage cache = (MemoryMetadataStorage)Creer(dossier, "0").gR();

        Assert.Throws<CacheExpiredException>(() => cache.GetColumns("CSV", "CSV", "ventes"));
    }

    [Fact]
    public void Une_table_dont_le_nom_finit_par_celui_de_la_precedente_a_ses_propres_colonnes()
    {
        PooledConnection connexion = new PooledConnection("meta9");
        connexion.SS("URI=" + dossier + ";AllowListExtraColumns=true");
        MemoryMetadataStorage cache = (MemoryMetadataStorage)connexion.gR();

        cache.SetColumns(null, null, null, new[] { new ColumnInfo("ventes", null, "id", null, 4, 10), new ColumnInfo("anciennesventes", null, "code", null, 4, 10) });

        Assert.Equal("code", Assert.Single(cache.GetColumns("", "", "anciennesventes")).GetColumnName());
    }

    [Fact]
    public void Une_table_temporaire_est_refusee()
    {

        Assert.ThrowsAny<MIRORELException>(() => Creer(dossier, "3600", "TEMPORARY"));
    }
}
