using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The SQL Server dialect rebuilds ALTER COLUMN with the scale of its type.
public class AlterColumnScaleTests
{
    [Fact]
    public void UnAlterColumnGardeLEchelle()
    {
        var dialecte = new SqlDialect2();

        string action = dialecte.BuildAlterAction(dialecte.ParseAlterAction(new EvdeFen.Sql.SqlTokenizer("ALTER COLUMN Prix decimal(10,2)")));

        Assert.EndsWith("(10,2)", action);
    }
}
