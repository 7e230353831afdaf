using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyPage.RUI.VueModele;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using Xunit;

/// <summary>A chart's target value as typed in its settings, with the undo list of the page.</summary>
public class ProprieteGraphiqueCenterVMTests
{
    /// <summary>Keeps the last step instead of listing it (the list's entries need the desktop runtime).</summary>
    private sealed class Pile() : UndoRedoManager(null)
    {
        internal UndoRedoBase Derniere;
        protected override void Ajouter(UndoRedoBase action) => Derniere = action;
    }

    private static (ProprieteGraphiqueCenterVM, ReportCenter, Pile) Graphique(bool afficherCible)
    {
        ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
        var report = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
        report.ProprieteGraphiqueCenter.IsAfficherCible = afficherCible;
        var undo = new Pile();
        var vm = new ProprieteGraphiqueCenterVM(report.ProprieteGraphiqueCenter, new ThemeDashboard(new ThemeProjet(new PalettesManager())), undo, EnumTypeReportVM.Listing, null);
        return (vm, report, undo);
    }

    [Fact]
    public void Undoing_a_typed_target_shows_the_previous_target_again()
    {
        var (vm, report, undo) = Graphique(true);

        vm.ValeurCibleAffichee = "1";
        UndoRedoManager.UnDo(undo.Derniere);

        Assert.Equal(0, report.ProprieteGraphiqueCenter.ValeurCible);
        Assert.Equal("0", vm.ValeurCibleAffichee);
    }

    [Fact]
    public void Text_typed_while_the_target_is_hidden_is_not_taken_as_a_number()
    {
        var (vm, report, _) = Graphique(false);

        vm.ValeurCibleAffichee = "abc";

        Assert.Equal(0, report.ProprieteGraphiqueCenter.ValeurCible);
        Assert.Equal("abc", vm.ValeurCibleAffichee);
    }
}
