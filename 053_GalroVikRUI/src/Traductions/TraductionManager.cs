using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele.Interface;

namespace GalroVik.RUI.Traductions
{
    /// <summary>
    /// Classe permettant de gérer la traduction automatique
    /// </summary>
    public static class TraductionManager
    {
        #region Variables privées et constantes

        /// <summary>
        /// Extensions are held strongly here. They are only removed once UpdateTarget has marked
        /// them dead.
        /// </summary>
        private static readonly List<TradExtension> _tradExtensions;
        private static readonly List<System.WeakReference<INommableValeurTraduisible>> _weakReferences;

        #endregion

        #region Constructeurs

        /// <summary>
        /// Initializes the <see cref="TraductionManager"/> class.
        /// </summary>
        static TraductionManager()
        {
            _tradExtensions = new List<TradExtension>();
            _weakReferences = new List<System.WeakReference<INommableValeurTraduisible>>();
        }
        #endregion

        #region Méthodes publiques statiques

        #region AddNotifyPropertyChanged

        /// <summary>
        /// Ajouter une extension à la liste.
        /// </summary>
        /// <param name="extension">L'extension à ajouter.</param>
        internal static void Subscribe(TradExtension extension)
        {
            // The check avoids registering the same extension twice when ProvideValue runs more
            // than once.
            if(!_tradExtensions.Contains(extension))
                _tradExtensions.Add(extension);
        }
        #endregion
        /// <summary>
        /// Adds the specified valeur.
        /// </summary>
        /// <param name="valeur">The valeur.</param>
        public static void Add(INommableValeurTraduisible valeur)
        {
            // The value is held weakly, so registering it does not keep it alive. Entries whose
            // target is gone are dropped in UpdateTranslatedObjects.
            _weakReferences.Add(new System.WeakReference<INommableValeurTraduisible>(valeur));
        }

        /// <summary>
        /// Sets the language.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public static void ChangerLangue(CultureInfo culture)
        {
            // Indiquer que la culture indiquée est la culture chargée
            MyTranslation.FW.Traduction.ChangerCulture(culture);

            // The culture must be changed before the update, because the targets read the text in
            // the current culture.
            UpdateTranslatedObjects();
        }

        /// <summary>
        /// Updates the objects.
        /// </summary>
        private static void UpdateTranslatedObjects()
        {
            // Mettre à jour les éléments traduits
            foreach (var notifyPropertyChanged in _tradExtensions.ToList())
            {
                // Mettre à jour la ressource
                notifyPropertyChanged.UpdateTarget();
            }

            // Supprimer les éléments qui ne sont plus actifs
            _tradExtensions.RemoveAll(item => !item.IsAlive);

            // Collected references are removed before the targets are refreshed.
            _weakReferences.Nettoyer();
            // Rafraichir la valeur des propriétés liées à la culture
            foreach (var item in _weakReferences.GetTargets())
                item.UpdateLibelle();
        }

        /// <summary>
        /// Obtenir le langage Xml en rapport avec la culture actuelle
        /// </summary>
        /// <value></value>
        public static System.Windows.Markup.XmlLanguage LanguageXml => System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
        #endregion
    }
}
