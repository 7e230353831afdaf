/*
 * Builds the web service data control from its XAML and clears the selection of ItemsListBox
 * whenever its mouse-down handler is raised, so no item stays selected after that event.
 */
using MyCore.FW.Exception;
using MyCore.FW.Helper;
using GalroVik.RUI.Assistant;
using GalroVik.RUI.Commande;
using GalroVik.RUI.Exception;
using MyKernel.FW.Model.Persistance;
using MyKernel.FW.Model.Type;
using MyKernel.RUI.Vue.Framework.Persistance;
using MyKernel.RUI.VueModele;
using MyPersistance.FW.Controleur;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlConfigurationWebServiceCommunDonnees.xaml
    /// </summary>
    public partial class UserControlConfigurationWebServiceCommunDonnees : UserControl
    {
        public UserControlConfigurationWebServiceCommunDonnees()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Deselects every item in ItemsListBox whichever mouse button fired the event, without
        /// marking the event as handled.
        /// </summary>
        private void ItemsListBoxMouseDown(object sender, MouseButtonEventArgs e)
        {
            ItemsListBox.UnselectAll();
        }
    }
}
