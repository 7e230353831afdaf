/*
 * Adds to a RibbonTextBox a FocusedText dependency property that takes Text only when focus leaves
 * or the data context changes. A binding on FocusedText therefore sees the edited value at those
 * moments rather than on each keystroke. Writing FocusedText from outside pushes it into Text
 * through the change callback.
 */
namespace GalroVik.RUI.Composant
{
    using System.Windows;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Input;
    using Helper;
    using System.Linq.Expressions;
    using MyCore.FW.Helper;

    public sealed class FocusedRibbonTextBox : RibbonTextBox
    {
        private static readonly string focusedTextNom;

        /// <summary>
        /// The name is computed first because the registration needs it, and doing both here fixes
        /// that order.
        /// </summary>
        static FocusedRibbonTextBox()
        {
            FocusedRibbonTextBox.focusedTextNom = ReflexionHelper<FocusedRibbonTextBox>.GetNomMembreSansAjout(x => x.FocusedText);
            FocusedRibbonTextBox.FocusedTextProperty = DependencyProperty.Register(FocusedRibbonTextBox.focusedTextNom, typeof(string), typeof(FocusedRibbonTextBox),
                new UIPropertyMetadata(string.Empty, FocusedRibbonTextBox.OnFocusedTextChanged));
        }

        public FocusedRibbonTextBox()
        {
            // Mise à jour de la propriété pour la validation lors de la perte du focus.
            this.LostFocus += this.FocusedRibbonTextBox_LostFocus;

            // Mise à jour lors de la sortie du focus en utilisant un clavier.
            this.PreviewLostKeyboardFocus += this.FocusedRibbonTextBox_PreviewLostKeyboardFocus;

            // Reinit values
            this.DataContextChanged += this.OnDataContextChanged;
        }

        #region FocusedText Property

        public string FocusedText
        {
            get { return (string)this.GetValue(FocusedRibbonTextBox.FocusedTextProperty); }
            set { this.SetValue(FocusedRibbonTextBox.FocusedTextProperty, value); }
        }

        public static readonly DependencyProperty FocusedTextProperty;

        #endregion

        /// <summary>
        /// Copies the current Text into FocusedText. The change callback writes the same string
        /// back, so Text does not change in the round trip.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.FocusedText = base.Text;
        }

        private void FocusedRibbonTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.FocusedText = base.Text;
        }

        private void FocusedRibbonTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.FocusedText = base.Text;
        }

        /// <summary>
        /// Fires only when FocusedText actually changes, so the copies from Text made by the
        /// handlers do not loop.
        /// </summary>
        private static void OnFocusedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fTextBox = d as FocusedRibbonTextBox;

            if (fTextBox != null)
            {
                fTextBox.Text = fTextBox.FocusedText;
            }
        }

    }
}
