using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The cache's row wrapper that tracks the largest value of the time column: with deleted info included, that column
// (found by its alias) is hidden from the metadata and from the column count.
public class MaxValueResultSetTests
{
    private static ColumnInfo Colonne(int position, string nom, string alias) =>
        new MetaInfo(position, null, null, null, null, nom, alias, 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);

    [Fact]
    public void LaColonneDeSuiviTrouveeParSonAliasEstCachee()
    {
        var source = new InMemoryResultSet(new[] { Colonne(0, "Id", "Id"), Colonne(1, "LastModified", "Modifie") });
        source.AddRow(new object[] { "1", "2024" });
        var suivi = new MaxValueResultSet(source, new CacheOptions { W = "Modifie" }, true);

        Assert.True(suivi.Next());
        Assert.Equal(new[] { "Id" }, suivi.GetMetadata().Select(c => c.GetColumnName()).ToArray());
        Assert.Equal(1, suivi.GetColumnCount());
    }
}
