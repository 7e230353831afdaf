/*
 * Window whose content binds to a user-membership view model passed in by the caller; its size is
 * stored under a fixed key.
 */
using GalroVik.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;
using MyAdministrator.RUI.VueModele;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for SelectionWindow.xaml
    /// </summary>
    internal sealed partial class SelectionWindow : MyWindow
    {
        public SelectionWindow(UserMembershipVM viewmodel)
        {
            InitializeComponent();
            DataContext = viewmodel;
        }

        /// <summary>
        /// A fixed key that distinguishes this window from similar input windows.
        /// </summary>
        public override string NomUniquePourSizeForm => "MyVueSaisiTextBoxAvecAutoCompleteBoxAvecOneDrive";
    }
}
