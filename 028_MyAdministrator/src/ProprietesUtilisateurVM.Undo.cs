/*
 * Holds the undo/redo actions for deleting a user from the project and for adding one.
 * RemoveUserFromGroupsUndoRedo records at construction the non-base groups that contain the user.
 * It also adds a sub-action that drops the user's entry from the selected authorization tags.
 * AddUserToGroupsUndoRedo turns the given SIDs into groups at construction. Both actions work from
 * these lists captured up front, so undo and redo touch exactly the same memberships each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyAdministrator.RUI.Resources.Fenetres.Utilisateurs;
using MyAdministrator.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

#region RemoveUserFromGroupsUndoRedo

internal sealed class RemoveUserFromGroupsUndoRedo : UndoRedoBase
{
    #region Constructeur

    internal RemoveUserFromGroupsUndoRedo(ProprietesUtilisateursVM proprietesUtilisateursVM,
        ProprietesUtilisateurVM proprietesUtilisateurVM, Projet projet)
    {
        _proprietesUtilisateursVM = proprietesUtilisateursVM;
        _proprietesUtilisateurVM = proprietesUtilisateurVM;
        _projet = projet;

        _groupes = new List<UtilisateurGroupe>();

        // The base group is left out because the combined ...EtGroupeBase calls in InternalDo and
        // InternalUnDo handle it.
        foreach (var groupe in projet.GestionUtilisateurs.Groupes.Sauf(projet.GestionUtilisateurs.GroupeBase))
        {
            if (groupe.Contains(_proprietesUtilisateurVM.ObjetBinded))
            {
                _groupes.Add(groupe);
            }
        }

        // Looks up the tag by reference equality with the bound user object and takes the first
        // match only.
        var autorisationTagVm = proprietesUtilisateursVM.ProjetAdministratorDC
            .SelectedUtilisateursAutorisationsTags.FirstOrDefault(
                a => ReferenceEquals(a.Autorisation, proprietesUtilisateurVM.ObjetBinded));

        if (autorisationTagVm != null)
        {
            // The sub-action gets the current selected tags minus this user's tag, which is the
            // selection to set.
            AddSousAction(new TagUtilisateurAutorisationRemoveUndoRedo(
                proprietesUtilisateursVM.ProjetAdministratorDC,
                proprietesUtilisateursVM.ProjetAdministratorDC.SelectedUtilisateursAutorisationsTags
                    .Sauf(autorisationTagVm)));
        }
    }

    #endregion

    #region Fields

    private readonly ProprietesUtilisateursVM _proprietesUtilisateursVM;
    private readonly ProprietesUtilisateurVM _proprietesUtilisateurVM;
    private readonly Projet _projet;
    private readonly List<UtilisateurGroupe> _groupes;

    #endregion

    #region Methods

    protected override void InternalDo()
    {
        _projet.GestionUtilisateurs.RetirerUtilisateurDeGestionEtGroupeBase(_proprietesUtilisateurVM.ObjetBinded);

        foreach (var groupe in _groupes)
        {
            // Removal from the management and base group happens before removal from the recorded
            // groups; InternalUnDo re-adds in the same order.
            groupe?.Remove(_proprietesUtilisateurVM.ObjetBinded);
        }

        _proprietesUtilisateursVM.MittAufEreignisUtilisateurGeloescht(_proprietesUtilisateurVM.GetUtilisateurVM());
        // Deselects the deleted user; InternalUnDo does not reselect.
        _proprietesUtilisateurVM.IsSelected = false;
    }

    protected override void InternalUnDo()
    {
        _projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(_proprietesUtilisateurVM.ObjetBinded);

        foreach (var groupe in _groupes)
        {
            groupe?.Add(_proprietesUtilisateurVM.ObjetBinded);
        }

        _proprietesUtilisateursVM.MittAufEreignisUtilisateurErzielt(_proprietesUtilisateurVM.GetUtilisateurVM());
    }

    protected override bool InternalIsUtile()
    {
        // Always reported as useful, so the deletion is recorded even if the user belonged to no
        // extra group.
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_SupprimerUtilisateurX, _proprietesUtilisateurVM.Nom);
    }

    #endregion
}

#endregion

#region AddUserToGroupsUndoRedo

internal sealed class
    AddUserToGroupsUndoRedo : UndoRedoBase
{
    #region Constructeur

    internal AddUserToGroupsUndoRedo(ProprietesUtilisateursVM proprietesUtilisateursVM,
        UtilisateurVM utilisateurVM, IReadOnlyCollection<string> sids, Projet projet)
    {
        _proprietesUtilisateursVM = proprietesUtilisateursVM;
        _projet = projet;
        _utilisateurVM = utilisateurVM;

        _groupes = new List<UtilisateurGroupe>();

        // A null SID collection is allowed; the user is then only added to management and the base
        // group.
        if (sids != null)
        {
            foreach (var sid in sids)
            {
                var groupe = projet.GestionUtilisateurs.GetGroupesBySid(sid, true);
                // Groups that already contain the user are skipped, so InternalUnDo never removes
                // a membership that existed before this action.
                if (groupe != null && !groupe.Contains(utilisateurVM.ObjetBinded))
                {
                    _groupes.Add(groupe);
                }
            }
        }
    }

    #endregion

    #region Fields

    private readonly ProprietesUtilisateursVM _proprietesUtilisateursVM;
    private readonly Projet _projet;
    private readonly UtilisateurVM _utilisateurVM;
    private readonly List<UtilisateurGroupe> _groupes;

    #endregion

    #region Methods

    protected override void InternalDo()
    {
        _projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(_utilisateurVM.ObjetBinded);
        foreach (var groupe in _groupes)
        {
            groupe?.Add(_utilisateurVM.ObjetBinded);
        }

        _proprietesUtilisateursVM.MittAufEreignisUtilisateurErzielt(_utilisateurVM);
    }

    protected override void InternalUnDo()
    {
        _projet.GestionUtilisateurs.RetirerUtilisateurDeGestionEtGroupeBase(_utilisateurVM.ObjetBinded);
        foreach (var groupe in _groupes)
        {
            groupe?.Remove(_utilisateurVM.ObjetBinded);
        }

        _proprietesUtilisateursVM.MittAufEreignisUtilisateurGeloescht(_utilisateurVM);
    }

    protected override bool InternalIsUtile()
    {
        // Useful only when both the user view-model and its bound object are present.
        return _utilisateurVM?.ObjetBinded != null;
    }

    public override string GetLibelle()
    {
        // A fixed label, unlike the deletion label, which includes the user's name.
        return Traduction.rs_AjouterUnUtilisateur;
    }

    #endregion
}

#endregion
