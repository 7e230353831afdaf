/*
 * Runs the desktop application's startup and routes its user commands through one shared static
 * gate. LancerApplication runs first. It installs the tray icon and jump list unless an autorun
 * key is present, registers factories and memory caches, builds the project manager, checks or
 * opens the spreadsheet through LancerApp, creates the shared report context in _produitVM and
 * shows the main window or defers to the command-line arguments. The first qualifying activation
 * then runs DemarrageAsync, which registers handling for later launches and replays the arguments.
 * Each gated internal command calls CanStart, records its kind in _produit and puts None back in a
 * finally block, so a second request while one is running only gets a message. Most commands
 * connect to the spreadsheet inside a using block and work on _produitVM, so they are only valid
 * after LancerApp has set it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Shell;
using System.Windows.Threading;
using App.Views;
using AutorisationLicence.RPC.Client;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.Engine.Client.ExportPourOffice;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Processus;
using MyBuilder.RPC.Client;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Annexe;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Win;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Classe.Zoom;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.RPC.Client;
using MyKernel.RPC.Client.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyOffice.FW.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using StartupEventArgs = System.Windows.StartupEventArgs;
using EnumTableur = MyTableur.FW.FW.MyEnum.EnumTableur;

namespace MyBuilder.RUI
{
    public sealed class AppHelper
    {
        /// <summary>
        /// Command-line key read from the resource table. When it is among the arguments, the tray
        /// icon, jump list and splash screen are skipped, and LancerApplication quits right after
        /// the project manager is built.
        /// </summary>
        private static readonly string CLE_ARG_AUTORUN = ResourceStrings.diy(-1113802973);
        /// <summary>
        /// Second command-line key. It also suppresses the tray icon, jump list and splash screen
        /// but does not quit. It is the argument the jump-list task passes when it relaunches the
        /// executable.
        /// </summary>
        private static readonly string CLE_ARG_SAVEAUTORUN = ResourceStrings.diy(-1113802948);

        /// <summary>
        /// Assigned first thing in LancerApplication. App_Activated, LancerApp and
        /// DefinirTacheTaskbar all read it, so they must only run after that assignment.
        /// </summary>
        internal static Application MainApplication;

        /// <summary>
        /// Report context, created once by LancerApp through ReportContext2.CreerContexte. Almost
        /// every command dereferences it without a null check, so those commands assume startup got
        /// past LancerApp.
        /// </summary>
        private static ReportContext2 _produitVM;

        /// <summary>
        /// _ouvertureExcelAvantReport
        /// </summary>
        private bool _ouvertureExcelAvantReport;

        /// <summary>
        /// Startup arguments with blank entries removed, stored by LancerApplication.
        /// DemarrageAsync replays them through CommandLineRunner only when at least one remains.
        /// </summary>
        private string[] _args;

        /// <summary>
        /// Set once by QuitterApplication. It makes a second call to QuitterApplication return at
        /// once and stops App_Activated from doing any work during exit.
        /// </summary>
        private static bool _shutingDown;

        /// <summary>
        /// Project manager built in LancerApplication after the factories are registered. Its
        /// language manager supplies the UI culture, and it is the manager LancerApp loads servers
        /// and sources into.
        /// </summary>
        private MyBuilder.BI.BI.Classe.ManagerProjetBuilder _managerReport;

        /// <summary>
        /// Gate value shared by all commands: None when idle, otherwise the kind of the command in
        /// progress. CanStart reads it, each command writes its own kind after CanStart passes, and
        /// each finally block writes None back.
        /// </summary>
        private static volatile ProduitBuilderVM _produit;

        /// <summary>
        /// Tray icon. It is created only on an interactive launch, and AfficherIconTray and
        /// MasquerIconTray test it for null so they do nothing when it was never created.
        /// </summary>
        private static NotifyIcon _icon;

        /// <summary>
        /// Starts true. App_Activated clears it once its guards pass, and App_Deactivated sets it
        /// again. After the first launch, activation work therefore runs at most once per
        /// deactivate/activate cycle.
        /// </summary>
        private bool _appActived = true;

        /// <summary>
        /// True until the first activation passes its guards. Only that activation continues to
        /// DemarrageAsync, and the flag also changes the argument ChargerElementsTableurAsync
        /// passes to the context refresh.
        /// </summary>
        private bool _premierLancement = true;

        public AppHelper()
        {}

        /// <summary>
        /// Content-rendered handler for the main window, also handed to CommandLineRunner. It
        /// brings the rendered window forward, focuses every other open window, then stops the
        /// splash screen and shows the timing messages.
        /// </summary>
        internal static void MainWindow_ContentRendered(object? sender, EventArgs e)
        {
            // If the sender is not a window, fenetre is null and nothing is activated. The loop
            // below then focuses every window, because no window equals null, and the splash
            // screen still stops.
            Window fenetre = sender as Window;
            fenetre?.Activate();
            if (fenetre != null) FocusHelper.MyFocus(fenetre);

            foreach (Window window in Application.Current.Windows.OfType<Window>())
            {
                if (!Equals(window, fenetre))
                {
                    FocusHelper.MyFocus(window);
                }
            }

            // The splash screen stays up until the first window handled here has drawn its
            // content.
            SplashScreenManager.Arreter();
            ChronometreAutomatique.AfficherMessages();
        }

        /// <summary>
        /// Re-arms App_Activated by setting the flag back, so the next activation refreshes the
        /// spreadsheet elements again.
        /// </summary>
        private void App_Deactivated(object? sender, EventArgs e)
        {
            _appActived = true;
        }

        /// <summary>
        /// Gestion de l'activation de l'application
        /// </summary>
        private async void App_Activated(object? sender, EventArgs e)
        {
            // Guards in order: no work during shutdown; after the first launch, no work unless a
            // deactivation happened since the last run; and no work while FocusHelper reports a
            // focus change in progress.
            if (_shutingDown) return;
            if (!_premierLancement && !_appActived) return;
            if (FocusHelper.IsFocusEnCours()) return;
            // The flag is cleared before any await. Activations raised while this async handler is
            // suspended therefore stop at the second guard and do not run the same work twice.
            _appActived = false;
            // The main window is focused first, then every other open window, the same order
            // MainWindow_ContentRendered uses.
            Window mainWindow = MainApplication.MainWindow;
            if (mainWindow != null) FocusHelper.MyFocus(mainWindow);

            foreach (Window window in Application.Current.Windows.OfType<Window>())
            {
                if (!Equals(window, MainApplication.MainWindow))
                {
                    FocusHelper.MyFocus(window);
                }
            }

            // Spreadsheet zones and sheets are re-read through the dispatcher at normal priority
            // on every activation that passes the guards, before the one-time startup below.
            await MyAppDispatcherHelper.InvoquerAsync<Task>(ChargerElementsTableurAsync, DispatcherPriority.Normal);
            // Clearing the flag before awaiting DemarrageAsync ensures a later activation cannot
            // start the startup sequence a second time.
            if (!_premierLancement) return;
            _premierLancement = false;
            await DemarrageAsync();
        }

        /// <summary>
        /// One-time startup after the first activation: freemium check, optional diagnostics
        /// window, registration for later launches, then replay of the command-line arguments.
        /// </summary>
        private async Task DemarrageAsync()
        {
            // For a freemium editor, a failed access check ends the process through
            // QuitterApplication, which calls Environment.Exit, so nothing after it runs.
            if (Editeur.IsEditeurFreemium && !FreemiumHelper.CheckFreemiumAccess())
            {
                QuitterApplication();
                return;
            }

            if (GalroVik.FW.Diagnostics.Diagnostics.IsActif)
            {
                new FormDiagnostics(new DiagnosticsVM()).Show();
            }

            string nomProduit = EnumProduit.Builder.ToString();
            // Hands the product name and OuvrirExcelEvent to InstanceApplication. OuvrirExcelEvent
            // processes the argument lists passed in by other launches.
            InstanceApplication.GererLancementApplication(nomProduit, OuvrirExcelEvent);
            // With no arguments, LancerApplication has already shown the main window, so there is
            // nothing left to do.
            if (_args.Length == 0) return;

            // With arguments, LancerApplication did not show the main window. The flag recording
            // whether LancerApp opened the spreadsheet is passed along, and
            // MainWindow_ContentRendered is passed so the splash screen stops when the first
            // window renders.
            await CommandLineRunner.ExecuterArgumentsAsync(_args, _ouvertureExcelAvantReport, MainWindow_ContentRendered, true);
        }

        /// <summary>
        /// Traitement des arguments transmis par une autre instance.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="e"></param>
        private static void OuvrirExcelEvent(object? c, EventArgs<List<string>> e)
        {
            // Runs on the dispatcher at Send priority. Arguments that are blank or whitespace are
            // dropped first. If none remain, the main window is brought forward; otherwise they
            // are executed with SetCurrentWindowsForeground as the render callback.
            MyAppDispatcherHelper.Invoquer<Task>(async () =>
            {
                string[] arguments = e.Propriete.Where(arg => !string.IsNullOrWhiteSpace(arg)).ToArray();
                if (arguments.Length == 0)
                {
                    ShowProduit();
                    return;
                }

                await CommandLineRunner.ExecuterArgumentsAsync(arguments, false,
                    GalroVik.RUI.Vue.Fenetres.MyWindow.SetCurrentWindowsForeground, false);
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Decides whether a command may start. For example, with _produit = Zoom, a request for
        /// Delete shows the "wait for the zoom" message and returns false, while a second Zoom
        /// request only brings the windows forward and returns false.
        /// </summary>
        private static bool CanStart(ProduitBuilderVM produit)
        {
            // An idle gate always lets the command through. Callers must then set _produit
            // themselves; this method does not.
            if (_produit == ProduitBuilderVM.None) return true;
            // A repeat of the command already running raises the application's windows instead of
            // showing a message.
            if (_produit == produit)
            {
                ShowProduit();
                return false;
            }

            // Each busy kind has its own waiting message, chosen from the current _produit rather
            // than from the requested command.
            switch (_produit)
            {
                case ProduitBuilderVM.GestUpdate:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinMiseAJour);
                    break;
                case ProduitBuilderVM.Zoom:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinZoom);
                    break;
                case ProduitBuilderVM.Delete:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinDelete);
                    break;
                case ProduitBuilderVM.GestionParLot:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinModifParLot);
                    break;
                case ProduitBuilderVM.ReqAPropos:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinAPropos);
                    break;
                case ProduitBuilderVM.ReqPreferences:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinPreferences);
                    break;
                case ProduitBuilderVM.Deconnexion:
                case ProduitBuilderVM.DeconnexionAvantProcessus:
                    // The two disconnection kinds, used by AfficherProjets and RafraichirProjet,
                    // share one message.
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinDeconnexion);
                    break;
                case ProduitBuilderVM.ReqGestionVisualisation:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinCreationSourceExcel);
                    break;
                case ProduitBuilderVM.UndoRedo:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinUndoRedo);
                    break;
                case ProduitBuilderVM.ReqCroisementDonnees:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinCroisementReport);
                    break;
                case ProduitBuilderVM.ReqConsolidation:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinConsolidationReport);
                    break;
                case ProduitBuilderVM.CopyPowerPoint:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinCopiePowerPoint);
                    break;
                case ProduitBuilderVM.CollerPowerPoint:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinCollagePowerPoint);
                    break;
                case ProduitBuilderVM.MajPowerPoint:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinMajPowerPoint);
                    break;
                case ProduitBuilderVM.CopyWord:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinCopieWord);
                    break;
                case ProduitBuilderVM.CollerWord:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinCollageWord);
                    break;
                case ProduitBuilderVM.MajWord:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinMajWord);
                    break;
                case ProduitBuilderVM.Open:
                    Prompt.ShowInformation(Traduction.rs_VeuillezAttendreFinOpen);
                    break;
                // Every enum value except None has a case, and None already returned true above.
                // This branch is therefore reached only by a value outside the enum.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // All non-idle cases end here, so any busy state refuses the new command.
            return false;
        }

        /// <summary>
        /// Startup sequence. The order matters: factories before the manager, the manager before
        /// LancerApp, and LancerApp before the main window, which needs _produitVM.
        /// </summary>
        public void LancerApplication(Application app, EnumProduit produit, StartupEventArgs e)
        {
            MainApplication = app;
            // With explicit shutdown mode, closing the last window does not end the application.
            // The process ends through QuitterApplication, or through Environment.Exit when
            // startup fails.
            MainApplication.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // Jump list and tray icon are set up only when neither autorun key is present.
            if (!Divers.ArgsContientCle(e.Args, new[] { CLE_ARG_AUTORUN, CLE_ARG_SAVEAUTORUN }))
            {
                DefinirTacheTaskbar(produit);
                CreerIconTray();
                AfficherIconTray();
            }
            // WPF initialisation comes first, followed by the caches for table data, spreadsheet,
            // field values and object lists.
            InitialiseAppHelper.InitialiserWPF(produit, app, e.Args);
            MemoryCacheDonneesTableHelper.Activer();
            MemoryCacheTableurHelper.Activer();
            MemoryCacheValeurChampHelper.Activer();
            MemoryCacheListListObjectHelper.Activer();
            // Preference and project-source factories. The source lambdas read EditeurRUI.Produit
            // each time they build a source, not when they are registered.
            FabriquePreference.Initialiser(() =>
                new PreferenceBuilder());
            FabriqueSourceProjet.Initialiser(s => new MyBuilder.BI.BI.Classe.SourceProjetBuilder(EditeurRUI.Produit, s),
                (s, p) => new MyBuilder.BI.BI.Classe.SourceProjetBuilder(EditeurRUI.Produit, s, p));
            ReportBuilder.InitialiserFabrique();
            InjecteurServiceAutorisationLicence.Initialiser();

            // Built only after the factories above are registered.
            _managerReport = new MyBuilder.BI.BI.Classe.ManagerProjetBuilder(EditeurRUI.Produit, true);
            // Switches the UI translations to the culture of the manager's current language before
            // any window or splash message is shown.
            GalroVik.RUI.Traductions.TraductionManager.ChangerLangue(((ManagerProjetClient)_managerReport).ManagerLangue.LangueEnCours.GetCultureInfo());
            // With the autorun key, the process quits here: after the manager is built, but before
            // the splash screen, the spreadsheet check or any window.
            if (Divers.ArgsContientCle(e.Args, new[] { CLE_ARG_AUTORUN })) QuitterApplication();
            // The splash screen is started without awaiting, and only on an interactive launch.
            if (!Divers.ArgsContientCle(e.Args, new[] { CLE_ARG_AUTORUN, CLE_ARG_SAVEAUTORUN }))
                SplashScreenManager.InitialiserAsync(produit);
            // If LancerApp fails, its error is shown and the process exits with code 0. No main
            // window is created.
            IRetourAvecErreur r = LancerApp(_managerReport);
            if (!r.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(r, string.Empty);
                Environment.Exit(0);
            }

            // The main window is built on the context LancerApp stored in _produitVM.
            MyRibbonWindow navigationWindow1 = new ReportWindow2(_produitVM);
            MainApplication.MainWindow = navigationWindow1;
            WindowManager.CalculProprieteFenetre(navigationWindow1, false);

            // Blank arguments are removed. For example, arguments ["", " "] leave an empty array,
            // which takes the no-argument path.
            _args = e.Args.Where(arg => !string.IsNullOrWhiteSpace(arg)).ToArray();
            // No arguments: the window shows now, and its first render stops the splash screen
            // through MainWindow_ContentRendered.
            if (_args.Length == 0)
            {
                navigationWindow1.ContentRendered += MainWindow_ContentRendered;
                WindowManager.ShowWindow(navigationWindow1, null, true, true);
                return;
            }

            // With arguments, the window is not shown here. App_Activated is called directly,
            // without awaiting, so the first-launch startup runs at once and CommandLineRunner
            // decides what to display.
            App_Activated(null, null);
        }

        /// <summary>
        /// Loads the server list, then the current source instance, updating the splash message
        /// before each step. It stops at the first failure and returns that result.
        /// </summary>
        private static IRetourAvecErreur ChargerServeursEtSourceInstance(MyBuilder.BI.BI.Classe.ManagerProjetBuilder managerReport)
        {
            SplashScreenManager.ChangerMessage(Traduction.rs_ChargementListSource);

            IRetourAvecErreur retourAvecErreur = ((ManagerProjetClient)managerReport).ChargerServeurs();

            if (!retourAvecErreur.IsOperationReussie) return retourAvecErreur;

            SplashScreenManager.ChangerMessage(Traduction.rs_ChargementSourceInstanceEnCours);

            // Loads the current source instance with null and true as its arguments. Its result is
            // returned as-is.
            return managerReport.ChargerSourceInstanceEnCours(null, true);
        }

        /// <summary>
        /// Affichage de la fenêtre À propos
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur AfficherAPropos(EventHandler contentRendered)
        {
            // A busy gate returns success without an error, so callers show nothing beyond the
            // message CanStart already displayed. The same pattern opens every gated command.
            if (!CanStart(ProduitBuilderVM.ReqAPropos)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.ReqAPropos;
                // Connection flags are false, false here, unlike the true, true most commands
                // pass. The connection is disposed when the using block ends, after the window has
                // been handed to WindowManager.
                using (MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> r =
                       MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(
                           MyKernel.RUI.Commun.TableurRUI.TableurPourExecution, EnumFiger.YVisible,
                           false, false))
                {
                    if (!r.TryGetRetour(out var tb))
                    {
                        return r.ToRetourAvecErreur();
                    }
                    // The window is placed at the spreadsheet's central point. The version text is
                    // the spreadsheet label followed by its version formatted with the invariant
                    // culture, so the decimal separator does not depend on the user's locale.
                    System.Drawing.Point p = tb.GetPointCentralDuTableur();
                    AProposDC aproposDc = new AProposDC(null, ((ManagerProjetClient)_produitVM.ManagerReport).ManagerLangue,
                        string.Format(Traduction.rs_VersionX, tb.GetLibelleTableur()) + " " +
                        tb.GetVersionTableur().ToString(CultureInfo.InvariantCulture),
                        true);
                    FormAPropos fapropos = new FormAPropos(aproposDc, p.X, p.Y);
                    if (contentRendered != null)
                        fapropos.ContentRendered += contentRendered;
                    WindowManager.ShowWindow(fapropos, aproposDc, false, true);
                }

                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            finally
            {
                // Runs even when the connection fails at the early return, so a failed attempt
                // never leaves the gate busy.
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Initialisation des fabriques, ouverture du tableur et création du contexte
        /// </summary>
        private IRetourAvecErreur LancerApp(MyBuilder.BI.BI.Classe.ManagerProjetBuilder managerReport)
        {
            // Registers the persistence reader, the project factory for this product and the RPC
            // dependencies. These must be registered before servers or sources are loaded below.
            FabriquePersistanceMySystemClient.Add(EditeurRUI.Produit, PersistanceMySystemClientLecture.InstancierLecture);
            Fabrique<EnumProduit, Projet>.Add(EditeurRUI.Produit, (_) => new ProjetBuilder());
            MyBuilder.RPC.Client.InjecteurDependanceMyBuilderRpc.Initialiser();

            // The configuration view-model factory casts the manager it receives to
            // ManagerProjetBuilder, so only that type can be passed through it.
            FabriqueManagerConfigurationBuilderVM.Initialiser(
                (builderBaseDc, managerProjetBuilderBase, undoRedoManager) =>
                    new ManagerConfigurationBuilderPageVM(builderBaseDc,
                        (MyBuilder.BI.BI.Classe.ManagerProjetBuilder)managerProjetBuilderBase, undoRedoManager));
            SplashScreenManager.ChangerMessage(Traduction.rs_RechercheExcel);
            // Reset on each call. It becomes true only when this method had to open the
            // spreadsheet itself, and DemarrageAsync passes it on to CommandLineRunner.
            _ouvertureExcelAvantReport = false;
            // If the spreadsheet is not open, one attempt is made to open it and it is checked
            // again. If it is still closed, the error is returned and LancerApplication shows it
            // and exits.
            if (!MyTableur.FW.FW.Classe.FabriqueTableur.IsTableurOuvert(
                    MyKernel.RUI.Commun.TableurRUI.TableurPourExecution))
            {
                MyTableur.FW.FW.Classe.FabriqueTableur.OuvrirTableur(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution);
                if (!MyTableur.FW.FW.Classe.FabriqueTableur.IsTableurOuvert(
                        MyKernel.RUI.Commun.TableurRUI.TableurPourExecution))
                {
                    return new MyException.FW.Classe.RetourAvecErreur(false,
                        Traduction.rs_VeuillezOuvrirExcelAvantApplication, null, false, null);
                }

                _ouvertureExcelAvantReport = true;
            }

            // A failure loading servers or the source instance is shown to the user, but startup
            // still continues.
            IRetourAvecErreur r = ChargerServeursEtSourceInstance(managerReport);

            if (!r.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(r, string.Empty);
            }

            bool isFirstInitiatif = false;
            // The context is created only once. If creation fails, that failure is returned before
            // any event handler is attached.
            if (_produitVM == null)
            {
                MyException.FW.Classe.RetourAvecErreur<ReportContext2> r2 =
                    ReportContext2.CreerContexte(managerReport, true);
                if (!r2.IsOperationReussie) return r2;

                _produitVM = r2.Retour;
                isFirstInitiatif = true;
            }

            // Activation handlers and the filter view-model factory are registered only alongside
            // the first context, so a repeated call cannot subscribe twice.
            if (isFirstInitiatif)
            {
                MainApplication.Activated += App_Activated;
                MainApplication.Deactivated += App_Deactivated;
                // The filter factory casts its arguments to Filtre, ManagerProjetClient and
                // ProjetBuilder, so callers must pass those types.
                FabriqueFiltreVM.Initialiser((filtre, manager, undoRedoManager, selecteur, promptSelection,
                    prototypeRegleVmFunc, projet, isSousComposant) =>
                    new FiltreReportVM((Filtre)filtre, (ManagerProjetClient)manager, undoRedoManager, selecteur,
                        promptSelection, prototypeRegleVmFunc, (ProjetBuilder)projet, isSousComposant));
            }

            SplashScreenManager.ChangerMessage(Traduction.rs_LancementInterfacePrincipale);

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Deletes the reports under the current selection. It stops silently if no selected cell
        /// holds a report comment, if the user does not answer Yes, or if ReportExecutionVM refuses
        /// to run.
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur SupprimerReports()
        {
            if (!CanStart(ProduitBuilderVM.Delete)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.Delete;
                // Connects with flags true, true. The connection is disposed after the deletion,
                // when the using block ends.
                using (MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> r = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution, EnumFiger.YVisible, true, true))
                {
                    if (!r.TryGetRetour(out var tb))
                    {
                        return r.ToRetourAvecErreur();
                    }

                    if (!EstZoneAReport(tb))
                    {
                        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                    }

                    // Any answer other than Yes ends the command without an error.
                    if (Prompt.ShowMessage(Traduction.rs_VoulezVousSupprimerReports, EnumCustomDialogIcons.Question,
                            EnumBoutonsDialog.YesNo, null, null, false, false, null, null, null, true) != EnumDialogResult.Yes)
                    {
                        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                    }

                    // Progress reported during the check is written to the splash message; the
                    // progress value is ignored.
                    if (!ReportExecutionVM.PeutExecuter(tb, (ManagerProjetClient)_produitVM.ManagerReport,
                            (message, progression) => SplashScreenManager.ChangerMessage(message)))
                    {
                        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                    }

                    ProcessusBuilder.SupprimerReportsSelectionActives(tb);
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// True when any range in the advanced selection contains at least one cell with a report
        /// comment. An empty selection gives false.
        /// </summary>
        private static bool EstZoneAReport(MyTableur.FW.FW.Classe.TableurBase tb)
        {
            return tb.GetRangeSelectionAvanced().Any(range => EstZoneAReport2(tb, range));
        }

        private static bool EstZoneAReport2(MyTableur.FW.FW.Classe.TableurBase tb,
           MyTableur.FW.FW.Interface.IMyRange r)
        {
            // Each range gets a new comment reader and cancellation source. Any returned comment
            // cell is enough to count the range as a report area.
            CommentaireReader reader = new CommentaireReader();
            return tb.GetCelluleCommentaire(r, reader, new System.Threading.CancellationTokenSource()).Any();
        }

        /// <summary>
        /// Opens the report-update tree window. The view model is loaded before the window is
        /// built, and the report list is evaluated while connected and handed to the window through
        /// a callback.
        /// </summary>
        internal static async Task<MyException.FW.Classe.RetourAvecErreur> ChargerReportsAsync(bool isFiltre, List<string> selection, bool isSelection, EventHandler? contentRendered)
        {
            // Gate for the report-update window: a running command blocks it, and the gate stays
            // set across the await below until the finally block runs.
            if (!CanStart(ProduitBuilderVM.GestUpdate)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.GestUpdate;
                using MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> r = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution, EnumFiger.YVisible, true, true);
                if (!r.TryGetRetour(out var tb))
                {
                    return r.ToRetourAvecErreur();
                }

                // Mise à jour des masques d'affichages.
                MyKernel.RUI.Helper.MasqueAffichageVMHelper.Initialiser(tb.TraductionMasqueGeneral,
                    tb.SeparateurDecimal, tb.SeparateurMillier);

                // The view model receives the spreadsheet, the builder manager, the filter flag
                // and the context. Its initialisation finishes before the window is created.
                ReportUpdateVM vm = new ReportUpdateVM(tb, _produitVM.GetManagerProjetBuilder(), isFiltre, _produitVM, true);
                await vm.Initialiser(null);

                // GetReportLists runs while the connection is still open. The window shows
                // non-modally after the using block has disposed the connection.
                var reportLists = GetReportLists(tb, selection, isSelection);
                // The window's callback always returns the same precomputed result; calling it
                // does not read the spreadsheet again.
                Window w = new TreeSelectionWindow2(vm, () => reportLists);
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();

                // Subscribing a null handler leaves the event unchanged, so a null contentRendered
                // is allowed here.
                w.ContentRendered += contentRendered;
                WindowManager.ShowWindow(w, vm, false, true);
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Returns report ranges plus a flag. A custom selection gives every workbook report kept
        /// by its cached comment data, with true. Named ranges give the workbook reports equal to
        /// one of them, with true. Otherwise the reports under the current selection are returned
        /// with true, or, if there are none, the workbook-wide list with false.
        /// </summary>
        private static MyException.FW.Classe.RetourAvecErreur<Tuple<bool,
            List<MyTableur.FW.FW.Interface.IMyRange>>>
            GetReportLists(MyTableur.FW.FW.Classe.TableurBase tb, List<string> selection, bool isSelection)
        {
            List<MyTableur.FW.FW.Interface.IMyRange> reports = new List<MyTableur.FW.FW.Interface.IMyRange>();
            if (isSelection)
            {
                // Traitement Sélection personalisée.
                MyException.FW.Classe.RetourAvecListErreur<List<MyTableur.FW.FW.Interface.IMyRange>> r =
                    ProcessusReporting.GetReportsClasseur(tb, (item) => item.GetCommentaireDonneesCache(), null, null);

                if (!r.IsOperationReussie)
                {
                    return r.ToRetour<Tuple<bool, List<MyTableur.FW.FW.Interface.IMyRange>>>();
                }

                return Tuple.Create(true, r.Retour);
            }

            if (selection.Count > 0)
            {
                // Names that GetRange cannot resolve are dropped without an error. If none
                // resolve, the predicate matches nothing and an empty list is returned with true.
                List<IMyRange> rangesSelection = selection.Select(nom => tb.GetRange(nom))
                    .Where(range => range != null).ToList();
                MyException.FW.Classe.RetourAvecListErreur<List<IMyRange>> r =
                    ProcessusReporting.GetReportsClasseur(tb,
                        (item) => (MyException.FW.Classe.RetourAvecErreur<bool>)rangesSelection.Any(range => range.Equals(item)),
                        null, null);
                if (!r.IsOperationReussie)
                {
                    return r.ToRetour<Tuple<bool, List<MyTableur.FW.FW.Interface.IMyRange>>>();
                }

                // Reports stays empty before this line, so the result holds exactly the matched
                // ranges.
                reports.AddRange(r.Retour);
                return Tuple.Create(true, reports);
            }
            else
            {
                // Traitement sélection standard.
                List<IMyRange> ranges = tb.GetRangeSelectionAvanced();
                // One reader is shared across the selected ranges and the workbook fallback, so it
                // accumulates the read errors of both.
                CommentaireReader reader = new CommentaireReader();

                foreach (IMyRange r in ranges)
                {
                    // Each selected range expands to the report areas it touches, and every cell
                    // of those areas is added. For example, two reports of three cells each give
                    // six ranges and the flag true.
                    var r2 = tb.GetReportRange(r, reader);
                    reports.AddRange(r2.SelectMany(c => c.Cellules));
                }

                // Only an empty result falls through to the workbook scan.
                if (reports.Count != 0)
                    return Tuple.Create(true, reports);

                MyException.FW.Classe.RetourAvecListErreur<System.Collections.Generic.List<IMyRange>>
                    r3 =
                        ProcessusReporting.GetReportsClasseur(tb,
                            (item) => item.GetCommentaireDonneesCache(), null, reader);

                if (!r3.IsOperationReussie)
                {
                    return r3.ToRetour<Tuple<bool, List<MyTableur.FW.FW.Interface.IMyRange>>>();
                }

                // Comment read errors gathered by the shared reader are shown to the user, but the
                // list is still returned.
                if (!reader.GetAggregatedError().IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(reader.GetAggregatedError(), string.Empty);
                }

                reports.AddRange(r3.Retour);
                // False marks that the list came from the workbook-wide fallback, not from the
                // user's selection.
                return Tuple.Create(false, reports);
            }
        }

        /// <summary>
        /// Opens a zoom on the report under the active cell. It loads the report from the cell
        /// comment, checks rights, authentication and extension licences for each report and
        /// sub-report, then runs a master-detail zoom or shows a zoom window.
        /// </summary>
        internal static async Task<IRetourAvecErreur> ZoomerAsync(EventHandler? contentRendered)
        {
            if (!CanStart(ProduitBuilderVM.Zoom)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.Zoom;
                using MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> r = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution, EnumFiger.YVisible, true, true);
                if (!r.TryGetRetour(out var tb))
                {
                    return r.ToRetourAvecErreur();
                }
                // Mise à jour des masques d'affichages.
                MyKernel.RUI.Helper.MasqueAffichageVMHelper.Initialiser(tb.TraductionMasqueGeneral,
                    tb.SeparateurDecimal, tb.SeparateurMillier);

                CommentaireReader reader = new CommentaireReader();

                // The active cell must carry a report comment. If it does not, an error is
                // returned.
                IMyRange? anc = tb.GetCelluleCommentaireEC(reader, new System.Threading.CancellationTokenSource());
                if (anc == null)
                {
                    return new MyException.FW.Classe.RetourAvecErreur(false, Traduction.rs_CelluleActiveNonReport, null, false, null);
                }

                string? commentaireImporte = anc.Commentaire;
                // A report cell with an empty comment ends the zoom without an error.
                if (string.IsNullOrEmpty(commentaireImporte))
                {
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }

                MyException.FW.Classe.RetourAvecErreur<MyBuilder.BI.BI.Classe.ReportExecutableBase> retourchargementReport =
                    ChargementReportHelper.ChargerReportDepuisCommentaire(commentaireImporte, _produitVM.ManagerReport, _produitVM);

                // Retour is tested before the success flag. A failed load that produced no report
                // ends silently, while a failed load that did produce a report returns its error.
                if (retourchargementReport.Retour == null)
                {
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }

                if (!retourchargementReport.IsOperationReussie)
                {
                    return retourchargementReport;
                }

                // The loaded report is cast to ReportBuilder, which the rest of the method depends
                // on.
                MyBuilder.BI.BI.Classe.ReportBuilder report2 = (MyBuilder.BI.BI.Classe.ReportBuilder)retourchargementReport.Retour;

                // Waterfall reports cannot be zoomed.
                if (report2.TypeReport == EnumTypeReport.Waterfall)
                {
                    return new MyException.FW.Classe.RetourAvecErreur(false, Traduction.rs_ZoomWaterfallIndisponible, null, false, null);
                }

                // Vérification droit utilisateurs.
                foreach (MyBuilder.BI.BI.Classe.ReportExecutableBase report in report2.GetReportEtSousReports())
                {
                    // Sources that are not IsMySystem are skipped, and so are sources that are not
                    // SourceReportProjetBuilder. Such sources bypass every check below, including
                    // the licence check.
                    SourceReportBase source = report.Source;
                    if (!source.IsMySystem) continue;
                    if (!(source is SourceReportProjetBuilder sourceReportProjet)) continue;
                    // Usage rights are checked only when a user is logged on the source. A user
                    // without Builder rights ends the zoom with a message naming that user.
                    if (sourceReportProjet.SourceProjet.UtilisateurLogged != null &&
                        !((SourceProjetBase)sourceReportProjet.SourceProjet).GetProjet().GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.Builder, sourceReportProjet.SourceProjet.UtilisateurLogged))
                    {
                        return new MyException.FW.Classe.RetourAvecErreur(false,
                            string.Format(
                                Traduction.rs_LUtilisateurXNaPasLesDroitsVisualisationDeRapport,
                                sourceReportProjet.SourceProjet.UtilisateurLogged.NomUtilisateur), string.Empty, false, null);
                    }

                    SourceProjetClientVM? r1 = _produitVM.ManagerConfigurationBuilderVM.AllSources
                        .FirstOrDefault(s => s.ObjetBinded == sourceReportProjet.SourceProjet) as SourceProjetClientVM;
                    // Only sources present in the configured source list are authenticated again.
                    if (r1 != null)
                    {
                        // Authentication is run again for the matching configured source, whose
                        // view model takes the server's callbacks. If the user refuses it, the zoom
                        // is dropped quietly.
                        if (ProcessusAuthentification.ProcederAuthentification(r1.ObjetBinded,
                                (ManagerProjetClient)_produitVM.ManagerReport,
                                false,
                                (sourceProjet, projet) => r1 as SourceProjetBuilderVM,
                                true, null, string.Empty).Resultat ==
                            EnumRetour.NonValider)
                        {
                            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                        }
                    }

                    // Vérification licences extensions.
                    Modele modele = report.Modele as Modele;

                    // Only models whose extension has a commercial licence go through the
                    // extension checks. A missing model or a non-commercial one moves on to the
                    // next report.
                    if (modele == null || !modele.InfoExtension.IsLicenceCommerciale) continue;
                    // Extensions are fetched by the source name. A failed fetch, or no valid
                    // extension for the model, ends the zoom with that error.
                    MyException.FW.Classe.RetourAvecErreur<List<ExtensionDTO>> r2 =
                        ((PersistanceProjetBase)sourceReportProjet.SourceProjet.PersistanceProjet).GetAuthentification().GetExtensions(source.Nom);

                    if (!r2.IsOperationReussie)
                    {
                        return r2.ToRetourAvecErreur();
                    }

                    MyException.FW.Classe.RetourAvecErreur<ExtensionDTO> r3 =
                        LicenceCommercialeHelper.HasExtensionValide(modele, r2.Retour);

                    if (!r3.TryGetRetour(out var ext))
                    {
                        return r3.ToRetourAvecErreur();
                    }

                    // Copies the inside flag, key and editor name of the matched extension into
                    // the model before the licence check below reads it.
                    modele.InfoExtension.SetProprietesInside(ext.IsInside, ext.CleEditeurInside,
                        ext.NomEditeurInside);
                    // When a licence is logged, it must allow displaying this model. The refusal
                    // message includes the extension name only when the model has one.
                    if (sourceReportProjet.SourceProjet.LicenceLogged != null &&
                        !sourceReportProjet.SourceProjet.LicenceLogged.IsAutoriserAfficherElement(modele)
                       )
                    {
                        string m;
                        if (string.IsNullOrEmpty(modele.InfoExtension.NomExtension))
                            m = string.Format(
                                Traduction.rs_VotreLicenceNePermetPasAccesModeleX,
                                modele.NomComplet);
                        else
                            m = string.Format(
                                Traduction.rs_VotreLicenceNePermetPasAccesModeleXDeLExtensionY,
                                modele.NomComplet, modele.InfoExtension.NomExtension);
                        return new MyException.FW.Classe.RetourAvecErreur(false, m, null, false, null);
                    }
                }

                // A basic selection is required as the zoom anchor, in addition to the report cell
                // found above.
                IMyRange ancre = tb.GetRangeSelectionBasique();
                if (ancre == null)
                {
                    return new MyException.FW.Classe.RetourAvecErreur(false, Traduction.rs_ZoomSelectionInsuffisante, null, false, null);
                }

                // Master reports go through MasterDetailZoomBuilder and return without a FormZoom
                // window.
                if (report2.ProprieteGenerale.IsMaitre)
                {
                    MasterDetailZoomBuilder zoom = new MasterDetailZoomBuilder(tb, anc, ancre, _produitVM.GetManagerProjetBuilder(), _produitVM, false);
                    await zoom.ExecuterZoomAsync();

                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }

                using ExecutionZoomBase exeZoom =
                    report2.Source.GetExecutionZoom(retourchargementReport.Retour.Modele);

                // The zoom execution is created from the source for the loaded model and is
                // disposed when the method ends, after the window is handed over.
                ReportZoomVM zoom2 = new ReportZoomVM(tb, anc, ancre,
                    _produitVM.ManagerReport, report2, exeZoom);
                await zoom2.GenererRecuperateur();
                // A missing or failed result ends the command without returning an error.
                if (zoom2.Result == null || !zoom2.Result.IsOperationReussie)
                {
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }

                FormZoom fz = new FormZoom(zoom2, Traduction.rs_Zoom);

                if (contentRendered != null)
                    fz.ContentRendered += contentRendered;
                WindowManager.ShowWindow(fz, zoom2, false, true);

                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Updates the linked reports in the presentation through MajPourOffice. When
        /// isFermerTableur is set, the spreadsheet is then closed and the process exits, so the
        /// update result is only returned when the flag is false.
        /// </summary>
        internal static async Task<IRetourAvecErreur> MiseAJourPowerPointAsync(bool isAvecSelection, EventHandler contentRendered, bool isFermerTableur)
        {
            if (!CanStart(ProduitBuilderVM.MajPowerPoint)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.MajPowerPoint;
                // The context's linked-report update is passed in as the update step. The gate
                // stays set across the await.
                IRetourAvecErreur retour = await MajPourOffice.MiseAJourPowerPoint(isAvecSelection, contentRendered, _produitVM.MettreAJourReportsLies);

                if (isFermerTableur)
                {
                    // Each pass connects, closes the spreadsheet without the option set, and waits
                    // 100 ms. The loop repeats until the spreadsheet is reported closed. A failed
                    // connection returns its error before any exit.
                    while (MyTableur.FW.FW.Classe.FabriqueTableur.IsTableurOuvert(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution))
                    {
                        using MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> r = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution, EnumFiger.YVisible, true, true);
                        if (!r.IsOperationReussie)
                        {
                            return r.ToRetourAvecErreur();
                        }

                        r.Retour.Fermer(false);
                        Thread.Sleep(100);
                    }

                    // Environment.Exit does not return, so nothing after this call runs.
                    QuitterApplication();
                }

                return retour;
            }
            finally
            {
                // The finally block always clears the cursor override, whatever MajPourOffice set,
                // then resets the gate.
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Same sequence as MiseAJourPowerPointAsync, with the document update from MajPourOffice
        /// and its own gate kind.
        /// </summary>
        internal static async Task<IRetourAvecErreur> MiseAJourWordAsync(bool isAvecSelection, EventHandler contentRendered, bool isFermerTableur)
        {
            if (!CanStart(ProduitBuilderVM.MajWord)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.MajWord;
                IRetourAvecErreur retour = await MajPourOffice.MiseAJourWord(isAvecSelection, contentRendered, _produitVM.MettreAJourReportsLies);
                if (isFermerTableur)
                {
                    while (MyTableur.FW.FW.Classe.FabriqueTableur.IsTableurOuvert(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution))
                    {
                        using MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> r = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution, EnumFiger.YVisible, true, true);
                        if (!r.IsOperationReussie)
                        {
                            return r.ToRetourAvecErreur();
                        }
                        r.Retour.Fermer(false);
                        Thread.Sleep(100);
                    }
                    QuitterApplication();
                }
                return retour;
            }
            finally
            {
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Lists the reports found in the active presentation window. A connection failure is shown
        /// directly and success is returned; an empty result returns an error naming the product.
        /// </summary>
        internal static IRetourAvecErreur ExporterPresentationPpt()
        {
            IReadOnlyList<IGrouping<string, ShapeBase>> reports;
            string nomPresentation;
            using (MyException.FW.Classe.RetourAvecErreurDisposable<TableurExportBase> r = TableurPpt.SeConnecter())
            {
                if (!r.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(r, string.Empty);
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }

                TableurPpt ppt = (TableurPpt)r.Retour;
                // The active window name is read while connected. It becomes the list window's
                // title data.
                nomPresentation = ppt.GetNomActiveWindow().Retour;
                MyException.FW.Classe.RetourAvecErreur<IEnumerable<IGrouping<string, ShapeBase>>> r2 = ppt.GetReports(true);
                if (!r2.IsOperationReussie)
                {
                    return r2;
                }

                // The report groups are taken before the using block ends. The window is shown
                // only after the connection is released.
                reports = r2.Retour.ToReadOnlyList();
            }

            if (reports.Count == 0)
            {
                return new MyException.FW.Classe.RetourAvecErreur(false,
                    string.Format(Traduction.rs_VotrePresentationContientAucunElementGeneredParX,
                        Editeur.GetNomProduit(EnumProduit.Builder, true, EnumGamme.Standard)), null, false, null);
            }

            ListVM vm = new ListVM(reports, nomPresentation);
            WindowManager.ShowWindow(new DetailWindow(vm), vm, true, true);
            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Lists the reports found in the document. It follows the presentation flow above, without
        /// a window name and with DataWindow2 as the view.
        /// </summary>
        internal static IRetourAvecErreur ExporterPresentationWord()
        {
            IReadOnlyList<IGrouping<string, ShapeBase>> reports;
            using (MyException.FW.Classe.RetourAvecErreurDisposable<TableurExportBase> r = TableurWord.SeConnecter())
            {
                if (!r.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(r, string.Empty);
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }

                MyException.FW.Classe.RetourAvecErreur<IEnumerable<IGrouping<string, ShapeBase>>> r2 = ((TableurWord)r.Retour).GetReports(true);
                if (!r2.IsOperationReussie)
                {
                    return r2;
                }

                reports = r2.Retour.ToReadOnlyList();
            }

            if (reports.Any())
            {
                WordShapesVM vm = new WordShapesVM(reports);
                WindowManager.ShowWindow(new DataWindow2(vm), vm, true, true);
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }

            return new MyException.FW.Classe.RetourAvecErreur(false,
                string.Format(Traduction.rs_VotrePresentationContientAucunElementGeneredParX,
                    Editeur.GetNomProduit(EnumProduit.Builder, true, EnumGamme.Standard)), null, false, null);
        }

        /// <summary>
        /// Reads the tag of the selected presentation shape and, if it parses as a link, shows the
        /// source path, sheet and range. The file at the parsed path is started when the dialog
        /// returns Cancel.
        /// </summary>
        internal static IRetourAvecErreur OuvrirLienSelectionne()
        {
            string tag;
            using (MyException.FW.Classe.RetourAvecErreurDisposable<TableurExportBase> r = TableurPpt.SeConnecter())
            {
                TableurPpt ppt = (TableurPpt)r.Retour;
                if (!r.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(r, string.Empty);
                }

                try
                {
                    // Any exception while reading the tag is treated as nothing being selected.
                    tag = ppt.GetTagSelectedShape();
                }
                catch (Exception)
                {
                    return new MyException.FW.Classe.RetourAvecErreur(false, Traduction.rs_AucunElementSelected, null, false, null);
                }
            }

            // A shape without a tag was not produced by this product, which gives the
            // incompatibility message.
            if (string.IsNullOrEmpty(tag))
            {
                return new MyException.FW.Classe.RetourAvecErreur(false,
                    string.Format(Traduction.rs_EltSelectedIncompatibleAvec0, Editeur.Solution), null, false, null);
            }

            // A tag that does not parse as a link returns success without showing a dialog.
            if (TableurExportBase.ParserLien(tag, out string chemin, out string feuille, out string plage, out _, out _) &&
                Prompt.ShowMessage(string.Format(Traduction.rs_ImageExportedDepuis, chemin, feuille, plage),
                    EnumCustomDialogIcons.Information, EnumBoutonsDialog.OkCancel, null, null, false, false, null,
                    Traduction.rs_OuvrirLeFichier, null, false) == EnumDialogResult.Cancel)
            {
                ProcessHelper.Start(chemin, string.Empty, false, false, false);
            }

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Reads the links in the document selection and handles only the first one that parses.
        /// For example, with links ["a", "b"] where only "b" parses, "b" is shown and the method
        /// returns.
        /// </summary>
        internal static IRetourAvecErreur OuvrirLienWordSelection()
        {
            List<string> liens;
            using (MyException.FW.Classe.RetourAvecErreurDisposable<TableurExportBase> r = TableurWord.SeConnecter())
            {
                if (!r.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(r, string.Empty);
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }

                MyException.FW.Classe.RetourAvecErreur<List<string>> r2 = ((TableurWord)r.Retour).GetLiensClasseurSelection();
                if (!r2.IsOperationReussie)
                {
                    return r2;
                }

                liens = r2.Retour;
            }

            foreach (string lien in liens)
            {
                if (TableurExportBase.ParserLien(lien, out string chemin, out string feuille, out string plage, out _, out _))
                {
                    if (Prompt.ShowMessage(string.Format(Traduction.rs_ImageExportedDepuis, chemin, feuille, plage),
                            EnumCustomDialogIcons.Information, EnumBoutonsDialog.OkCancel, null, null, false, false, null,
                            Traduction.rs_OuvrirLeFichier, null, false) == EnumDialogResult.Cancel)
                    {
                        ProcessHelper.Start(chemin, string.Empty, false, false, false);
                    }

                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }
            }

            // No parseable link in the selection, including an empty list, gives the
            // incompatibility error.
            return new MyException.FW.Classe.RetourAvecErreur(false,
                string.Format(Traduction.rs_EltSelectedIncompatibleAvec0, Editeur.Solution), null, false, null);
        }

        /// <summary>
        /// Copies the current report for the document. A wait cursor stays on during the copy, and
        /// the finally block clears it and resets the gate.
        /// </summary>
        internal static IRetourAvecErreur CopierPourWord()
        {
            if (!CanStart(ProduitBuilderVM.CopyWord)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.CopyWord;
                GalroVik.RUI.Helper.WindowHelper.SetCursorWait();
                return CopierCollerPourOffice.CopierPourWord((IManagerReport)_produitVM.ManagerReport);
            }
            finally
            {
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Presentation counterpart of CopierPourWord, with its own gate kind.
        /// </summary>
        internal static IRetourAvecErreur CopierPourPowerPoint()
        {
            if (!CanStart(ProduitBuilderVM.CopyPowerPoint)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.CopyPowerPoint;
                GalroVik.RUI.Helper.WindowHelper.SetCursorWait();
                return CopierCollerPourOffice.CopierPourPowerPoint((IManagerReport)_produitVM.ManagerReport);
            }
            finally
            {
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Pastes into the presentation, passing remplir through. No wait cursor is set here, but
        /// the override is still cleared in the finally block.
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur CollerPourPowerPoint(bool remplir)
        {
            if (!CanStart(ProduitBuilderVM.CollerPowerPoint)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.CollerPowerPoint;
                return CopierCollerPourOffice.CollerPourPowerPoint(remplir);
            }
            finally
            {
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Pastes into the document, with the same gate and cursor handling as
        /// CollerPourPowerPoint.
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur CollerPourWord()
        {
            if (!CanStart(ProduitBuilderVM.CollerWord)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.CollerWord;
                return CopierCollerPourOffice.CollerPourWord();
            }
            finally
            {
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Gestion de la configuration
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur GererConfigurationBuilder(EventHandler contentRendered)
        {
            if (!CanStart(ProduitBuilderVM.ReqGestionVisualisation)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.ReqGestionVisualisation;
                // If the context has no builder configuration view model, nothing is added and
                // success is still returned.
                _produitVM.ManagerConfigurationBuilderVM?.AjouterSourceDepuisSelectionTableur(contentRendered);
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Returns the context to its sources, using the Deconnexion gate kind.
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur AfficherProjets(EventHandler? contentRendered)
        {
            if (!CanStart(ProduitBuilderVM.Deconnexion)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.Deconnexion;
                _produitVM.RetournerAuxSources(contentRendered);
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Closes the context's popup and clears its history, using the DeconnexionAvantProcessus
        /// gate kind. Both disconnection kinds share one busy message in CanStart.
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur RafraichirProjet()
        {
            if (!CanStart(ProduitBuilderVM.DeconnexionAvantProcessus)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.DeconnexionAvantProcessus;
                _produitVM.FermerPopupEtViderHistorique();
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Opens the undo or redo restore window for the current workbook. Undo needs the initial
        /// copy file and redo needs the final copy file. Unlike most commands, exceptions are
        /// logged and returned as an error.
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur RestaurerUndoRedo(bool isUndo, EventHandler? contentRendered)
        {
            if (!CanStart(ProduitBuilderVM.UndoRedo)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.UndoRedo;
                // Connects to EnumTableur.Excel directly rather than to
                // TableurRUI.TableurPourExecution.
                using (MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> r = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.YVisible, true, true))
                {
                    if (!r.TryGetRetour(out var tb))
                    {
                        return r.ToRetourAvecErreur();
                    }

                    string cheminClasseur = tb.CheminClasseur;
                    // Copy file paths come from the workbook path through UndoRedoFilePath. Only
                    // the copy matching the requested direction is checked.
                    if ((isUndo && !MyFile.Data.Helper.FileHelper.IsFichierExiste(UndoRedoFilePath.GetCopyInitial(cheminClasseur))) ||
                        (!isUndo && !MyFile.Data.Helper.FileHelper.IsFichierExiste(UndoRedoFilePath.GetCopyFinal(cheminClasseur))))
                    {
                        // Toolbar icons are refreshed before the missing-copy error is returned.
                        tb.MettreAJourIconeBarreOutil();
                        return new MyException.FW.Classe.RetourAvecErreur(false, ResourceStrings.diy(-1113802913), null, false, null);
                    }

                    SaveCopyForm w = new SaveCopyForm(isUndo, tb);
                    if (contentRendered != null)
                        w.ContentRendered += contentRendered;
                    WindowManager.ShowWindow(w, null, true, true);
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception ex)
            {
                // The exception is written to the journal, then wrapped in the returned result.
                Journal.EcrireException(ex, null);
                return new MyException.FW.Classe.RetourAvecErreur(ex, true, null);
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Ouverture des préférences
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur OuvrirPreferences(EventHandler contentRendered)
        {
            // Opens the preferences window. When ShowWindow returns true, display masks are
            // resynchronised, applied to the spreadsheet when custom ones exist, and reassigned to
            // the fields of the current report view.
            if (!CanStart(ProduitBuilderVM.ReqPreferences)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.ReqPreferences;

                string masqueGeneral;
                string sepDecimal;
                string sepMill;
                // Mask and separator settings are copied out, so this connection is released
                // before the window opens.
                using (MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> r = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution, EnumFiger.YVisible, false, true))
                {
                    if (!r.TryGetRetour(out var tb))
                    {
                        return r.ToRetourAvecErreur();
                    }
                    masqueGeneral = tb.TraductionMasqueGeneral;
                    sepDecimal = tb.SeparateurDecimal;
                    sepMill = tb.SeparateurMillier;
                }

                MyBuilder.BI.MyPreference.Classe.PreferenceBuilder dm =
                    (MyBuilder.BI.MyPreference.Classe.PreferenceBuilder)((ManagerProjetClient)_produitVM.ManagerReport).Preference;

                // Mise à jour des masques d'affichages.
                MyKernel.RUI.Helper.MasqueAffichageVMHelper.Initialiser(masqueGeneral, sepDecimal, sepMill);

                ReportPreferencesVM pr = new ReportPreferencesVM(dm, _produitVM);

                TabbedSettingsWindow w1 = new TabbedSettingsWindow(pr);

                if (contentRendered != null)
                    w1.ContentRendered += contentRendered;
                // Everything inside this block runs only when ShowWindow returns true.
                if (WindowManager.ShowWindow(w1, pr, true, true))
                {
                    // Ajour des propriétés dans la liste des propriétés chargées.
                    CollectionProprieteChamp.ResynchroniserMasquesAffichagePersonnalised(dm.MasquesAffichage);

                    // The spreadsheet is write-locked only when some custom mask is of the custom
                    // category, whose display the spreadsheet translates.
                    if (CollectionProprieteChamp.MasquesAffichagePersonnalised.Any(
                            m => m.TypeMasqueEnum == MyKernel.RUI.VueModele.MyEnum.EnumMasqueCategorie.Personnalised))
                    {
                        using MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> r1 = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(MyKernel.RUI.Commun.TableurRUI.TableurPourExecution, EnumFiger.XEcritureSeule,
                            true, false);
                        if (!r1.IsOperationReussie)
                        {
                            // A failed write-lock throws instead of returning a result. The
                            // finally block below still resets the gate.
                            throw new InterneException("Impossible de verrouiller le tableur");
                        }

                        MyException.FW.Classe.RetourAvecListErreur r2 =
                            CollectionProprieteChamp.AffecterMasqueAffichagePersonnalised(r1.Retour);
                        // Errors applying the custom masks are shown to the user but do not change
                        // the success result.
                        if (!r2.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(r2, string.Empty);
                        }
                    }

                    // Resynchronisation toute les variables ordres et regles d'affichages.

                    if (_produitVM.ReportVM.EtatVisualisationBuilder.IsIn(
                            EnumEtatVisualisationBuilder.VueChamp,
                            EnumEtatVisualisationBuilder.VueReportFinal))
                    {
                        // Masks are reassigned across the fourteen field lists, only when the view
                        // is the field view or the final report view.
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsIndicateurs);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsIndicateursGraphiques);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsIndicateursGraphiquesSecondaires);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsIndicateursChoroplethe);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsIndicateursMarqueur);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsIndicateursInfobulle);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsLignes);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsColonnes);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsListing);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsCellules);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsInvite);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsListeDeroulante);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsRuptures);
                        AffecterMasqueAffichagePersonnaliser(_produitVM.ReportVM.ListeChampsSegments);
                    }
                }

                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Methode de réaffectation des masques.
        /// </summary>
        private static void AffecterMasqueAffichagePersonnaliser(IEnumerable<ChampReportVM> champReports)
        {
            // Each field's mask is recomputed from the mask of its bound Champ and its type
            // converted to BI. ObjetBinded is cast to Champ, so every item must be bound to one.
            foreach (ChampReportVM crm in champReports)
            {
                crm.Masque = ConversionMasqueAffichageHelper.RetrouverMasqueSiPersonnalised(((Champ)crm.ObjetBinded).Masque,
                    TypeComposeChampVMHelper.ConvertTypeToBI(crm.Type));
            }
        }

        /// <summary>
        /// Opens the batch report management window on the current context.
        /// </summary>
        internal static IRetourAvecErreur OuvrirGestionRapports(EventHandler? contentRendered)
        {
            if (!CanStart(ProduitBuilderVM.GestionParLot)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.GestionParLot;
                ReportsFilterVM vm = new ReportsFilterVM(_produitVM);
                FilterWindow w = new FilterWindow(vm);

                if (contentRendered != null)
                    w.ContentRendered += contentRendered;
                WindowManager.ShowWindow(w, vm, false, true);
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Both report runs share CroiserOuConsolider and differ only by its flag (false here, true for secondary).
        /// Each holds its own gate value.
        /// </summary>
        internal static IRetourAvecErreur ExecuterRapportsPrincipaux()
        {
            // Runs primary reports with flag false. Its gate kind differs from the secondary run,
            // so each shows its own busy message.
            if (!CanStart(ProduitBuilderVM.ReqCroisementDonnees)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.ReqCroisementDonnees;
                return _produitVM.CroiserOuConsolider(false);
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        internal static IRetourAvecErreur ExecuterRapportsSecondaires()
        {
            if (!CanStart(ProduitBuilderVM.ReqConsolidation)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.ReqConsolidation;
                return _produitVM.CroiserOuConsolider(true);
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Opens a project by name through the context, then updates the splash message, raises the
        /// windows and stops the splash screen. Open is the gate kind shared by the three opening
        /// commands.
        /// </summary>
        internal static async Task<MyException.FW.Classe.RetourAvecErreur> OuvrirProjetAsync(string nomProjet)
        {
            if (!CanStart(ProduitBuilderVM.Open)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.Open;
                await _produitVM.OuvrirProjet(nomProjet);
                // The splash text is the project name placed between two resource strings.
                SplashScreenManager.ChangerMessage(ResourceStrings.diy(-1113803006) + nomProjet + ResourceStrings.diy(-1113802989));
                ShowProduit();
                SplashScreenManager.Arreter();
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            finally
            {
                _produit = ProduitBuilderVM.None;
            }
        }

        /// <summary>
        /// Selects a server project without showing a window, fetches a report comment by its key
        /// from that project's comment cache, and displays the report it describes. The wait cursor
        /// and loading flag are set here and cleared in the finally block.
        /// </summary>
        internal static async Task<MyException.FW.Classe.RetourAvecErreur> MettreAJourCommentaireAsync(string serveur, int idCompte, string login, string identifiantProjet, string cleCommentaire)
        {
            if (!CanStart(ProduitBuilderVM.Open)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.Open;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                _produitVM.ManagerConfigurationBuilderVM.IsChargementEnCours = true;
                MyException.FW.Classe.RetourAvecErreur r = await SelectionnerSourceAsync(serveur, idCompte, login, identifiantProjet, false);
                if (!r.IsOperationReussie)
                {
                    return r;
                }

                // No selected project after a successful selection ends the command without an
                // error.
                if (_produitVM.ManagerConfigurationVM.SelectedSourceProjet == null)
                {
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }

                ConfigurationServeur configuration = _produitVM.ManagerConfigurationVM.SelectedSourceProjet.ObjetBinded.Configuration;
                // The cache is built from the selected project's server configuration and disposed
                // asynchronously when the block ends.
                await using (ICommentaireReportCache cache = FabriqueCommentaireReportCacheSimple.Fabriquer(configuration))
                {
                    MyException.FW.Classe.RetourAvecErreur<string> r2 = await cache.GetCommentaireAsync(cleCommentaire, CancellationToken.None);
                    if (!r2.TryGetRetour(out string commentaire))
                    {
                        return r2.ToRetourAvecErreur();
                    }

                    // The single entry maps identifiantProjet to the selected project, which the
                    // report display receives as its available source.
                    Dictionary<string, SourceBase> sources = new Dictionary<string, SourceBase>
                    {
                        [identifiantProjet] = _produitVM.ManagerConfigurationVM.SelectedSourceProjet.ObjetBinded
                    };
                    await _produitVM.AfficherReportDepuisCommentaire(false, commentaire, sources);
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                _produit = ProduitBuilderVM.None;
                _produitVM.ManagerConfigurationBuilderVM.IsChargementEnCours = false;
            }
        }

        /// <summary>
        /// Selects a server project and optionally shows the context window, with the same cursor,
        /// loading-flag and gate handling as MettreAJourCommentaireAsync.
        /// </summary>
        internal static async Task<MyException.FW.Classe.RetourAvecErreur> ExecuterOuvertureAsync(string serveur, int idCompte, string login, string identifiantProjet, bool afficherFenetre)
        {
            if (!CanStart(ProduitBuilderVM.Open)) return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            try
            {
                _produit = ProduitBuilderVM.Open;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                _produitVM.ManagerConfigurationBuilderVM.IsChargementEnCours = true;
                return await SelectionnerSourceAsync(serveur, idCompte, login, identifiantProjet, afficherFenetre);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                _produit = ProduitBuilderVM.None;
                _produitVM.ManagerConfigurationBuilderVM.IsChargementEnCours = false;
            }
        }

        /// <summary>
        /// Looks up a server by its name (its address), again after a reload. If no project is
        /// found, the server projects are refreshed once before giving up.
        /// </summary>
        private static async Task<MyException.FW.Classe.RetourAvecErreur> SelectionnerSourceAsync(string serveur, int idCompte, string login, string identifiantProjet, bool afficherFenetre)
        {
            // The server is matched by NomServeur. If there is no match, the server list is
            // reloaded once and the lookup is repeated; a failed reload returns its error.
            ServeurProjetVM? sp = _produitVM.ManagerConfigurationVM.ServeursProjets.FirstOrDefault(s => s.NomServeur == serveur);
            if (sp == null)
            {
                MyException.FW.Classe.RetourAvecErreur r = _produitVM.ManagerConfigurationVM.ChargerServeursProjets();
                if (!r.IsOperationReussie)
                {
                    return r;
                }
                sp = _produitVM.ManagerConfigurationVM.ServeursProjets.FirstOrDefault(s => s.NomServeur == serveur);
            }

            if (sp == null)
            {
                return new MyException.FW.Classe.RetourAvecErreur(false, string.Format(Traduction.rs_Projet0IntrouvableSurServeur1, identifiantProjet, serveur), null, false, null);
            }

            // When the requested login differs from the stored one, the login is replaced,
            // stay-connected is turned off, and the stored password becomes the encryption of an
            // empty string for the new login.
            if (login != sp.ObjetBinded.ConfigurationServeur.Login)
            {
                sp.ObjetBinded.ConfigurationServeur.Login = login;
                sp.ObjetBinded.ConfigurationServeur.IsResterConnected = false;
                sp.ObjetBinded.ConfigurationServeur.PasswordCrypted = MyDES.Crypter(string.Empty, login);
            }

            // The project is looked up by identifier, server and account. If it is not found, only
            // this server's projects are refreshed and the lookup is tried once more.
            SourceProjetClientVM source = _produitVM.ManagerConfigurationVM.GetSourceProjetVMToOpenByIdCompte(identifiantProjet, serveur, idCompte);
            if (source == null)
            {
                await _produitVM.ManagerConfigurationVM.ActualiserServeurProjet(sp);
                source = _produitVM.ManagerConfigurationVM.GetSourceProjetVMToOpenByIdCompte(identifiantProjet, serveur, idCompte);
                if (source == null)
                {
                    return new MyException.FW.Classe.RetourAvecErreur(false, string.Format(Traduction.rs_Projet0IntrouvableSurServeur1, identifiantProjet, serveur), null, false, null);
                }
            }

            // The source is marked selected and passed to the report view. If no selected project
            // results, the method returns success without an error.
            source.IsSelected = true;
            _produitVM.ReportVM.SelectionnerSource(source);
            if (_produitVM.ManagerConfigurationVM.SelectedSourceProjet == null)
            {
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }

            // A selected source that is not a builder source, or that has no folders, sends the
            // view back to the source list and shows the no-access message.
            if (!(_produitVM.ManagerConfigurationBuilderVM.SelectedSourceProjet is SourceProjetBuilderVM src) || !src.Dossiers.Any())
            {
                _produitVM.ReportVM.EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueSources;
                Prompt.ShowMessage(Traduction.rs_VousNAvezAccexAAucunModeleProjetContactezAdmin,
                    EnumCustomDialogIcons.Forbidden,
                    EnumBoutonsDialog.Ok, null, null, false, false, null, null, null, false);
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }

            // On success the view switches to the field view with the folder combo closed. The
            // context window is shown only when afficherFenetre is set.
            _produitVM.ReportVM.EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueChamp;
            _produitVM.ReportVM.IsComboDossiersOpen = false;

            if (afficherFenetre)
            {
                ReportSelectionVM vm = new ReportSelectionVM(_produitVM.ReportVM);
                WindowManager.ShowWindow(new ContextWindow2(vm), vm, true, true);
            }

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Brings the application forward. It makes the main window visible in the taskbar and
        /// restores it if minimised, then restores, activates and focuses every open window.
        /// </summary>
        public static void ShowProduit()
        {
            // Nothing happens when there is no main window yet.
            Window main = Application.Current.MainWindow;
            if (main == null) return;
            main.ShowInTaskbar = true;
            if (!main.IsVisible)
            {
                main.Show();
            }

            if (main.WindowState == WindowState.Minimized)
            {
                main.WindowState = WindowState.Normal;
            }

            main.Activate();
            // Dans le cas ou excel est au premier plan.
            // cela permet à la fenêtre principale d'être au premier plan
            foreach (Window window in Application.Current.Windows)
            {
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Activate();
                // Setting Topmost to true and straight back to false raises the window above
                // others without leaving it pinned on top.
                window.Topmost = true;
                window.Topmost = false;
                FocusHelper.MyFocus(window);
            }
        }

        /// <summary>
        /// CacherFenetrePrincipale
        /// </summary>
        internal static void CacherFenetrePrincipale()
        {
            // Hides the main window and removes it from the taskbar. ShowProduit reverses both.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.ShowInTaskbar = false;
                Application.Current.MainWindow.Hide();
            }
        }

        /// <summary>
        /// FermerProduit
        /// </summary>
        private static void FermerProduit()
        {
            // Closes the main window. Because shutdown is explicit, closing it does not by itself
            // end the application. The tray Quit item calls this.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Close();
            }
        }

        /// <summary>
        /// Ends the process at most once: later calls return at once. The tray icon is hidden
        /// before Environment.Exit so it is not left visible after the process exits.
        /// </summary>
        internal static void QuitterApplication()
        {
            if (_shutingDown)
            {
                return;
            }

            _shutingDown = true;
            MasquerIconTray();

            Environment.Exit(0);
        }

        /// <summary>
        /// Builds the tray icon and its two-item menu. Clicking the icon or the Open item brings
        /// the application forward; the Quit item closes the main window.
        /// </summary>
        private static void CreerIconTray()
        {
            ToolStripMenuItem file1 = new ToolStripMenuItem(Traduction.rs_Ouvrir);
            file1.Click += Notifier_Bouton_Clique;

            ToolStripMenuItem file2 = new ToolStripMenuItem(Traduction.rs_Quitter);
            file2.Click += File2_Click;

            ContextMenuStrip monContextMenu = new ContextMenuStrip();
            monContextMenu.Items.AddRange(new ToolStripItem[] { file1, file2 });
            _icon = new NotifyIcon();
            _icon.Click += Notifier_Bouton_Clique;

            // The icon is taken from the product executable's path.
            _icon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Editeur.GetChemin(EnumProduit.Builder));
            _icon.Text = Editeur.GetLibelle(EnumProduit.Builder);
            _icon.ContextMenuStrip = monContextMenu;
            // Menu texts are set again each time the menu opens, so a language change shows on the
            // next open. Items 0 and 1 follow the order given to AddRange.
            _icon.ContextMenuStrip.Opening += (sender, args) =>
            {
                ContextMenuStrip menu = (ContextMenuStrip)sender!;
                menu.Items[0].Text = Traduction.rs_Ouvrir;
                menu.Items[1].Text = Traduction.rs_Quitter;
            };
        }

        private static void AfficherIconTray()
        {
            if (_icon != null)
            {
                _icon.Visible = true;
            }
        }

        private static void MasquerIconTray()
        {
            if (_icon != null)
            {
                _icon.Visible = false;
            }
        }

        private static void Notifier_Bouton_Clique(object? sender, EventArgs e)
        {
            ShowProduit();
        }

        private static void File2_Click(object? sender, EventArgs e)
        {
            FermerProduit();
        }

        /// <summary>
        /// Replaces the jump list with a single Quit task that relaunches the product executable
        /// with the save-autorun key. The recent and frequent categories are hidden.
        /// </summary>
        private static void DefinirTacheTaskbar(EnumProduit produit)
        {
            JumpList jumpList = new JumpList();
            jumpList.ShowFrequentCategory = false;
            jumpList.ShowRecentCategory = false;

            JumpTask jumpTask = new JumpTask();
            jumpTask.Title = Traduction.rs_Quitter;
            jumpTask.Description = string.Format(Traduction.rs_QuitterX, produit);
            jumpTask.IconResourcePath = Editeur.GetChemin(produit);
            jumpTask.ApplicationPath = Editeur.GetChemin(produit);
            jumpTask.Arguments = CLE_ARG_SAVEAUTORUN;
            jumpList.JumpItems.Add(jumpTask);

            // Attached to MainApplication, so this method must run after LancerApplication assigns
            // it.
            JumpList.SetJumpList(MainApplication, jumpList);
            jumpList.Apply();
        }

        /// <summary>
        /// Re-reads spreadsheet zones and sheets when the context has spreadsheet elements. When
        /// exactly one window is open, it then refreshes the context. The refresh flag is false
        /// only for the Office product during the first launch; otherwise it is true.
        /// </summary>
        private async Task ChargerElementsTableurAsync()
        {
            if (_produitVM.ElementsTableur != null)
            {
                CommentaireReader reader = new CommentaireReader();
                await _produitVM.ElementsTableur.RecupererZonesEtFeuillesTableurTaskAsync(reader);
            }

            if (Application.Current.Windows.Count == 1)
            {
                await _produitVM.ActualiserApresLectureTableur(EditeurRUI.Produit != EnumProduit.Office || !_premierLancement);
            }
        }

        /// <summary>
        /// Gate kinds stored in _produit. None means idle, and each other value names one command
        /// for CanStart's busy messages.
        /// </summary>
        private enum ProduitBuilderVM
        {
            None = 0,
            GestUpdate = 1,
            Zoom = 2,
            ReqPreferences = 3,
            ReqAPropos = 4,
            Deconnexion = 5,
            ReqGestionVisualisation = 6,
            ReqCroisementDonnees = 7,
            ReqConsolidation = 8,
            MajPowerPoint = 9,
            MajWord = 10,
            CopyWord = 11,
            CopyPowerPoint = 12,
            CollerWord = 13,
            CollerPowerPoint = 14,
            UndoRedo = 15,
            Delete = 16,
            GestionParLot = 17,
            DeconnexionAvantProcessus = 18,
            Open = 19
        }
    }
}
