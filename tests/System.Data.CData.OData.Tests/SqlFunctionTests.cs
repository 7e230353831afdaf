using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The driver's local SQL functions, through their own classes.
public class SqlFunctionTests
{
    [Fact]
    public void AbsGardeLeTypeEtRefuseUnSecondArgument()
    {
        var abs = new AbsFunction();

        Assert.Equal(3, abs.Evaluate(null, new object[] { -3 }));
        Assert.Null(abs.Evaluate(null, new object[] { null }));
        var ex = Assert.ThrowsAny<ConnectorException>(() => abs.Evaluate(null, new object[] { 1, 2 }));
        Assert.Contains("You must set one parameter.", ex.Message);
    }

    [Fact]
    public void CharLengthCompteLesCaracteresDUnTexteEtLesOctetsDUnBinaire()
    {
        var charLength = new CharLengthFunction();

        Assert.Equal(5, charLength.Evaluate(null, new object[] { "héllo" }));
        Assert.Equal(3, charLength.Evaluate(null, new object[] { new byte[] { 1, 2, 3 } }));
    }

    [Fact]
    public void DateTime2FromPartsLitLaFractionSelonLaPrecision()
    {
        var result = (DateTimeParts)new DateTime2FromPartsFunction().Evaluate(null, new object[] { 2024, 3, 1, 10, 20, 30, 1234567, 7 });

        Assert.Equal(new DateTime(2024, 3, 1, 10, 20, 30, 123), result.ToDateTime());
    }

    [Fact]
    public void DateTruncAuSiecleRamene2000En1901()
    {
        var result = (DateTimeParts)new DateTruncFunction().Evaluate(null, new object[] { new DateTime(2000, 6, 15), "CC" });

        Assert.Equal(new DateTime(1901, 1, 1), result.ToDateTime());
    }
}
