/*
 * Undoable removal of a published folder from a folder hierarchy collection. Do removes the folder
 * view model and Undo adds it back; the label uses the folder's name. Both directions make the
 * same call to the project lock's SetPublicationModificationEtVerrouillage with true, so undoing
 * repeats that call rather than reversing it.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;


internal sealed class RemoveDossierPublishedUndoRedo : UndoRedoBase
{
    private readonly DossierPubliedHierarchieVM _DossierPubliedHierarchieVM;
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly MyObservableDossierHierarchieCollectionBase _MyObservableDossierHierarchieCollection;

    public RemoveDossierPublishedUndoRedo(MyObservableDossierHierarchieCollectionBase dossierPublieds, DossierPubliedHierarchieVM dossierPubliedHierarchieVM, ProjetDataDC projetDataDC)
    {
        _MyObservableDossierHierarchieCollection = dossierPublieds;
        _DossierPubliedHierarchieVM = dossierPubliedHierarchieVM;
        _ProjetDataDC = projetDataDC;
    }

    protected override void InternalDo()
    {
        _MyObservableDossierHierarchieCollection.Remove(_DossierPubliedHierarchieVM);
        _ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);
    }

    protected override void InternalUnDo()
    {
        _MyObservableDossierHierarchieCollection.Add(_DossierPubliedHierarchieVM);
        _ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_SupprimerDossierPublied, _DossierPubliedHierarchieVM.Nom);
    }
}
