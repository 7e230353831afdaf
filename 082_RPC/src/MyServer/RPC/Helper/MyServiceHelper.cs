using System.ServiceProcess;
using System.Diagnostics;
using System.Management;
using System.Text.RegularExpressions;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.Server.Service.Serialisation;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.Server;
using MyServer.RPC.ServiceETL;
using MyServer.Service;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyServer.RPC.Helper
{
    /// <summary>
    /// Summary description for ServiceHelper.
    /// </summary>
    public static class MyServiceHelper
    {
        public const string COMPTE_LOCAL_SYSTEM = "LocalSystem";
       
        /// <summary>
        /// Retourne le status du service serveur 
        /// </summary>
        /// <returns></returns>
        public static Task<ServiceControllerStatus?> GetServiceStatusAsync()
               => Task.Run(() => GetServiceStatus());
        /// <summary>
        /// Retourne le status du service serveur 
        /// </summary>
        /// <returns></returns>
        public static ServiceControllerStatus? GetServiceStatus()
        {
            return GetServiceStatus(Editeur.NomServiceServer);
        }
        #region ------------------- gestion des services windows -------------------------
        /// <summary>
        /// Retourne le status du service serveur 
        /// </summary>
        /// <param name="nomService"></param>
        /// <returns></returns>
        private static ServiceControllerStatus? GetServiceStatus(string nomService)
        {
            try
            {
                // A failure to enumerate services is logged and reported as null, the same result
                // as a service that is not installed.
                var serviceController = ServiceController.GetServices()
                                                           .FirstOrDefault(s => s.ServiceName == nomService);
                // Null when no installed service has exactly this name; the name comparison is
                // case-sensitive.
                return serviceController?.Status;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return null;
            }
        }
        /// <summary>
        /// Vérifie si le service est en cours de transition d'état.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool IsServiceEnTransition(ServiceControllerStatus? status)
        {
            // Only the four pending states count as transitions; Running, Stopped and Paused do
            // not, and neither does a null status.
            return status is not null && status.IsIn(ServiceControllerStatus.StartPending, ServiceControllerStatus.StopPending, ServiceControllerStatus.ContinuePending, ServiceControllerStatus.PausePending);
        }
        /// <summary>
        /// Vérifie si le service est en cours de transition d'état.
        /// </summary>
        /// <returns></returns>
        public static bool IsServiceEnTransition()
        {
            // Querying the live status means the result can change as soon as this returns.
            return IsServiceEnTransition(GetServiceStatus());
        }


        /// <summary>
        /// Installation du service
        /// </summary>
        /// <param name="isSystemLocal"></param>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static IRetourAvecErreur InstallationService(bool isSystemLocal, string login, string password)
        {
            try
            {
                string rs_ServiceServerAlnenexHoteGerantTCPIP;
                string nomProduit;
                string nomService;
                string cheminService;
                string cheminPourAccesExe;
                ProcessStartInfo processusInfos;

                rs_ServiceServerAlnenexHoteGerantTCPIP = MyTranslation.FW.Traduction.rs_ServiceServerAlnenexHoteGerantTCPIP;
                nomProduit = Editeur.GetNomProduit(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server, true);
                nomService = Editeur.NomServiceServer;
                cheminService = Editeur.GetCheminService();
                cheminPourAccesExe = @"""";

                // Check si le fichier du service est bien accessible
                if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminService)) return new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_FichierInstallationServicePasTrouved);

                // Supprimer l'ancien service puis désinstaller le service existant
                if (GetServiceStatus("LocalSystem") != null)
                    ArreterServiceWindows();
                if (GetServiceStatus() != null)
                    DesinstallerService();


                // sc.exe requires a space after each "option=". The service is created with start=
                // disabled. With a named account, the stored password is decrypted using the login
                // as key and both values are quoted before being passed as obj= and password=.
                var argument = isSystemLocal ? $"create {nomService} type= own start= disabled binpath= {cheminService} DisplayName= {nomProduit} {cheminPourAccesExe}" :
                                               $"create {nomService} type= own start= disabled binpath= {cheminService} DisplayName= {nomProduit} {cheminPourAccesExe} obj= {EchapperArgument(login)} password= {EchapperArgument(MyDES.DeCrypter(password, login))}";

                // No shell and no window, so sc.exe runs silently. Its exit code is not read, so a
                // failed create still reports success below.
                processusInfos = new ProcessStartInfo("sc.exe", argument)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                var p_1 = new System.Diagnostics.Process
                {
                    StartInfo = processusInfos
                };
                p_1.Start();
                // The description can only be set once the create has finished.
                p_1.WaitForExit();

                // Sets the translated description text on the service that was just created.
                processusInfos = new ProcessStartInfo("sc.exe", $"description {Editeur.NomServiceServer} " + $"{rs_ServiceServerAlnenexHoteGerantTCPIP}")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                var p_2 = new System.Diagnostics.Process
                {
                    StartInfo = processusInfos
                };
                p_2.Start();
                p_2.WaitForExit();

                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new MyException.FW.Classe.RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Protège une valeur passée en argument de ligne de commande
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        private static string EchapperArgument(string? valeur)
        {
            // Each quote is escaped, and the backslashes just before it are doubled. For example,
            // ab"c becomes ab\"c.
            var echappe = Regex.Replace(valeur ?? string.Empty, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote. For
            // example, C:\dir\ becomes "C:\dir\\". Null gives "".
            echappe = Regex.Replace(echappe, @"(\\+)$", "$1$1");
            return "\"" + echappe + "\"";
        }

        /// <summary>
        /// Désinstalle du service
        /// </summary>
        /// <returns></returns>
        public static IRetourAvecErreur DesinstallerService()
        {
            try
            {
                // Only a Running service is stopped first, because sc delete leaves a running
                // service marked for deletion until it stops. Stop is requested but not waited
                // for.
                if (GetServiceStatus() == ServiceControllerStatus.Running) ArreterService();
                var processusInfos = new ProcessStartInfo("sc.exe", $"delete {Editeur.NomServiceServer}")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                var p_2 = new System.Diagnostics.Process
                {
                    StartInfo = processusInfos
                };
                p_2.Start();
                p_2.WaitForExit();

                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new MyException.FW.Classe.RetourAvecErreur(ex);
            }
        }
        /// <summary>
        /// Arrête et supprime l'ancien service windows
        /// </summary>
        private static void ArreterServiceWindows()
        {
            try
            {
                // The old service is deleted only when its Stop call did not throw.
                if (!ArreterAncienService().IsOperationReussie) return;
                var processusInfos = new ProcessStartInfo("sc.exe", "delete localsystem")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                var p_2 = new System.Diagnostics.Process
                {
                    StartInfo = processusInfos,
                };
                p_2.Start();
                p_2.WaitForExit();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
            }
        }

        /// <summary>
        /// Demarre le service
        /// </summary>
        /// <param name="port"></param>
        /// <param name="journaliser"></param>
        /// <returns></returns>
        public static MyException.FW.Classe.RetourAvecErreur DemarrerService(string port, Action<string>? journaliser = null)
        {
            try
            {
                var rs_EchecDemarrageService = MyTranslation.FW.Traduction.rs_EchecDemarrageService;
                // Ports are compared as text, so "8080" matches but "08080" does not. The check
                // reads active TCP listeners only.
                var useLePort = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties()
                                     .GetActiveTcpListeners().Any(x => x.Port.ToString() == port);
                if (useLePort)
                {
                    // The translated failure message is extended with the port detail, on a new
                    // line.
                    rs_EchecDemarrageService += "\r" + string.Format(MyTranslation.FW.Traduction.rs_LePortUtiliserParAutreService, port);
                    return new MyException.FW.Classe.RetourAvecErreur(false, rs_EchecDemarrageService);
                }
                return DemarrerService();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new MyException.FW.Classe.RetourAvecErreur(ex);
            }
        }
        /// <summary>
        /// Demarre le service
        /// </summary>
        /// <returns></returns>
        public static MyException.FW.Classe.RetourAvecErreur DemarrerService()
        {
            try
            {
                var rs_EchecDemarrageService = MyTranslation.FW.Traduction.rs_EchecDemarrageService;
                var service = new ServiceController(Editeur.NomServiceServer);
                service.Start();

                try
                {
                    // WaitForStatus throws after 10 seconds. The exception is swallowed so that
                    // the refreshed status below decides the result.
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                }
                catch { }
                //refresh du service
                service.Refresh();
                // A service still in StartPending after the timeout is reported as a failure.
                return service.Status == ServiceControllerStatus.Running ?
                                     MyException.FW.Classe.RetourAvecErreur.OperationReussie :
                                     new MyException.FW.Classe.RetourAvecErreur(false, rs_EchecDemarrageService);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new MyException.FW.Classe.RetourAvecErreur(ex);
            }
        }
        /// <summary>
        /// Arrete le service
        /// </summary>
        public static MyException.FW.Classe.RetourAvecErreur ArreterService()
        {
            try
            {
                // Stop returns once the request is sent. The service may still be StopPending.
                new ServiceController(Editeur.NomServiceServer).Stop();
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new MyException.FW.Classe.RetourAvecErreur(ex);
            }
        }
        /// <summary>
        /// Arrete l'ancien service
        /// </summary>
        private static MyException.FW.Classe.RetourAvecErreur ArreterAncienService()
        {
            try
            {
                // Unlike the other methods, an exception here is returned without being logged.
                new ServiceController("LocalSystem").Stop();
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                return new MyException.FW.Classe.RetourAvecErreur(ex);
            }
        }
        /// <summary>
        /// Recupérer le compte qui exécute le service du moteur
        /// </summary>
        /// <returns></returns>
        public static (bool, string) RecupererCompteBEService()
        {
            // Reads the StartName, the account the service runs under, of every service named
            // LocalSystem.
            var compteBe =
                new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_Service WHERE Name = 'LocalSystem'"))
                    .Get().Cast<ManagementBaseObject>().Select(x => x["StartName"].ToString()).ToList();
            // If no such service exists, the result is (true, empty).
            if (compteBe.FirstOrDefault() == null)
                return (true, string.Empty);
            // An account other than LocalSystem gives false together with that account name.
            if (compteBe.First() != @"LocalSystem")
                return (false, compteBe.First());
            return (true, @"LocalSystem");
        }
        /// <summary>
        /// Renommer le service
        /// </summary>
        public static void RenommerService()
        {
            try
            {
                string nomProduit = Editeur.GetNomProduit(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server, true);
                string nomService = "LocalSystem";
                string nomFichierExecutable = "sc.exe";
                var processusInfos = new ProcessStartInfo(nomFichierExecutable, $"description {nomService} {nomProduit}")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };

                var processus = new System.Diagnostics.Process
                {
                    StartInfo = processusInfos,
                };

                processus.Start();
#pragma warning disable CA1416 // Valider la compatibilité de la plateforme
                processus.WaitForExit();
#pragma warning restore CA1416 // Valider la compatibilité de la plateforme
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
            }
        }
        #endregion
        #region ------------------- gestion des initialisations service/programme serveur -------------------------
#if HORS_BUILD
        /// <summary>
        /// Initialise le manager des projets coté serveur
        /// </summary>
        public async static void Initialiser(bool isService, ManagerProjetServer manager, IPersistanceLicenceSimple persistance)
        {
           
            //Injecter le serializeur
            MyBuilder.BI.BI.Classe.ReportBuilder.InitialiserFabrique();
            // The serializer factories are registered before the project singleton is built from
            // the sources.
            VelmeRex.BI.Classe.ReportCenter.InitialiserFabriqueReportCenterEtDerivees();

            //initialiser le singleton des projets
            ServiceProjetsServeur.InitialiserSingleton(manager.ConfigurationServer.Port, manager.ConfigurationServer, manager.Sources.Select(x => (MyKernel.BI.BI.Classe.ConfigurationMySystemLocal)x));

            //initialisation du choix du pattern pour le déclenchement des ETL
            ControleurETL.NbThreadsPourETL = manager.ConfigurationServer.NbThreadsPourETL;
            #region ------------------- traduction -------------------------
            //--choix de la langue pour le rpc
            Traduction.ChangerCulture(manager.ManagerLangue.LangueEnCours.GetCultureInfo());

            // Runs after the culture change, so anything it reads from translations uses the
            // chosen language.
            IxteTroExpressDS.FW.FW.Classe.TableurDEDS.Initialiser(false, MyTableur.FW.FW.MyEnum.EnumTableur.CodeEltExcel);
            #endregion

            ProgrammationScheduler.Initialiser(isService);

            //--- donner la place mémoire maximale autorisée
            TableauSessionManager.lastTableauId = manager.ConfigurationServer.MaxAllowedMemory;

            SecondaryServerPool.StartMonitoring();

            // Receives the project getter and the refresh callback as delegates. The first refresh
            // happens only at the end of this method.
            ControleurActionsQuotidiennes.Initialiser(isService,
                                                      ProjectServerCache.GetProjets,
                                                      ControleurActionsQuotidiennes.ActualiserLesActionsQuotidiennes);

            VelmeRex.Server.Helper.MemoryCacheMoteurDashboardHelper.Activer();

            //Mettre à jour la version des licences si nécessaire
            var sourceController = new Serialisation();
            // The licence version is updated only when serialisation initialised successfully.
            // When Item1 is false the versions differ and an update runs.
            if (sourceController.Initialiser().IsOperationReussie)
            {
                var comparaisonVersion = await sourceController.ComparerVersionServeurAsync();
                if (!comparaisonVersion.Retour.Item1)
                    await sourceController.MettreAJourVersionAsync();
            }

            //--- scanner tous les projets 
            Task.WaitAll(manager.Sources.Select(source => Task.Run(() => ServiceProjetsServeur.ScannerUneSource(source))).ToArray());
                       
            //--- démarre le gestion des jobs qui attendent un démarrage manueulle
            ProjectServerCache.ActiverJobsEnSantePourToutLesProjets(manager);

            //--- démarre l'initialisation des actions quotidiennes
            ControleurActionsQuotidiennes.ActualiserLesActionsQuotidiennes();
        }
#endif
        #endregion
    }
}
