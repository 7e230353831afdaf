/*
 * Date and time window whose bindings read a SelectionDateHeureDC. The context is assigned in the
 * constructor right after InitializeComponent, so it is already in place before the window is
 * shown.
 */
using System.CodeDom.Compiler;
using System.Windows;
using MyKernel.RUI.Composant;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using System.Windows.Controls;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Vue.Fenetres;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormDateHeure.xaml
    /// </summary>
    public sealed partial class FormDateHeure
    {
        public FormDateHeure(SelectionDateHeureDC selectionDateHeureDC)
        {
            this.InitializeComponent();
            base.DataContext = selectionDateHeureDC;
            
        }

        public override string NomUniquePourSizeForm
        {
            get
            {
                // Fixed string identifying this form, equal to the class name.
                return "FormDateHeure";
            }
        }
    }
}
