/*
 * Shows a list of items laid out in a Grid panel taken from the control template, with a selection
 * that grows to fill a rectangle of cells. Each item is wrapped in a GridBoxItem whose row, column
 * and spans place it in that grid. Lignes adds rows 126 units high and Colonnes adds equal
 * star-width columns. The panel is found only once the control has loaded, so counts set earlier
 * are just stored and applied then. A left click with Control held is handled here instead of by
 * the ListBox, and EtendreSelection widens the selection until it covers a whole rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyCore.FW;
using GalroVik.RUI.Vue.Helpers;

namespace GalroVik.RUI.Composant
{
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(GridBoxItem))]
    [TemplatePart(Name = "PART_gridBoxPanel", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_ItemsPresenter", Type = typeof(ItemsPresenter))]
    public sealed class GridBox : ListBox
    {
        #region Variables locales

        /// <summary>
        /// Grid named PART_gridBoxPanel; it stays null until GridBox_Loaded runs, and DefinirLignes
        /// and DefinirColonnes do nothing while it is null.
        /// </summary>
        Grid panneauGrille;

        #endregion

        #region Propriétés de dépendance

        /// <summary>
        /// Both counts default to 0, so the panel starts with no definitions; each change rebuilds
        /// that dimension from scratch.
        /// </summary>
        public static readonly DependencyProperty LignesProperty = DependencyProperty.Register("Lignes", typeof(int), typeof(GridBox), new PropertyMetadata(0, OnLignesChanged));
        public static readonly DependencyProperty ColonnesProperty = DependencyProperty.Register("Colonnes", typeof(int), typeof(GridBox), new PropertyMetadata(0, OnColonnesChanged));
        static readonly String nomCouleurSelection = ReflexionHelper<GridBox>.GetNomMembreSansAjout(x => x.CouleurSelection);
        public static readonly DependencyProperty CouleurSelectionProperty = DependencyProperty.Register(nomCouleurSelection, typeof(Brush), typeof(GridBox), new UIPropertyMetadata(null));
        #endregion

        #region Constructeur

        static GridBox()
        {
            // Makes the control look up its default style under the GridBox type key rather than
            // reusing the ListBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridBox), new FrameworkPropertyMetadata(typeof(GridBox)));
        }

        public GridBox()
        {
            Loaded += GridBox_Loaded;
        }

        #endregion

        #region Evénements

        void GridBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes at once so the template lookup and the row and column setup run only
            // for the first Loaded event.
            Loaded -= GridBox_Loaded;

            // The Grid is searched as a named child beneath PART_ItemsPresenter rather than taken
            // from the control template directly.
            ItemsPresenter presenter = Template.FindName("PART_ItemsPresenter",this) as ItemsPresenter;
            panneauGrille = ControlHelper.FindChild<Grid>(presenter,"PART_gridBoxPanel");

            // Applies the values stored before loading, when the change callbacks could not reach
            // the panel.
            DefinirLignes(this, Lignes);
            DefinirColonnes(this, Colonnes);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a GridBoxItem, which EtendreSelection and the mouse
            // handler rely on when reading Ligne and Colonne.
            return new GridBoxItem();
        }

        static void OnLignesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridBox gridBox = (GridBox)d;
            int nombre = (int)e.NewValue;
            DefinirLignes(gridBox, nombre);
        }

        /// <summary>
        /// Clears and recreates all row definitions, so repeating the same count is harmless and 0
        /// leaves the grid with none.
        /// </summary>
        static void DefinirLignes(GridBox gridBox, int nombre)
        {
            if (gridBox.panneauGrille != null)
            {
                gridBox.panneauGrille.RowDefinitions.Clear();
                for (int i = 0; i < nombre; i++)
                {
                    gridBox.panneauGrille.RowDefinitions.Add(new RowDefinition { Height = new GridLength(126) });
                }
            }
        }

        public int Lignes
        {
            get { return (int)GetValue(LignesProperty); }
            set { SetValue(LignesProperty, value); }
        }

        static void OnColonnesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridBox gridBox = (GridBox)d;
            int nombre = (int)e.NewValue;
            DefinirColonnes(gridBox, nombre);
        }

        /// <summary>
        /// Same rebuild as DefinirLignes for columns; star widths share the available width
        /// equally, so 4 columns each take a quarter.
        /// </summary>
        static void DefinirColonnes(GridBox gridBox, int nombre)
        {
            if (gridBox.panneauGrille != null)
            {
                gridBox.panneauGrille.ColumnDefinitions.Clear();
                for (int i = 0; i < nombre; i++)
                {
                    gridBox.panneauGrille.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
            }
        }

        public int Colonnes
        {
            get { return (int)GetValue(ColonnesProperty); }
            set { SetValue(ColonnesProperty, value); }
        }

        public Brush CouleurSelection
        {
            get { return (Brush)GetValue(CouleurSelectionProperty); }
            set { SetValue(CouleurSelectionProperty, value); }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // Only a left press with Control held goes through the rectangle logic; other clicks
            // keep the ListBox's usual selection handling.
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Walks up from the clicked element to its container, so clicks on content inside
                // an item still count; clicks outside any item are ignored.
                GridBoxItem item = ControlHelper.FindAncestor<GridBoxItem>(e.OriginalSource as DependencyObject);
                if (item != null)
                {
                    // Marking the event handled keeps the ListBox from applying its own
                    // Control-click toggle on top of this selection.
                    e.Handled = true;

                    if (SelectedItems.Count == 0)
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        // Maps the selected data items to their containers, since position and
                        // span live on the containers.
                        List<GridBoxItem> selection = SelectedItems.OfType<object>().Select(ConteneurSelection).ToList();

                        if (!selection.Contains(item))
                        {
                            selection.Add(item);
                            EtendreSelection(selection);
                        }
                        else
                        {
                            // Clicking an item already selected restarts the rectangle from the
                            // top-left item of the old selection to the clicked one; the old list
                            // was captured before UnselectAll, so it is still usable here.
                            UnselectAll();
                            GridBoxItem premier = TrouverPremierItem(selection);
                            List<GridBoxItem> nouvelleSelection = new List<GridBoxItem>();

                            if (premier != null)
                            {
                                nouvelleSelection.Add(premier);
                            }
                            nouvelleSelection.Add(item);

                            EtendreSelection(nouvelleSelection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grows the selection to every item touching the rectangle between its extreme rows and
        /// columns, then marks all of it selected.
        /// </summary>
        void EtendreSelection(List<GridBoxItem> selection)
        {
            List<GridBoxItem> items = Items.OfType<object>().Select(ConteneurItem).ToList();

            int ligneMin;
            int ligneMax;
            int colonneMin;
            int colonneMax;
            int nouvelleLigneMin;
            int nouvelleLigneMax;
            int nouvelleColonneMin;
            int nouvelleColonneMax;

            // Repeats until the bounds stop changing, because an added item starting above or left
            // of the rectangle widens it and may pull in more items; the selection only grows, so
            // the loop ends. Example: with (1,1) and (2,2) selected, an item at row 0 with
            // LigneSpan 2 in column 1 covers rows 0 to 1 (0 <= 2 and 1 >= 1), is added, and
            // ligneMin drops to 0, forcing another pass.
            do
            {
                ligneMin = selection.Min(x => x.Ligne);
                ligneMax = selection.Max(x => x.Ligne);
                colonneMin = selection.Min(x => x.Colonne);
                colonneMax = selection.Max(x => x.Colonne);

                foreach (GridBoxItem item in items)
                {
                    bool nonSelectionne = !selection.Contains(item);
                    bool debutLigneDansZone = item.Ligne <= ligneMax;
                    // An item overlaps when its rows from Ligne to Ligne + LigneSpan - 1 meet
                    // ligneMin..ligneMax and likewise for columns; the bounds themselves use only
                    // starting rows and columns.
                    bool finLigneDansZone = ((item.Ligne + item.LigneSpan) - 1) >= ligneMin;
                    bool debutColonneDansZone = item.Colonne <= colonneMax;
                    bool finColonneDansZone = ((item.Colonne + item.ColonneSpan) - 1) >= colonneMin;

                    if (nonSelectionne && debutLigneDansZone && finLigneDansZone && debutColonneDansZone && finColonneDansZone)
                    {
                        selection.Add(item);
                    }
                }

                nouvelleLigneMin = selection.Min(x => x.Ligne);
                nouvelleLigneMax = selection.Max(x => x.Ligne);
                nouvelleColonneMin = selection.Min(x => x.Colonne);
                nouvelleColonneMax = selection.Max(x => x.Colonne);
            } while (ligneMin != nouvelleLigneMin || ligneMax != nouvelleLigneMax || colonneMin != nouvelleColonneMin || colonneMax != nouvelleColonneMax);

            // Every item in the rectangle is marked selected.
            selection.ForEach(x => x.IsSelected = true);
        }

        /// <summary>
        /// Replaces the current pick only with an item whose row and column are both at or before
        /// it. Example: (2,1), (1,3), (0,0) picks (2,1), keeps it since 3 &gt; 1, then takes (0,0).
        /// Returns null for an empty list.
        /// </summary>
        private static GridBoxItem TrouverPremierItem(IEnumerable<GridBoxItem> items)
        {
            GridBoxItem premier = null;
            foreach (GridBoxItem item in items)
            {
                if (premier == null || (item.Ligne <= premier.Ligne && item.Colonne <= premier.Colonne))
                {
                    premier = item;
                }
            }
            return premier;
        }

        /// <summary>
        /// ItemContainerGenerator returns the container generated for a data item, or null when
        /// none exists; the cast requires a GridBoxItem.
        /// </summary>
        private GridBoxItem ConteneurSelection(object item)
        {
            return (GridBoxItem)ItemContainerGenerator.ContainerFromItem(item);
        }

        private GridBoxItem ConteneurItem(object item)
        {
            return (GridBoxItem)ItemContainerGenerator.ContainerFromItem(item);
        }
        #endregion
    }
}
