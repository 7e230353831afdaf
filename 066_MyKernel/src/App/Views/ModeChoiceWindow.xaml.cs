/*
 * Yes/No/Cancel dialog: each button stores its choice and closes the window. GetModeChoice stays
 * null if the window is closed any other way, so callers must handle null separately from Cancel.
 */
using GalroVik.RUI.Vue.Fenetres;
using System.Windows;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ModeChoiceWindow.xaml
    /// </summary>
    internal partial class ModeChoiceWindow : MyWindow
    {
        private ModeChoice? res;

        public override string NomUniquePourSizeForm { get => "34FA5B45-6DD2-4C27-B0F8-EEF084C0CD94"; }


        internal ModeChoiceWindow()
        {
            this.InitializeComponent();

        }

        internal ModeChoice? GetModeChoice()
        {
            return res;
        }

        private void SetModeChoice(ModeChoice? res)
        {
            this.res = res;
        }

        private void BO_Yes(object sender, RoutedEventArgs e)
        {
            SetModeChoice(ModeChoice.Yes);
            this.Close();
        }

        private void BO_No(object sender, RoutedEventArgs e)
        {
            SetModeChoice(ModeChoice.No);
            this.Close();
        }

        private void BO_Cancel(object sender, RoutedEventArgs e)
        {
            SetModeChoice(ModeChoice.Cancel);
            this.Close();
        }
    }
}
