/*
 * Window whose content binds to an EmailErreurParDefautDC. The context is assigned right after
 * InitializeComponent in the constructor.
 */
using System.CodeDom.Compiler;
using System.Windows;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormEmailErreurParDefaut.xaml
    /// </summary>
    public sealed partial class FormEmailErreurParDefaut
    {
        public FormEmailErreurParDefaut(EmailErreurParDefautDC dc)
        {
            this.InitializeComponent();
            base.DataContext = dc;
        }

        public override string NomUniquePourSizeForm
        {
            get
            {
                // Fixed string identifying this form, equal to the class name.
                return "FormEmailErreurParDefaut";
            }
        }
    }
}
