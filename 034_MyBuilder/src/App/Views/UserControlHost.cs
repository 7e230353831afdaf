/*
 * User control that only loads its XAML; what it hosts comes from that markup and its inherited
 * DataContext.
 */
using GalroVik.RUI.Vue.Fenetres;
using MyTranslation.FW;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour UserControlHost.xaml
    /// </summary>
    internal sealed partial class UserControlHost : UserControl
    {
        public UserControlHost()
        {
            InitializeComponent();
        }
    }
}
