/*
 * Undoable command that adds a project item (a model, a folder or a connection, the types
 * GetLibelle labels) under a folder view model. The constructor links the item and a new item view
 * model to the folder. When initialisation is requested, it also gives a non-admin logged user
 * owner rights and sets the view model's right and visibility. When initialising, Do saves the
 * item through persistence before inserting it, and PostDo registers it. Undo deletes it through
 * persistence before removing it. Without initialisation, both the insert and the removal are
 * queued on the dispatcher at ContextIdle priority.
 */
using System;
using System.Windows.Threading;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using System.Linq;
using MyKernel.Securite;
using MyData.RUI.VueModele;
using MyTranslation.FW;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyData.BI.Persistance.Interface;
using MyData.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Interface;
using MyException.FW.Interface;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.RUI.Helper;
using MyData.BI.Outil;
using MyPersistance.FW.Persistance.Interface;


internal sealed partial class AddItemProjetUndoRedo : UndoRedoBase
{
    private readonly ItemProjetBase _ItemProjet;
    private readonly IDossierVM<Dossier> _InDossierVM;
    private readonly PersistanceMySystemClientLectureEcriture _Persistance;
    private readonly bool _IsUndoAutomatique;
    /// <summary>
    /// Chooses two things together: whether the persistence save, register and delete calls run,
    /// and whether the tree update runs at once or through the dispatcher.
    /// </summary>
    private readonly bool _InitialiserItemProjet;
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly IItemProjetVM<ItemProjetBase> _ItemProjetVm;

    public AddItemProjetUndoRedo(ProjetDataDC projetDataDC, ItemProjetBase itemProjet, IDossierVM<Dossier> inDossierVm, bool undoAutomatique, bool initialiserItemProjet)
    {
        _ProjetDataDC = projetDataDC;
        _ItemProjet = itemProjet;
        _InDossierVM = inDossierVm;
        // The item and its view model are both attached to the target folder here in the
        // constructor, so they are linked before any Do or Undo runs.
        _ItemProjet.Parent = _InDossierVM.ObjetBinded;
        _ItemProjetVm = _InDossierVM.Liste.Convertir(_ItemProjet);
        _ItemProjetVm.SetParent(_InDossierVM);

        if (initialiserItemProjet)
        {
            var utilisateur = projetDataDC.PersistanceProjetDataDC.UtilisateurLogged;
            // Admins get no explicit entry. For any other user, an entry already held under the
            // user's identifier is removed first, so the owner right added next replaces it rather
            // than sitting beside it.
            if (!
                _ProjetDataDC.PersistanceProjetDataDC.PersistanceProjet.Projet.GestionUtilisateurs.
                    IsUtilisateurAdmin(utilisateur))
            {
                if (_ItemProjet.Droit.DroitUtilisateursBase.Contains(utilisateur.Identifiant))
                {
                    _ItemProjet.Droit.DroitUtilisateursBase.Remove(utilisateur.Identifiant);
                }

                _ItemProjet.Droit.DroitUtilisateursBase.Add(new ItemDroitUtilisateurBase(projetDataDC.PersistanceProjetDataDC.UtilisateurLogged, EnumDroit.Proprietaire));
            }


            // The visible state comes from the logged user's right on the item;
            // with no right at all the item is hidden.
            _ItemProjetVm.DroitUtilisateurLogued = DroitChecker.GetDroit(_ItemProjetVm.Droit, projetDataDC.PersistanceProjetDataDC.UtilisateurLogged, _ProjetDataDC.PersistanceProjetDataDC.PersistanceProjet.Projet);
            _ItemProjetVm.IsVisible = (_ItemProjetVm.DroitUtilisateurLogued != EnumDroit.Aucun);
        }
        _Persistance = _ProjetDataDC.PersistanceProjetDataDC.PersistanceProjet.GetPersistance() as PersistanceMySystemClientLectureEcriture;
        _IsUndoAutomatique = undoAutomatique;
        _InitialiserItemProjet = initialiserItemProjet;
    }

    protected override void InternalDo()
    {
        if (_InitialiserItemProjet)
        {
            // The item is saved before any view change. If saving fails, the error is shown, the
            // command is marked aborted and the method returns, so the folder is not opened and
            // nothing is inserted.
            var reponse = _Persistance.EnregistrerItemProjet(_ItemProjet, true, false, EnumEnregistrerArgs.CreationItemProjet);
            if (!reponse.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(reponse, String.Empty);
                IsAborted = true;
                return;
            }
        }

        // Reached only when the save succeeded or no save was needed, so every Do that is not
        // aborted leaves the target folder open.
        _InDossierVM.IsOuvert = true;

        if (_InitialiserItemProjet)
        {
            AddItemToProject();
        }
        else
        {
            // Without initialisation the insert is queued at ContextIdle priority, so it runs
            // after InternalDo has returned rather than during it.
            MyAppDispatcherHelper.BeginInvoquer(AddItemToProject, DispatcherPriority.ContextIdle);
        }
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        if (_InitialiserItemProjet)
        {
            // Registration with persistence follows the base post-do step and happens only for
            // items that InternalDo saved.
            _Persistance.AjouterItemProjet(_ItemProjet);
        }
    }

    protected override void InternalUnDo()
    {
        if (_InitialiserItemProjet)
        {
            // The delete uses the item and the view model's current name. On failure the command
            // aborts before selection or the tree is touched, mirroring the save check in
            // InternalDo.
            var reponse = _Persistance.SupprimerItemProjet(_ItemProjet, _ItemProjetVm.Nom, false);
            if (!reponse.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(reponse, String.Empty);
                IsAborted = true;
                return;
            }
        }
        // The view model is deselected before it leaves the tree, whether removal happens now or
        // later through the dispatcher.
        _ItemProjetVm.IsSelected = false;
        if (_InitialiserItemProjet)
        {
            RemoveItemfromProject();
        }
        else
        {
            MyAppDispatcherHelper.BeginInvoquer(RemoveItemfromProject, DispatcherPriority.ContextIdle);
        }
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        switch (_ItemProjet.ItemProjetType)
        {
            case EnumItemProjetType.Modele:
                return Traduction.rs_NouveauModele;
            case EnumItemProjetType.Dossier:
                return Traduction.rs_NouveauDossier;
            case EnumItemProjetType.Connexion:
                return Traduction.rs_NouvelleConnexion;
            default:
                // Only models, folders and connections have a label; any other item type makes
                // GetLibelle throw.
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
