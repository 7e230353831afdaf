using System.Collections.Generic;

using MyData.RUI.VueModele.Regles;

using Xunit;

public class RegleClesUniqueDansListeTests
{
    private static bool Verifier(params string[] noms)
    {
        RegleClesUniqueDansListe regle = new RegleClesUniqueDansListe(() => new List<string>(noms));
        regle.Verifier();
        return regle.IsRespected;
    }

    [Fact]
    public void A_connections_variable_names_must_differ_and_case_tells_them_apart()
    {
        Assert.False(Verifier("Serveur", "Base", "Serveur"));
        Assert.True(Verifier("Id", "id", "Base"));
    }

    [Fact]
    public void The_message_names_each_duplicated_key_once()
    {
        RegleClesUniqueDansListe regle = new RegleClesUniqueDansListe(() => new List<string> { "Serveur", "Base", "Serveur", "Base", "Port" });
        regle.Verifier();
        Assert.EndsWith(System.Environment.NewLine + "Serveur, Base", regle.Description);
    }
}
