using System.Linq;
using System.Collections.Generic;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyAdministrator.RUI.VueModele;

/// <summary>
/// Records one edit of a user's group memberships so it can be applied and reversed. The removed
/// groups are read from the view model when the change is constructed: the listed groups that
/// are not among the added ones.
/// </summary>
internal sealed class UserGroupMembershipUndoRedo : UndoRedoBase
{
    private readonly Utilisateur _Utilisateur;
    private readonly List<UtilisateurGroupe> _GroupeAjoutes;
    private readonly List<UtilisateurGroupe> _GroupeEnlevees;
    private readonly List<IUtilisateurBaseVM> _UtilisateurBaseModification;
    private readonly ProprietesGroupesVM _ProprietesGroupesVM;

    public UserGroupMembershipUndoRedo(Utilisateur utilisateur, List<UtilisateurGroupe> groupeAjoutes, ProprietesGroupesVM proprietesGroupesVM)
    {
        this._Utilisateur = utilisateur;
        this._ProprietesGroupesVM = proprietesGroupesVM;
        // A group counts as removed when it is listed in the group properties but is not among the
        // added groups; the admin group, which the caller leaves out, stays as it is.
        this._GroupeEnlevees = this._ProprietesGroupesVM.ProprietesGroupes.Select(p => p.UtilisateurGroupe).Where(ug => !groupeAjoutes.Contains(ug) && !ug.IsGroupeAdmin).ToList();
        this._GroupeAjoutes = groupeAjoutes;

        // Distinct keeps a group from being listed twice when it appears in both the added and
        // removed sets. A default group maps to the single-user view model instead of its own, and
        // null view models are dropped.
        this._UtilisateurBaseModification = groupeAjoutes.Concat(this._GroupeEnlevees).Distinct().Select(p =>
        {
            if (p.IsDefaut)
            {
                return this._ProprietesGroupesVM.ProjetAdministratorDC.MonoUtilisateurs.VMUtilisateur as IUtilisateurBaseVM;
            }
            return p.VMUtilisateurBase as IUtilisateurBaseVM;
        }).Where(p => p != null).ToList();

        // First throws if no user view model is bound to a default user. That view model is always
        // refreshed, even when it is already in the list.
        this._UtilisateurBaseModification.Add(this._ProprietesGroupesVM.ProjetAdministratorDC.UtilisateurVMs.ToList().First(p => p.ObjetBinded.IsDefaut)); // ajout de l'utilisateur administrateur

    }

    protected override void InternalDo()
    {
        // The Contains checks make each pass idempotent, so applying it twice never adds or
        // removes the user twice.
        foreach (var groupe in this._GroupeAjoutes.Where(g => !g.Utilisateurs.Contains(this._Utilisateur)))
        {
            groupe.Utilisateurs.Add(this._Utilisateur);
        }
        foreach (var groupe in this._GroupeEnlevees.Where(g => g.Utilisateurs.Contains(this._Utilisateur)))
        {
            groupe.Utilisateurs.Remove(this._Utilisateur);
        }

        // The collection notification is raised before the per-item propagation, and both run
        // after every membership has changed.
        this._ProprietesGroupesVM.ProjetAdministratorDC.RaiseCollectionChanged();
        this._ProprietesGroupesVM.ProjetAdministratorDC.PropageChildrenEvents(this._UtilisateurBaseModification);
    }

    protected override void InternalUnDo()
    {
        // Undo mirrors the do step, with the same guards against duplicates.
        foreach (var groupe in this._GroupeAjoutes.Where(g => g.Utilisateurs.Contains(this._Utilisateur)))
        {
            groupe.Utilisateurs.Remove(this._Utilisateur);
        }
        foreach (var groupe in this._GroupeEnlevees.Where(g => !g.Utilisateurs.Contains(this._Utilisateur)))
        {
            groupe.Utilisateurs.Add(this._Utilisateur);
        }

        this._ProprietesGroupesVM.ProjetAdministratorDC.RaiseCollectionChanged();
        this._ProprietesGroupesVM.ProjetAdministratorDC.PropageChildrenEvents(this._UtilisateurBaseModification);
    }

    /// <summary>
    /// Always reports itself as useful, so an edit that changes nothing is still recorded.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(MyTranslation.FW.Traduction.rs_ModificationGroupesUtilisateurX, this._Utilisateur);
    }
}
