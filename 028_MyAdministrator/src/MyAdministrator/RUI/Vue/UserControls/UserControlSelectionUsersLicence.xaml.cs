/*
 * Passes the license selector from the control's data context to a shared filter resource. Each
 * time the context changes, the selector from a SelecteurLicencesVM goes to the
 * LicenceSelectionHost stored under "FiltreVM".
 */
using App.Views;
using GalroVik.RUI.Composant;
using System.Windows.Controls;

namespace MyAdministrator.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlSelectionUsersLicence.xaml
    /// </summary>
    public sealed partial class UserControlSelectionUsersLicence : UserControl
    {
        public UserControlSelectionUsersLicence()
        {
            InitializeComponent();
            DataContextChanged += (e, n) =>
            {
                // FindResource throws when the key is missing, so this null check only catches a
                // resource of another type.
                var host = FindResource("FiltreVM") as LicenceSelectionHost;
                if (host is not null)
                {
                    var vm = ((UserControlSelectionUsersLicence)e).DataContext as SelecteurLicencesVM;
                    if (vm is not null)
                    {
                        host.SetSelecteur(vm.GetSelecteur());
                    }
                }
            };
        }
        internal TextBoxFiligrane WatermarkTextBox;
    }
}
