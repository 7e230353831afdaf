using System.Windows.Controls;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// The operators of the filter being edited (ProprieteFiltreBaseVM.Operateurs); the one picked is its SelectedOperateur.
    /// </summary>
    public sealed partial class UserControlFiltreOperateur : UserControl
    {
        public UserControlFiltreOperateur()
        {
            InitializeComponent();
        }
    }
}
