/*
 * Text input window that binds its content to the given input view model and stores its size under
 * a fixed key.
 */
using GalroVik.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for TextInputWindow.xaml
    /// </summary>
    internal sealed partial class TextInputWindow : MyWindow
    {
        public TextInputWindow(InputVM viewmodel)
        {
            InitializeComponent();

            DataContext = viewmodel;
        }

        public override string NomUniquePourSizeForm => "MyVueSaisiTextBoxAvecAutoCompleteBox";
    }
}
