using MyFile.Data.Helper;
using MyKernel.BI.BI.Interface;
using System;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Resolves and caches the path of each configured file access; which path is chosen depends on
    /// the configuration the instance was built with.
    /// </summary>
    public sealed class ManagerCheminFichier
    {
        /// <summary>
        /// Les chemins de fichiers
        /// </summary>
        readonly Dictionary<AccesLocal, MyPath> _cheminsFichierLocaux;

        /// <summary>
        /// Le flag pour determiner si l'instanciation s'est faite via un fichier de configuration
        /// </summary>
        readonly bool _isConfigurationFichier;

        /// <summary>
        /// La configuration fichier
        /// </summary>
        readonly ConfigurationFichier _configuration;

        /// <summary>
        /// La configuration du manager courant
        /// </summary>
        readonly ConfigurationMySystemLocal _configurationMySystem;

        /// <summary>
        /// La Configuration du manager courant au format serveur
        /// </summary>
        readonly ConfigurationServeur _configurationServeur;

        ManagerCheminFichier()
        {
            // The cache starts empty and fills on first request for each access, so every public
            // constructor chains here.
            _cheminsFichierLocaux = [];
        }

        /// <summary>
        /// Constructeur urbain
        /// </summary>
        /// <param name="configurationMySystemLocal">La configuration à utilisée</param>
        public ManagerCheminFichier(ConfigurationMySystemLocal configurationMySystemLocal) : this()
        {
            _configurationMySystem = configurationMySystemLocal;
            _isConfigurationFichier = false;
        }

        /// <summary>
        /// Constructeur urbain
        /// </summary>
        /// <param name="configurationServeur">La configuration à utilisée</param>
        public ManagerCheminFichier(ConfigurationServeur configurationServeur) : this()
        {
            _configurationServeur = configurationServeur;
            _isConfigurationFichier = false;
        }


        /// <summary>
        /// Constructeur urbain
        /// </summary>
        /// <param name="configuration">La configuration à utilisée</param>
        public ManagerCheminFichier(ConfigurationFichier configuration) : this()
        {
            _configuration = configuration;
            _isConfigurationFichier = true;
        }

        internal bool UsesFichierConfig()
        {
            return _isConfigurationFichier;
        }

        internal ConfigurationFichier GetConfigurationFichier()
        {
            return _configuration;
        }

        /// <summary>
        /// La configuration locale du manager courant
        /// </summary>
        public ConfigurationMySystemLocal ConfigurationMySystemLocal { get => _configurationMySystem; }

        /// <summary>
        /// La configuration serveur du manager courant
        /// </summary>
        public ConfigurationServeur ConfigurationServeur { get => _configurationServeur; }

        /// <summary>
        /// Accès à l'un des chemins de fichier configurés
        /// </summary>
        /// <param name="acces">Le fichier souhaité</param>
        /// <param name="dossierCle">Le dossier cle.</param>
        internal MyPath GetCheminFichier(AccesLocal acces, string dossierCle)
        {
            // With a file configuration, the path stored on the access is returned as is, and
            // nothing is cached.
            if (IsChargementDepuisFichierConfiguration())
                return acces.CheminFichier;

            // The computed path is cached per access, so file existence is probed only on the
            // first request; a file created later does not change an already cached result.
            if (!_cheminsFichierLocaux.ContainsKey(acces))
            {
                // If neither a server nor a local configuration is set, this empty path is what
                // gets cached and returned.
                MyPath cheminFichierAdapte = new MyPath();

                // The server configuration takes precedence over the local one when both are
                // present.
                if (ConfigurationServeur != null)
                {
                    cheminFichierAdapte.Copy(acces.CheminFichierServeur, CopyArgs.Defaut);
                }
                else if (ConfigurationMySystemLocal != null)
                {
                    // A drive path is copied unchanged; only other paths go through the
                    // local-then-central search.
                    if (acces.IsDrive)
                        cheminFichierAdapte.Copy(acces.CheminFichier, CopyArgs.Defaut);
                    else
                    {
                        cheminFichierAdapte.StringToPath(ResolveCheminFichier(
                                    acces.CheminFichier.GetPath(false),
                                    ConfigurationMySystemLocal.CheminDossierDonneeConfigurationFichier(),
                                    ConfigurationMySystemLocal.CheminDossierDonnee(),
                                    dossierCle));
                    }
                }

                _cheminsFichierLocaux[acces] = cheminFichierAdapte;
            }

            return _cheminsFichierLocaux[acces];
        }

        /// <summary>
        /// Gets the path long file.
        /// </summary>
        /// <param name="pathFichier">The path fichier.</param>
        /// <param name="pathDonneesLocal">The path donnees local.</param>
        /// <param name="pathDonneesCentrale">The path donnees centrale.</param>
        /// <param name="cleDossier">cleDossier.</param>
        /// <returns></returns>
        internal static string ResolveCheminFichier(string pathFichier, string pathDonneesLocal, string pathDonneesCentrale, string cleDossier)
        {
            // A leading backslash is dropped so the path is treated as relative when combined; for
            // example "\\x.cfg" becomes "x.cfg".
            if (pathFichier.StartsWith("\\", StringComparison.OrdinalIgnoreCase)) pathFichier = pathFichier.Substring(1); /*  Enlever le caractère de séparateur du path en tête, sinon 
                                                                                                    le combine Path va penser qu'il s'agit d'un chemin complet.*/

            string pathFichierLong;
            // Only values that are not already a full path get searched under the data folders.
            if (!DisqueHelper.EstUnChemein(pathFichier))
            {
                // Search order: local folder with the key, local folder, central folder with the
                // key, central folder, then the path as given. The first candidate that exists
                // wins.
                pathFichierLong = PathHelper.Combiner(pathDonneesLocal, cleDossier, pathFichier);

                if (!FileHelper.IsFichierExiste(pathFichierLong))
                {
                    pathFichierLong = PathHelper.Combiner(pathDonneesLocal, pathFichier);
                }

                if (!FileHelper.IsFichierExiste(pathFichierLong))
                {
                    pathFichierLong = PathHelper.Combiner(pathDonneesCentrale, cleDossier, pathFichier);
                }

                if (!FileHelper.IsFichierExiste(pathFichierLong))
                {
                    pathFichierLong = PathHelper.Combiner(pathDonneesCentrale, pathFichier);
                }

                if (!FileHelper.IsFichierExiste(pathFichierLong))
                {
                    // When no candidate exists, the relative path is returned unchanged rather
                    // than failing.
                    pathFichierLong = pathFichier;
                }
            }
            else
            {
                pathFichierLong = pathFichier;
            }

            return pathFichierLong;
        }

        private bool IsChargementDepuisFichierConfiguration()
        {
            return GetConfigurationFichier() != null;
        }
    }
}
