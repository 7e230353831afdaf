using GalroVik.RUI.Vue.Fenetres;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// Main window of the desktop programs: a MyWindow whose title bar close button runs
    /// Close_Execute, which a program may replace (hide instead of close, set a dialog result).
    /// </summary>
    public class MyRibbonWindow : MyWindow
    {
        protected override void CloseClick(object sender, RoutedEventArgs e)
        {
            Close_Execute();
        }

        protected virtual void Close_Execute()
        {
            base.CloseClick(this, null);
        }

        /// <summary>
        /// A button that takes no focus leaves the focused TextBox focused, so its binding is not
        /// written: a press on such a button in the window writes it first.
        /// </summary>
        public static void AppliquerPerteDeFocusAuxTextBoxPourLesBoutonsNonFocusable(Window fenetre)
        {
            fenetre.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                DependencyObject element = e.OriginalSource as DependencyObject;
                while (element != null && element is not ButtonBase)
                    element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
                if (element is ButtonBase bouton && !bouton.Focusable && Keyboard.FocusedElement is TextBox textBox)
                    BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty)?.UpdateSource();
            };
        }
    }
}
