/*
 * Extends TextBox with a FocusedText dependency property. It takes the typed Text when logical or
 * keyboard focus leaves or the data context changes, and pushes any outside value back into Text.
 * A binding on FocusedText thus updates its source when focus leaves rather than on each
 * keystroke.
 */
namespace GalroVik.RUI.Composant
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Helper;
    using System.Linq.Expressions;
    using MyCore.FW.Helper;

    public class FocusedTextBox : TextBox
    {
        private static readonly string focusedTextNom;

        static FocusedTextBox()
        {
            focusedTextNom = ReflexionHelper<FocusedTextBox>.GetNomMembreSansAjout(x => x.FocusedText);
            FocusedTextProperty = DependencyProperty.Register(focusedTextNom, typeof(string), typeof(FocusedTextBox),
                new UIPropertyMetadata(string.Empty, OnFocusedTextChanged));
        }

        public FocusedTextBox()
        {
            this.LostFocus += this.FocusedTextBox_LostFocus;
            // Keyboard focus can leave without logical focus changing, for example into another
            // focus scope, so both events are handled.
            this.PreviewLostKeyboardFocus += this.FocusedTextBox_PreviewLostKeyboardFocus;
            this.DataContextChanged += this.OnDataContextChanged;
        }

        public string FocusedText
        {
            get { return (string)this.GetValue(FocusedTextProperty); }
            set { this.SetValue(FocusedTextProperty, value); }
        }

        public static readonly DependencyProperty FocusedTextProperty;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.FocusedText = base.Text;
        }

        private void FocusedTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.FocusedText = base.Text;
        }

        private void FocusedTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.FocusedText = base.Text;
        }

        /// <summary>
        /// Setting Text to the value just copied from it changes nothing, which keeps the handlers
        /// and this callback from feeding each other.
        /// </summary>
        private static void OnFocusedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fTextBox = d as FocusedTextBox;

            if (fTextBox != null)
            {
                fTextBox.Text = fTextBox.FocusedText;
            }
        }
    }
}
