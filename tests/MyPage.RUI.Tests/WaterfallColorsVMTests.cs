using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using Xunit;

/// <summary>A waterfall chart's colours (total, rise, fall) in its theme, applied through their undo step (the window's OK adds the same step to the undo list).</summary>
public class WaterfallColorsVMTests
{
    private static ThemeWaterfall Waterfall()
    {
        ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
        return FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty).ProprieteGraphiqueCenter.ThemeWaterfall;
    }

    [Fact]
    public void A_swatch_picked_for_the_waterfall_total_goes_to_the_theme_and_undo_gives_back_the_old_one()
    {
        var waterfall = Waterfall();
        var ancien = waterfall.CouleurTotal;
        var vm = new WaterfallColorsVM(waterfall, new ThemeDashboard(new ThemeProjet(new PalettesManager())), new UndoRedoManager(null));
        var total = vm.CouleursWaterfall[0];
        var choix = total.CouleursNuancier.SelectMany(x => x).SelectMany(x => x).First(c => !c.ObjetBinded.Equals(ancien));

        total.SelectedCouleurNuancier = choix;
        var etape = vm.CreerUndoRedoPourModification();
        Assert.True(etape.IsUtile());
        UndoRedoManager.Do(etape);
        Assert.Equal(choix.Identifiant, waterfall.CouleurTotal.Identifiant);

        UndoRedoManager.UnDo(etape);
        Assert.Same(ancien, waterfall.CouleurTotal);
    }
}
