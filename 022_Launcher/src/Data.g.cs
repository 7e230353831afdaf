namespace Launcher
{
    internal sealed partial class App : global::System.Windows.Application
    {
        public App()
        {
        }

        private void OnMainWindowLoaded(object sender, global::System.EventArgs e)
        {
            global::MyKernel.RUI.Vue.Fenetres.SplashScreenManager.Arreter();
            this.mainWindow.Activate();
        }

        [global::System.STAThread()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        private void OnStartup(object sender, global::System.Windows.StartupEventArgs e)
        {
            this.InitializeComponent();
            global::MyKernel.RUI.Helper.DevExpressHelper.InitialiserTheme();
            global::MyKernel.RUI.Helper.InitialiseAppHelper.InitialiserWPF(global::MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Data, this, e.Args);
            global::MyETL.Service.RPC.Client.InjecteurDependanceMyETLGRPC.Initialiser();
            global::GalroVik.FW.Diagnostics.Diagnostics.Initialiser(e.Args);
            global::MyKernel.BI.Persistance.Fabrique.FabriquePersistanceMySystemClient.Add(global::MyKernel.RUI.Commun.EditeurRUI.Produit, new global::System.Func<global::MyKernel.BI.Service.Persistance.Interface.IServicePersistanceMySystemCallBack, global::MyKernel.BI.BI.Classe.ConfigurationMySystemBase, global::MyKernel.BI.Classe.Jeton, bool, global::MyKernel.BI.Persistance.Classe.PersistanceMySystemClientLecture>(global::MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture));
            global::MyCore.FW.Classe.Fabrique<global::MyIdentity.BI.MyEditeur.MyEnum.EnumProduit, global::MyKernel.BI.BI.Classe.Projet>.Add(global::MyKernel.RUI.Commun.EditeurRUI.Produit, global::Launcher.App.DelegateCache.ProjetFactory ?? (global::Launcher.App.DelegateCache.ProjetFactory = new global::System.Func<global::MyIdentity.BI.MyEditeur.MyEnum.EnumProduit, global::MyKernel.BI.BI.Classe.Projet>(global::Launcher.App.DelegateCache.Instance.Create)));
            global::MyKernel.BI.BI.Classe.FabriquePreference.Initialiser(global::Launcher.App.DelegateCache.PreferenceFactory ?? (global::Launcher.App.DelegateCache.PreferenceFactory = new global::System.Func<global::MyKernel.BI.MyPreference.PreferenceBase>(global::Launcher.App.DelegateCache.Instance.Create)));
            global::MyKernel.BI.BI.Classe.FabriqueSourceProjet.Initialiser(global::Launcher.App.DelegateCache.SourceFactory ?? (global::Launcher.App.DelegateCache.SourceFactory = new global::System.Func<global::MyKernel.BI.BI.Classe.ServeurProjet, global::MyKernel.BI.BI.Classe.SourceProjetClient>(global::Launcher.App.DelegateCache.Instance.Create)), global::Launcher.App.DelegateCache.SourceFactoryWithPath ?? (global::Launcher.App.DelegateCache.SourceFactoryWithPath = new global::System.Func<global::MyKernel.BI.BI.Classe.ServeurProjet, string, global::MyKernel.BI.BI.Classe.SourceProjetClient>(global::Launcher.App.DelegateCache.Instance.Create)));
            global::MyKernel.RUI.Commun.TableurRUI.TableurPourExecution = global::MyTableur.FW.FW.MyEnum.EnumTableur.DevExpress_Spreadsheet;
            global::IxteTroExpressDS.FW.FW.Classe.TableurDEDS.Initialiser(true, global::MyKernel.RUI.Commun.TableurRUI.TableurPourExecution);
            global::MyKernel.BI.MyManager.Classe.ManagerProjetClient manager = new global::MyKernel.BI.MyManager.Classe.ManagerProjetClient(true, global::MyKernel.RUI.Commun.EditeurRUI.Produit);
            global::GalroVik.RUI.Traductions.TraductionManager.ChangerLangue(global::MyTranslation.FW.MyEnum.EnumLangueHelper.GetCultureInfo(manager.ManagerLangue.LangueEnCours));
            global::MyKernel.RUI.Vue.Fenetres.SplashScreenManager.InitialiserAsync(global::MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Data);
            if (global::GalroVik.FW.Divers.ArgsContientCle(e.Args, new string[] {
                        global::StringPool.Get(1756711302)
                    }))
            {
                global::Launcher.App.AboutState aboutState = new global::Launcher.App.AboutState();
                global::MyKernel.RUI.VueModele.AProposDC aboutDC = new global::MyKernel.RUI.VueModele.AProposDC(null, manager.ManagerLangue, null, true);
                aboutState.AboutWindow = new global::MyKernel.RUI.Vue.Fenetres.FormAPropos(aboutDC, default(global::System.Nullable<double>), default(global::System.Nullable<double>));
                aboutState.AboutWindow.Loaded += new global::System.Windows.RoutedEventHandler(aboutState.OnAboutWindowLoaded);
                global::GalroVik.RUI.Vue.WindowManager.ShowWindow(aboutState.AboutWindow, aboutDC, true, true);
                global::System.Environment.Exit(0);
            }
            this.dataDC = new global::MyData.RUI.VueModele.DataDC(manager);
            global::MyData.RUI.Vue.Fenetres.FormData formData = new global::MyData.RUI.Vue.Fenetres.FormData(this.dataDC);
            this.mainWindow = formData;
            formData.Loaded += new global::System.Windows.RoutedEventHandler(this.OnMainWindowLoaded);
            global::GalroVik.RUI.Vue.WindowManager.ShowWindow(this.mainWindow, null, true, true);
        }

        private global::MyData.RUI.VueModele.DataDC dataDC;

        private global::MyData.RUI.Vue.Fenetres.FormData mainWindow;

        private bool contentLoaded;

        private void OnActivated(object sender, global::System.EventArgs e)
        {
            foreach (global::System.Windows.Window window in global::System.Linq.Enumerable.OfType<global::System.Windows.Window>(global::System.Windows.Application.Current.Windows))
            {
                if (!object.Equals(window, global::System.Windows.Application.Current.MainWindow))
                {
                    global::GalroVik.RUI.Helper.FocusHelper.MyFocus(window);
                }
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            this.Startup += new global::System.Windows.StartupEventHandler(this.OnStartup);
            this.Activated += new global::System.EventHandler(this.OnActivated);
            global::System.Uri resourceLocator = new global::System.Uri(global::StringPool.Get(1756711312), global::System.UriKind.Relative);
            global::System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [global::System.STAThread()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public static void Main()
        {
            global::Launcher.App app = new global::Launcher.App();
            app.InitializeComponent();
            app.Run();
        }

        [global::System.Serializable]
        private sealed partial class DelegateCache
        {
            public static readonly global::Launcher.App.DelegateCache Instance = new global::Launcher.App.DelegateCache();

            public static global::System.Func<global::MyIdentity.BI.MyEditeur.MyEnum.EnumProduit, global::MyKernel.BI.BI.Classe.Projet> ProjetFactory;

            public static global::System.Func<global::MyKernel.BI.MyPreference.PreferenceBase> PreferenceFactory;

            public static global::System.Func<global::MyKernel.BI.BI.Classe.ServeurProjet, global::MyKernel.BI.BI.Classe.SourceProjetClient> SourceFactory;

            public static global::System.Func<global::MyKernel.BI.BI.Classe.ServeurProjet, string, global::MyKernel.BI.BI.Classe.SourceProjetClient> SourceFactoryWithPath;
        }

        private sealed partial class AboutState
        {
            public global::MyKernel.RUI.Vue.Fenetres.FormAPropos AboutWindow;
        }
    }
}
