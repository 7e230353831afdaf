/*
 * Builds the control's XAML-defined content in its constructor; the class has no handlers,
 * properties or state, and being unsealed it can be subclassed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlConfigurationTexteCommunDonnees.xaml
    /// </summary>
    public partial class UserControlConfigurationTexteCommunDonnees : UserControl
    {
        public UserControlConfigurationTexteCommunDonnees()
        {
            InitializeComponent();
        }
    }
}
