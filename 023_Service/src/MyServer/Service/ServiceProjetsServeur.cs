/*
 * Holds one process-wide instance of the projects service. InitialiserSingleton builds it once
 * from a port, a PreferenceServer and a list of configurations, and Singleton returns null until
 * then. Most settings are copied from the preferences into private fields at construction, and
 * each is read and written under its own lock. The three Center settings instead pass straight
 * through to the shared PreferenceServer. The contract operations answer initialisation, ping,
 * version and compatibility calls, while the static JournaliserActivite overloads go through the
 * singleton to append semicolon-separated lines to a CSV activity journal when journaling is
 * enabled.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyKernel.Server;
using MyTranslation.FW;
using System;
using System.Collections.Generic;

namespace MyServer.Service
{
    /// <summary>
    /// The constructor is private, so the only way to create this class is InitialiserSingleton.
    /// </summary>
    public sealed class ServiceProjetsServeur : IProjetsServiceContract, IServicePing
    {
        #region Variables

        /// <summary>
        /// Kept by reference: ServeurPourCenter, PortPourCenter and IsSSLPourCenter read and write
        /// this object, so their changes are seen by anyone else holding it.
        /// </summary>
        private readonly PreferenceServer _preferenceServer;

        /// <summary>
        /// Stays null until the first InitialiserSingleton call, and JournaliserActivite reaches
        /// the instance through it.
        /// </summary>
        private static ServiceProjetsServeur _singleton;
        /// <summary>
        /// A private copy of the constructor's sequence. The Configurations getter locks only while
        /// it returns this reference, so callers then work on the shared list itself.
        /// </summary>
        private readonly List<ConfigurationMySystemLocal> _configurations;

        /// <summary>
        /// These fields start from the preferences but are independent afterwards. Setting a
        /// property here does not change PreferenceServer, and later changes to PreferenceServer do
        /// not reach them.
        /// </summary>
        private string _cheminReferenceMySystem;
        private string _cheminJournalActivite;
        private bool _isJournalActiviteActif;
        private int _port;
        private string _adresseServeurCenter;
        private string _adresseServeurAPI;

        /// <summary>
        /// Each setting has its own static lock object, so reading one setting never waits on a
        /// write to another.
        /// </summary>
        private static readonly object _singletonLocker = new object();
        private static readonly object _configurationsLocker = new object();
        private static readonly object _adresseServeurCenterLocker = new object();
        private static readonly object _adresseServeurAPILocker = new object();
        private static readonly object _cheminReferenceMySystemLocker = new object();
        private static readonly object _cheminJournalActiviteLocker = new object();
        private static readonly object _isJournalActiviteActifLocker = new object();
        private static readonly object _portLocker = new object();
        /// <summary>
        /// These three guard properties of PreferenceServer rather than fields of this class.
        /// </summary>
        private static readonly object _serveurPourCenterLocker = new object();
        private static readonly object _portPourCenterLocker = new object();
        private static readonly object _isSSLPourCenterLocker = new object();
        /// <summary>
        /// Serialises whole journal writes so that lines from concurrent calls are written one at a
        /// time.
        /// </summary>
        private static readonly object _journalisationActiviteLocker = new object();
        private static readonly object _adresseServeurAuthentificationLocker = new object();
        private string _adresseServeurAuthentification;

        #endregion

        #region Propriétés

        /// <summary>
        /// Préférence du serveur
        /// </summary>
        public PreferenceServer PreferenceServer => _preferenceServer;

        /// <summary>
        /// Obtenir une instance unique de la classe ServiceProjetsServeur
        /// </summary>
        public static ServiceProjetsServeur Singleton { get { lock (_singletonLocker) { return _singleton; } } }

        /// <summary>
        /// Obtenir ou définir la liste des configurations accessibles
        /// </summary>
        public List<ConfigurationMySystemLocal> Configurations { get { lock (_configurationsLocker) { return _configurations; } } }

        /// <summary>
        /// Obtenir ou définir le chemin de la référence MySystem pour le serveur
        /// </summary>
        public string CheminReferenceMySystem { get { lock (_cheminReferenceMySystemLocker) { return _cheminReferenceMySystem; } } set { lock (_cheminReferenceMySystemLocker) { _cheminReferenceMySystem = value; } } }

        /// <summary>
        /// Obtenir ou définir le chemin du journal d'activité
        /// </summary>
        public string CheminJournalActivite { get { lock (_cheminJournalActiviteLocker) { return _cheminJournalActivite; } } set { lock (_cheminJournalActiviteLocker) { _cheminJournalActivite = value; } } }

        /// <summary>
        /// Obtenir ou définir si le journal d'activité est actif
        /// </summary>
        public bool IsJournalActiviteActif { get { lock (_isJournalActiviteActifLocker) { return _isJournalActiviteActif; } } set { lock (_isJournalActiviteActifLocker) { _isJournalActiviteActif = value; } } }

        /// <summary>
        /// Obtenir ou définir le port cible du serveur
        /// </summary>
        public int Port { get { lock (_portLocker) { return _port; } } set { lock (_portLocker) { _port = value; } } }

        /// <summary>
        /// Obtenir ou définir l'adresse du serveur Center
        /// </summary>
        public string AdresseServeurCenter { get { lock (_adresseServeurCenterLocker) { return _adresseServeurCenter; } } set { lock (_adresseServeurCenterLocker) { _adresseServeurCenter = value; } } }

        /// <summary>
        /// Obtenir ou définir l'adresse du serveur Web Api
        /// </summary>
        public string AdresseServeurAPI { get { lock (_adresseServeurAPILocker) { return _adresseServeurAPI; } } set { lock (_adresseServeurAPILocker) { _adresseServeurAPI = value; } } }

        /// <summary>
        /// Address of the authentication server, copied from the preferences like the other
        /// addresses.
        /// </summary>
        public string AdresseServeurAuthentification { get { lock (_adresseServeurAuthentificationLocker) { return _adresseServeurAuthentification; } } set { lock (_adresseServeurAuthentificationLocker) { _adresseServeurAuthentification = value; } } }

        /// <summary>
        /// Obtenir ou définir le serveur pour le center
        /// </summary>
        public string ServeurPourCenter { get { lock (_serveurPourCenterLocker) { return PreferenceServer.ServeurPourCenter; } } set { lock (_serveurPourCenterLocker) { PreferenceServer.ServeurPourCenter = value; } } }

        /// <summary>
        /// Obtenir ou définir le port pour le center
        /// </summary>
        public int PortPourCenter { get { lock (_portPourCenterLocker) { return PreferenceServer.PortPourCenter; } } set { lock (_portPourCenterLocker) { PreferenceServer.PortPourCenter = value; } } }

        /// <summary>
        /// Obtenir ou définir si en connexion SSL pour le center
        /// </summary>
        public bool IsSSLPourCenter { get { lock (_isSSLPourCenterLocker) { return PreferenceServer.IsSSLPourCenter; } } set { lock (_isSSLPourCenterLocker) { PreferenceServer.IsSSLPourCenter = value; } } }

        #endregion

        #region Constructeurs

        /// <summary>
        /// A null preferenceServer makes the first read of its properties throw, and a null
        /// configurations makes the List constructor throw, so InitialiserSingleton then stores no
        /// instance.
        /// </summary>
        private ServiceProjetsServeur(int port, PreferenceServer preferenceServer, IEnumerable<ConfigurationMySystemLocal> configurations)
        {
            _preferenceServer = preferenceServer;
            // The sequence is enumerated once here, so later changes to the caller's collection do
            // not affect Configurations.
            _configurations = new List<ConfigurationMySystemLocal>(configurations);

            _cheminReferenceMySystem = preferenceServer.CheminReferenceMySystem;

            _isJournalActiviteActif = preferenceServer.IsJournalActiviteActif;
            _cheminJournalActivite = preferenceServer.CheminJournalActivite;

            _adresseServeurCenter = preferenceServer.AdresseServeurCenter;
            _adresseServeurAPI = preferenceServer.AdresseServeurAPI;
            _adresseServeurAuthentification = preferenceServer.AdresseServeurAuthentification;

            // The port comes from the argument, not from the preferences.
            _port = port;
        }

        /// <summary>
        /// Only the first call builds the instance, and later calls have no effect even if their
        /// arguments differ. The lock keeps two threads from both seeing null and both
        /// constructing.
        /// </summary>
        public static void InitialiserSingleton(int port, PreferenceServer preferenceServer, IEnumerable<ConfigurationMySystemLocal> configurations)
        {
            lock (_singletonLocker)
            {
                if (_singleton == null) _singleton = new ServiceProjetsServeur(port, preferenceServer, configurations);
            }
        }

        #endregion

        #region Méthodes

        #region Méthodes publiques

        /// <summary>
        /// Méthode d'initialisation du service applicatif.
        /// </summary>
        public RetourAvecErreur Initialiser()
        {
            // There is nothing to initialise, so every call reports success.
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur Ping()
        {
            return RetourAvecErreur.OperationReussie;
        }

        public string GetVersion()
        {
            // The full version string of the running server, which is also written into each
            // journal line.
            return Editeur.VersionComplete;
        }

        public RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Jeton jeton, string nomServeur)
        {
            try
            {
                // Product names are resolved with the Standard range, both for the server and for
                // the client product taken from the token.
                string libelleProduit = Editeur.GetNomProduit(EnumProduit.Server, true, EnumGamme.Standard);
                string libelleProduitClient = Editeur.GetNomProduit(jeton.Produit, true, EnumGamme.Standard);

                // Every successful call returns a Warning built from rs_ClientTropAncien, without
                // comparing versions. The format arguments are {0} client product, {1} server
                // product, {2} nomServeur and {3} server version.
                return new RetourAvecErreurEtWarning(EnumRetour.Warning, string.Format(Traduction.rs_ClientTropAncien, libelleProduitClient, libelleProduit, nomServeur, Editeur.VersionComplete), string.Empty);
            }
            catch (Exception ex)
            {
                // A null jeton, or any other failure, is logged and turned into an error return
                // instead of being thrown.
                Journal.EcrireException(ex);
                return new RetourAvecErreurEtWarning(new RetourAvecErreur(ex));
            }
        }

        /// <summary>
        /// Journaliser une activité
        /// </summary>
        /// <param name="type">Type de l'activité</param>
        /// <param name="jeton">Jeton</param>
        /// <param name="detail">Détail de l'activité</param>
        public static void JournaliserActivite(EnumTypeActivite type, Jeton jeton, string detail = "")
        {
            // When there is no singleton yet, the call does nothing and no line is written.
            lock (_journalisationActiviteLocker)
            {
                if (Singleton != null) Singleton.ExecuterJournaliserActivite(type, jeton, detail);
            }
        }

        /// <summary>
        /// Journaliser une activité
        /// </summary>
        /// <param name="type">Type de l'activité</param>
        /// <param name="jeton">Jeton</param>
        /// <param name="detail">Détail de l'activité</param>
        /// <param name="serveur">Serveur secondaire</param>
        public static void JournaliserActivite(EnumTypeActivite type, Jeton jeton, string detail, ServeurSecondaire serveur)
        {
            lock (_journalisationActiviteLocker)
            {
                // This overload calls Singleton without a null check, so calling it before
                // InitialiserSingleton throws NullReferenceException.
                Singleton.ExecuterJournaliserActivite(type, jeton, detail, serveur);
            }
        }

        /// <summary>
        /// Méthode pour exécuter la journalisation d'une activité
        /// </summary>
        /// <param name="type">Type de l'activité</param>
        /// <param name="jeton">Jeton</param>
        /// <param name="detail">Detail de l'activité</param>
        private void ExecuterJournaliserActivite(EnumTypeActivite type, Jeton jeton, string detail, ServeurSecondaire serveur = null)
        {
            try
            {
                // The flag is read on each call, so enabling or disabling journaling takes effect
                // from the next line. When it is off, no file is touched.
                if (!IsJournalActiviteActif) return;

                // Obtenir le nom du fichier
                string cheminFichier = PathHelper.Combiner(CheminJournalActivite, "Journal_Serveur.csv");

                // The server column holds "host:port" of the secondary server when one is given,
                // for example "srv01:8080", and the local machine name otherwise.
                string machine = serveur != null ? $"{serveur.Serveur}:{serveur.Port}" : Environment.MachineName;

                // Transformer le détail en chaîne sans ;
                string detailChaine = detail.Remplacer(";", ",").Remplacer(Environment.NewLine, "\n", StringComparison.OrdinalIgnoreCase).AjouterGuillemets();

                // Créer la ligne de log
                string ligneLog = type.GetLibelle().AjouterGuillemets() + ";" + detailChaine;

                // Each line has twelve columns: activity, detail, product, project, user, client
                // machine, session, server machine, server version, client version, date and time.
                // Without a token, the five token columns are written as empty quoted fields and
                // the client version as an empty unquoted field, so the column count stays the
                // same. The semicolon is the separator, which is why the detail goes through
                // Remplacer with a comma before quoting. The date uses the current culture's short
                // format, and the time is local 24-hour with milliseconds, for example
                // 14:05:09.123.
                if (jeton == null) ligneLog += ";\"\";\"\";\"\";\"\";\"\";" + machine.AjouterGuillemets() + ";" + Editeur.VersionComplete.AjouterGuillemets() + ";";
                else ligneLog += ";" + Editeur.GetLibelle(jeton.Produit).AjouterGuillemets() + ";" + jeton.NomProjet.AjouterGuillemets() + ";" + jeton.NomUtilisateur.AjouterGuillemets() + ";" + jeton.Machine.AjouterGuillemets() + ";" + jeton.Session.AjouterGuillemets() + ";" + machine.AjouterGuillemets() + ";" + Editeur.VersionComplete.AjouterGuillemets() + ";" + jeton.VersionCompleteClient.AjouterGuillemets();

                // Ajouter date et heure
                ligneLog += ";" + DateTime.Now.ToShortDateString().AjouterGuillemets() + ";" + DateTime.Now.ToString("HH:mm:ss.fff").AjouterGuillemets();

                // Ecrire
                Journal.Ecrire(cheminFichier, ligneLog, "Journal de l'activité du serveur", true, true);
            }
            catch (Exception ex)
            {
                // Failures are logged and then rethrown, so they reach the caller of
                // JournaliserActivite, whose lock is still released.
                Journal.EcrireException(ex);
                throw;
            }
        }

        #endregion

        #endregion
    }
}
