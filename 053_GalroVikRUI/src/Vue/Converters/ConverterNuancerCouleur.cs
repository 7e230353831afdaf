/*
 * Returns a new solid brush whose colour is the bound brush's colour mixed by ColorsHelper.Lerp
 * with white when IsModeSombreActif is set, or with black otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using GalroVik.RUI.Vue.Helpers;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Return une couleur un peu plus claire si le thème foncé est activé afin d'intensifier le contraste
    /// </summary>
    public sealed class ConverterNuancerCouleur : IValueConverter
    {
        private bool _isMode_Darck_Avtive;

        /// <summary>
        /// Internal, so only code within this assembly can switch the mix target.
        /// </summary>
        internal bool IsModeSombreActif
        {
            private get => _isMode_Darck_Avtive;
            set => _isMode_Darck_Avtive = value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a SolidColorBrush, null included, passes through unchanged.
            if (value is not SolidColorBrush oldBrush) return value;
            bool parameterSuccess = false;
            float lerpT = 0.0f;
            if (parameter != null)
            {
                // The parameter is read as a float in the current culture. If it is absent or
                // cannot be parsed, 0.52 is used as the mix weight.
                parameterSuccess = float.TryParse(parameter.ToString(), out lerpT);
            }

            Color mixColor = ColorsHelper.Lerp(oldBrush.Color, (IsModeSombreActif) ? Colors.White : Colors.Black, parameterSuccess ? lerpT : 0.52f);

            return new SolidColorBrush(mixColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
