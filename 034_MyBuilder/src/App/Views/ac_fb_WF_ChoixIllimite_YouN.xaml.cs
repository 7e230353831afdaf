/*
 * Window offering a yes or no choice. Each button handler records its answer and then closes the
 * window, and the caller reads the answer afterwards through GetChoice.
 */
namespace App.Views {

    using GalroVik.RUI.Vue.Fenetres;
    using System;
    using System.Windows;

    /// <summary>
    /// Logique d'interaction pour ac_fb_WF_ChoixIllimite_YouN.xaml
    /// </summary>
    internal sealed partial class ChoiceWindow : MyWindow
    {
        public override string NomUniquePourSizeForm => ResourceStrings.diy(-1113807718);

        internal ChoiceWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Stays null if the window closes without either button being clicked, so callers must
        /// treat null as no answer.
        /// </summary>
        private Nullable<ChoiceResult> choix;

        internal Nullable<ChoiceResult> GetChoice()
        {
            return choix;
        }

        private void SetChoice(Nullable<ChoiceResult> value)
        {
            choix = value;
        }

        private void OnYesClick(object sender, RoutedEventArgs e)
        {
            SetChoice(ChoiceResult.Yes);
            Close();
        }

        private void OnNoClick(object sender, RoutedEventArgs e)
        {
            SetChoice(ChoiceResult.No);
            Close();
        }
    }
}
