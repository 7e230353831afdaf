/*
 * Moves a tab from its current position to a new index as an undoable step, reselecting it both
 * ways. The starting index is read when the step is built, so it must be constructed before the
 * collection changes.
 */
using MyKernel.RUI.UndoRedo;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

internal sealed class OngletMoveUndoRedo : UndoRedoBase
{
    private readonly MyObservableOngletsCollection _ongletCollection;
    private readonly OngletVM _ongletVM;
    private readonly int _indexAvant;
    private readonly int _indexApres;

    public OngletMoveUndoRedo(MyObservableOngletsCollection ongletCollection, OngletVM ongletVM, int indexApres)
    {
        _ongletCollection = ongletCollection;
        _ongletVM = ongletVM;
        _indexApres = indexApres;
        _indexAvant = _ongletCollection.IndexOf(ongletVM);
    }

    protected override void InternalDo()
    {
        _ongletCollection.Move(_indexAvant, _indexApres);
        _ongletVM.IsSelected = true;
    }

    protected override void InternalUnDo()
    {
        _ongletCollection.Move(_indexApres, _indexAvant);
        _ongletVM.IsSelected = true;

    }

    protected override bool InternalIsUtile()
    {
        // Moving a tab onto its own index is not kept as a step.
        return _indexApres != _indexAvant;
    }

    public override string GetLibelle()
    {
        // The label is the translated "move page" text with the tab's name inserted.
        return string.Format(Traduction.rs_DeplacementPageX, _ongletVM.Nom);
    }
}
