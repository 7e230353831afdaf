/*
 * Code-behind for a user control whose DataContext must be a ConnexionEditorVM. It focuses the
 * input box once loaded, refreshes every extra connection-string parameter's label on a mouse
 * press, and copies an edited formula back to its parameter when the syntax-coloring editor loses
 * focus.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Evenement;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue.Helper;
using MyKernel.RUI.VueModele;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour FormulaEditorView.xaml
    /// </summary>
    internal sealed partial class FormulaEditorView : UserControl
    {
        public FormulaEditorView()
        {
            this.InitializeComponent();
            // Focus waits for Loaded, when the control is displayed.
            Loaded += FormulaEditorView_Loaded;
        }

        private void FormulaEditorView_Loaded(object sender, RoutedEventArgs e)
        {
            FocusHelper.MyFocus(InputTextBox);
        }

        /// <summary>
        /// Databases whose parameter list is null are skipped by the ?. operator.
        /// </summary>
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((ConnexionEditorVM)this.DataContext).BaseDeDonnees.ForEach(
                temp => temp.ParametreSupplementaireConnecString?.ToList().ForEach(item => item.InterfaceInscrip = Global.T("MonEntrepotStockParDefaut", item.TypeParametreSupplementaireConnecString)));
        }

        private void ControlEditColorationSyntaxique_LostFocus(object sender, RoutedEventArgs e)
        {
            // Both casts throw if the sender or its DataContext has another type.
            var temp = (ControlEditColorationSyntaxique)sender;
            var vmFormule = (FormuleLightDC)temp.DataContext;
            // The editor's DataContext is the ValeurDC bound in the template, so the match is by
            // reference, among the parameters of every database of the connection.
            var param = ((ConnexionEditorVM)this.DataContext).BaseDeDonnees.SelectMany(l => l.ParametreSupplementaireConnecString).FirstOrDefault(p => p.ValeurDC == vmFormule);
            // A formula that matches no parameter changes nothing.
            if (param != null)
            {
                // Only the source text is replaced; the value's current language is kept.
                param.ObjetBinded.Valeur.SetTexteOrigine(param.ValeurDC.Formule, param.ObjetBinded.Valeur.Langue);
            }
        }
    }
}
