using System.Collections.Generic;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Gérer les options passées en argument d'un outil en ligne de commande
    /// </summary>
    public class Options
    {
        #region Fields
        /// <summary>
        /// Values are set once in the constructor and are read-only afterwards.
        /// </summary>
        private readonly bool _isVersion;
        private readonly bool _isHelp;
        private readonly bool _isExecute;
        private readonly string _serveur;
        private readonly string _project;
        /// <summary>
        /// Null when no items are passed; callers must check before they enumerate.
        /// </summary>
        private readonly IReadOnlyList<string> _items;
        #endregion

        #region Constructeurs
        /// <summary>
        /// Constructeur paramétré
        /// </summary>
        /// <param name="isVersion"></param>
        /// <param name="isHelp"></param>
        /// <param name="isExecute"></param>
        /// <param name="serveur"></param>
        /// <param name="project"></param>
        /// <param name="items"></param>
        public Options(bool isVersion = false, bool isHelp = false, bool isExecute = false, string serveur = "", string project = "", IReadOnlyList<string> items = null)
        {
            // Arguments are stored as given; no check is made on them.
            _isVersion = isVersion;
            _isHelp = isHelp;
            _isExecute = isExecute;
            // Server and project default to empty strings, not null; a caller can still pass null
            // explicitly.
            _serveur = serveur;
            _project = project;
            _items = items;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Information de version  
        /// </summary>
        public bool IsParsedVersion => _isVersion;

        /// <summary>
        /// Information d'aide
        /// </summary>
        public bool IsParsedHelp => _isHelp;

        /// <summary>
        /// Information d'exécution
        /// </summary>
        public bool IsParsedExecute => _isExecute;

        /// <summary>
        /// Le serveur passé en paramètre
        /// </summary>
        public string Server => _serveur;

        /// <summary>
        /// Le project passé en paramètre
        /// </summary>
        public string Project => _project;

        /// <summary>
        /// Les items passés en paramètre
        /// </summary>
        public IReadOnlyList<string> Items => _items;
        #endregion
    }
}
