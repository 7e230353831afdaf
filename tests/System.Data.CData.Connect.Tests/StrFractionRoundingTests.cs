using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// STR's last fraction digit is rounded, with a carry into the integer part.
public class StrFractionRoundingTests
{
    [Theory]
    [InlineData("1.15", "10", "2", "1.15")]
    [InlineData("9.996", "10", "2", "10.00")]
    public void STR_formatter_arrondit_la_fraction(string number, string length, string decimals, string expected)
    {
        Assert.Equal(expected, new FloatToStringFormatter().Invoke(new[] { number, length, decimals }));
    }

    [Theory]
    [InlineData(1.15, 10, 2, "1.15")]
    [InlineData(1.96, 3, 2, "2.0")]
    public void STR_fonction_arrondit_la_fraction(double number, int length, int decimals, string expected)
    {
        Assert.Equal(expected, new StrFunction().Evaluate(null, new object[] { number, length, decimals }));
    }
}
