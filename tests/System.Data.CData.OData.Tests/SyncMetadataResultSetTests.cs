using System.Collections;
using System.Linq;
using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The result set that adds the _cdatasync_* columns to the rows of a replicated table.
public class SyncMetadataResultSetTests
{
    [Fact]
    public void EnModesPostEtCdcLesColonnesActiveDebutFinSontAjoutees()
    {
        var colonnes = new[] { new ColumnInfo(0, "", "", "Produits", "Produits", "Id", "Id", ColumnInfo.DATA_TYPE_VARCHAR, 10, 0, 0, false, false, false, true, false, true, false, null, null, new Hashtable()) };
        var source = new InMemoryResultSet(colonnes);
        source.AddRow(new object[] { "7" });
        var sync = new SyncMetadataResultSet(source, false, "Id", true, true, true);

        Assert.Equal(new[] { "Id", "_cdatasync_active", "_cdatasync_start", "_cdatasync_end" }, sync.GetMetadata().Select(c => c.GetColumnName()).ToArray());
        Assert.True(sync.Next());
        Assert.Equal(true, sync.GetValue(1));
    }
}
