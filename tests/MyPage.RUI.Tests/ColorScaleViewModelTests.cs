using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using System.Globalization;
using Xunit;

/// <summary>A map's colour scale, applied to its choropleth field through its undo step (the window's OK adds the same step to the undo list).</summary>
public class ColorScaleViewModelTests
{
    [Fact]
    public void Four_automatic_colours_split_the_scale_in_quarters_and_undo_gives_back_the_five()
    {
        ChampReportCenter.InitialiserFabriqueCenter();
        var champ = FabriqueChampReport.Fabriquer<ChampReportCenter>(EnumCategorieChampReport.ChampReportCenter);
        var vm = new ColorScaleViewModel(champ, null, new ThemeDashboard(new ThemeProjet(new PalettesManager())), new UndoRedoManager(null));

        vm.NombreCouleurs = 4;
        Assert.Equal(new double?[] { 0.25, 0.5, 0.75, 1 }, vm.SeuilsCouleurs.Select(s => s.Seuil));
        var etape = vm.CreerUndoRedoPourModification();
        UndoRedoManager.Do(etape);
        Assert.Equal(new[] { 0.25, 0.5, 0.75 }, champ.ProprieteChampCarte.Seuils);
        Assert.Equal(new[] { 25, 50, 75, 100 }, champ.ProprieteChampCarte.Couleurs.Select(c => c.Opacite));

        UndoRedoManager.UnDo(etape);
        Assert.Equal(new[] { 0.2, 0.4, 0.6, 0.8 }, champ.ProprieteChampCarte.Seuils);
        Assert.Equal(5, champ.ProprieteChampCarte.NombreCouleurs);
    }

    [Fact]
    public void A_threshold_typed_with_a_dot_under_a_dot_culture_is_read_as_a_decimal()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            ChampReportCenter.InitialiserFabriqueCenter();
            var champ = FabriqueChampReport.Fabriquer<ChampReportCenter>(EnumCategorieChampReport.ChampReportCenter);
            var vm = new ColorScaleViewModel(champ, null, new ThemeDashboard(new ThemeProjet(new PalettesManager())), new UndoRedoManager(null));

            vm.SeuilsCouleurs[0].SeuilString = "0.1";
            Assert.Equal(0.1, vm.SeuilsCouleurs[0].Seuil);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
