using System.Linq;
using GalroVik.FW;

namespace App.Startup
{
    internal sealed class StartupApp : global::System.Windows.Application
    {
        private global::MyServer.RUI.VueModele.ServerVM VMServer;
        private bool _contentLoaded;
        public StartupApp()
        {
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent()
        {
            #pragma warning disable 1636, 1702
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.Startup += new global::System.Windows.StartupEventHandler(this.OnApplicationStartup);
            global::System.Uri resourceLocater = new global::System.Uri("/MyServer.Manager;V6.2.0.0;component/app.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\..\App.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
            #pragma warning restore 1636, 1702
        }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void EnsureAdminPassword(bool isInstaller, string password)
        {
            try
            {
                using (var persistance = global::MyIdentity.Server.ServicePersistanceLicence.FabriquePersistanceLicence.Fabriquer())
                {
                    persistance.VerifierEtatBase();
                    if (persistance.GetPasswordAdministrationServeur().Retour == null)
                    {
                        global::MyException.FW.Classe.RetourAvecErreur retour;
                        if (!string.IsNullOrEmpty(password))
                        {
                            retour = persistance.SetPasswordAdministrationServeur(global::GalroVik.FW.Cryptage.MyDES.Crypter(password));
                        }
                        else if (isInstaller)
                        {
                            retour = persistance.SetPasswordAdministrationServeur(global::GalroVik.FW.Cryptage.MyDES.Crypter(string.Empty));
                        }
                        else
                        {
                            var formMotDePasse = new global::MyServer.RUI.Vue.Fenetres.FormMotDePasseAdminServeur(false);
                            var passwordCrypted = global::GalroVik.RUI.Vue.WindowManager.ShowWindow(formMotDePasse, formMotDePasse, true, true) ? formMotDePasse.PasswordCrypted : global::GalroVik.FW.Cryptage.MyDES.Crypter(string.Empty);
                            retour = persistance.SetPasswordAdministrationServeur(passwordCrypted);
                        }
                        if (!retour.IsOperationReussie && !isInstaller)
                        {
                            global::GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour);
                        }                    
                    }
                }
            }
            catch (global::System.Exception ex)
            {
                global::GalroVik.FW.Helper.Journal.EcrireException(ex);
                global::System.Environment.Exit(666);
            }
        }
        private static void WaitWhileServiceInTransition()
        {
            while (global::MyServer.RPC.Helper.MyServiceHelper.IsServiceEnTransition())
            {
                global::System.Threading.Thread.Sleep(200);
            }
        }
        private static void InstallService(bool isInstaller, string cleEncode)
        {
            if (!global::MyServer.RPC.Helper.MyServiceHelper.GetServiceStatus().HasValue)
            {
                if (!string.IsNullOrEmpty(cleEncode) && cleEncode.IndexOf(':') >= 0)
                {
                    var parts = cleEncode.Split(new[] { ':' }, 2);
                    global::MyServer.RPC.Helper.MyServiceHelper.InstallationService(false, parts[0], global::GalroVik.FW.Cryptage.MyDES.Crypter(parts[1], parts[0]));
                }
                else if (isInstaller)
                {
                    global::MyServer.RPC.Helper.MyServiceHelper.InstallationService(true, string.Empty, string.Empty);
                }
                else
                {
                    global::MyServer.RUI.VueModele.ServerVM.InstallerService();
                }
            }
            else
            {
                global::MyServer.RPC.Helper.MyServiceHelper.RenommerService();
            }
            WaitWhileServiceInTransition();
        }
        private static void UninstallService(bool waitForService)
        {
            if (global::MyServer.RPC.Helper.MyServiceHelper.GetServiceStatus() == global::System.ServiceProcess.ServiceControllerStatus.Stopped)
            {
                global::MyServer.RPC.Helper.MyServiceHelper.DesinstallerService();
            }
            if (waitForService)
            {
                WaitWhileServiceInTransition();
            }
        }
        private static void StartService(string port, bool waitForService, global::System.Action<string> journal)
        {
            if (global::MyServer.RPC.Helper.MyServiceHelper.GetServiceStatus() == global::System.ServiceProcess.ServiceControllerStatus.Stopped)
            {
                global::MyServer.RPC.Helper.MyServiceHelper.DemarrerService(port, journal);
            }
            if (waitForService)
            {
                WaitWhileServiceInTransition();
            }
        }
        private bool StopServiceForClose(bool askConfirmation)
        {
            global::System.Nullable<global::System.ServiceProcess.ServiceControllerStatus> status = global::MyServer.RPC.Helper.MyServiceHelper.GetServiceStatus();
            if (!status.HasValue)
            {
                return true;
            }
            if (status == global::System.ServiceProcess.ServiceControllerStatus.Stopped)
            {
                return true;
            }
            if (askConfirmation && !VMServer.IsAutoriserFermeture())
            {
                return false;
            }
            VMServer.DeconnecterDuService();
            if (status == global::System.ServiceProcess.ServiceControllerStatus.Running)
            {
                global::MyServer.RPC.Helper.MyServiceHelper.ArreterService();
            }
            WaitWhileServiceInTransition();
            return true;
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Main() : http://msdn.microsoft.com/en-us/library/system.windows.application.entrypoint.aspx")]
        [global::System.STAThreadAttribute()]
        public static void Main()
        {
            var app = new StartupApp();
            app.InitializeComponent();
            app.Run();
        }
        private async global::System.Threading.Tasks.Task RefreshServiceAsync()
        {
            await VMServer.RafraichirEtatServiceAsync();
            await VMServer.ConnecterAuServiceDistantAsync(false);
        }
        private async void OnFenetreContentRendered(object sender, global::System.EventArgs e)
        {
            await global::System.Threading.Tasks.Task.Run(new global::System.Func<global::System.Threading.Tasks.Task>(RefreshServiceAsync));
        }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private async void OnApplicationStartup(object sender, global::System.Windows.StartupEventArgs startupArgs)
        {
            try
            {
                await StartupAsync(startupArgs);
                global::System.Environment.Exit(0);
            }
            catch (global::System.Exception ex)
            {
                global::GalroVik.FW.Helper.Journal.EcrireException(ex);
                global::System.Environment.Exit(-1);
            }
        }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private async global::System.Threading.Tasks.Task StartupAsync(global::System.Windows.StartupEventArgs startupArgs)
        {
#pragma warning disable CA1416
            if(global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.__Derive.__InstallerService.ToString()))
            {
                global::MyIdentity.Server.Helper.MigrationDatabasesHelper.Migrer(global::MyIdentity.Server.Helper.EnumSourceProduitMigrationDatabases.ServerManager);
            }
            global::MyKernel.RUI.Helper.InitialiseAppHelper.InitialiserWPF(global::MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server, this, startupArgs.Args);
#if HORS_BUILD
            global::MyServer.RPC.ProgramHelper.Initialiser(true);
#endif
            // The licence store that every mode opens, as ServiceServer's start registers it.
            global::MyIdentity.Server.ServicePersistanceLicence.FabriquePersistanceLicence.Initialiser(() => new global::MyIdentity.Server.ServicePersistanceLicence.PersistanceLicence());

            global::IxteTroExpressDS.FW.FW.Classe.TableurDEDS.Initialiser(false);

            ShutdownMode = global::System.Windows.ShutdownMode.OnExplicitShutdown;

            bool argsContientBoutonMaj = global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.Maj.ToString());
            bool argsContientBoutonRestart = global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.Restart.ToString());
            
            if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.__Derive.__VerifierLicence.ToString()))//Pour VerifierLicence
            {
                try
                {
                    using (var persistanceDatabase = global::MyIdentity.Server.ServicePersistanceLicence.FabriquePersistanceLicence.Fabriquer())
                    {
                        persistanceDatabase.InitialiserBase();

                        string dateString = string.Empty;
                        if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.C.ToString()))
                        {
                            dateString = startupArgs.Args[global::GalroVik.FW.Divers.ArgsGetIndexCle(startupArgs.Args,Divers.EnumCle.C.ToString()) + 1];
                            persistanceDatabase.VerifierEtatBase(dateString);
                        }
                        else
                        {
                            persistanceDatabase.VerifierEtatBase();
                        }
                    }
                }
                catch (global::System.Exception ex)
                {
                    global::GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(new global::MyException.FW.Classe.RetourAvecErreur(ex, false));
                }
            }
            else if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.__Derive.__InstallerService.ToString()))//MayServer.exe -___InstallerService -i password/login:password
            {
                var isInstaller = global::GalroVik.FW.Divers.ArgsContientCle(
                    startupArgs.Args,Divers.EnumCle.I.ToString(),Divers.EnumCle.__Derive.__Installer.ToString());
                string cleEncode = string.Empty;
                string motDePasse = string.Empty;
                if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.Password.ToString()))
                {
                    cleEncode = startupArgs.Args[global::GalroVik.FW.Divers.ArgsGetIndexCle(startupArgs.Args,Divers.EnumCle.Password.ToString()) + 1];
                }
                else if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.I.ToString()))
                {
                    cleEncode = startupArgs.Args[global::GalroVik.FW.Divers.ArgsGetIndexCle(startupArgs.Args,Divers.EnumCle.I.ToString()) + 1];
                }
                if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.Login.ToString()))
                {
                    motDePasse = startupArgs.Args[global::GalroVik.FW.Divers.ArgsGetIndexCle(startupArgs.Args,Divers.EnumCle.Login.ToString()) + 1];
                }
                else if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.P.ToString()))
                {
                    motDePasse = startupArgs.Args[global::GalroVik.FW.Divers.ArgsGetIndexCle(startupArgs.Args,Divers.EnumCle.P.ToString()) + 1];
                }

                EnsureAdminPassword(isInstaller, motDePasse);
                InstallService(isInstaller, cleEncode);
                StartService(9089.ToString(), false, null);
            }
            else
            {
                using var persistanceDatabase = global::MyIdentity.Server.ServicePersistanceLicence.FabriquePersistanceLicence.Fabriquer();
                persistanceDatabase.InitialiserBase();
        
                global::MyServer.RPC.ServiceETL.ControleurETL.NbThreadsPourETL = new global::MyKernel.Server.ManagerProjetServer(global::MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server).ConfigurationServer.NbThreadsPourETL;
                
                if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.__Derive.__ChangerMotDePasseAdminServeur.ToString()))
                {
                    var dateString = startupArgs.Args[global::GalroVik.FW.Divers.ArgsGetIndexCle(startupArgs.Args,Divers.EnumCle.__Derive.__ChangerMotDePasseAdminServeur.ToString()) + 1];
                    using (var persistanceDatabase2 = global::MyIdentity.Server.ServicePersistanceLicence.FabriquePersistanceLicence.Fabriquer())
                    {
                        persistanceDatabase2.InitialiserBase();
                        global::MyException.FW.Classe.RetourAvecErreur retour = persistanceDatabase2.SetPasswordAdministrationServeur(global::GalroVik.FW.Cryptage.MyDES.Crypter(dateString));
                        if (!retour.IsOperationReussie)
                        {
                            global::GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour);
                        }
                    }
                    return;
                }
        
                VMServer = new global::MyServer.RUI.VueModele.ServerVM();
                VMServer.Initialiser();
        
                if (argsContientBoutonRestart)
                {
                    if(!StopServiceForClose(true)) 
                    {
                        global::System.Environment.Exit(-1);
                    }
                    UninstallService(false);
                }
                else if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.Kill.ToString()))
                {
                    await VMServer.ConnecterAuServiceDistantAsync(false);
                    global::System.Environment.Exit(VMServer.CanStop()? 1:0);
                }
                else if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.Arreter.ToString()))
                {
                    if (!StopServiceForClose(false))
                    {
                        global::System.Environment.Exit(-1);
                    }
                }
                else if (argsContientBoutonMaj)
                {
                    if (!StopServiceForClose(true))
                    {
                        global::System.Environment.Exit(-1);
                    }
                }
                else if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.APropos.ToString()))
                {
                    VMServer.APropos.IsBoutonOkVisible = true;
                    var form = new global::MyKernel.RUI.Vue.Fenetres.FormAPropos(VMServer.APropos);
                    form.Loaded += (s,e) =>
                    {
                        form.RemoveCloseButton();
                    };
                    global::GalroVik.RUI.Vue.WindowManager.ShowWindow(form,VMServer.APropos,true,true);
                }
                else if (startupArgs.Args.Length == 2 && string.Equals(startupArgs.Args[0],Divers.EnumCle.ETL.ToString(),global::System.StringComparison.InvariantCultureIgnoreCase))
                {
                    var src = startupArgs.Args[1];

                    WaitWhileServiceInTransition();
                    var nomFichier = global::MyFile.Data.Helper.PathHelper.GetNomFichier(src, true);

                    if (VMServer.ManagerVM.Providers.FirstOrDefault(x => string.Equals(global::MyFile.Data.Helper.PathHelper.GetNomFichier(x.Valeur.Configuration.CheminMySystem.TrimEnd('\\', '/'), true),nomFichier,global::System.StringComparison.InvariantCultureIgnoreCase))==null)
                    {
                        await VMServer.ConnecterAuServiceDistantAsync(false);
                        var retourAjouter = await VMServer.ManagerVM.AjouterProjet(src);
                        if (!retourAjouter.IsOperationReussie)
                        {
                            global::GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retourAjouter);
                        }
                    }
                }
                else
                {
                    if (global::GalroVik.FW.Divers.ArgsContientCle(startupArgs.Args,Divers.EnumCle.Start.ToString()))
                    {
                        StartService(VMServer.Port,true,VMServer.Journaliser);
                    }
                    global::MyServer.RUI.Vue.Fenetres.FormServer fenetre = new global::MyServer.RUI.Vue.Fenetres.FormServer(VMServer);
                    fenetre.ContentRendered += OnFenetreContentRendered;//Demarrer les taches apres que la fenetre est visible
                    global::GalroVik.RUI.Vue.WindowManager.ShowWindow(fenetre, VMServer, true, true);
                }
            }  
#pragma warning restore CA1416         
        }
    }
}
