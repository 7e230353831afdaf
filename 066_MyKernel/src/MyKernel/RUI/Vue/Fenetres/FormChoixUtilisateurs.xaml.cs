/*
 * Window for choosing users whose bindings run on the ChoixUtilisateursDC passed to the
 * constructor. That object becomes the DataContext on activation, if none is set yet. When the
 * user switches to a tab whose direct content is an AutoCompleteBox, focus moves into that box.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormChoixUtilisateurs.xaml
    /// </summary>
    public sealed partial class FormChoixUtilisateurs
    {
        /// <summary>
        /// Kept until the first activation assigns it as DataContext.
        /// </summary>
        private readonly ChoixUtilisateursDC _dc;

        public FormChoixUtilisateurs(ChoixUtilisateursDC dc)
        {
            this._dc = dc;
            this.InitializeComponent();
            
        }

        public override string NomUniquePourSizeForm
        {
            get
            {
                return "FormChoixUtilisateurs";
            }
        }

        protected override void OnActivated(EventArgs args)
        {
            base.OnActivated(args);
            if (base.DataContext == null)
            {
                // Only set while null, so a context supplied from outside is kept.
                base.DataContext = this._dc;
            }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is routed and can bubble up from nested selectors. The count check
            // and the TabItem type test below keep only a single newly selected tab.
            if (e.AddedItems.Count == 1)
            {
                TabItem tabItem;
                if ((tabItem = (e.AddedItems[0] as TabItem)) != null)
                {
                    AutoCompleteBox autoCompleteBox;
                    // A box nested inside a panel in the tab is not found; only a box that is the
                    // tab's Content itself gets focus.
                    if ((autoCompleteBox = (((ContentControl)tabItem).Content as AutoCompleteBox)) != null)
                    {
                        FocusHelper.MyFocus(autoCompleteBox);
                    }
                }
            }
        }
    }
}
