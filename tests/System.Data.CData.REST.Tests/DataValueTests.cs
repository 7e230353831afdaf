using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The driver's typed values (src/DataValue.cs): the operator of the two kinds computes a sum or a comparison, a division
// widens integers to double and gives the empty value for a zero divisor, and kinds that do not mix are refused.
public class DataValueTests
{
    [Fact]
    public void Deux_entiers_s_additionnent_et_une_division_donne_un_double()
    {
        Assert.Equal(5, DataValue.Add(new LiteralValue(2), new LiteralValue(3), null).GetItemValue());
        Assert.Equal(3.5, DataValue.Divide(new LiteralValue(7), 2).GetItemValue());
        Assert.True(new LiteralValue(7).CompareItem(new LiteralValue(9), null) < 0);
    }

    [Fact]
    public void Une_division_par_zero_donne_la_valeur_vide()
    {
        Assert.True(DataValue.Divide(new LiteralValue(7), 0).IsItemEmpty());
    }

    [Fact]
    public void Un_entier_et_un_booleen_ne_s_additionnent_pas()
    {
        Assert.Contains("Cannot cast data type", Assert.ThrowsAny<Exception>(() => DataValue.Add(new LiteralValue((short)1), new LiteralValue(true), null)).Message);
    }
}
