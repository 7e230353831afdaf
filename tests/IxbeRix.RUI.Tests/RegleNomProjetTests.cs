using IxbeRix.RUI.VueModele;

using Xunit;

public class RegleNomProjetTests
{
    private static bool Verifier(string nom, params string[] existants)
    {
        RegleNomProjet regle = new RegleNomProjet(() => nom, () => existants);
        regle.Verifier();
        return regle.IsRespected;
    }

    [Fact]
    public void A_new_project_name_is_accepted_unless_the_server_holds_it_under_any_case()
    {
        Assert.True(Verifier("Ventes2024", "Achats"));
        Assert.False(Verifier("ventes", "Achats", "VENTES"));
    }

    [Theory]
    [InlineData("   ")]
    [InlineData("Ventes/2024")]
    [InlineData("con")]
    [InlineData("Ventes 2024")]
    public void A_blank_name_a_file_name_character_a_reserved_device_name_or_a_symbol_is_refused(string nom)
    {
        Assert.False(Verifier(nom));
    }
}
