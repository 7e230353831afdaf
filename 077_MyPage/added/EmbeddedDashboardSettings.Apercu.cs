namespace MyPage.RUI.VueModele;

using System;
using System.Collections.Generic;
using System.Linq;

using Dialogs;

using MyException.FW.Classe;
using MyException.FW.Interface;

using GalroVik.FW.Helper;
using GalroVik.RUI.Vue;

using MyIdentity.BI.Classe;

using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;

using MyTranslation.FW;

internal sealed partial class EmbeddedDashboardSettings
{
    /// <summary>
    /// The access token's lifetime: the number in the unit chosen.
    /// </summary>
    private TimeSpan GetDureeAccessToken() => PeriodeAccessToken.Valeur.GetTimeFromPeriod(AccessToken);

    /// <summary>
    /// A lifetime above a day is allowed but not advised.
    /// </summary>
    private IRetourAvecErreur RegleAccessTokenExcessifVerification()
        => GetDureeAccessToken() > TimeSpan.FromHours(24)
            ? new RetourAvecErreur(false, Traduction.rs_DureeAccessTokenSuperieure24PasRecommandePourraitProvoquerProblemeSecurite)
            : RetourAvecErreur.OperationReussie;

    /// <summary>
    /// The lifetime stands between one hour and two days.
    /// </summary>
    private IRetourAvecErreur RegleAccessTokenNegatifVerification()
    {
        TimeSpan duree = GetDureeAccessToken();
        return duree < TimeSpan.FromHours(1) || duree > TimeSpan.FromDays(2)
            ? new RetourAvecErreur(false, string.Format(Traduction.rs_DureeSpecifie0InvalidePlageValideDe1HeureA2Jours, AccessToken + " " + PeriodeAccessToken.Valeur.GetLibelle()))
            : RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// With authentication required, the token is asked for a user's login.
    /// </summary>
    private RegleLambda RegleNom()
        => new RegleLambda(() => IsAuthentificationRequise && string.IsNullOrWhiteSpace(Login)
            ? new RetourAvecErreur(false, Traduction.rs_EntrerLogin)
            : RetourAvecErreur.OperationReussie, EnumRegleIcone.Erreur);

    /// <summary>
    /// The rules are read again when the token's lifetime or its unit changes.
    /// </summary>
    private void CheckAllRegles()
    {
        _regleAccessTokenExcessif.Verifier();
        _regleDashboard.Verifier();
        foreach (RegleBase regle in Regles)
        {
            regle.Verifier();
        }
    }

    private bool CanApercu()
        => !string.IsNullOrEmpty(DashboardGuid) && _regleDashboard.IsRespected && Regles.All(x => x.IsRespected);

    /// <summary>
    /// The dashboard as a site that embeds it shows it: the preview asks the authentication server for an access
    /// token with the client's credentials and these settings, then opens the dashboard with it.
    /// </summary>
    private void Apercu()
    {
        List<KeyValuePair<string, string>> options = new List<KeyValuePair<string, string>>
        {
            new(ConstantesEmbedded.DASHBOARD_GUID_KEY, DashboardGuid),
            new(ConstantesEmbedded.LOGIN_KEY, IsAuthentificationRequise ? Login : ConstantesEmbedded.LOGIN_DEFAUT),
            new(ConstantesEmbedded.ACCESS_TOKEN_LIFETIME, ((int)GetDureeAccessToken().TotalSeconds).ToString()),
        };
        options.AddRange(Attributs.SelectMany(a => a.Valeurs.Select(v => new KeyValuePair<string, string>(ConstantesEmbedded.ATTRIBUTES_KEY, a.Nom + "=" + v.Valeur.Valeur))));
        ApiCredentials credentials = new ApiCredentials(ClientId, ClientSecret, GrantType, Scope, options);
        DashboardPreviewWindow apercu = new DashboardPreviewWindow(AdresseCenter, AdresseAuthentification, credentials, _coreWebView2Environment);
        WindowManager.ShowWindow(apercu, apercu, true, true);
    }

    /// <summary>
    /// A new identifier for the embedded dashboard: the sites that embed it under the old one no longer show it.
    /// The change is saved at once and cannot be undone.
    /// </summary>
    private void ReinitialiserDashboardGuid()
    {
        if (_projetPageDC.ConfirmerActivationEmbedded(_dashboardVM, Traduction.rs_ActivationEmbeddedNecessiteEnregistrementProjetVVContinuer))
        {
            OnPropertyChanged(_nomDashboardGuid);
        }
    }
}
