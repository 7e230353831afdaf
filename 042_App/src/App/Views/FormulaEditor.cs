using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.VueModele;


namespace App.Views;

internal sealed partial class FormulaEditor : UserControl
{
    public FormulaEditor()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gestion de la perte du focus d'un éditeur de formule : reporte la formule saisie dans le paramètre OAuth correspondant.
    /// </summary>
    /// <param name="sender">L'objet qui envoie l'événement.</param>
    /// <param name="e">Les données de l'événement.</param>
    private void FormulaEditor_LostFocus(object sender, RoutedEventArgs e)
    {
        // The sender is the editor from ParametreOAuthTemplate, whose DataContext is bound to
        // ValeurDC, so the cast assumes that template.
        FormuleLightDC formule = (FormuleLightDC)((ControlEditColorationSyntaxique)sender).DataContext;
        // The parameter is found by ValeurDC equality. If none matches, or several do, nothing or
        // only the first is updated.
        ParametreSupplementaireCDataVM parametreSupplementaireCDataVM = ((ConnexionCDataVM)base.DataContext).ParametreSupplementaireOAuthParams.FirstOrDefault((ParametreSupplementaireCDataVM pf) => object.Equals(pf.ValeurDC, formule));
        if (parametreSupplementaireCDataVM != null)
        {
            // The parameter's own language is passed back, so only the origin text changes.
            parametreSupplementaireCDataVM.ObjetBinded.Valeur.SetTexteOrigine(parametreSupplementaireCDataVM.ValeurDC.Formule, parametreSupplementaireCDataVM.ObjetBinded.Valeur.Langue);
        }
    }
}
