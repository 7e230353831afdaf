/*
 * Shows the web service connection editor with the given view model as data context. Whenever a
 * formula editor reports a change, the handler writes that formula's text back into the matching
 * parameter.
 */
using System.Linq;
using System.Windows;

namespace App.Views {
    /// <summary>
    /// Logique d'interaction pour WebServiceParameterWindow.xaml
    /// </summary>
    internal sealed partial class WebServiceParameterWindow : GalroVik.RUI.Vue.Fenetres.MyWindow {
        #region Constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="e">ConnexionWebServiceEditionVM</param>
        public WebServiceParameterWindow(ConnexionWebServiceEditionVM e) : base() {
            this.InitializeComponent();
            base.DataContext = e;
        }

        #endregion

        #region Redefinition

        /// <summary>
        /// Récupérer le nom unique de la fenêtre
        /// </summary>
        public override string NomUniquePourSizeForm => "{2533c0c1f9a84874a4bf2de1c4c72e9e_fc9abe115b72437fa5b35039dd5b68db}";

        #endregion

        #region Methodes

        /// <summary>
        /// Gestion de la modification du composant control de coloration syntaxique
        /// </summary>
        /// <param name="e"></param>
        /// <param name="n"></param>
        private void OnFormuleEditChanged(object e, RoutedEventArgs n) {
            // The data context, the sender and the formula value are cast directly, so the handler
            // expects the view model set in the constructor and a ControlEditColorationSyntaxique
            // sender.
            ConnexionWebServiceEditionVM v_connexion = (ConnexionWebServiceEditionVM) base.DataContext;
            MyKernel.RUI.Vue.Composants.ControlEditColorationSyntaxique v_formule_edit = (MyKernel.RUI.Vue.Composants.ControlEditColorationSyntaxique) e;
            MyKernel.RUI.VueModele.FormuleLightDC? v_formule = (MyKernel.RUI.VueModele.FormuleLightDC?) v_formule_edit.DataContext;
            // The three parameter lists are searched in order, and the first parameter whose
            // ValeurDC equals the editor's formula is taken; if none matches, nothing is written.
            MyKernel.RUI.VueModele.ParametreWebServiceEditionVM? v_parametre_context = v_connexion.Parametres.Concat(v_connexion.ParametresAuthentification).Concat(v_connexion.ParametresToken).FirstOrDefault(e_0 => e_0.ValeurDC == v_formule);
            if (v_parametre_context != null) {
                // The formula text becomes the new source text, and the bound value keeps its
                // current language.
                v_parametre_context!.ObjetBinded.Valeur.SetTexteOrigine(((MyKernel.RUI.VueModele.FormuleModifierBaseDC) v_parametre_context!.ValeurDC).Formule, v_parametre_context!.ObjetBinded.Valeur.Langue);
            }
        }

        #endregion
    }
}
