using GalroVik.FW.Cryptage;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.RUI.VueModele;
using static MyTranslation.FW.Traduction;

internal sealed partial class UtilisateurEditVM
{
    /// <summary>The password typed twice must match, for a user who is not added from the directory.</summary>
    private IRetourAvecErreur Check() => IsAjoutFromActiveDirectory || !IsModificationPossible || MotDePasseCrypted == ConfirmationCrypted
        ? RetourAvecErreur.OperationReussie
        : new RetourAvecErreur(false, rs_LaConfirmationVotreMotDePasseCorrespondPasMotDePasseSaisi);

    /// <summary>A user who is not added from the directory needs a password.</summary>
    private IRetourAvecErreur CheckPassword() => IsAjoutFromActiveDirectory || !IsModificationPossible || !string.IsNullOrEmpty(MyDES.DeCrypter(MotDePasseCrypted, Login))
        ? RetourAvecErreur.OperationReussie
        : new RetourAvecErreur(false, rs_LeMotDePasseNePeutPasEtreVide);

    /// <summary>An addition from the directory needs at least one directory user chosen.</summary>
    private IRetourAvecErreur CheckUtilisateurAD() => !IsAjoutFromActiveDirectory || UtilisateursActiveDirectory.Count > 0
        ? RetourAvecErreur.OperationReussie
        : new RetourAvecErreur(false, rs_VeuillezSelectionnerUtilisateursAImporter);

    /// <summary>Each licence can enable or disable the others: their enabled states and tooltips are raised again.</summary>
    private void ImplementAutomaticRefresh()
    {
        OnPropertyChanged(IsLicenceManagerEnabledMemberName);
        OnPropertyChanged(LicenceManagerTooltipMemberName);
        OnPropertyChanged(IsLicenceViewerEnabledMemberName);
        OnPropertyChanged(LicenceViewerTooltipMemberName);
        OnPropertyChanged(IsLicenceCenterEnabledMemberName);
        OnPropertyChanged(LicenceCenterTooltipMemberName);
    }

    /// <summary>The directory user selected in the search joins the users to add, once.</summary>
    private void AjouterUtilisateurAd()
    {
        if (RechercheUtilisateur.SelectedUtilisateurFiltred is SelectedUtilisateurVM utilisateur && !UtilisateursActiveDirectory.Contains(utilisateur))
            UtilisateursActiveDirectory.Add(utilisateur);
        _regleUtilisateurAD.Verifier();
    }

    private void SupprimerUtilisateur(SelectedUtilisateurVM utilisateur)
    {
        UtilisateursActiveDirectory.Remove(utilisateur);
        _regleUtilisateurAD.Verifier();
    }
}
