/*
 * Window for a simple formula interpreter. Its bindings read the InterpreteurFormuleSimpleDC given
 * to the constructor, which is assigned right after InitializeComponent, so it is set before the
 * window is ever shown or activated.
 */
using System.CodeDom.Compiler;
using System.Windows;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Helper;
using MyKernel.RUI.VueModele;
using System.Windows.Controls;
using GalroVik.RUI.Vue.Fenetres;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormFormule.xaml
    /// </summary>
    public sealed partial class FormFormule
    {
        /// <summary>
        /// FormFormule
        /// </summary>
        /// <param name="interpreteurFormuleSimpleDC"></param>
        public FormFormule(InterpreteurFormuleSimpleDC interpreteurFormuleSimpleDC)
        {
            this.InitializeComponent();
            base.DataContext = interpreteurFormuleSimpleDC;
            
        }

        public override string NomUniquePourSizeForm
        {
            get
            {
                // Fixed string identifying this form, equal to the class name.
                return "FormFormule";
            }
        }
    }
}
