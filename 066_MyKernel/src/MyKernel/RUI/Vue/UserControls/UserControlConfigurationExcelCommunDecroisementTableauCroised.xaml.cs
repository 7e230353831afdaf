/*
 * Code-behind for a WPF user control that only calls InitializeComponent to build its XAML-defined
 * content and declares no properties or handlers.
 */
namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlConfigurationExcelCommunDecroisementTableauCroised.xaml
    /// </summary>
    public sealed partial class UserControlConfigurationExcelCommunDecroisementTableauCroised : System.Windows.Controls.UserControl
    {
        public UserControlConfigurationExcelCommunDecroisementTableauCroised()
        {
            InitializeComponent();
        }
    }
}
