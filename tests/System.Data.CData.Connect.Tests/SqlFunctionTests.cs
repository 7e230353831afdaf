using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// Built-in SQL functions and the dialects' ALTER COLUMN parsing.
public class SqlFunctionTests
{
    [Fact]
    public void STR_reporte_l_arrondi_sur_la_partie_entiere()
    {
        Assert.Equal("10.00", new StrFunction().Evaluate(null, new object[] { 9.999, 10, 2 }));
    }

    [Fact]
    public void MOD_garde_la_fraction_d_un_decimal()
    {
        Assert.Equal(1.5m, new ModFunction().Evaluate(null, new object[] { 7.5m, 3 }));
    }

    [Fact]
    public void ROUND_garde_le_zero_de_la_partie_entiere()
    {
        Assert.Equal("0.120", new RoundFunction2().Invoke(new[] { "0.123", "2" }));
    }

    [Theory]
    [InlineData("db2", "ALTER c SET DATA TYPE decimal(10,2)")]
    [InlineData("sqlserver", "ALTER COLUMN c decimal(10,2)")]
    public void ALTER_COLUMN_garde_l_echelle_du_type(string kind, string sql)
    {
        Dialect dialect = kind == "db2" ? new Db2Dialect() : new SqlServerDialect2();
        Assert.EndsWith("decimal(10,2)", dialect.BuildAlterAction(dialect.ParseAlterAction(new SqlTokenizer(sql))));
    }
}
