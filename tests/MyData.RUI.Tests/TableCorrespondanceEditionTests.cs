using System.Linq;
using System.Windows.Input;

using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

using Xunit;

public class TableCorrespondanceEditionTests
{
    private sealed class Fenetre : ITableCorrespondanceDC
    {
        public ICommand RenommerCommand => null;
    }

    [Fact]
    public void Enter_on_the_last_row_adds_one_empty_row_after_the_default_row_and_no_second_one()
    {
        var table = new TableCorrespondance("Pays") { IsCharged = true };
        table.NomColonnesList.Add("Libellé");
        table.ValeursParDefaut.Add("?");
        table.Valeurs.Add("FR", new[] { "France" });
        var tableVM = new TableCorrespondanceVM(new Fenetre(), table);

        Assert.Equal(0, tableVM.GetIndexLigneDefaut());
        Assert.True(tableVM.InsererValeurVide());
        Assert.False(tableVM.InsererValeurVide());
        Assert.Equal(new[] { "", "FR", "" }, tableVM.Lignes.Select(ligne => ligne.Clef.Nom));
        Assert.Equal(new[] { "" }, tableVM.Lignes.Last().Valeurs.Select(valeur => valeur.Nom));
        Assert.True(tableVM.IsModified);
    }
}
