using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The driver's numbers read from the source as digits, an exponent and a sign.
public class ScaledNumberTests
{
    [Theory]
    [InlineData("12345", -2, true, "123.45", "1.2345E+2")]
    [InlineData("5", -3, false, "-0.005", "-5.0E-3")]
    [InlineData("1200", 1, true, "12000", "1.2E+4")]
    public void UnNombreSEcritEnFixeEtEnExposant(string chiffres, int exposant, bool positif, string fixe, string exposantTexte)
    {
        var n = new ScaledNumber(chiffres, exposant, positif);

        Assert.Equal(fixe, n.FormatNumber(ScaledNumber.FormatFixed));
        Assert.Equal(exposantTexte, n.FormatNumber(ScaledNumber.FormatExponent));
    }

    [Fact]
    public void UnDecimalTropLongEstCoupeALaPrecision()
    {
        Assert.Equal(123.4m, new ScaledNumber("123456", -3, true).ToDecimal(4));
        Assert.Equal(-123.456m, new ScaledNumber("123456", -3, false).ToDecimal(10));
    }
}
