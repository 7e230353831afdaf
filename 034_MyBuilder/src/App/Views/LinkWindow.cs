/*
 * Window bound to a FenetreLiaisonDC, with a fixed NomUniquePourSizeForm key for the MyWindow
 * base.
 */
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;
using MyTranslation.FW;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour LinkWindow.xaml
    /// </summary>
    internal sealed partial class LinkWindow : MyWindow
    {
        public LinkWindow(FenetreLiaisonDC dataContext)
        {
            // Unlike the other windows here, the data context is set before InitializeComponent.
            this.DataContext = dataContext;
            InitializeComponent();
        }

        public override string NomUniquePourSizeForm
        {
            get { return "ChoixDimensionsPourCalcul"; }
        }
    }
}
