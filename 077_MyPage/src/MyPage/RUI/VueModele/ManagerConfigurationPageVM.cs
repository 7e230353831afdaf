/*
 * Selects and opens page projects from configured project servers, and keeps the shared page data
 * context in step with the choice. For each project it builds a ProjetPageDC. On selection it
 * first checks the read and write project roles. It then loads the server information and tries a
 * password-grant access token before initialising the project. Only then does it make the project
 * current and switch to the main view. A warning follows if any dashboard's commercial licence
 * extension is invalid. Command-line helpers reload the servers and find the project an "open"
 * command names.
 */
using IdentityModel.Client;
using VelmeRex.BI;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Persistance.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyTranslation.FW;
using System.Collections.ObjectModel;
using System.Net.Http;

namespace MyPage.RUI.VueModele;

public sealed class ManagerConfigurationPageVM : ManagerConfigurationBaseVM
{
    #region Fields

    /// <summary>
    /// Page data context shared with every ProjetPageDC built here; selection and navigation set
    /// its current project and view state.
    /// </summary>
    private readonly PageDC cpm;

    #endregion

    #region Constructors

    internal ManagerConfigurationPageVM(ManagerProjetClient manager, PageDC pageDataContext) : base(manager)
    {
        cpm = pageDataContext;
    }

    #endregion

    #region Base

    /// <inheritdoc />
    protected override void RemplirItemsMenuAjoutSource(ObservableCollection<ItemMenuAjouterVM> items)
    {
        // The only add-source entry offered here is a connection to a project server.
        items.Add(new ItemMenuAjouterVM(EnumItemMenuAjouter.ConnexionServeurProjet, ConnexionServeurProjetCommand));
    }

    /// <inheritdoc />
    protected override IAuthentificationPersistanceMySystemCallback CreerProjetDC(SourceProjetClient source, Projet projet)
    {
        // The cast requires the base to pass a ProjetPage; its server is set from the source
        // configuration before the data context is built around it, with cpm.Rafraichir as
        // callback.
        ProjetPage projetPage = (ProjetPage) projet;
        projetPage.SetServeur(source.Configuration);
        return new ProjetPageDC(cpm, projetPage, source, cpm.Rafraichir);
    }

    /// <inheritdoc />
    protected override IRetourAvecErreur FinaliserSelectionner(IAuthentificationPersistanceMySystemCallback projetDC, SourceProjetClient sourceProjet)
    {
        #region InitialisationVariables

        PersistanceProjetClient persistance = sourceProjet.PersistanceProjet;
        // Authorization and server information are both read through the center client behind the
        // project persistence.
        PersistanceMySystemCenterClient persistanceMySystemCenterClient = (PersistanceMySystemCenterClient) persistance.GetPersistance();

        ProjetPage projetPage = ((ProjetPageDC) projetDC).ObjetBinded;
        Utilisateur user = sourceProjet.UtilisateurLogged;

        #endregion

        #region GetAuthorization

        LibelleChargementEnCours = Traduction.rs_RecuperationInformationsADEnCours;
        // The user needs the LectureProjet and EcritureProjet roles; on failure the error goes
        // back to the caller before cpm is touched, so the previous selection stays.
        RetourAvecErreur<Utilisateur> retourAutorisation = AsyncHelper.CallAndWait(() => persistanceMySystemCenterClient.GetAuthorizationAsync(user, EnumRole.LectureProjet, EnumRole.EcritureProjet));
        if (retourAutorisation.IsOperationReussie == false)
        {
            return retourAutorisation;
        }

        Utilisateur utilisateur = retourAutorisation.Retour;

        #endregion

        #region Récupération des infos Center

        // Each label change updates the loading text shown while the following blocking call runs.
        LibelleChargementEnCours = Traduction.rs_ChargementProjetEnCours;
        (bool isLicenceNecessaire, InfosCenterDTO infosLicence) = AsyncHelper.CallAndWait(() => persistanceMySystemCenterClient.GetInfosServeurAsync()).Retour;
        ServeurProjet serveur = sourceProjet.Serveur;
        // A token failure is only shown to the user, not returned: selection goes on, and
        // InitialiserProjet receives whatever Retour the failed result holds.
        RetourAvecErreur<string> retourAccessTokenRefresh = AsyncHelper.CallAndWait(() => GetTokenIsNeeded(serveur.ConfigurationServeur, infosLicence, projetPage.Uri));
        if (retourAccessTokenRefresh.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(retourAccessTokenRefresh);
        }

        #endregion

        ((ProjetPageDC) projetDC).InitialiserProjet(utilisateur, infosLicence, isLicenceNecessaire, retourAccessTokenRefresh.Retour);

        // The project is initialised before it becomes the selected project, then refreshed with
        // the authorised user and shown.
        cpm.SelectedProjet = (ProjetPageDC) projetDC;
        cpm.Rafraichir(utilisateur);
        cpm.EtatVisualisation = EnumEtatVisualisationGeneral.VuePrincipale;

        // Must run after SelectedProjet is set, because it reads that project's dashboards.
        VerifierDashboardAvecLicencesManquantes();

        return RetourAvecErreur.OperationReussie;
    }

    private void VerifierDashboardAvecLicencesManquantes()
    {
        // Walks the whole dashboard tree, group children included, so nested dashboards with an
        // invalid commercial licence are found too.
        List<IDashboardBaseVM<Dashboard>> dashboardsAvecLicenceManquante = cpm.SelectedProjet.Dashboards.EnumererArbreVM().OfType<IDashboardBaseVM<Dashboard>>().Where(x => x.ItemExtensionVM.IsLicenceCommercialeInvalide).ToList();

        if (dashboardsAvecLicenceManquante.Count > 0)
        {
            // All names are joined with a configured separator into a single detail text, so one
            // dialog lists every affected dashboard.
            string message = dashboardsAvecLicenceManquante.Select(x => x.Nom).Concatener(ConfigStore.GetValue(1897962296));
            Prompt.ShowMessage(Traduction.rs_DashboardsCiDessousSousExtensionLicenceCommerciale, EnumCustomDialogIcons.Warning, detail: message);
        }
    }

    /// <summary>
    /// Permet d'avoir le token d'accès si besoin
    /// </summary>
    private async Task<RetourAvecErreur<string>> GetTokenIsNeeded(ConfigurationServeur serveur, InfosCenterDTO infosLicence, string uri)
    {
        try
        {
            // Without an authentication address no request is sent; the message tells the user to
            // authenticate manually for the preview.
            if (string.IsNullOrEmpty(infosLicence.AdresseAuthentification))
            {
                return new RetourAvecErreur<string>(messageErreur: Traduction.rs_AdresseServeurAuthentificationPasRenseigned + Environment.NewLine + Traduction.rs_VousDevrezVousAuthentifierManuellementPourApercu);
            }

            string login = serveur.Login;
            // The stored password is decrypted with the login as key.
            string password = MyDES.DeCrypter(serveur.PasswordCrypted, login);

            HttpClient tokenClient = new();
            PasswordTokenRequest passwordTokenRequest = new()
            {
                Address = infosLicence.AdresseAuthentification + ConfigStore.GetValue(1897958930),
                ClientId = ConfigStore.GetValue(1897962140),
                ClientSecret = ConfigStore.GetValue(1897962121),
                GrantType = ConfigStore.GetValue(1897962146),
                Scope = ConfigStore.GetValue(1897962323),
                UserName = login,
                Password = password,
            };
            // An extra request parameter carries the project URI.
            passwordTokenRequest.Parameters.Add(ConfigStore.GetValue(1897962255), uri);
            TokenResponse response = await Task.Run(() => tokenClient.RequestPasswordTokenAsync(passwordTokenRequest));

            // An error response returns the same message as an exception, but without a detail.
            if (response.IsError)
            {
                return new RetourAvecErreur<string>(messageErreur: Traduction.rs_ServeurAuthentificationPasAccessibleOuAdresseMalRenseigned + Environment.NewLine + Traduction.rs_VousDevrezVousAuthentifierManuellementPourApercu);
            }

            return response.AccessToken;
        }
        catch (Exception ex)
        {
            // Every exception is logged and turned into an error result carrying its message as
            // detail, so callers get a result instead of a throw.
            Journal.EcrireException(ex);
            return new RetourAvecErreur<string>(messageErreur: Traduction.rs_ServeurAuthentificationPasAccessibleOuAdresseMalRenseigned + Environment.NewLine + Traduction.rs_VousDevrezVousAuthentifierManuellementPourApercu,
                                                detailErreur: ex.Message);
        }
    }

    /// <inheritdoc />
    protected override void OnSelectedSourceChanged()
    {
        // A change of source returns the page to its main view.
        cpm.EtatVisualisation = EnumEtatVisualisationGeneral.VuePrincipale;
    }

    /// <inheritdoc />
    protected override void OnGoingBackToSelectionProjet()
    {
        // Going back to project selection shows the provider selection home view.
        cpm.EtatVisualisation = EnumEtatVisualisationGeneral.VueAccueilSelectionProvider;
    }

    #region Ligne de commande

    /// <summary>
    /// Reloads the configured servers and their projects (the "open" command line's server is looked for in them).
    /// </summary>
    internal IRetourAvecErreur ChargerServeursProjets()
    {
        // The list is refilled only when loading succeeds; after a failure the previous list
        // stays.
        IRetourAvecErreur retour = ManagerConfigurationProjet.ChargerServeurs();
        if (retour.IsOperationReussie)
        {
            RemplirServeursProjets();
        }

        return retour;
    }

    /// <summary>
    /// The project that an "open" command line names, on the server that it names; an account id of -1 (none given)
    /// takes the server's first account.
    /// </summary>
    internal SourceProjetClientVM? GetSourceProjetVMToOpenByIdCompte(string projet, string serveur, int idCompte)
    {
        // Server and project names must match exactly with ==, so case matters. With -1, every
        // server of that name is searched in list order and the first matching project wins; null
        // comes back when nothing matches.
        return ServeursProjets.Where(s => s.NomServeur == serveur && (idCompte == -1 || s.ObjetBinded.Compte.Id == idCompte))
                              .SelectMany(s => s.Projets)
                              .FirstOrDefault(p => p.ObjetBinded.Nom == projet);
    }

    #endregion

    #endregion
}
