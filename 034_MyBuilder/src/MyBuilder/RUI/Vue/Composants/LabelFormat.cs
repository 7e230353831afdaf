/*
 * Declares a control exposing one string dependency property, Text, whose wrapper only forwards to
 * GetValue and SetValue.
 */
using MyCore.FW.Helper;
using System.Windows;
using System.Windows.Controls;

namespace MyBuilder.RUI.Vue.Composants
{
    public sealed class LabelFormat : Control
    {
        static LabelFormat()
        {
        }

        #region C#
        static readonly string nmText = ReflexionHelper<LabelFormat>.GetNomMembreSansAjout(x => x.Text);
        /// <summary>
        /// Text reads as "Simple" until something sets it.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nmText, typeof(string), typeof(LabelFormat), new UIPropertyMetadata("Simple"));

        public string Text
        { 
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion
    }
}
