/*
 * Turns parsed launch options into selections on a page context. First it makes sure the requested
 * project on the requested server is open. It then optionally selects a dashboard, opens its
 * ancestors, selects a tab, and opens a report block for editing. Each step stops early, with a
 * message or a warning toaster, when an input is empty, an item is not found, or a right or lock
 * forbids going on. The dashboard, tab and block options declared here are read together with
 * server, account, project and login options.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Linq;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyTranslation.FW;

internal sealed class OpenProjectCommand : OpenCommandBase
{
    /// <summary>
    /// May be null. Appliquer then shows a message and stops, but only once the server and project
    /// are both given.
    /// </summary>
    private readonly PageDC? _pageDC;
    private readonly Option<string> _OptDashboard;
    private readonly Option<string> _OptOnglet;
    private readonly Option<string> _OptBloc;

    public OpenProjectCommand(PageDC? pageDC = null)
    {
        // The dashboard, tab and block options are optional and default to an empty string. An
        // empty value means that step and everything after it is skipped, except that an empty tab
        // only skips tab selection.
        _OptDashboard = new Option<string>(MyKernel.BI.Constants.ConstantesLignesDeCommandeProduitsBE.OptionsPage.DASHBOARD_OPTION, () => string.Empty) { IsRequired = false };
        _OptOnglet = new Option<string>(MyKernel.BI.Constants.ConstantesLignesDeCommandeProduitsBE.OptionsPage.ONGLET_OPTION, () => string.Empty) { IsRequired = false };
        _OptBloc = new Option<string>(MyKernel.BI.Constants.ConstantesLignesDeCommandeProduitsBE.OptionsPage.REPORT_OPTION, () => string.Empty) { IsRequired = false };
        _pageDC = pageDC;
        // The options must be added to MyCommande for the parser to recognise them on the command
        // line.
        this.MyCommande.AddOption(_OptDashboard);
        this.MyCommande.AddOption(_OptOnglet);
        this.MyCommande.AddOption(_OptBloc);
    }

    protected override async Task Appliquer(InvocationContext context)
    {
        // 1. Récupérer paramètres
        var serveur = context.ParseResult.GetValueForOption(this._OptServeur) ?? string.Empty;
        // The account id falls back to -1 when absent and is passed unchanged to the project
        // lookup.
        var idCompte = context.ParseResult.GetValueForOption(_OptAccount) ?? -1;
        var projet = context.ParseResult.GetValueForOption(_OptProject) ?? string.Empty;
        var login = context.ParseResult.GetValueForOption(_OptProjectLogin) ?? string.Empty;
        var tdb = context.ParseResult.GetValueForOption(_OptDashboard) ?? string.Empty;
        var onglet = context.ParseResult.GetValueForOption(_OptOnglet) ?? string.Empty;
        var bloc = context.ParseResult.GetValueForOption(_OptBloc) ?? string.Empty;

        // 2. Vérif param obligatoire et contexte de page non null
        if (string.IsNullOrEmpty(serveur) || string.IsNullOrEmpty(projet)) return;
        if (_pageDC == null)
        {
            Prompt.ShowMessage("Le contexte de page est indisponible.");
            return;
        }

        // There are two paths. If a project is already open, it must have the requested name and
        // no editing window may be open. Otherwise the server and project are located and
        // selected.
        if (_pageDC.SelectedProjet != null) // Déjà connecté à un projet donc il faut vérifier que c'est bien le bon
        {
            // 2.a. Verif projet sélectionné est le bon
            if (_pageDC.SelectedProjet.ObjetBinded.Nom != projet)
            {
                Prompt.ShowMessage("Le projet ouvert ne correspond pas au projet demandé.");
                return;
            }
            // 2.b. Verif pas d'edition en cours
            if (Prompt.HasWindowOuvert() || WindowManager.WindowsOpened().Any(win => win.isShowDialog))
            {
                _pageDC.Toasters.AddToaster(Traduction.rs_Avertissement, Traduction.rs_EditionEnCoursVeuillezFermerToutesFenetres);
                return;
            }
        }
        else
        {
            // 2.c Selectionner le serveur et charger sa connexion
            var serveurprojetVM = _pageDC.ManagerConfigurationVM.ServeursProjets.FirstOrDefault(sp => sp.NomServeur == serveur);
            if (serveurprojetVM == null)
            {
                var retourChargement = _pageDC.ManagerConfigurationVM.ChargerServeursProjets();
                if (!retourChargement.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourChargement, string.Empty);
                    return;
                }
                serveurprojetVM = _pageDC.ManagerConfigurationVM.ServeursProjets.FirstOrDefault(sp => sp.NomServeur == serveur);
            }
            // If the server is still missing after the reload, the message names both the project
            // and the server.
            if (serveurprojetVM == null)
            {
                Prompt.ShowMessage(string.Format(Traduction.rs_Projet0IntrouvableSurServeur1, projet, serveur));
                return;
            }
            // 2.d. Appliquer le login demandé
            if (login != serveurprojetVM.ObjetBinded.ConfigurationServeur.Login)
            {
                serveurprojetVM.ObjetBinded.ConfigurationServeur.Login = login;
                serveurprojetVM.ObjetBinded.ConfigurationServeur.IsResterConnected = false;
                serveurprojetVM.ObjetBinded.ConfigurationServeur.PasswordCrypted = MyDES.Crypter(string.Empty, login);
            }
            // 2.e. Selectionner le projet
            var sourceprojetVM = _pageDC.ManagerConfigurationVM.GetSourceProjetVMToOpenByIdCompte(projet, serveur, idCompte);
            if (sourceprojetVM == null)
            {
                await _pageDC.ManagerConfigurationVM.ActualiserServeurProjet(serveurprojetVM);
                sourceprojetVM = _pageDC.ManagerConfigurationVM.GetSourceProjetVMToOpenByIdCompte(projet, serveur, idCompte);
                if (sourceprojetVM == null)
                {
                    Prompt.ShowMessage(string.Format(Traduction.rs_Projet0IntrouvableSurServeur1, projet, serveur));
                    return;
                }
            }
            sourceprojetVM.IsSelected = true;
        }

        // Stops when selecting the source project left no open project. With no dashboard name,
        // the command ends once the project is open.
        if (_pageDC.SelectedProjet == null) return;
        if (string.IsNullOrEmpty(tdb)) return;
        // 3. Recherche du dashboard
        DashboardVM? dashboardTrouveVM = DashboardBaseVMHelper.EnumererArbreVM(_pageDC.SelectedProjet.Dashboards)
                                                      .OfType<DashboardVM>()
                                                      .FirstOrDefault(_ => _.Nom == tdb);
        if (dashboardTrouveVM == null)
        {
            Prompt.ShowMessage(Traduction.rs_TableauDeBordIntrouvableVerifierDroits);
            return;
        }
        // Continues only for Modification or Proprietaire rights. A user with any other right gets
        // a message naming the dashboard.
        if (!dashboardTrouveVM.Droit.GetDroitUtilisateur(_pageDC.SelectedProjet.ObjetBinded.GestionUtilisateurs, _pageDC.UtilisateurLogged)
                                     .IsIn(EnumDroit.Modification, EnumDroit.Proprietaire))
        {
            Prompt.ShowMessage(string.Format(Traduction.rs_PasDroitEditionSurTableauDeBordX, dashboardTrouveVM.Nom));
            return;
        }

        dashboardTrouveVM.IsSelected = true;
        // 4. Appliquer selection parent
        var parent = dashboardTrouveVM.Parent;
        while (parent != null)
        {
            parent.IsOuvert = true;
            parent = parent.Parent;
        }

        // 5. Selection de l'onglet
        OngletVM? ongletVM = null;
        // A tab name that matches no tab stops the command before any block handling.
        if (!string.IsNullOrEmpty(onglet))
        {
            ongletVM = _pageDC.SelectedProjet.ConstructionDashboardVM.GetOnglet(onglet);
            if (ongletVM == null)
            {
                Prompt.ShowMessage(Traduction.rs_OngletTableauDeBordIntrouvable);
                return;
            }
            ongletVM.IsSelected = true;
        }

        // 6. Edition du bloc
        if (string.IsNullOrEmpty(bloc)) return;
        if (dashboardTrouveVM.IsCollaboratifVerrouilled)
        {
            _pageDC.Toasters.AddToaster(Traduction.rs_Avertissement, dashboardTrouveVM.Collaboratif.ToolTipCadenat);
            return;
        }
        if (dashboardTrouveVM.IsImportVerrouilled)
        {
            _pageDC.Toasters.AddToaster(Traduction.rs_Avertissement, string.Format(Traduction.rs_DashBoardXPeutPasEtreModifieCarExtension, dashboardTrouveVM.Nom));
            return;
        }
        if (dashboardTrouveVM.IsVerrouilled)
        {
            _pageDC.Toasters.AddToaster(Traduction.rs_Avertissement, string.Format(Traduction.rs_DashBoardXPeutPasEtreModifierCarVerouilled, dashboardTrouveVM.Nom));
            return;
        }

        BlocVM? blocVM;
        // With a tab chosen, the block is searched within that tab. Without one, the lookup
        // returns both the block and its tab, and that tab is then selected.
        if (ongletVM != null)
        {
            blocVM = _pageDC.SelectedProjet.ConstructionDashboardVM.GetBlocReport(bloc, ongletVM);
        }
        else
        {
            (blocVM, ongletVM) = _pageDC.SelectedProjet.ConstructionDashboardVM.GetBlocReport(bloc);
            if (ongletVM != null)
            {
                ongletVM.IsSelected = true;
            }
        }
        if (blocVM == null)
        {
            _pageDC.Toasters.AddToaster(Traduction.rs_Avertissement, string.Format(Traduction.rs_RapportIntrouvableDansTableauDeBord0, dashboardTrouveVM.Nom));
            return;
        }

        blocVM.IsSelected = true;
        // Runs only after the dashboard, its tab and the block have all been marked selected.
        _pageDC.SelectedProjet.ConstructionDashboardVM.EditerReportOuTexteSinonInsererReportExecute();
    }
}
