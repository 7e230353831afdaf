/*
 * Form for choosing report sources, bound to a SourceSelectionVM2. Releasing the mouse over a
 * source's text toggles whether it is selected.
 */
using System.Windows.Controls;
using System.Windows.Input;

using MyBuilder.BI.BI.Classe;

using MyKernel.RUI.VueModele;

using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Helper;

namespace App.Views;

sealed partial class SourceSelectionForm : FormVM
{
    public SourceSelectionForm(SourceSelectionVM2 vm)
    {
        InitializeComponent();
        DataContext = vm;
    }

    public override string NomUniquePourSizeForm => INomIdentifiableHelper.DonnerNomIdentifiant(typeof(SourceSelectionForm));

    private void OnSourceMouseUp(object sender, MouseButtonEventArgs e)
    {
        // The sender must be a TextBlock or the cast throws. Text whose context is not a source
        // wrapper is ignored.
        if (((TextBlock)sender).DataContext is NommableValeurVM<SourceReportBase> source)
        {
            source.IsSelected = !source.IsSelected;
        }
    }
}
