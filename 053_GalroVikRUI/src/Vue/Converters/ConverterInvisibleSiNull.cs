using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Contient la méthode Convert permettant de convertir un objet en sa visibilité par rapport à la valeur de l'objet
    /// </summary>
    public sealed class ConverterInvisibleSiNull : IValueConverter
    {
        #region Properties

        private bool _IsInversed;

        public bool IsInversed
        {
            get { return _IsInversed; }
            set { _IsInversed = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Permet de convertir un object en Visibility par rapport à sa valeur
        /// </summary>
        /// <param name="value">object référence</param>
        /// <param name="targetType">type interne de la data source (non utilisé)</param>
        /// <param name="parameter">paramètre de l'interpolation (non utilisé)</param>
        /// <param name="culture">classe contenant les cultures(non utilisé)</param>
        /// <returns>
        /// soit {Visibility.Visible} soit {Visibility.Collapsed} par rapport à la valeur de l'objet (inversé si IsInversed)
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // In the designer the element is always shown, whatever the bound value and
            // IsInversed.
            if (ResourceDictionaryDesign.IsInDesignMode) return Visibility.Visible;

            // Only null hides the element. An empty string or a zero still counts as a value and
            // stays visible.
            var vRetour = value == null ? Visibility.Collapsed : Visibility.Visible;
            if (IsInversed)
            {
                // Inversion only swaps Collapsed and Visible. Hidden is never produced.
                vRetour = vRetour == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }

            return vRetour;
        }

        /// <summary>
        /// Non implémentée (convertit la valeur de retour en valeur de référence)
        /// </summary>
        /// <param name="value">value renvoyée</param>
        /// <param name="targetType">type interne de la data source</param>
        /// <param name="parameter">paramètre de l'interpolation</param>
        /// <param name="culture">classe contenant les cultures</param>
        /// <returns>Exception non implémentée</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
