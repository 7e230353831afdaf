/*
 * Window that shows an AdvancedAlerteVM through its XAML bindings and gives the MyWindow base a
 * fixed NomUniquePourSizeForm key.
 */
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;
using MyTranslation.FW;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ComboBoxWindow.xaml
    /// </summary>
    internal sealed partial class ComboBoxWindow : MyWindow
    {
        internal ComboBoxWindow(AdvancedAlerteVM dataContext)        
        {
            // InitializeComponent runs first, so the named controls exist before the data context
            // is assigned.
            this.InitializeComponent();
            this.DataContext = dataContext;
        }

        public override string NomUniquePourSizeForm
        {
            get { return "FenetreProprieteTotal"; }
        }
    }
}
