/*
 * User control whose only code loads its XAML layout; it sets no data context of its own, so it
 * uses the one inherited from its parent.
 */
using MyMessenger.RUI.VueModele;
using System.Windows.Controls;

namespace App.Search
{
    /// <summary>
    /// Logique d'interaction pour lI_ExpeditionSourceFichier.xaml
    /// </summary>
    internal sealed partial class NestedDiffusionView : UserControl
    {
        public NestedDiffusionView()
        {
            InitializeComponent();
        }
    }
}
