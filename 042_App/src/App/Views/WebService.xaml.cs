/*
 * Code-behind for the web service connection editor. It focuses the name box once loaded. When a
 * formula editor loses focus, it writes that editor's formula text back into the value of the
 * parameter it belongs to.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Helper;

namespace App.Views;

internal sealed partial class WebServiceEditorControl : UserControl
{
    public WebServiceEditorControl()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // positionné sur le 1er Win TextBox
        FocusHelper.MyFocus(NameTextBox);
    }

    private void FormuleEditor_LostFocus(object sender, RoutedEventArgs _)
    {
        // These casts assume the sender, this DataContext and the editor's DataContext have
        // exactly these types; any other type throws InvalidCastException.
        var templateEditTo = (MyKernel.RUI.Vue.Composants.ControlEditColorationSyntaxique)sender;
        var webService = (ConnexionWebServiceEditionVM)DataContext;
        var formule = (MyKernel.RUI.VueModele.FormuleLightDC)templateEditTo.DataContext;
        // Searches the general, authentication and token parameter lists in that order, and takes
        // the first entry whose ValeurDC equals the editor's formula.
        var modele = webService.Parametres.Concat(webService.ParametresAuthentification).Concat(webService.ParametresToken).FirstOrDefault(p => p.ValeurDC == formule);
        // If no parameter matched, modele is null and nothing is written; otherwise the value
        // keeps its current language.
        modele?.ObjetBinded.Valeur.SetTexteOrigine(modele.ValeurDC.Formule, modele.ObjetBinded.Valeur.Langue);
    }
}
