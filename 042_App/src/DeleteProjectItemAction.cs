/*
 * Deletes a project item as an undoable step. For a published item, the delete is first sent
 * through the read-write client, and a failure shows an error prompt and aborts before any local
 * change. The item is then deselected and Do runs, directly when published and through the
 * dispatcher helper otherwise. After Do, a published deletion saves the published folders and
 * updates the project lock. Undo does nothing.
 */
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

internal sealed partial class DeleteProjectItemAction : UndoRedoBase
{
    private readonly ProjetDataDC _ProjetDataVM;
    private readonly IItemProjetVM<ItemProjetBase> _ItemProjetVM;
    private readonly IDossierVM<Dossier> _DossierVM;
    private readonly string _Libelle;
    private readonly PersistanceMySystemClientLectureEcriture _ClientMySystem;
    private readonly bool _IsPublished;

    public DeleteProjectItemAction(ProjetDataDC projetDataVM, IItemProjetVM<ItemProjetBase> itemProjetVM,
        IDossierVM<Dossier> dossierVM, string libelle, PersistanceMySystemClientLectureEcriture clientMySystem,
        bool isPublished)
    {
        _ProjetDataVM = projetDataVM;
        _ItemProjetVM = itemProjetVM;
        _DossierVM = dossierVM;
        _Libelle = libelle;
        _ClientMySystem = clientMySystem;
        _IsPublished = isPublished;
    }
    protected override void InternalDo()
    {
        if (_IsPublished)
        {
            // The third argument is false. If the server call fails, the item stays selected and
            // no local step runs.
            var retour = _ClientMySystem.SupprimerItemProjet(_ItemProjetVM.ObjetBinded, _ItemProjetVM.Nom, false);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);

                IsAborted = true;
                return;
            }
        }

        _ItemProjetVM.IsSelected = false;

        // Published items run Do straight away, while unpublished ones are handed to
        // BeginInvoquer.
        if (_IsPublished)
            Do();
        else
            GalroVik.RUI.Helper.MyAppDispatcherHelper.BeginInvoquer(Do);
    }

    protected override void InternalUnDo()
    {
    }

    protected override void InternalPostDo()
    {
        // The save runs only for published items while IsEditeurDossierPublie returns true. If the
        // save succeeds, SetPublicationModificationEtVerrouillage is called with false.
        if (_IsPublished && _ProjetDataVM.IsEditeurDossierPublie())
        {
            var retour = _ClientMySystem.EnregistrerModelManagement(((Projet)_ProjetDataVM.ObjetBinded).DossierPublies);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);

                IsAborted = true;
                return;
            }

            _ProjetDataVM.VerrouillageProjet.SetPublicationModificationEtVerrouillage(false);
        }

        base.InternalPostDo();
    }
    #region "IUndoRedo Interface"

    protected override bool InternalIsUtile()
    {
        // The action is useful whenever an item was given, published or not.
        return _ItemProjetVM != null;
    }

    public override string GetLibelle()
    {
        return _Libelle;
    }

    #endregion
}
