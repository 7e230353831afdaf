/*
 * Starts the application. The first instance subscribes to messages from later launches and starts
 * listening for them, and a later launch carrying the update command forwards its arguments and
 * exits. Startup then registers the spreadsheet, gRPC injection, persistence and project
 * factories, applies the saved language, starts the splash and shows the main form.
 */
using System;
using System.Linq;
using System.Windows;

using MyCore.FW.Classe;
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;

using IxbeRix.RUI.Vue.Fenetres;
using IxbeRix.RUI.VueModele;

using MyETL.Service.RPC.Client;

using MyException.FW.Classe;

using MyExcel.FW.FW.Classe;

using GalroVik.FW.Events;
using GalroVik.RUI;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Traductions;
using GalroVik.RUI.Vue;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Service.Persistance.Interface;

using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Vue.Fenetres;

using MyBuilder.BI.BI.Helper;

using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;

using MyTableur.FW.FW.MyEnum;

using MyTranslation.FW.MyEnum;

namespace Shell
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    internal sealed partial class MainApplication : Application
    {
        #region Champs privés

        private CyritiaDC? _cyritiaDC;
        private FormCyritia? _formCyritia;

        #endregion

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (SingleInstanceGuard.IsFirstInstance)
            {
                // The handler marshals onto the UI dispatcher before touching any window, since
                // WPF windows may only be changed from their owning thread; it restores the main
                // window first and then every open window.
                SingleInstanceGuard.FichierOuvert += (_, e) =>
                {
                    MyAppDispatcherHelper.Invoquer(() =>
                    {
                        Window? window = Current.MainWindow;
                        if (window is not null)
                        {
                            // A hidden main window is shown again and a minimized one is restored
                            // before Activate, because activating a hidden or minimized window
                            // does not bring it into view.
                            window.ShowInTaskbar = true;
                            if (!window.IsVisible)
                            {
                                window.Show();
                            }
                            if (window.WindowState == WindowState.Minimized)
                            {
                                window.WindowState = WindowState.Normal;
                            }
                            window.Activate();
                            foreach (Window windowEnfant in Current.Windows)
                            {
                                if (windowEnfant.WindowState == WindowState.Minimized)
                                {
                                    windowEnfant.WindowState = WindowState.Normal;
                                }
                                windowEnfant.Activate();
                                // Setting Topmost on and then off pushes each window above other
                                // applications without leaving it always on top.
                                windowEnfant.Topmost = true;
                                windowEnfant.Topmost = false;
                                FocusHelper.MyFocus(windowEnfant);
                            }
                        }
                    });
                };
                SingleInstanceGuard.StartListening();
                InitializeComponent();
            }
            else if (e.Args.Any(x => x is MAJ_CMD))
            {
                SingleInstanceGuard.SendMessage(e.Args.ToList());
                Environment.Exit(0);
            }

            // Until the main form has loaded, only an explicit Shutdown ends the application, so
            // closing a window shown during startup cannot stop it.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // The spreadsheet engine, gRPC client injection and the persistence and project
            // factories for the current product are registered before the project manager is
            // created.
            TableurXL.Initialiser(true);
            TableurRUI.TableurPourExecution = EnumTableur.Excel;
            InitialiseAppHelper.InitialiserWPF(EnumProduit.Cyritia, this, e.Args);
            InjecteurDependanceMyETLGRPC.Initialiser();
            FabriquePersistanceMySystemClient.Add(EditeurRUI.Produit, PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture);
            Fabrique<EnumProduit, Projet>.Add(EditeurRUI.Produit, produit => new ProjetData(produit));
            FabriqueSourceProjet.Initialiser(serveur => new SourceProjetClient(EditeurRUI.Produit, serveur), (serveur, fichier) => new SourceProjetClient(EditeurRUI.Produit, serveur, fichier));
            ManagerProjetClient managerProjetClient = new ManagerProjetClient(true, EditeurRUI.Produit);
            // The interface language comes from the project manager's current language, so the
            // manager must exist before the translations change and before the splash and the form
            // are created.
            TraductionManager.ChangerLangue(EnumLangueHelper.GetCultureInfo(managerProjetClient.ManagerLangue.LangueEnCours));
            SplashScreenManager.InitialiserAsync(EnumProduit.Cyritia);
            _cyritiaDC = new CyritiaDC(managerProjetClient,
                isCyritia: true,
                ReportHelper.RecupererCommentaire,
                ReportHelper.RecupererProjetDuReportEnCours);
            _formCyritia = new FormCyritia(_cyritiaDC);
            // Once the form has loaded, the splash stops, the main window is brought forward and
            // shutdown switches so that closing the main window now ends the application.
            _formCyritia.Loaded += (sender, e) =>
            {
                SplashScreenManager.Arreter();
                MainWindow?.Activate();
                ShutdownMode = ShutdownMode.OnMainWindowClose;
            };
            WindowManager.ShowWindow(_formCyritia);
        }
    }
}
