using MyKernel.RUI.UndoRedo;
using VelmeRex.BI.Classe.Theme;
using Xunit;

/// <summary>The project's palettes window: what is deleted there leaves the project through the window's undo step (its OK adds the same step to the undo list).</summary>
public class PaletteSelectionVMTests
{
    [Fact]
    public void A_palette_deleted_in_the_window_leaves_the_project_and_undo_gives_it_back()
    {
        var palettes = new PalettesManager();
        var ventes = Palette.CreerAvecCouleursParDefaut("Ventes");
        palettes.AddPalette(ventes);
        var vm = new PaletteSelectionVM(palettes, new ThemeProjet(palettes), new UndoRedoManager(null), "Palettes", true);

        vm.SupprimerPaletteCommand.Execute(vm.ListePaletteProjet.Single(p => p.ObjetBinded == ventes));
        var etape = vm.CreerUndoRedoPourModification();
        Assert.True(etape.IsUtile());
        UndoRedoManager.Do(etape);
        Assert.DoesNotContain(palettes.GetPalettes(), p => p.gradient == ventes);

        UndoRedoManager.UnDo(etape);
        Assert.Contains(palettes.GetPalettes(), p => p.gradient == ventes);
    }
}
