using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// ARRAYMEDIAN on an array without elements gives the empty median, as ARRAYMAX does.
public class ArrayMedianEmptyTests
{
    [Fact]
    public void Arraymedian_d_un_tableau_vide_ou_nul_rend_0()
    {
        Assert.Equal("0", new ArrayMedianFormatter().Evaluate(new string[0], new string[0]));
        Assert.Equal("0", new ArrayMedianFormatter().Evaluate(null, new string[0]));
    }
}
