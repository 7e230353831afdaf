using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The bulk-row tables of a connection (BulkRowsManager over the connection's in-memory store): LastResultInfo made on
// first use with its five columns, rows inserted and read back, a table dropped.
public class BulkRowsTests
{
    private static MIRORELItem Ligne(string succes, string lignes)
    {
        ItemWrapper ligne = new ItemWrapper(new Item());
        ligne.SetWritable(true);
        ligne.SetAttr("Success", succes);
        ligne.SetAttr("AffectedRows", lignes);
        return ligne;
    }

    [Fact]
    public void Les_lignes_inserees_dans_la_table_des_resultats_se_relisent()
    {
        BulkRowsManager tables = new PooledConnection("test").GetBulkRowsManager();

        Assert.NotNull(tables.GetCacheTable());
        tables.InsertRow("LastResultInfo", Ligne("true", "3"));
        tables.InsertRow("LastResultInfo", Ligne("false", "0"));

        MIRORELItem[] lignes = tables.GetBulkRows("LastResultInfo");
        Assert.Equal(new[] { "true", "false" }, Array.ConvertAll(lignes, l => l.GetAttr("Success")));
        Assert.Equal("3", lignes[0].GetAttr("AffectedRows"));
    }

    [Fact]
    public void Une_table_supprimee_n_existe_plus_et_l_insertion_y_est_refusee()
    {
        BulkRowsManager tables = new PooledConnection("test").GetBulkRowsManager();
        tables.GetCacheTable();

        tables.DropTableByName("LastResultInfo");

        Assert.False(tables.TableExists("LastResultInfo"));
        Assert.Throws<MIRORELException>(() => tables.InsertRow("LastResultInfo", Ligne("true", "1")));
    }
}
