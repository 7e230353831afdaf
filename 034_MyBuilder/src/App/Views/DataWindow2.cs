/*
 * Window bound to a WordShapesVM; the code-behind only builds the XAML, assigns the data context
 * and returns a fixed NomUniquePourSizeForm key.
 */
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;
using MyTranslation.FW;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour DataWindow2.xaml
    /// </summary>
    internal sealed partial class DataWindow2 : MyWindow
    {
        internal DataWindow2(WordShapesVM dataContext)
        {
            InitializeComponent();
            this.DataContext = dataContext;
        }

        public override string NomUniquePourSizeForm
        {
            get { return "UniteDeMesureView"; }
        }
    }
}
