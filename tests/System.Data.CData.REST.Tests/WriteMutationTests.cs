using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A row change of a file (WriteMutation): an update touches only the rows whose key is selected, and an insert or
// update without values is refused.
public class WriteMutationTests
{
    private static ItemList<string> Liste(params string[] valeurs) => new ItemList<string>(valeurs);

    private static WriteMutation MiseAJour(string cleDeLaLigne) =>
        WriteMutation.WriteMutationBuilder.Create()
            .SetOperation(WriteMutation.MutationType.Update)
            .SetColumnNames(Liste("Id", "Nom"))
            .SetValues(Liste("42", "Dupont"))
            .SetKeyColumns(Liste(cleDeLaLigne, "Durand"))
            .SetKeyIndex(0)
            .SetKeyIndexColumns(Liste("42"))
            .Build();

    [Fact]
    public void Une_mise_a_jour_ne_touche_que_les_lignes_dont_la_cle_est_choisie()
    {
        Assert.True(MiseAJour("42").ShouldProcess());
        Assert.False(MiseAJour("7").ShouldProcess());
    }

    [Fact]
    public void Une_mise_a_jour_sans_valeurs_est_refusee_une_suppression_non()
    {
        Assert.Throws<MIRORELException>(() => WriteMutation.WriteMutationBuilder.Create()
            .SetOperation(WriteMutation.MutationType.Update).Build());
        WriteMutation suppression = WriteMutation.WriteMutationBuilder.Create()
            .SetOperation(WriteMutation.MutationType.Delete).Build();
        Assert.Equal(WriteMutation.MutationType.Delete, suppression.GetOperation());
    }
}
