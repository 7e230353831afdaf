using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyKernel.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalroVik.FW.Attribut;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// DataGrid majoritairement utilisé pour afficher un Excel réprésenté par une List de List<string>
    /// </summary>
    public sealed partial class DataGridTableur : DataGrid
    {
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public DataGridTableur()
        {
            AutoGenerateColumns = false;
        }

        /// <summary>
        /// Nom de la propriété de dépendance
        /// </summary>
        private static readonly string EnteteColonnePropertyName = ReflexionHelper<DataGridTableur>.GetNomMembreAvecAjout(c => c.EnteteColonne);

        /// <summary>
        /// Représente la propriété de dépendance à observer pour effectuer le binding EnteteColonne
        /// </summary>
        public static readonly DependencyProperty EnteteColonneProperty = DependencyProperty.Register(EnteteColonnePropertyName, typeof(List<string>), typeof(DataGridTableur), new UIPropertyMetadata(new List<string>()));

        /// <summary>
        /// Texte d'entête de colonne lorsque l'affichage de l'entête est activée
        /// </summary>
        public List<string> EnteteColonne
        {
            get { return (List<string>)GetValue(EnteteColonneProperty); }

            set { SetValue(EnteteColonneProperty, value); }
        }

        /// <summary>
        /// Lorsque la liste d'éléments à afficher est changé, Est invoquée la création des colonnes du tableur
        /// </summary>
        /// <param name="oldValue">Ancienne valeur</param>
        /// <param name="newValue">Nouvelle valeur</param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Materializes the source once into an indexable list, so the row counts below and the
            // base class see the same items. A null source is treated as an empty list.
            var liste = newValue as IList<object> ?? (newValue ?? new object[0]).Cast<object>().ToList();
            base.OnItemsSourceChanged(oldValue, newValue == null ? null : liste);
            Columns.Clear();

            // Only rows that are themselves lists count. The widest row decides how many columns
            // the grid needs.
            var compteItemsList = liste.OfType<IList>().Select(item => item.Count).ToList();

            // An empty source, or one with no list rows, leaves the grid with no columns.
            if (compteItemsList.Any())
            {
                var indexMax = compteItemsList.Max();

                // Columns are built only when the header count equals the widest row, for example
                // 5 headers for rows of up to 5 cells. Any mismatch leaves the grid with no
                // columns at all.
                if (EnteteColonne != null && EnteteColonne.Count == indexMax)
                {
                    for (var index = 0; index < indexMax; index++)
                    {
                        var colonne = new ElementDataGridColumn
                                      {
                                          Binding = new System.Windows.Data.Binding("[" + index + "]"), Header = EnteteColonne[index]
                                      };

                        Columns.Add(colonne);
                    }
                }
            }
        }

        /// <summary>
        /// Événement associé au tri de la DataGrid
        /// </summary>
        /// <param name="eventArgs">Arguments de l'événement de tri de la grille</param>
        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            // Holding either Ctrl key keeps the current selection, so the sorted column is added
            // to it instead of replacing it.
            if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                foreach (var cell in EnumerateCells())
                {
                    cell.IsSelected = false;

                    if (!Equals(cell.Column, eventArgs.Column))
                    {
                        cell.IsSelected = false;
                    }
                }
            }

            // Each row is fetched through GetRow, which may scroll to make a virtualized row exist
            // before its cell is selected.
            for (var ligne = Items.Count - 1; ligne >= 0; ligne--)
            {
                var dataGridRow = this.GetRow(ligne);
                // The column's place in Columns is used, as it stays the same when columns are
                // reordered on screen. GetCell returns null for a row that
                // cannot be materialized, and this line does not check for it.
                this.GetCell(dataGridRow, Columns.IndexOf(eventArgs.Column)).IsSelected = true;
            }
        }

        /// <summary>
        /// Retourne le contenu de toutes les cellules dataGrid sélectionnées
        /// </summary>
        /// <returns>Liste des éléments des cellules sélectionnées</returns>
        // ReSharper disable once MemberCanBePrivate.Global
        internal List<DataGridElementVM> GetSelectedElements() => SelectedCells.Select(cellule => (DataGridElementVM)cellule.Item).ToList();

        /// <summary>
        /// Détermine si les cellules sélectionnées sont sur la même ligne ou colonne
        /// </summary>
        /// <param name="contenuCellule">liste contenu des cellules sélectionnées</param>
        /// <param name="rowIndex">Ligne sélectionnées courante</param>
        /// <param name="columnIndex">Colonne sélectionnées courante</param>
        /// <returns>Confirmation de la ligne ou colonne en commun</returns>
        // ReSharper disable once MemberCanBePrivate.Global
        internal static bool IsAlignedSelection(List<DataGridElementVM> contenuCellule, int rowIndex, int columnIndex)
        {
            // An empty selection counts as aligned, so the caller may extend it freely.
            if (contenuCellule.Count > 0)
            {
                var premierPoint = contenuCellule[0].GetPoint();

                if (contenuCellule.Count == 1)
                {
                    // A single selected cell allows a candidate on either its column (X) or its
                    // row (Y).
                    return columnIndex == premierPoint.X || rowIndex == premierPoint.Y;
                }

                // With two or more cells, only the first two decide the axis of the selection. The
                // candidate must then lie on that same column or row.
                var deuxiemePoint = contenuCellule[1].GetPoint();
                return premierPoint.X == deuxiemePoint.X && columnIndex == premierPoint.X || premierPoint.Y == deuxiemePoint.Y && rowIndex == premierPoint.Y;
            }

            return true;
        }

        /// <summary>
        /// Trouve la cellule selon l'index de la ligne et de la colonne
        /// </summary>
        /// <param name="rowIndex">Numéro de l'index de la ligne</param>
        /// <param name="columnIndex">Numéro de l'index de la colonne</param>
        /// <returns>Element container et autre inforamtion de la grille</returns>
        private MrDataGridCell GetCell(int rowIndex, int columnIndex) => GetCell(GetRow(rowIndex), columnIndex) as MrDataGridCell;

        /// <summary>
        /// Trouve la cellule selon son index et la nouvelle ligne associée
        /// </summary>
        /// <param name="nouvelleLigneAssociee">Ligne selon le nouvel index</param>
        /// <param name="columnIndex">index de la colonne sélectionnée selon le raw index</param>
        /// <returns>Cellule trouvée, ou null</returns>
        private DataGridCell GetCell(DataGridRow nouvelleLigneAssociee, int columnIndex)
        {
            // Veille à ce que la ligne ne soit pas nulle
            if (nouvelleLigneAssociee != null)
            {
                var presenter = ControlHelper.FindVisualChild<DataGridCellsPresenter>(nouvelleLigneAssociee);

                // A row that has not been rendered has no cells presenter yet. Scrolling it into
                // view forces it to be generated.
                if (presenter == null)
                {
                    ScrollIntoView(nouvelleLigneAssociee, Columns[columnIndex]);
                    presenter = ControlHelper.FindVisualChild<DataGridCellsPresenter>(nouvelleLigneAssociee);
                }

                // Range check for the column index. Note that Columns[columnIndex] above is
                // reached before this check when the presenter is missing.
                if (columnIndex >= Columns.Count || columnIndex < 0)
                {
                    return null;
                }

                // Returns null if the cell container for that column has not been generated.
                return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);

            }

            return null;
        }

        /// <summary>
        /// Recupère une IEnumerable de MrDataGridCell
        /// </summary>
        /// <returns>Reference IEnumerable de MrDataGridCell</returns>
        private IEnumerable<MrDataGridCell> EnumerateCells() => new MrGridCellsCollection(this);

        /// <summary>
        /// Trouve et génère la réference de l'élément contenu dans la ligne sélectionnée
        /// </summary>
        /// <param name="rowIndex">numéro de la ligne sélectionnée  </param>
        /// <returns>Element container et autre inforamtion de la grille</returns>
        private DataGridRow GetRow(int rowIndex)
        {
            // With virtualization, rows outside the viewport have no container, so
            // ContainerFromIndex returns null for them.
            var nouvelleLigneAssociee = (DataGridRow)ItemContainerGenerator.ContainerFromIndex(rowIndex);

            // Tente de trouver l'élément selon s'il a été trouvé ou qu'il est en virtuel
            if (nouvelleLigneAssociee == null)
            {
                if (rowIndex >= Items.Count || rowIndex < 0)
                {
                    return null;
                }

                // The layout pass lets containers that are still pending be created before
                // scrolling.
                UpdateLayout();

                ScrollIntoView(Items[rowIndex]);
                nouvelleLigneAssociee = (DataGridRow)ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }

            return nouvelleLigneAssociee;
        }

        /// <summary>
        /// Vérifie si les cellules sélectionnées sont sur la même ligne ou colonne
        /// </summary>
        /// <returns>Confirmation de la ligne ou colonne en commun</returns>
        // ReSharper disable once MemberCanBePrivate.Global
        internal bool AreSelectedCellsAligned()
        {
            var predicate = new FirstCellPosition();

            var contenuCellule = GetSelectedElements();

            // Unlike IsAlignedSelection, an empty selection here returns false.
            if (contenuCellule.Count == 0)
            {
                return false;
            }

            predicate.FirstX = contenuCellule.First().GetPoint().X;
            predicate.FirstY = contenuCellule.First().GetPoint().Y;

            // Every selected cell must share a row or a column with the first cell, as decided by
            // VerificationDesCellules.
            return contenuCellule.All(predicate.VerificationDesCellules);
        }

        /// <summary>
        /// Position de la première cellule sélectionnée
        /// </summary>
        private sealed partial class FirstCellPosition
        {
            public int FirstX;

            public int FirstY;
        }
    }
}
