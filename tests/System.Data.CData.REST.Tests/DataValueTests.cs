using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The driver's typed values (src/DataValue.cs): a division by zero gives the empty value.
public class DataValueTests
{
    [Fact]
    public void Une_division_par_zero_donne_la_valeur_vide()
    {
        Assert.True(DataValue.Divide(new LiteralValue(7), 0).IsItemEmpty());
    }
}
