using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The SQL functions that the REST provider runs as formatters (DATEADD, CEILING, split, PATINDEX, ROUND).
public class SqlFunctionTests
{
    private static string Call(MIRORELFormatter f, params string[] args)
    {
        return f.Format(new string[0], args);
    }

    [Fact]
    public void DateAdd_ajoute_trois_mois_par_trimestre()
    {
        Assert.Equal("2024-07-31", Call(new DateAddFormatter2(), "quarter", "2", "2024-01-31", "yyyy-MM-dd"));
    }

    [Fact]
    public void DateAdd_ajoute_sept_jours_par_semaine()
    {
        Assert.Equal("2024-03-04", Call(new DateAddFormatter2(), "wk", "1", "2024-02-26", "yyyy-MM-dd"));
    }

    [Fact]
    public void DateAdd_refuse_les_microsecondes()
    {
        var e = Assert.Throws<MIRORELException>(() => Call(new DateAddFormatter2(), "mcs", "1", "2024-02-26"));
        Assert.Contains("Microsecond", e.Message);
    }

    [Fact]
    public void DateAdd_refuse_un_nombre_non_entier()
    {
        var e = Assert.Throws<MIRORELException>(() => Call(new DateAddFormatter2(), "day", "x", "2024-02-26"));
        Assert.Contains("[x]", e.Message);
    }

    [Fact]
    public void Ceiling_arrondit_vers_le_haut()
    {
        Assert.Equal("3", Call(new CeilingFormatter(), "2.3"));
    }

    [Fact]
    public void Ceiling_refuse_une_valeur_non_numerique()
    {
        Assert.Throws<MIRORELException>(() => Call(new CeilingFormatter(), "abc"));
    }

    [Fact]
    public void Split_compte_depuis_la_fin_avec_un_index_negatif()
    {
        MIRORELFormatter split = new SplitFormatter();
        Assert.Equal("c", split.Format(new[] { "a,b,c" }, new[] { ",", "-1" }));
        Assert.Equal("", split.Format(new[] { "a,b,c" }, new[] { ",", "4" }));
    }

    [Fact]
    public void PatIndex_souligne_vaut_un_seul_caractere()
    {
        Assert.Equal("0", Call(new PatIndexFormatter(), "a_c%", "abbc"));
        Assert.Equal("1", Call(new PatIndexFormatter(), "a_c%", "abc"));
    }

    [Fact]
    public void Round_garde_le_zero_devant_une_fraction()
    {
        Assert.Equal("0.460", Call(new RoundFormatter(), "0.456", "2"));
    }
}
