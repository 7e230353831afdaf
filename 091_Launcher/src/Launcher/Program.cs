/*
 * WPF entry point for the Page product. OnStartup first hands its arguments to
 * InstanceApplicationParProjet, then sets up the theme, caches, factories, dependency injectors
 * and preferences, builds the project manager and view model, and shows the main window. When the
 * window first renders, LancerPage closes the splash screen, registers RecevoirArguments to
 * receive argument lists, and forwards the startup arguments. Both paths send non-empty argument
 * arrays to the same view model through CommandLineHost.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RPC.Client;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Helper;
using VelmeRex.BI.Persistance.Classe;
using MyCore.FW.Classe;
using MyException.FW;
using GalroVik.FW.Events;
using GalroVik.FW.Win;
using GalroVik.RUI;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Traductions;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.Vue;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyPage.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System.Windows;
using System.Windows.Threading;
using MyKernel.BI.Moteur.Classe;
using AutorisationLicence.RPC.Client;
using MyBuilder.RUI.VueModele;

namespace Launcher
{
    /// <summary>
    /// Logique d'interaction pour Program.xaml
    /// </summary>
    internal sealed partial class MainApplication : Application
    {
        /// <summary>
        /// Built in OnStartup from the project manager and shared by the window, LancerPage and
        /// RecevoirArguments, so it must exist before either handler runs.
        /// </summary>
        private PageDC _mainVueModele;
        private Window _window;
        /// <summary>
        /// Kept because the startup arguments are used later in LancerPage, after the window has
        /// rendered.
        /// </summary>
        private string[] _args;

        public MainApplication()
        {

        }

        /// <summary>
        /// Runs on the window's ContentRendered event, so the splash screen stays up until the
        /// first frame is drawn.
        /// </summary>
        private void LancerPage(object sender, EventArgs e)
        {

            //Fermer Splashscreen
            SplashScreenManager.Arreter();

            InstanceApplicationParProjet.GererLancementApplication(EnumProduit.Page.ToString(), RecevoirArguments);
            _window.Activate();
            // With no startup arguments, the window is only activated.
            if (_args.Length != 0)
            {
                CommandLineHost.TransfererArguments(_args, _mainVueModele);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            _args = e.Args;

            // Called before the theme, InitializeComponent and the factories, so it runs before
            // any window or project state is created.
            InstanceApplicationParProjet.RedirigerVersInstanceSiExiste(EnumProduit.Page.ToString(), e.Args, CommandLineHost.TraiterArgument);
            DevExpressHelper.InitialiserTheme();
            InitializeComponent();

            base.OnStartup(e);

            TableurPage.Initialiser(true);

            InitialiseAppHelper.InitialiserWPF(EnumProduit.Page, this, e.Args);
            MemoryCacheDonneesTableHelper.Activer();
            MemoryCacheTableurHelper.Activer();
            MemoryCacheValeurChampHelper.Activer();
            MemoryCacheListListObjectHelper.Activer();

            TableurRUI.TableurPourExecution = EnumTableur.Page;

            FabriquePersistanceMySystemClient.Add(EditeurRUI.Produit, PersistanceMySystemCenterClient.InstancierLectureEcriture);

            // The factory yields an encrypted preference instance only while
            // EditeurRUI.AppEnCoursExecution is false; otherwise it returns null.
            FabriquePreference.Initialiser(() =>
            {
                if (!EditeurRUI.AppEnCoursExecution)
                {
                    return PreferenceCrypteeHelper.Instanciation(EditeurRUI.Produit, EnumTypeCryptageHelper.Administrateur, App.PublicKey, true);
                }

                return null;
            });
            Fabrique<EnumProduit, Projet>.Add(EditeurRUI.Produit, produit => new ProjetPage(produit));

            FabriqueSourceProjet.Initialiser(ServeurProjetClientSelectionBoxHelper.InstancierClient, ServeurProjetClientSelectionBoxHelper.InstancierClient);

            InjecteurDependanceMyBuilderRpc.Initialiser();

            InjecteurDependanceVelmeRex.Initialiser();
            ChampReportCenter.InitialiserFabriqueReport();

            FabriqueManagerConfigurationBuilderVM.Initialiser((configuration, managerBuilder, undoRedoManager) => new ManagerConfigurationBuilderPageVM(configuration, managerBuilder, undoRedoManager));

            InjecteurServiceAutorisationLicence.Initialiser();

            // This manager provides the current language and is passed to the view model, so the
            // window and the arguments forwarded later work on the same project state.
            var managerProjet = new ManagerProjetClient(true, EditeurRUI.Produit);

            // Initialisation des ressources avant de lancer l'application
            TraductionManager.ChangerLangue(managerProjet.ManagerLangue.LangueEnCours.GetCultureInfo());

            SplashScreenManager.InitialiserAsync(EnumProduit.Page);

            _mainVueModele = new PageDC(managerProjet);

            // The handler is attached before ShowWindow so that the first ContentRendered event is
            // not missed.
            _window = new MyPage.RUI.Vue.Fenetres.FormPage(_mainVueModele);
            _window.ContentRendered += LancerPage;
            WindowManager.ShowWindow(_window, null, true, true);
        }

        /// <summary>
        /// Receives argument lists through the callback registered in LancerPage. Blank and
        /// whitespace-only entries are dropped, so ["", " ", "a"] becomes ["a"]. The window work is
        /// queued on the dispatcher at Background priority because WPF windows may only be touched
        /// from their UI thread. The window is activated even when no arguments remain.
        /// </summary>
        private void RecevoirArguments(object sender, EventArgs<List<string>> e)
        {
            var arguments = e.Propriete.Where(item => !string.IsNullOrWhiteSpace(item)).ToArray();
            MyAppDispatcherHelper.Invoquer(() =>
            {
                _window.Activate();
                if (arguments.Length != 0)
                {
                    CommandLineHost.TransfererArguments(arguments, _mainVueModele);
                }
            }, DispatcherPriority.Background);
        }
    }
}
