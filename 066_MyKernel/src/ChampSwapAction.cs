/*
 * Undoable action that sets a filter's two destination fields from the current choices of two
 * field selectors, keeping the previous pair for undo.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

internal sealed class ChampSwapAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly MyKernel.RUI.VueModele.FiltreVM filtreVM;

    private readonly MyKernel.BI.BI.Classe.Champ nouveauChampDest1;

    private readonly MyKernel.BI.BI.Classe.Champ ancienChampDest1;

    private readonly MyKernel.BI.BI.Classe.Champ nouveauChampDest2;

    private readonly MyKernel.BI.BI.Classe.Champ ancienChampDest2;

    public ChampSwapAction(MyKernel.RUI.VueModele.FiltreVM _filtreVM, MyKernel.RUI.VueModele.FiltreChampBaseVM _filtreChampVM)
    {
        this.filtreVM = _filtreVM;
        // A selection that is not a SelectedBaseVM of ChampBase, or whose bound object is not a
        // Champ, yields null, and that null is then assigned as the destination.
        this.nouveauChampDest1 = (_filtreChampVM.SelecteurChamp1.SelectedItem as MyKernel.RUI.VueModele.SelectedBaseVM<MyKernel.BI.BI.Classe.ChampBase>)?.ObjetBinded as MyKernel.BI.BI.Classe.Champ;
        this.nouveauChampDest2 = (_filtreChampVM.SelecteurChamp2.SelectedItem as MyKernel.RUI.VueModele.SelectedBaseVM<MyKernel.BI.BI.Classe.ChampBase>)?.ObjetBinded as MyKernel.BI.BI.Classe.Champ;
        // The old pair is read from the filter at construction, so the action must be built before
        // the filter is changed.
        this.ancienChampDest1 = _filtreVM.ObjetBinded.ChampDest1;
        this.ancienChampDest2 = _filtreVM.ObjetBinded.ChampDest2;
    }

    protected override void InternalDo()
    {
        this.filtreVM.ObjetBinded.ChampDest1 = this.nouveauChampDest1;
        this.filtreVM.ObjetBinded.ChampDest2 = this.nouveauChampDest2;
    }

    protected override void InternalUnDo()
    {
        this.filtreVM.ObjetBinded.ChampDest1 = this.ancienChampDest1;
        this.filtreVM.ObjetBinded.ChampDest2 = this.ancienChampDest2;
    }

    protected override bool InternalIsUtile()
    {
        // Fields are compared by reference. The action is useful when either destination changes,
        // and returns false when both selectors still hold the same objects as the filter.
        if (!object.ReferenceEquals(this.nouveauChampDest1, this.ancienChampDest1))
        {
            return true;
        }

        if (!object.ReferenceEquals(this.nouveauChampDest2, this.ancienChampDest2))
        {
            return true;
        }

        return false;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
