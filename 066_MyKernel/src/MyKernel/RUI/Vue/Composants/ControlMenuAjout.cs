using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// Slide-in "add" menu. Checking the toggle sizes the menu grid to its item list, and
    /// unchecking releases the height limits again.
    /// </summary>
    [TemplatePart(Name = KeyPartListContainer, Type = typeof(DockPanel))]
    [TemplatePart(Name = KeyPartToggleButtonAjout, Type = typeof(ToggleButton))]
    [TemplatePart(Name = KeyPartGridMenuAjout, Type = typeof(Grid))]
    [TemplatePart(Name = KeyPartHelp, Type = typeof(Button))]
    public sealed class ControlMenuAjout : Control
    {
        #region Constantes

        private const string KeyPartListContainer = "dpListsContainer";
        private const string KeyPartToggleButtonAjout = "tbtAjout";
        private const string KeyPartGridMenuAjout = "gdMenuAjout";
        private const string KeyPartHelp = "btnHelp";

        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public ControlMenuAjout()
        {}

        #endregion

        #region Constructeurs statiques

        static ControlMenuAjout()
        {
            // Elément Menu Principal
            ElementVisuelARecouvrirProperty = DependencyProperty.Register(nameof(ElementVisuelARecouvrir), typeof(UIElement), typeof(ControlMenuAjout), new UIPropertyMetadata(null));

            // Titre de l'élément menu
            TitreElementProperty = DependencyProperty.Register(nameof(TitreElement), typeof(UIElement), typeof(ControlMenuAjout), new UIPropertyMetadata(null));

            // L'élément source lance un menu ajouter
            IsMenuAjoutSourceCheckedProperty = DependencyProperty.Register(nameof(IsMenuAjoutSourceChecked), typeof(bool), typeof(ControlMenuAjout), new FrameworkPropertyMetadata(false, OnIsMenuAjoutSourceChecked) { BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            // ItemsMenuAjouter
            ItemsMenuAjouterProperty = DependencyProperty.Register(nameof(ItemsMenuAjouter), typeof(IEnumerable<ItemMenuAjouterVM>), typeof(ControlMenuAjout), new UIPropertyMetadata(null));

            // AfficherAideEnLigneCommand
            AfficherAideEnLigneCommandProperty = DependencyProperty.Register(nameof(AfficherAideEnLigneCommand), typeof(ICommand), typeof(ControlMenuAjout), new UIPropertyMetadata(null));

            // AfficherManuelAutoFormation
            AfficherManuelAutoFormationProperty = DependencyProperty.Register(nameof(AfficherManuelAutoFormation), typeof(ICommand), typeof(ControlMenuAjout), new UIPropertyMetadata(null));
        }

        #endregion

        #region Variables locales

        private Grid m_GridMenuAjout;
        private DockPanel m_DockPanelItemsAjouter;
        private ToggleButton m_ButtonAjout;
        private Button m_ButtonHelp;

        #endregion

        #region Méthodes surchargées

        /// <summary>
        /// Quand le Template est appliqué
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Container des items
            m_DockPanelItemsAjouter = Template.FindName(KeyPartListContainer, this) as DockPanel;
            // The size of the item list drives the size of the menu grid: while the toggle is
            // checked, every change in height is copied onto the grid's limits.
            if (m_DockPanelItemsAjouter is not null) m_DockPanelItemsAjouter.SizeChanged += m_SourceElement_SizeChanged;

            // Bouton d'affichage de la copie
            m_ButtonAjout = Template.FindName(KeyPartToggleButtonAjout, this) as ToggleButton;
            if (m_ButtonAjout is not null)
            {
                // The toggle's IsChecked is bound two-way to IsMenuAjoutSourceChecked, which binds
                // two-way by default. An outside view model can open or close the menu, and
                // clicking the toggle writes back to that model.
                var bindingMenuAjoutShow = new Binding(nameof(IsMenuAjoutSourceChecked)) { Source = this, Mode = BindingMode.TwoWay };
                m_ButtonAjout.SetBinding(ToggleButton.IsCheckedProperty, bindingMenuAjoutShow);

                m_ButtonAjout.Unchecked += ButtonAjout_Unchecked;
            }

            // Grid du contrôle
            m_GridMenuAjout = Template.FindName(KeyPartGridMenuAjout, this) as Grid;

            // Help
            m_ButtonHelp = Template.FindName(KeyPartHelp, this) as Button;
            // The help button opens its own ContextMenu on a left click. If no ContextMenu is set,
            // the click does nothing.
            if (m_ButtonHelp is not null) m_ButtonHelp.Click += Help_Click;
        }

        #endregion

        #region Méthodes privées

        /// <summary>
        /// Mise à jour du min height
        /// </summary>
        private void UpdateMinHeight()
        {
            // This method reads m_DockPanelItemsAjouter without a null check. It is safe only when
            // the template has the list part, which OnIsMenuAjoutSourceChecked cannot guarantee.
            if (m_GridMenuAjout is null) return;

            // The limits set by the SizeChanged handler are cleared first, so the new Height is
            // not clamped by an older Min or Max. For example, with stale limits of 120 and an
            // ActualHeight of 200, the grid would otherwise stay at 120.
            m_GridMenuAjout.MinHeight = 0;
            m_GridMenuAjout.MaxHeight = double.PositiveInfinity;
            m_GridMenuAjout.Height = m_DockPanelItemsAjouter.ActualHeight;
        }

        /// <summary>
        /// Changement de taille
        /// </summary>
        /// <param name="sender">Expéditeur</param>
        /// <param name="e">Arguments</param>
        private void m_SourceElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Both parts are needed. If either is missing from the template, size changes are
            // ignored.
            if (m_ButtonAjout is null || m_GridMenuAjout is null) return;

            // A three-state toggle can report null; only true counts as open.
            if (m_ButtonAjout.IsChecked is not null)
            {
                var isChecked = m_ButtonAjout.IsChecked.Value;
                if (isChecked && e.HeightChanged)
                {
                    // MinHeight and MaxHeight are pinned to the same value, which fixes the grid's
                    // height to the list's new height even though Height was set earlier.
                    m_GridMenuAjout.MinHeight = e.NewSize.Height;
                    m_GridMenuAjout.MaxHeight = e.NewSize.Height;
                }
            }
        }

        /// <summary>
        /// Click sur le bouton est déselectionné
        /// </summary>
        /// <param name="sender">Expéditeur</param>
        /// <param name="e">Arguments</param>
        private void ButtonAjout_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_GridMenuAjout is null) return;

            // Once the menu closes, the limits are cleared but Height keeps its last value from
            // UpdateMinHeight.
            m_GridMenuAjout.MinHeight = 0;
            m_GridMenuAjout.MaxHeight = double.PositiveInfinity;
        }

        /// <summary>
        /// Click sur l'aide
        /// </summary>
        /// <param name="sender">Expéditeur</param>
        /// <param name="e">Arguments</param>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            if (m_ButtonHelp?.ContextMenu is not null) m_ButtonHelp.ContextMenu.IsOpen = true;
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Element Visuel à recouvrir
        /// </summary>
        public UIElement ElementVisuelARecouvrir
        {
            get
            {
                return (UIElement)GetValue(ElementVisuelARecouvrirProperty);
            }
            set
            {
                SetValue(ElementVisuelARecouvrirProperty, value);
            }
        }

        /// <summary>
        /// Titre de l'élément
        /// </summary>
        public UIElement TitreElement
        {
            get
            {
                return (UIElement)GetValue(TitreElementProperty);
            }
            set
            {
                SetValue(TitreElementProperty, value);
            }
        }

        /// <summary>
        /// L'élément source est le menu qui affiche le menu ajouter
        /// </summary>
        public bool IsMenuAjoutSourceChecked
        {
            get
            {
                return (bool)GetValue(IsMenuAjoutSourceCheckedProperty);
            }
            set
            {
                SetValue(IsMenuAjoutSourceCheckedProperty, value);
            }
        }

        /// <summary>
        /// Changement de la visibilité du menu
        /// </summary>
        /// <param name="d">Objet de dépendance</param>
        /// <param name="e">Arguments</param>
        private static void OnIsMenuAjoutSourceChecked(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only opening the menu triggers a resize; closing is handled by
            // ButtonAjout_Unchecked. This callback can also run when a binding sets the value
            // before the template is applied. At that point the grid is null and the method
            // returns early.
            if ((bool)e.NewValue)
            {
                var ajoutMenu = d as ControlMenuAjout;
                ajoutMenu?.UpdateMinHeight();
            }
        }

        /// <summary>
        /// Items du menu ajouter
        /// </summary>
        public IEnumerable<ItemMenuAjouterVM> ItemsMenuAjouter
        {
            get
            {
                return (IEnumerable<ItemMenuAjouterVM>)GetValue(ItemsMenuAjouterProperty);
            }
            set
            {
                SetValue(ItemsMenuAjouterProperty, value);
            }
        }

        /// <summary>
        /// Commande pour afficher de l'aide en ligne
        /// </summary>
        public ICommand AfficherAideEnLigneCommand
        {
            get
            {
                return (ICommand)GetValue(AfficherAideEnLigneCommandProperty);
            }
            set
            {
                SetValue(AfficherAideEnLigneCommandProperty, value);
            }
        }

        /// <summary>
        /// Commande pour afficher le manuel de formation
        /// </summary>
        public ICommand AfficherManuelAutoFormation
        {
            get
            {
                return (ICommand)GetValue(AfficherManuelAutoFormationProperty);
            }
            set
            {
                SetValue(AfficherManuelAutoFormationProperty, value);
            }
        }

        #endregion

        #region Propriétés de dépendance

        /// <summary>
        /// Element Visuel à recouvrir
        /// </summary>
        public readonly static DependencyProperty ElementVisuelARecouvrirProperty;

        /// <summary>
        /// Titre de l'élément
        /// </summary>
        public readonly static DependencyProperty TitreElementProperty;

        /// <summary>
        /// L'élément source est le menu qui affiche le menu ajouter
        /// </summary>
        public readonly static DependencyProperty IsMenuAjoutSourceCheckedProperty;

        /// <summary>
        /// Items du menu ajouter
        /// </summary>
        public readonly static DependencyProperty ItemsMenuAjouterProperty;

        /// <summary>
        /// Commande pour afficher de l'aide en ligne
        /// </summary>
        public readonly static DependencyProperty AfficherAideEnLigneCommandProperty;

        /// <summary>
        /// Commande pour afficher le manuel de formation
        /// </summary>
        public readonly static DependencyProperty AfficherManuelAutoFormationProperty;

        #endregion
    }
}
