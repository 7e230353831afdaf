using System.Collections;
using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The replication settings read from an options list (ReplicationOptions.ParseOptionsInto) and the column
// definition of a cache table made from a source column (SqlTableHelper.ToColumnDefinition), and a timestamp written
// to a SQL Server cache (SqlServerDataAccess.ConvertOutputValue).
public class ReplicationOptionsTests
{
    [Fact]
    public void LaListeDOptionsDonneSesValeursSansGuillemets()
    {
        var options = new KeyValueMap<string, string>();

        ReplicationOptions.ParseOptionsInto("SkipDeleted,BatchSize='50',Other=\"Mode=Full\",BatchSize=10", options);

        Assert.Equal("true", options["SkipDeleted"]);
        Assert.Equal("50", options["BatchSize"]);
        Assert.Equal("Full", options["Mode"]);
    }

    [Fact]
    public void UnEntierNonSigneDevientLeTypeSuperieur()
    {
        var infos = new Hashtable { ["IsUnsigned"] = "true" };
        var colonne = new ColumnInfo(0, "", "", "Produits", "Produits", "Stock", null, ColumnInfo.DATA_TYPE_INTEGER, 4, 10, 0, false, false, false, false, false, true, false, null, null, infos);

        SqlColumnDefinition definition = SqlTableHelper.ToColumnDefinition(colonne);

        Assert.Equal("BIGINT", definition.DataType);
        Assert.Equal("Stock", definition.ColumnName);
        Assert.Equal("10", definition.ColumnSize);
        Assert.True(definition.IsKey);
        Assert.False(definition.IsNullable);
    }

    [Fact]
    public void UnHorodatageDeLaDerniereSecondeDeLAn9999VaAuCacheSqlServer()
    {
        var date = new DateTime(9999, 12, 31, 23, 59, 59, 500);

        Assert.Equal(date, new SqlServerDataAccess(null).ConvertOutputValue(date, ColumnInfo.DATA_TYPE_TIMESTAMP, 0));
    }
}
