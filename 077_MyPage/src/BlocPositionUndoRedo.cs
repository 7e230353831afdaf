/*
 * Records a grid move or resize of a block view model as an undoable action. The block's row,
 * column and spans at construction are the before state and the caller's values are the after
 * state. Do and undo write one set or the other back onto the same block.
 */
using MyKernel.RUI.UndoRedo;
using MyPage.RUI.VueModele;

internal sealed class BlocPositionUndoRedo(BlocVM blocVM, int ligneApres, int colonneApres, int ligneSpanApres, int columneSpanApres) : UndoRedoBase
{
    private readonly BlocVM _blocVM = blocVM;
    /// <summary>
    /// These initializers read the block when the action is constructed, so it has to be created
    /// before the block is changed; otherwise undo would restore the already changed values.
    /// </summary>
    private readonly int _ligneAvant = blocVM.Ligne;
    private readonly int _colonneAvant = blocVM.Colonne;
    private readonly int _ligneSpanAvant = blocVM.LigneSpan;
    private readonly int _columneSpanAvant = blocVM.ColonneSpan;
    private readonly int _ligneApres = ligneApres;
    private readonly int _colonneApres = colonneApres;
    private readonly int _ligneSpanApres = ligneSpanApres;
    private readonly int _columneSpanApres = columneSpanApres;

    protected override void InternalDo()
    {
        _blocVM.Ligne = _ligneApres;
        _blocVM.Colonne = _colonneApres;
        _blocVM.LigneSpan = _ligneSpanApres;
        _blocVM.ColonneSpan = _columneSpanApres;
    }

    protected override void InternalUnDo()
    {
        _blocVM.Ligne = _ligneAvant;
        _blocVM.Colonne = _colonneAvant;
        _blocVM.LigneSpan = _ligneSpanAvant;
        _blocVM.ColonneSpan = _columneSpanAvant;
    }

    /// <summary>
    /// Always reports the action as useful, even when the after values equal the before ones.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
