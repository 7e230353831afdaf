using EvdeFen.Sql;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The columns of the PostgreSQL change reader with commit times (LogicalReplicationTracker's result).
public class PostgreSqlCdcTests
{
    [Fact]
    public void Les_trois_colonnes_suivent_des_colonnes_numerotees_a_partir_de_un()
    {
        ColumnInfo[] colonnes =
        {
            new ColumnInfo(1, "", "public", "ventes", "id", 11, 10, 0, 0, false, false, false, false, false, true, false, null, null, null),
            new ColumnInfo(2, "", "public", "ventes", "region", 1, 50, 0, 0, false, false, false, true, false, false, false, null, null, null),
        };
        var changes = new ChangeResultSet(colonnes, colonnes, null, null);

        ColumnInfo[] meta = new CommitTimeResultSet(changes).GetMetadata();

        Assert.Equal(new[] { "id", "region", "xid", "_cdatasync_active", "_cdatasync_start", "_cdatasync_end" }, Array.ConvertAll(meta, c => c.GetColumnName()));
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Array.ConvertAll(meta, c => c.GetOrdinal()));
    }
}
