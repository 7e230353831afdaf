/*
 * Turns a bound number into a Thickness that carries the number only on the sides whose IsAjouter
 * flag is set, and leaves the other sides at zero.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    public sealed class ConverterDoubleToThickness : IValueConverter
    {
        #region Properties

        private bool _IsAjouterLeft;
        /// <summary>
        /// Each of the four flags selects one side of the result. All default to false, which
        /// yields a zero Thickness.
        /// </summary>
        public bool IsAjouterLeft
        {
            get { return _IsAjouterLeft; }
            set
            {
                _IsAjouterLeft = value;
            }
        }

        private bool _IsAjouterTop;
        public bool IsAjouterTop
        {
            get { return _IsAjouterTop; }
            set
            {
                _IsAjouterTop = value;
            }
        }

        private bool _IsAjouterRight;
        public bool IsAjouterRight
        {
            get { return _IsAjouterRight; }
            set
            {
                _IsAjouterRight = value;
            }
        }

        private bool _IsAjouterBottom;
        public bool IsAjouterBottom
        {
            get { return _IsAjouterBottom; }
            set
            {
                _IsAjouterBottom = value;
            }
        }


        #endregion Properties

        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double vItem = 0;
            if (value != null && value != DependencyProperty.UnsetValue)
                double.TryParse(value.ToString(), out vItem);

            Thickness vRetour = new Thickness();
            // Example: value 8 with IsAjouterLeft and IsAjouterRight set gives (8,0,8,0).
            if (IsAjouterLeft)
                vRetour.Left = vItem;
            if (IsAjouterTop)
                vRetour.Top = vItem;
            if (IsAjouterRight)
                vRetour.Right = vItem;
            if (IsAjouterBottom)
                vRetour.Bottom = vItem;

            return vRetour;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
