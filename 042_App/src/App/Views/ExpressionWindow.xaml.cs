/*
 * Code-behind for a filter-editing window whose data context is the FiltreChampsVM passed in. When
 * the operator list's selection changes, focus moves to the visible value text boxes. That handler
 * is attached in the constructor and detached in OnClosing. Content rendering is forwarded to the
 * view model, and the window exposes a boolean dependency property, default false, under the name
 * IsAfficherAppliquerSystemeatiquementLeFiltre.
 */
using MyData.RUI.VueModele.TreeView;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    #region Programme C#
    /// <summary>
    /// Logique d'interaction pour ExpressionWindow.xaml
    /// </summary>
    internal sealed partial class FilterWindow : MyWindow
    {
        #region Attributes
        private readonly FiltreChampsVM expressionVM;
        #endregion Attributes
        #region Constructor
        /// <summary>
        /// Constructeur de la classe FilterWindow
        /// </summary>
        public FilterWindow(FiltreChampsVM expressionVM)
        {
            this.InitializeComponent();
            this.expressionVM = expressionVM;
            this.DataContext = expressionVM;
            // Subscribed after InitializeComponent, because OperatorFilter only exists once the
            // markup is loaded; the handler is removed again in OnClosing.
            this.OperatorFilter.ListBox.SelectionChanged += OnSelectionChange;

        }
        #endregion Constructor

        #region Member

        public override String NomUniquePourSizeForm => "ExpressionWindow";

        // Définition de la propriété de dépendance IsAfficherAppliquerSystemeatiquementLeFiltre
        #region IsAfficherAppliquerSystemeatiquementLeFiltre

        /// <summary>
        ///Nom de la propriété d'un point de vue de la réflexion.
        /// </summary>
        static string NameProprerty = MyCore.FW.Helper.ReflexionHelper<FilterWindow>.GetNomMembreSansAjout(x => x.IsAfficherAppliquerSystemeatiquementLeFiltre);
        /// <summary>
        /// Afficher en permanence le bouton "Appliquer systematiquement le filtre"
        /// </summary>
        public static readonly DependencyProperty ApplyFilterAutomaticallyProperty =
            DependencyProperty.Register(NameProprerty, typeof(Boolean), typeof(FilterWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// Afficher en permanence le bouton "Appliquer systematiquement le filtre"
        /// </summary>
        public Boolean IsAfficherAppliquerSystemeatiquementLeFiltre
        {
            get { return (Boolean)GetValue(ApplyFilterAutomaticallyProperty); }
            set { SetValue(ApplyFilterAutomaticallyProperty, value); }
        }
        #endregion IsAfficherAppliquerSystemeatiquementLeFiltre
        #endregion Member

        #region Método Override
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            // The view model is called after the base handler, once the window content has been
            // rendered for the first time.
            this.expressionVM.OnContentRendered();
        }

        private void OnSelectionChange(Object sender, SelectionChangedEventArgs e)
        {
            // The three checks are independent, and each visible box is focused in turn. When
            // several are visible, the last one checked keeps keyboard focus: Valeur2 wins over
            // Valeur1, which wins over UnOperande.
            if (this.ValueFilter.mySearchTextBoxUnOperande.Visibility == Visibility.Visible)
            {
                FocusHelper.MyFocus(this.ValueFilter.mySearchTextBoxUnOperande);
                Keyboard.Focus(this.ValueFilter.mySearchTextBoxUnOperande);
            }

            if (this.ValueFilter.mySearchTextBoxValeur1.Visibility == Visibility.Visible)
            {
                FocusHelper.MyFocus(this.ValueFilter.mySearchTextBoxValeur1);
                Keyboard.Focus(this.ValueFilter.mySearchTextBoxValeur1);
            }

            if (this.ValueFilter.mySearchTextBoxValeur2.Visibility == Visibility.Visible)
            {
                FocusHelper.MyFocus(this.ValueFilter.mySearchTextBoxValeur2);
                Keyboard.Focus(this.ValueFilter.mySearchTextBoxValeur2);
            }
        }



        protected override void OnClosing(Object sender, CancelEventArgs e)
        {
            base.OnClosing(sender, e);

            // Detaching the handler stops the operator list from calling into this window after it
            // closes.
            this.OperatorFilter.ListBox.SelectionChanged -= this.OnSelectionChange;
        }
        #endregion Método Override
    }
}
#endregion Programme C#
