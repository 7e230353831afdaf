/*
 * Code-behind for a user control whose constructor only loads the content defined in its XAML.
 */
using System.Windows;

namespace App.Views
{
    internal sealed partial class DualTreePanel : System.Windows.Controls.UserControl
    {
        #region Constructeur
        public DualTreePanel()
        {
            InitializeComponent();
        }
        #endregion
    }
}
