/*
 * Dialog bound to a ProprieteCalculDC whose title names the report field from GetChampReportVm,
 * picking the indicator wording when IsIndicateur is true and the aggregated-field wording
 * otherwise.
 */
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;
using MyTranslation.FW;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour CalculatedPropertyWindow.xaml
    /// </summary>
    internal sealed partial class CalculatedPropertyWindow : MyWindow
    {
        public CalculatedPropertyWindow(ProprieteCalculDC dataContext)        
        {
            this.InitializeComponent();
            this.DataContext = dataContext;
            // Both branches pass the same field name; only the translated format string changes.
            if (dataContext.IsIndicateur)
            {
                this.Title = string.Format(Traduction.rs_CalculSurIndic0, dataContext.GetChampReportVm().Nom);
            }
            else
            {
                this.Title = string.Format(Traduction.rs_CalculSurChampAggreg0, dataContext.GetChampReportVm().Nom);
            }
        }

        /// <summary>
        /// Constant key returned to the MyWindow base through NomUniquePourSizeForm.
        /// </summary>
        public override string NomUniquePourSizeForm
        {
            get { return "FenetreMesureCube"; }
        }
    }
}
