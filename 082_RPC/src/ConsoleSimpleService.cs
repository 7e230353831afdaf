/*
 * Exposes the server console's operations: routing subsystem messages to one handler, reporting
 * and stopping running work, changing server settings, managing projects and secondary servers,
 * and reading diagnostic counters. Initialiser creates the static project manager and subscribes
 * this instance's handlers, and Deconnecter removes the same subscriptions in the same order, so
 * the two act as a pair. Most setters first apply the value to the running controller or to
 * ServiceProjetsServeur.Singleton, then save it through the shared manager and return the result
 * of that save. Most operations catch exceptions, write them to Journal and return them inside a
 * RetourAvecErreur instead of throwing.
 */
using static TelbeZa.RPC.ConsoleService;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using MyIdentity.BI;
using MyIdentity.Server;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Service;
using MyKernel.RPC.Client;
using MyKernel.Server;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyServer.RPC;
using MyServer.RPC.Requeteurs;
using MyServer.RPC.ServiceETL;
using MyServer.Service;
using MyTranslation.FW;
using MyTranslation.FW.Classe;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using static MyException.FW.Classe.RetourAvecErreurHelper;
using EnumLangue = MyTranslation.FW.MyEnum.EnumLangue;

internal sealed partial class ConsoleSimpleService : ConsoleServiceBase, IConsoleSimple
{
    #region Variables

    /// <summary>
    /// Callback object created by Initialiser; it stays null until Initialiser has run.
    /// </summary>
    private IServiceConsoleCallBack _serviceCallBack;
    /// <summary>
    /// Static, so one project manager is shared by every instance of this class, and each call to
    /// Initialiser replaces it. A method that uses it before Initialiser has run hits a null
    /// reference, which its catch block logs and returns as an error.
    /// </summary>
    private static ManagerProjetServer _managerProjet;

    #endregion Variables

    #region Constructeur

    public ConsoleSimpleService()
        : base()
    {
    }

    #endregion Constructeur

    /// <summary>
    /// Creates the callback and the project manager, then subscribes the handlers in a fixed order.
    /// An exception stops the remaining subscriptions and is written to Journal. The method then
    /// returns normally, with only the earlier subscriptions in place.
    /// </summary>
    public void Initialiser()
    {
        try
        {
            _serviceCallBack = new ConsoleCallBack();

            //Le management du projet
            _managerProjet = new ManagerProjetServer(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server);

            //on active la connection
            PersistanceSessionRegistry.AddUniqueHandle(this.EventUtilisateurContainerConnectedUnique);

            // EventMessageRecu receives messages from the ETL controller, scheduler, dispatch
            // registry, callback registry, table session manager and secondary server pool. Each
            // subscription here has a matching removal in Deconnecter.
            ControleurETL.EtatETLChanged += EventMessageRecu;

            ProgrammationScheduler.AddEventHandlerMessage(this.EventMessageRecu);

            ExpeditionRegistry.AddEventHandlerMessage(this.EventMessageRecu);

            CommandCallBackRegistry.AddEventHandlerMessage(this.EventMessageRecu);

            TableauSessionManager.AddEventHandlerMessage(this.EventMessageRecu);

            // The pool's connection-state changes go to their own handler, while the pool's
            // messages go to EventMessageRecu on the next call.
            SecondaryServerPool.AddEventHandlerConnectionStateChanged(this.SecondaryServerPool_EventConnectionStateChanged);

            SecondaryServerPool.AddEventHandlerMessage(this.EventMessageRecu);

            // Project additions reported by the authentication service are handled here;
            // Deconnecter removes this handler last.
            ServiceAuthentificationServeur.AjoutProjetChanged += this.ServiceAuthentificationServeur_AjoutProjetChanged;

        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// Undoes each subscription made by Initialiser, in the same order. A static event such as
    /// ControleurETL.EtatETLChanged keeps a reference to this instance until the handler is
    /// removed, so without this call the instance keeps receiving messages.
    /// </summary>
    public void Deconnecter()
    {
        try
        {
            PersistanceSessionRegistry.RemoveUniqueHandle(this.EventUtilisateurContainerConnectedUnique);

            ControleurETL.EtatETLChanged -= EventMessageRecu;

            ProgrammationScheduler.RemoveEventHandlerMessage(this.EventMessageRecu);

            ExpeditionRegistry.RemoveEventHandlerMessage(this.EventMessageRecu);

            CommandCallBackRegistry.RemoveEventHandlerMessage(this.EventMessageRecu);

            TableauSessionManager.RemoveEventHandlerMessage(this.EventMessageRecu);

            SecondaryServerPool.RemoveEventHandlerConnectionStateChanged(this.SecondaryServerPool_EventConnectionStateChanged);

            SecondaryServerPool.RemoveEventHandlerMessage(this.EventMessageRecu);

            ServiceAuthentificationServeur.AjoutProjetChanged -= this.ServiceAuthentificationServeur_AjoutProjetChanged;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    public string GetVersion()
    {
        return MyIdentity.BI.MyEditeur.Editeur.VersionComplete;
    }

    /// <summary>
    /// Asks each subsystem for its running work and merges the busy ones into one result. For
    /// example, if only the ETL controller and the SQL requester report work, their two messages
    /// are joined with a newline and their task lists are concatenated. If no subsystem reports
    /// work, the shared AucuneOperations value is returned.
    /// </summary>
    public RetourAvecErreur<OperationsEnCours> IsOperationsEnCours()
    {
        try
        {
            //On récupére la liste et on fusionne
            IReadOnlyList<OperationsEnCours> operations = new List<OperationsEnCours> { ControleurETL.GetOperationsEnCours(-1),
                                                                                       ExpeditionRegistry.IsOperationsEnCours(-1),
                                                                                       CommandCallBackRegistry.IsOperationsEnCours(),
                                                                                       TableauSessionManager.IsOperationsEnCours(),
                                                                                       ControleurRequeteurSQL.GetOperationsEnCours(),
                                                                                       ControleurRequeteurTexte.GetOperationsEnCours(),
                                                                                       ControleurRequeteurExcel.GetOperationsEnCours(),
                                                                                       SessionServiceCache.GetOperationsEnCours()
                                            }.
                                                                    Where(x => x.IsOperationEnCours).ToReadOnlyList();

            List<TacheEnCours> tachesEnCours = new List<TacheEnCours>();

            foreach (OperationsEnCours item in operations)
            {
                tachesEnCours.AddRange(item.TachesEnCours);
            }

            // operations holds only the sources whose IsOperationEnCours is true, so a count of
            // zero means nothing is running.
            if (operations.Count > 0)
            {
                return RetourAvecErreurHelper.Create(new OperationsEnCours(string.Join(Environment.NewLine, operations.Select(x => x.Message)), tachesEnCours));
            }
            else
            {
                return RetourAvecErreurHelper.Create(OperationsEnCours.AucuneOperations);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<OperationsEnCours>(ex);
        }
    }

    /// <summary>
    /// Stops each subsystem in turn and collects every outcome in one list, so a stop that returns
    /// a failure does not prevent the later stops. The list is then collapsed into a single
    /// RetourAvecErreur. An exception thrown by one of these calls, rather than returned, skips the
    /// stops that follow it.
    /// </summary>
    public RetourAvecErreur ArreterOperations()
    {
        try
        {
            RetourAvecListErreur result = new RetourAvecListErreur();

            result.Add(ProgrammationScheduler.ArreterOperations());
            result.Add(ControleurETL.StopAllEtls());
            result.Add(ExpeditionRegistry.ArreterOperations());
            result.Add(CommandCallBackRegistry.ArreterOperations());
            result.Add(TableauSessionManager.ArreterOperations());
            result.Add(ControleurRequeteurSQL.ArreterOperations());
            result.Add(ControleurRequeteurTexte.ArreterOperations());
            result.Add(ControleurRequeteurExcel.ArreterOperations());
            result.Add(SessionServiceCache.ArreterOperations());

            return RetourAvecErreurHelper.ToRetourAvecErreur(result);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// The registry's answer is passed through unchanged; only exceptions are wrapped here.
    /// </summary>
    public RetourAvecErreur<OperationsEnCours> IsUtilisateurConnected()
    {
        try
        {
            return PersistanceSessionRegistry.IsConnected();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<OperationsEnCours>(ex);
        }
    }

    public RetourAvecErreur DemanderUtilisateurDeconnecter()
    {
        try
        {
            PersistanceSessionRegistry.DemanderUtilisateurDeconnecter();

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// The running ETL controller gets the new thread count at once. The returned value reflects
    /// only whether the manager saved it, so a failed save still leaves the new count active.
    /// </summary>
    public RetourAvecErreur SetNbThreadsPourETL(int p_nbThreads)
    {
        try
        {
            //Le control l'ETL
            ControleurETL.NbThreadsPourETL = p_nbThreads;

            return _managerProjet.SetNbThreadPourETL(p_nbThreads);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur SetMaxAllowedMemory(int p_maxAllowedMemory)
    {
        try
        {
            TableauSessionManager.lastTableauId = p_maxAllowedMemory;

            return _managerProjet.SetMaxAllowedMemory(p_maxAllowedMemory);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// This setter and those after it share one pattern. The value is applied to
    /// ServiceProjetsServeur.Singleton first, then saved through the project manager, whose result
    /// is returned.
    /// </summary>
    public RetourAvecErreur SetCheminReferenceMySystem(string p_CheminMySystem)
    {
        try
        {
            ServiceProjetsServeur.Singleton.CheminReferenceMySystem = p_CheminMySystem;

            return _managerProjet.SetCheminReferenceMySystem(p_CheminMySystem);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur SetIsJournalActiviteActif(bool p_IsJournalActiviteActif)
    {
        try
        {
            ServiceProjetsServeur.Singleton.IsJournalActiviteActif = p_IsJournalActiviteActif;

            return _managerProjet.SetIsJournalActiviteActif(p_IsJournalActiviteActif);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur SetCheminJournalActivite(string p_CheminJournalActivite)
    {
        try
        {
            ServiceProjetsServeur.Singleton.CheminJournalActivite = p_CheminJournalActivite;

            return _managerProjet.SetCheminJournalActivite(p_CheminJournalActivite);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// The three address setters that follow differ only in the singleton property and the manager
    /// method they use.
    /// </summary>
    public RetourAvecErreur SetAdresseServeurCenter(string p_adresseServeur)
    {
        try
        {
            ServiceProjetsServeur.Singleton.AdresseServeurCenter = p_adresseServeur;

            return _managerProjet.SetAdresseServeurCenter(p_adresseServeur);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur SetAdresseServeurAPI(string p_adresseServeur)
    {
        try
        {
            ServiceProjetsServeur.Singleton.AdresseServeurAPI = p_adresseServeur;

            return _managerProjet.SetAdresseServeurAPI(p_adresseServeur);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur SetAdresseServeurAuthentification(string p_adresseServeur)
    {
        try
        {
            ServiceProjetsServeur.Singleton.AdresseServeurAuthentification = p_adresseServeur;

            return _managerProjet.SetAdresseServeurAuthentification(p_adresseServeur);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur SetServeurPourCenter(string p_ServeurPourCenter)
    {
        try
        {
            ServiceProjetsServeur.Singleton.ServeurPourCenter = p_ServeurPourCenter;

            return _managerProjet.SetServeurPourCenter(p_ServeurPourCenter);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// The port is stored as given; this method does no range check.
    /// </summary>
    public RetourAvecErreur SetPortPourCenter(int p_PortPourCenter)
    {
        try
        {
            ServiceProjetsServeur.Singleton.PortPourCenter = p_PortPourCenter;

            return _managerProjet.SetPortPourCenter(p_PortPourCenter);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur SetIsSSLPourCenter(bool p_IsSSLPourCenter)
    {
        try
        {
            ServiceProjetsServeur.Singleton.IsSSLPourCenter = p_IsSSLPourCenter;

            return _managerProjet.SetIsSSLPourCenter(p_IsSSLPourCenter);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Finds the account to attach the project to, then hands over to the overload that takes an
    /// InfoCompte. With no account id, the accounts are listed without a connection, and one is
    /// used only when exactly one exists. With an id, that account's details are looked up. Any
    /// other case, such as two accounts, a failed listing or an unknown id, adds the project with a
    /// null account. This method has no try/catch, so exceptions from SessionLicenceState reach the
    /// caller.
    /// </summary>
    public RetourAvecErreur AjouterProjet(string p_CheminProjet, int? p_idCompte)
    {
        List<MyIdentity.BI.DTO.CompteDTO> retourComptes;

        // TryGetRetour checks for success and extracts the list in one step. When it fails with no
        // id, the else branch runs, but its id test is false there, so control still reaches the
        // null-account call.
        if (p_idCompte == null && RetourAvecErreurHelper.TryGetRetour(SessionLicenceState.ListerSansConnexion(), out retourComptes))
        {
            //Si un compte on le met par defaut
            if (retourComptes.Count == 1)
                return AjouterProjet(p_CheminProjet, retourComptes.First().ToInfoCompte());
        }
        else
        {
            if (p_idCompte != null && RetourAvecErreurHelper.TryGetRetour(SessionLicenceState.InfoCompte(p_idCompte.Value), out InfoCompte p_infoCompte))
            {
                return AjouterProjet(p_CheminProjet, p_infoCompte);
            }
        }

        // The cast selects the InfoCompte overload. A bare null would be ambiguous between that
        // overload and the int? one.
        return AjouterProjet(p_CheminProjet, (InfoCompte)null);
    }

    /// <summary>
    /// Removes a project from each place it is known: the manager's sources, the singleton's
    /// configurations, the scheduler, the project cache and then the other servers. The folder path
    /// is read before SupprimerSource runs because the later local steps are keyed by path, not by
    /// name.
    /// </summary>
    public RetourAvecErreur SupprimerProjet(string p_NomProjet)
    {
        try
        {
            // The name finds the project's source (First throws on an unknown name, which is logged
            // and returned as an error); the steps below take its folder.
            string cheminProjet = _managerProjet.Sources.First(x => x.Nom == p_NomProjet).Configuration.CheminMySystem;

            RetourAvecErreur result = _managerProjet.SupprimerSource(p_NomProjet);

            // A failed source removal returns before any other store is touched.
            if (!result.IsOperationReussie) return result;

            // First throws when no configuration has this path. By then the source is already
            // removed, and the exception is logged and returned as an error.
            ConfigurationMySystemLocal configurationToRemove = ServiceProjetsServeur.Singleton.Configurations.First(x => x.CheminMySystem == cheminProjet);

            ServiceProjetsServeur.Singleton.Configurations.Remove(configurationToRemove);

            //on dis à tt le mond que le projet n'existe plus
            ProgrammationScheduler.OnProjetRemoved(cheminProjet);

            ProjectServerCache.SupprimerProjet(cheminProjet);

            //on dis à tt les autre servers aussi
            SupprimerProjetDansTousLesAutresServer(p_NomProjet);

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Implemented as a delete followed by an add. The source is looked up first so that its
    /// account outlives SupprimerProjet and can be reused when the project is added again from
    /// p_CheminPour.
    /// </summary>
    public RetourAvecErreur ModifierProjet(string p_NomProjet, string p_CheminPour)
    {
        try
        {
            SourceProjetServeur source = _managerProjet.Sources.FirstOrDefault(x => x.Nom == p_NomProjet);
            if (source != null)
            {
                //Le s'il existe déjà le projet
                RetourAvecErreur result = SupprimerProjet(p_NomProjet);

                // If deletion fails, the project is left as it was and no add is attempted. If the
                // add fails after a successful delete, the project stays removed.
                if (!result.IsOperationReussie) return result;

                return AjouterProjet(p_CheminPour, source.PersistanceProjet.InfoCompte);
            }

            // An unknown name is not an error: nothing is changed and success is returned.
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Saves the chosen language under the application data folder before switching the running
    /// culture. An exception while saving therefore leaves the current culture unchanged.
    /// </summary>
    public RetourAvecErreur ChangerLangue(EnumLangue p_langue)
    {
        try
        {
            var manager = new ManagerLangue(AppDataHelper.GetCheminAppData(true), true);

            manager.EnregistrerLangue(p_langue);

            Traduction.ChangerCulture(EnumLangueHelper.GetCultureInfo(p_langue));

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Only the stored server configuration changes here, and EnregistrerConfiguration then saves
    /// it.
    /// </summary>
    public RetourAvecErreur SetPort(int p_port)
    {
        try
        {
            _managerProjet.ConfigurationServer.Port = p_port;

            _managerProjet.EnregistrerConfiguration();

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// The subject is turned into a distinguished name before the lookup. For example, "srv01"
    /// becomes "CN=srv01", while "cn=srv01" is kept as it is because the prefix test ignores case.
    /// </summary>
    public RetourAvecErreur SetSSL(bool p_isSSL, string p_sujetCertificat, StoreName p_store)
    {
        try
        {
            if (!p_sujetCertificat.StartsWith(@"CN=", StringComparison.OrdinalIgnoreCase))
            {
                p_sujetCertificat = @"CN=" + p_sujetCertificat;
            }

            // The certificate is searched by subject distinguished name in the given store of the
            // local machine. This lookup also runs when p_isSSL is false, so turning SSL off still
            // needs a certificate that can be found.
            RetourAvecErreur<X509Certificate2> retourCertif = MyStoreCertificateReader.GetSafeCertificate(X509FindType.FindBySubjectDistinguishedName, () => p_sujetCertificat, p_store, StoreLocation.LocalMachine, false);

            // When no certificate comes back, the lookup's error is returned and the configuration
            // is left untouched.
            if(!RetourAvecErreurHelper.TryGetRetour(retourCertif, out X509Certificate2? x509CertificateValide))
                return RetourAvecErreurHelper.ToRetourAvecErreur(retourCertif);

            _managerProjet.ConfigurationServer.ConfigurationsSSL.IsSSL = p_isSSL;
            // The subject stored is the one read from the certificate, not the caller's text, so
            // the saved value matches the certificate that was found.
            _managerProjet.ConfigurationServer.ConfigurationsSSL.SujetCertificat = x509CertificateValide!.Subject;

            //On Enregistre
            _managerProjet.EnregistrerConfiguration();

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur SetIsNFR(bool p_IsNFR)
    {
        try
        {
            // A new licence persistence object is created on each call, and its result is returned
            // directly.
            return new MyIdentity.Server.ServicePersistanceLicence.PersistanceLicence().SetIsNFR(p_IsNFR);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    #region Diagnostics

    /// <summary>
    /// The diagnostic members below pass straight through to static diagnostic classes. They have
    /// no try/catch, so exceptions reach the caller.
    /// </summary>
    public bool GetIsDiagnosticsActif()
    {
        return GalroVik.FW.Diagnostics.Diagnostics.IsActif;
    }

    public void SetIsDiagnosticsActif(bool p_IsActif)
    {
        GalroVik.FW.Diagnostics.Diagnostics.IsActif = p_IsActif;
    }

    public bool GetIsInsererValeurDansETL()
    {
        return GalroVik.FW.Diagnostics.Diagnostics.IsInsererValeurDansETL;
    }

    public void SetIsInsererValeurDansETL(bool p_IsInsererValeurDansETL)
    {
        GalroVik.FW.Diagnostics.Diagnostics.IsInsererValeurDansETL = p_IsInsererValeurDansETL;
    }

    /// <summary>
    /// The three GC exports read construction, release and still-live data from InstanceCompteurGC,
    /// which ReinitialiserInstanceCompteurGC resets.
    /// </summary>
    public string GetObjetConstruitGC()
    {
        return GalroVik.FW.Diagnostics.InstanceCompteurGC.ExportConstruction();
    }

    public string GetObjetLibereGC()
    {
        return GalroVik.FW.Diagnostics.InstanceCompteurGC.ExportDestruction();
    }

    public string GetObjetNonLibereGC()
    {
        return GalroVik.FW.Diagnostics.InstanceCompteurGC.ExportInstanceEnCours();
    }

    public void ReinitialiserInstanceCompteurGC()
    {
        GalroVik.FW.Diagnostics.InstanceCompteurGC.ReInitialiser();
    }

    /// <summary>
    /// The disposable exports mirror the GC ones but read InstanceCompteurDisposable, which
    /// ReinitialiserInstanceCompteurDisposable resets.
    /// </summary>
    public string GetElementConstruitDisposable()
    {
        return GalroVik.FW.Diagnostics.InstanceCompteurDisposable.ExportConstruction();
    }

    public string GetElementLibereDisposable()
    {
        return GalroVik.FW.Diagnostics.InstanceCompteurDisposable.ExportDestruction();
    }

    public string GetElementNonSupprimableDisposable()
    {
        return GalroVik.FW.Diagnostics.InstanceCompteurDisposable.ExportInstanceEnCours();
    }

    public void ReinitialiserInstanceCompteurDisposable()
    {
        GalroVik.FW.Diagnostics.InstanceCompteurDisposable.ReInitialiser();
    }

    /// <summary>
    /// GetDuree and GetNombreAppel both export from ChronometreManager, which
    /// ReinitialiserChronometreManager resets.
    /// </summary>
    public string GetDuree()
    {
        return GalroVik.FW.Diagnostics.ChronometreManager.Export();
    }

    public string GetNombreAppel()
    {
        return GalroVik.FW.Diagnostics.ChronometreManager.ExportAppelMethode();
    }

    public void ReinitialiserChronometreManager()
    {
        GalroVik.FW.Diagnostics.ChronometreManager.ReInitialiser();
    }

    /// <summary>
    /// Asks GarbageCollectorHelper to collect; the GC exports above can be read before and after
    /// the call to compare them.
    /// </summary>
    public void GC()
    {
        GarbageCollectorHelper.Collecter();
    }

    /// <summary>
    /// Returns the diagnostic console buffer, which ViderConsole resets.
    /// </summary>
    public string VoirMessages()
    {
        return GalroVik.FW.Diagnostics.ConsoleHelper.Export();
    }

    public void ViderConsole()
    {
        GalroVik.FW.Diagnostics.ConsoleHelper.ReInitialiser();
    }

    #endregion Diagnostics

    /// <summary>
    /// A static switch read and written directly on the Diagnostics class, so a change applies to
    /// the whole process.
    /// </summary>
    public bool GetIsMoteurCascade()
    {
        return GalroVik.FW.Diagnostics.Diagnostics.IsMoteurCascade;
    }

    public void SetIsMoteurCascade(bool p_IsMoteurCascade)
    {
        GalroVik.FW.Diagnostics.Diagnostics.IsMoteurCascade = p_IsMoteurCascade;
    }

    /// <summary>
    /// Decodes a secondary server from binary data, saves the updated server list and tells the
    /// pool. A server with the same Serveur and Port as one already configured is refused:
    /// rs_ServeurXpresentListeServeurs is returned, formatted with the server name, and nothing
    /// changes.
    /// </summary>
    public RetourAvecErreur AjouterServeur(GroupePersistantBinaire p_Donnees)
    {
        try
        {
            ServeurSecondaire serveur = new ServeurSecondaire();
            // MemoireSeulement loads into memory only. Load errors are merged into one result and
            // returned before the duplicate check.
            RetourAvecListErreur resultLoad = serveur.Charger(p_Donnees, EnumEnregistrerArgs.MemoireSeulement, false);
            if (!resultLoad.IsOperationReussie)
            {
                return RetourAvecErreurHelper.ToRetourAvecErreur(resultLoad);
            }

            if (_managerProjet.ServeursSecondaires.Any(x => x.Serveur == serveur.Serveur && x.Port == serveur.Port))
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_ServeurXpresentListeServeurs, serveur.Serveur), null);
            }

            // The server joins the in-memory list before the save. If the save fails, the server
            // stays in the list but the pool is not told.
            _managerProjet.ServeursSecondaires.Add(serveur);

            var resultSave = _managerProjet.EnregistrerServeursSecondaires();
            if (!resultSave.IsOperationReussie)
            {
                return resultSave;
            }

            // The pool's result becomes this method's result.
            return SecondaryServerPool.OnServeurSecondaireAjoute(serveur);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Looks the server up by its key. An unknown key returns rs_ServeurSecondaireIntrouvable
    /// without saving.
    /// </summary>
    public RetourAvecErreur RetirerServeur(string p_CleServeur)
    {
        try
        {
            var serveur = _managerProjet.ServeursSecondaires.FirstOrDefault(x => x.Cle == p_CleServeur);
            if (serveur == null)
            {
                return new RetourAvecErreur(false, Traduction.rs_ServeurSecondaireIntrouvable, null);
            }

            // Same order as AjouterServeur: remove from memory, save, then tell the pool only if
            // the save succeeded.
            _managerProjet.ServeursSecondaires.Remove(serveur);

            var resultSave = _managerProjet.EnregistrerServeursSecondaires();
            if (!resultSave.IsOperationReussie)
            {
                return resultSave;
            }

            return SecondaryServerPool.OnServeurSecondaireRetire(serveur);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Serialises only the servers the pool currently holds as instances. Each one becomes a
    /// dictionary named by its key inside one list, which is returned in binary form.
    /// </summary>
    public RetourAvecErreur<GroupePersistantBinaire> GetServeurConnected()
    {
        try
        {
            IReadOnlyList<ServeurSecondaire> serveurs = SecondaryServerPool.GetInstancesInstanciees();

            GroupePersistantList Donnees = new GroupePersistantList(nameof(Donnees));

            foreach (ServeurSecondaire item in serveurs)
            {
                GroupePersistantDico dico = new GroupePersistantDico(item.Cle);

                item.Enregistrer(dico, EnumEnregistrerArgs.MemoireSeulement);

                Donnees.Add(dico);
            }

            return Donnees.ToGroupePersistantBinaire();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <summary>
    /// Serialises every configured secondary server, connected or not, and adds a boolean under
    /// KEY_METHODE_CALLBACK_ISCONNECTED. That boolean is true when the pool holds an instance with
    /// the same key. For example, with servers A and B configured and only A instantiated, A is
    /// sent with true and B with false.
    /// </summary>
    public RetourAvecErreur<GroupePersistantBinaire> GetServeurSecondaires()
    {
        try
        {
            // The pool's instances are read once before the loop and are used only for the key
            // comparison.
            IReadOnlyList<ServeurSecondaire> serveurs = SecondaryServerPool.GetInstancesInstanciees();

            GroupePersistantList Donnees = new GroupePersistantList(nameof(Donnees));

            foreach (ServeurSecondaire item in _managerProjet.ServeursSecondaires)
            {
                GroupePersistantDico dico = new GroupePersistantDico(item.Cle);

                item.Enregistrer(dico, EnumEnregistrerArgs.MemoireSeulement);

                bool isConnected = serveurs.Any(x => x.Cle == item.Cle);

                dico.Add(new ProprieteBool(ServeurSecondaire.KEY_METHODE_CALLBACK_ISCONNECTED, isConnected));

                Donnees.Add(dico);
            }

            return Donnees.ToGroupePersistantBinaire();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <summary>
    /// Tests a candidate secondary server without adding or saving it. The client is first
    /// initialised against that server. Only if that succeeds is the server asked to connect back
    /// to this machine, described by its machine name, the configured port and the SSL flag.
    /// </summary>
    public RetourAvecErreur TesterServeurSecondaire(GroupePersistantBinaire p_Donnees)
    {
        try
        {
            ServeurSecondaire serveur = new ServeurSecondaire();

            RetourAvecListErreur resultLoad = serveur.Charger(p_Donnees, EnumEnregistrerArgs.MemoireSeulement, false);
            if (!resultLoad.IsOperationReussie)
            {
                return RetourAvecErreurHelper.ToRetourAvecErreur(resultLoad);
            }

            ServiceRepartitionClient service = new ServiceRepartitionClient(serveur);

            IRetourAvecErreur result = service.Initialiser(null);

            if (result.IsOperationReussie)
            {
                ServeurSecondaire serveurSource = new ServeurSecondaire
                {
                    Serveur = Environment.MachineName,
                    Port = _managerProjet.ConfigurationServer.Port,
                    IsSSL = _managerProjet.ConfigurationServer.ConfigurationsSSL.IsSSL
                };

                result = service.TestConnexionRetour(serveurSource);
            }

            // Returns the initialisation error when that step failed, otherwise the connect-back
            // result.
            return RetourAvecErreurHelper.ToRetourAvecErreur(result);
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// The three tester methods await the dispatcher helper and return its result unchanged; this
    /// class adds no exception handling to them.
    /// </summary>
    public async Task<RetourAvecErreur> TesterServeurCenter()
    {
        return await DispatcherCenterAPIHelper.TesterServeurCenter();
    }

    public async Task<RetourAvecErreur> TesterServeurAPI()
    {
        return await DispatcherCenterAPIHelper.TesterServeurAPI();
    }

    public async Task<RetourAvecErreur> TesterServeurAuthentification()
    {
        return await DispatcherCenterAPIHelper.TesterServeurAuthentification();
    }

    /// <summary>
    /// With no try/catch here, an exception from Journal reaches the caller instead of being
    /// wrapped.
    /// </summary>
    public RetourAvecErreur<List<LogActivable>> GetListeDeLogActivable()
    {
        return RetourAvecErreurHelper.Create(Journal.GetListeLogActivables());
    }

    /// <summary>
    /// Passes the changed log setting to Journal and returns Journal's result unchanged.
    /// </summary>
    public RetourAvecErreur EnregistrerLogActivable(LogActivable logActivables)
    {
        return Journal.ModifierLogActivable(logActivables);
    }
}
