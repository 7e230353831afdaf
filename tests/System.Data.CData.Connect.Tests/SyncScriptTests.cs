using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// A sync script (<sync> blocks of <before>/<after> rows) read into the row changes that replication applies.
public class SyncScriptTests
{
    [Fact]
    public void Un_bloc_after_donne_la_ligne_et_ses_colonnes()
    {
        var syncs = new SyncScriptParser("<sync><after><Account><Name>Acme</Name><City>Lyon</City></Account></after></sync>").GetSyncs();
        Assert.Single(syncs);
        Assert.Equal(1, syncs[0].GetCount());
        var row = syncs[0].GetBlock(0);
        Assert.Equal("Account", row.table);
        Assert.Equal(2, row.afterValues.Count);
        Assert.Equal("Acme", row.afterValues[0].value);
        Assert.Equal("City", row.afterValues[1].column);
    }

    [Fact]
    public void Un_bloc_hors_de_sync_est_refuse()
    {
        var e = Assert.ThrowsAny<Exception>(() => new SyncScriptParser("<sync><after><A><x>1</x></A></after><B><y>2</y></B></sync>").GetSyncs());
        Assert.Contains("must be contained in <sync> blocks", e.Message);
    }
}
