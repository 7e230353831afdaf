/*
 * Undo/redo action that publishes a hierarchy into a published folder. InternalDo adds the folder
 * to the collection only when it is new, then links the hierarchy and its model; InternalUnDo
 * removes them in reverse order. Both directions raise the project's publication-modification and
 * locking flag.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using System;

internal sealed class PublicationDossierAction : UndoRedoBase
{
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly MyObservableDossierHierarchieCollectionBase _MyObservableDossierHierarchieCollectionBase;
    private readonly DossierPubliedHierarchieVM _DossierPubliedVM;
    private readonly HierarchieVM _HierarchieVM;
    /// <summary>
    /// When true, the folder itself is added on do and removed on undo; otherwise the folder
    /// already exists and is left in place.
    /// </summary>
    private readonly bool _NewDossier;

    public PublicationDossierAction(ProjetDataDC projetDataDC,MyObservableDossierHierarchieCollectionBase myObservableDossierHierarchieCollectionBase, DossierPubliedHierarchieVM dossierPubliedVM, HierarchieVM hierarchieVM, bool newDossier)
    {
        _ProjetDataDC = projetDataDC;
        _MyObservableDossierHierarchieCollectionBase = myObservableDossierHierarchieCollectionBase;
        _DossierPubliedVM = dossierPubliedVM;
        _HierarchieVM = hierarchieVM;
        _NewDossier = newDossier;
    }

    protected override void InternalDo()
    {
        if (_NewDossier)
            _MyObservableDossierHierarchieCollectionBase.Add(_DossierPubliedVM);
        _DossierPubliedVM.Hierarchies.Add(_HierarchieVM);
        // The hierarchy's model is linked in the bound folder as well as in the view model, so
        // both layers agree.
        _DossierPubliedVM.ObjetBinded.Modeles.Add(_HierarchieVM.Modele.ObjetBinded);
        _ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);
    }

    protected override void InternalUnDo()
    {
        if (_NewDossier)
            _MyObservableDossierHierarchieCollectionBase.Remove(_DossierPubliedVM);
        _DossierPubliedVM.ObjetBinded.Modeles.Remove(_HierarchieVM.Modele.ObjetBinded);
        _DossierPubliedVM.Hierarchies.Remove(_HierarchieVM);
        // Undo passes true as well, so undoing a publication also counts as a publication change.
        _ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // The label is filled with the hierarchy's full name.
        return String.Format(Traduction.rs_PublicationDe, _HierarchieVM.NomComplet);
    }
}
