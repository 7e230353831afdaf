using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The literals of an OData key (an entity id such as .../Orders(5L)) read back to their values: before version 4
// an Int64 key carries the "L" suffix that FormatLiteral writes.
public class ODataFormatterTests
{
    [Fact]
    public void UnInt64AvecLeSuffixeMajusculeEstLuSansLui()
    {
        Assert.Equal("5", ODataFormatter.ParseLiteral("Edm.Int64", ODataFormatter.FormatLiteral("Edm.Int64", "5", 2.0, null, false), 2.0, null));
    }
}
