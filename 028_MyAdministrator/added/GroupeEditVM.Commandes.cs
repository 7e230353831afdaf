using GalroVik.RUI.Vue;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using static MyTranslation.FW.Traduction;

internal sealed partial class GroupeEditVM
{
    /// <summary>A group of the identity provider must be chosen when the group is not made by hand.</summary>
    private IRetourAvecErreur CheckGroupeAD() => IsAjoutNouvelUtilisateurTelbeZa || RechercheGroupe.SelectedUtilisateurFiltred is SelectedUtilisateurGroupeVM
        ? RetourAvecErreur.OperationReussie
        : new RetourAvecErreur(false, rs_VeuillezSelectionnerGroupeAImporter);

    private void VerifierSelectedGroupeAd() => RegleGroupeAdSelected.Verifier();

    private bool OkEnabled() => IsValide().IsOperationReussie;

    /// <summary>
    /// The group made by hand, or the chosen group of the identity provider (the project's own when it already holds
    /// it), joins the project's groups.
    /// </summary>
    private void Ok()
    {
        var projet = ProjetAdministratorDC.PersistanceProjet.Projet;
        var groupe = IsAjoutNouvelUtilisateurTelbeZa
            ? NouveauGroupeTelbeZa
            : (UtilisateurGroupe)(RechercheGroupe.SelectedUtilisateurFiltred.GetUtilisateurBaseDeGestionUtilisateurSiExiste(projet.GestionUtilisateurs)
                                  ?? RechercheGroupe.SelectedUtilisateurFiltred.GenererNouvelUtilisateurBaseIdentityProviderFromSelection(projet));
        if (!projet.GestionUtilisateurs.Groupes.Contains(groupe))
            projet.GestionUtilisateurs.Groupes.Add(groupe);
        ProjetAdministratorDC.SetIsModified(true);
        WindowManager.CloseWindow(this, true);
    }

    private void Annuler() => WindowManager.CloseWindow(this, false);
}
