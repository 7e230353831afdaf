using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// GREATEST's result type, from the types of its arguments.
public class GreatestFunctionTests
{
    private static int TypeDuResultat(params SqlValue[] valeurs)
    {
        var args = Array.ConvertAll(valeurs, v => (IFunctionArg)new FunctionBinding(null, v));
        return new GreatestFunction().Prepare(args).GetDynamicBinding().GetDataType();
    }

    [Fact]
    public void EntreNombresLeDecimalLEmporte()
    {
        Assert.Equal((int)DbType.Decimal, TypeDuResultat(new SqlValue(SqlValueType.NUMBER, 2), new SqlValue(SqlValueType.NUMBER, 1.5m)));
    }

    [Fact]
    public void DesTypesMelesDonnentUnTexteEtDesDatesRestentDesDates()
    {
        Assert.Equal((int)DbType.String, TypeDuResultat(new SqlValue(SqlValueType.STRING, "a"), new SqlValue(SqlValueType.NUMBER, 1)));
        Assert.Equal((int)DbType.DateTime, TypeDuResultat(new SqlValue(SqlValueType.DATETIME, DateTime.Today), new SqlValue(SqlValueType.DATETIME, DateTime.Now)));
    }
}
