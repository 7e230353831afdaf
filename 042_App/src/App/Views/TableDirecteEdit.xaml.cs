/*
 * Editing window for a mapping table grid whose columns are built in code rather than XAML. When
 * the grid's DataContext becomes a TableCorrespondanceVM, the code clears the columns, adds a key
 * column at index 0 and one value column per NomColonnes entry, then follows that collection to
 * add or rebuild columns and resize them. The window view model becomes the DataContext on first
 * activation, and its CancelCommand runs when the window closes. Keyboard and selection handlers
 * make the grid behave like a spreadsheet: a selected cell opens for editing, Enter commits and
 * moves down, and Ctrl+V pastes into the selected table.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MyCore.FW.Classe;
using GalroVik.RUI.Vue.Helpers;
using GalroVik.RUI.Vue.Resources;
using MyKernel.RUI.Comparer;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue.ProprietesAttacheds;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace App.Views;

/// <summary>
/// Logique d'interaction pour TableMappingWindow.xaml
/// </summary>
internal sealed partial class TableMappingWindow
{
    /// <summary>
    /// Window-level view model, held until the first activation assigns it as DataContext; the grid
    /// handlers reach the current table through its SelectedTable.
    /// </summary>
    private readonly TableCorrespondenceListVM _tableCorrespondanceEditVM;

    public TableMappingWindow(TableCorrespondenceListVM tableCorrespondanceEditVM)
    {
        _tableCorrespondanceEditVM = tableCorrespondanceEditVM;
        InitializeComponent();
    }

    public override string NomUniquePourSizeForm => @"TableCorrespondanceEdit";

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);

        // Only the first activation sets the DataContext, so later activations never replace a
        // context that was set earlier.
        if (DataContext == null) DataContext = _tableCorrespondanceEditVM;
    }

    protected override void OnClosing(object? sender, CancelEventArgs e)
    {
        base.OnClosing(sender, e);
        // Called without checking e.Cancel, so it also runs when the base handling cancels the
        // close.
        _tableCorrespondanceEditVM.CancelCommand();
    }

    private void Fenetre_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Matches Ctrl alone: if Shift or Alt is also held, the equality fails and the key goes
        // through untouched.
        if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
        {
            var coller = true;

            // Only the last selected cell is checked, so other selected cells in edit mode do not
            // block the table paste.
            var lastSelectedCellInfo = mappingGrid.SelectedCells.LastOrDefault();
            var editableTextBlockAvecBoutons = GetEditableTextBlockAvecBoutons(lastSelectedCellInfo);
            if (editableTextBlockAvecBoutons is { IsEnEdition: true })
                // Je ne gère pas le ctrl+v, pour laisser le traitement standard de ctrl+v quand on est en édition dans une cellule
                coller = false;

            if (coller)
            {
                _tableCorrespondanceEditVM.SelectedTable?.CollerPressePapier();
                // Marking the key as handled keeps the grid from also processing Ctrl+V after the
                // table paste.
                e.Handled = true;
            }
        }
    }

    private void DataGridTC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Columns are cleared for every new DataContext, including null or a non-table value, so
        // the previous table's columns never remain.
        ViderColonnes();

        if (e.NewValue is TableCorrespondanceVM tableCorrespondanceVM)
        {
            // Removing the handler before adding it keeps it from being attached twice when the
            // same table instance comes back.
            tableCorrespondanceVM.NomColonnes.CollectionChanged -= NomColonnes_CollectionChanged;

            // On peut binder en TwoWay, mais pour des raisons opaques, parfois, j'avais l'impression que le temps d'écriture, supérieur au temps de lecture, empêchant le IsCleEditable d'avoir la bonne valeur.
            mappingGrid.SetBinding(ItemsControl.ItemsSourceProperty,
                new Binding(TableCorrespondanceVM.LignesBindedName) { Source = tableCorrespondanceVM });
            // The key column goes in first, so grid column i+1 matches NomColonnes[i]; the Remove
            // handler relies on this offset.
            AjouterColonneCle();

            // On bind les colonnes
            foreach (var nomColonne in tableCorrespondanceVM.NomColonnes) AjouterColonneBindable(tableCorrespondanceVM, nomColonne);

            // Widths are computed once every column exists, so the star sizing sees the whole set.
            MajWidth();

            // Subscription comes after the initial build; later name changes are then applied one
            // by one by NomColonnes_CollectionChanged.
            tableCorrespondanceVM.NomColonnes.CollectionChanged += NomColonnes_CollectionChanged;
        }
    }

    private void ViderColonnes()
    {
        mappingGrid.Columns.Clear();
    }

    /// <summary>
    /// Builds the first column. Each row's key is shown in an EditableTextBlockAvecBoutons that is
    /// enabled only when the row's IsCleEditable is true and whose delete button runs the row's
    /// delete command.
    /// </summary>
    private void AjouterColonneCle()
    {
        var cellTemplateCle = new DataTemplate(typeof(LigneTableCorrespondanceVM));
        var eFactoryCle = new FrameworkElementFactory(typeof(EditableTextBlockAvecBoutons));
#pragma warning disable 618
        // Two-way with a PropertyChanged trigger, so each keystroke reaches the key's name, not
        // only the loss of focus.
        eFactoryCle.SetBinding(EditableTextBlockAvecBoutons.TexteModifiableProperty,
            new Binding(LigneTableCorrespondanceVM.ClefName + @""" ""/" + NommableValeurBaseVM.NomName)
            {
                Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
#pragma warning restore 618
        eFactoryCle.SetBinding(IsEnabledProperty, new Binding(LigneTableCorrespondanceVM.IsCleEditableName));
        eFactoryCle.SetBinding(EditableTextBlockAvecBoutons.SupprimerCommandProperty,
            new Binding(LigneTableCorrespondanceVM.SupprimerLigneCommandName));
        eFactoryCle.SetBinding(EditableTextBlockAvecBoutons.IsEnEditionProperty,
            new Binding(LigneTableCorrespondanceVM.ClefName + @""" ""/" + ValeurTexteModifiableVM.IsInEditionName));
        eFactoryCle.SetValue(EditableTextBlockAvecBoutons.FiligraneProperty, Traduction.rs_NouvelleCle);
        cellTemplateCle.VisualTree = eFactoryCle;

        var columnCle = new DataGridTemplateColumn
        {
            Header = Traduction.rs_CleEntree,
            CanUserSort = true,
            SortMemberPath = LigneTableCorrespondanceVM.ClefName + @""" ""/" + NommableValeurBaseVM.NomName,
            CellTemplate = cellTemplateCle
        };
        // The key column gets a comparer built with -1, while value columns pass their own index,
        // so one comparer type serves every column.
        CustomSortBehaviour.SetCustomSorter(columnCle, new LigneTableCorrespondanceComparer(-1));

        mappingGrid.Columns.Add(columnCle);

        // Custom sorting is requested on the key column as soon as it is added, before any value
        // column exists.
        CustomSortBehaviour.HandleCustomSorting(mappingGrid,
            new DataGridSortingEventArgs(columnCle));
    }

    /// <summary>
    /// Creates the grid column for one NomColonnes entry. The header is a live editable box bound
    /// to that entry's name, whose delete button passes the entry to SupprimerColonneCommand. Each
    /// cell edits the row's Valeurs at the same index.
    /// </summary>
    private void AjouterColonneBindable(TableCorrespondanceVM tableCorrespondanceVM, ValeurTexteModifiableVM nomColonne)
    {
        // On va créer une column, en binding à une ValeurTexteModifiableVM, dont on a fait l'accès par index dans la collection
        var indexColonne = tableCorrespondanceVM.NomColonnes.IndexOf(nomColonne);

        // HeaderColonne est entièrement bindable sur NomColonnes[i].Valeur
        var bindingNomColonne =
            new Binding(TableCorrespondanceVM.NomColonnesName + @"[" + indexColonne + @"]/" +
                        NommableValeurBaseVM.NomName) { Source = tableCorrespondanceVM };
        // A single control instance serves as the header and switches to edit mode when it gets
        // focus.
        var editableTextBlockAvecBoutons = new EditableTextBlockAvecBoutons
        {
            IsPasserEnEditionAuFocus = true,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        editableTextBlockAvecBoutons.SetBinding(EditableTextBlockAvecBoutons.TexteModifiableProperty,
            bindingNomColonne);
        editableTextBlockAvecBoutons.SetBinding(EditableTextBlockAvecBoutons.SupprimerCommandProperty,
            new Binding(TableCorrespondanceVM.SupprimerColonneCommandName) { Source = tableCorrespondanceVM });
        editableTextBlockAvecBoutons.SetBinding(EditableTextBlockAvecBoutons.SupprimerCommandParameterProperty,
            new Binding(TableCorrespondanceVM.NomColonnesName + @"[" + indexColonne + @"]")
                { Source = tableCorrespondanceVM });

        var cellTemplate = new DataTemplate(typeof(LigneTableCorrespondanceVM));
        var eFactory = new FrameworkElementFactory(typeof(EditableTextBlockAvecBoutons));

#pragma warning disable 618
        // Each cell pushes every keystroke to Valeurs[index] of its row.
        eFactory.SetBinding(EditableTextBlockAvecBoutons.TexteModifiableProperty,
            new Binding(LigneTableCorrespondanceVM.ValeursName + @"[" + indexColonne + @"]/" +
                        NommableValeurBaseVM.NomName)
                {
                    Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
#pragma warning restore 618

        cellTemplate.VisualTree = eFactory;

        var columnTableauValeurs = new DataGridTemplateColumn
        {
            Header = editableTextBlockAvecBoutons,
            // Le sorter est différent, car ici les binding sont sur des collections d'éléments
            SortMemberPath = TableCorrespondanceVM.NomColonnesName + @"[" + indexColonne + @"]/" +
                             NommableValeurBaseVM.NomName,
            CellTemplate = cellTemplate
        };

        CustomSortBehaviour.SetCustomSorter(columnTableauValeurs,
            new LigneTableCorrespondanceComparer(indexColonne));

        // New columns are always appended after the existing ones.
        mappingGrid.Columns.Add(columnTableauValeurs);
    }

    /// <summary>
    /// Keeps the grid columns in step with NomColonnes. Add, Remove and Reset are applied, Replace
    /// and Move throw, and widths are recomputed after each applied change.
    /// </summary>
    private void NomColonnes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Each added entry gets a column whose index comes from its current position in
                // NomColonnes.
                foreach (var valeurTexteModifiableVM in e.NewItems!.OfType<ValeurTexteModifiableVM>())
                    AjouterColonneBindable(_tableCorrespondanceEditVM.SelectedTable!, valeurTexteModifiableVM);

                break;

            // Grid columns are offset by one from NomColonnes because of the key column. Example:
            // with four names, removing the one at index 1 drops grid columns 2 to 4. Then the
            // names now at 1 and 2 get new columns bound to [1] and [2], which leaves the key
            // column plus three value columns.
            case NotifyCollectionChangedAction.Remove:
                // Supprimer les colonnes après l'index.
                foreach (var dataGridColumn in mappingGrid.Columns.Skip(e.OldStartingIndex + 1).ToList())
                    mappingGrid.Columns.Remove(dataGridColumn);

                // Recréer des columns pour les index impactés.
                foreach (var valeurTexteModifiableVM in _tableCorrespondanceEditVM.SelectedTable!.NomColonnes.Skip(
                             e.OldStartingIndex))
                    AjouterColonneBindable(_tableCorrespondanceEditVM.SelectedTable!, valeurTexteModifiableVM);

                break;

            case NotifyCollectionChangedAction.Reset:
                // Reset clears every column, including the key column, and nothing here adds them
                // back.
                ViderColonnes();
                break;

            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
                throw new InterneException(@"Action non prise en charge.");

            default:
                throw new ArgumentOutOfRangeException();
        }

        MajWidth();
    }

    /// <summary>
    /// Sizes the columns first to their content. If together they leave spare room, all columns are
    /// then set to equal star widths that fill the grid.
    /// </summary>
    private void MajWidth()
    {
        // This first layout pass makes the grid's ActualWidth current before the comparison below.
        mappingGrid.UpdateLayout();

        if (mappingGrid.Columns.Count > 0)
        {
            // On force l'effacement du width pour que le calcul avec des astérisques prenne bien en compte la taille du tableau de données, et pas l'affichage actuel des colonnes (proportionnel à leur taille)
            foreach (var column in mappingGrid.Columns)
            {
                column.Width = DataGridLength.Auto;
                // Resetting DisplayIndex to the collection position undoes any column reordering
                // done by dragging.
                column.DisplayIndex = mappingGrid.Columns.IndexOf(column);
            }

            mappingGrid.UpdateLayout();

#pragma warning disable 618
            // Auto widths are summed after the second layout pass. Example: columns of 120, 90 and
            // 90 give 300, so in an 800-wide grid they switch to 1* each, a third of the space
            // apiece. If they sum beyond the grid width minus the scroll bar, they keep their auto
            // widths.
            var actualWidth = mappingGrid.Columns.Sum(x => x.ActualWidth);
#pragma warning restore 618
            if (actualWidth < mappingGrid.ActualWidth - Valeurs.EpaisseurScrollBar)
                foreach (var column in mappingGrid.Columns)
                    // On pointe le compilo dans la bonne direction pour éviter des "conversions ambiguë" en double
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
        }
    }

    /// <summary>
    /// Finds the editor inside a cell. Returns null when the item's row has no generated container,
    /// for example a row scrolled out of a virtualized grid.
    /// </summary>
    private EditableTextBlockAvecBoutons? GetEditableTextBlockAvecBoutons(DataGridCellInfo cellInfo)
    {
        // On recherche la cellule de type EditableTextBlockAvecBoutons correspondant, pour initialiser l'édition
        if (mappingGrid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item) is DataGridRow row)
            return ControlHelper.FindVisualChild<EditableTextBlockAvecBoutons>(
                ControlHelper.GetCell(mappingGrid, row, mappingGrid.Columns.IndexOf(cellInfo.Column)));

        return null;
    }

    /// <summary>
    /// Opens the newly selected cell for editing, spreadsheet style, on mouse or other selection
    /// changes but not while an arrow key is held.
    /// </summary>
    private void DataGridTC_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        // Bizarrement, je revois ça avec la version 9.0.202 de RC. On dirait que le SelectedCells n'est pas mis à jour à ce moment-là, pendant le déplacement de colonnes, du coup, en les DataGridCellInfo sont erronés.
        if (Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Down) || Keyboard.IsKeyDown(Key.Left) ||
            Keyboard.IsKeyDown(Key.Right))
            return;

        var lastAddedCellInfo = e.AddedCells.LastOrDefault();
        var editableTextBlockAvecBoutons = GetEditableTextBlockAvecBoutons(lastAddedCellInfo);
        // Only an enabled editor that is not already editing and has a delete button qualifies. If
        // the pointer is over that button, the cell is left as it is, so the click can reach the
        // button.
        if (editableTextBlockAvecBoutons is { IsEnabled: true, IsEnEdition: false, BoutonSupprimer: not null })
            if (!editableTextBlockAvecBoutons.BoutonSupprimer.IsMouseOver)
                // Edition de la cellule sélectionnée (pour faire comme dans Excel).
                editableTextBlockAvecBoutons.IsEnEdition = true;
    }

    /// <summary>
    /// Enter toggles the current cell. A closed editor opens if it is enabled; an open one commits
    /// and moves the selection one row down in the same column.
    /// </summary>
    private void DataGridTC_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            var dataGrid = (DataGrid)sender;
            var currentCell = dataGrid.CurrentCell;
            var editableTextBlockAvecBoutons = GetEditableTextBlockAvecBoutons(currentCell);

            if (editableTextBlockAvecBoutons != null)
            {
                if (!editableTextBlockAvecBoutons.IsEnEdition)
                {
                    if (editableTextBlockAvecBoutons.IsEnabled) editableTextBlockAvecBoutons.IsEnEdition = true;
                    // The key is handled even for a disabled editor, so Enter on a locked key does
                    // not move the selection.
                    e.Handled = true;
                }
                else
                {
                    editableTextBlockAvecBoutons.IsEnEdition = false;
                    e.Handled = true;

                    // Example: on row 3, column 2, the target is row 4, column 2.
                    var cellRowIndex = dataGrid.Items.IndexOf(currentCell.Item);
                    var targetRowIndex = cellRowIndex + 1;
                    var cellColumnIndex = dataGrid.Columns.IndexOf(currentCell.Column);

                    // Si on est sur la dernière ligne, on en crée une ligne vide supplémentaire.
                    var insererValeurVide = false;
                    // When the current row sits just above the row index returned by
                    // GetIndexLigneDefaut, an empty row is requested; the result says whether one
                    // was inserted.
                    if (_tableCorrespondanceEditVM.SelectedTable != null &&
                        cellRowIndex == _tableCorrespondanceEditVM.SelectedTable.GetIndexLigneDefaut() - 1)
                        insererValeurVide = _tableCorrespondanceEditVM.SelectedTable.InsererValeurVide();

                    // The selection moves unless the target is the default row in column 0 and no
                    // row was inserted. Example: if GetIndexLigneDefaut gives 5 and Enter is
                    // pressed on row 4, column 0, a failed insertion hands Enter back to the grid,
                    // while in column 1 the cell on row 5 is selected.
                    if ((_tableCorrespondanceEditVM.SelectedTable != null &&
                         (targetRowIndex != _tableCorrespondanceEditVM.SelectedTable.GetIndexLigneDefaut() ||
                          cellColumnIndex != 0)) || insererValeurVide)
                    {
                        // If the target row has no container, for example past the last row or not
                        // yet generated, all cells are unselected instead.
                        if (dataGrid.ItemContainerGenerator.ContainerFromIndex(targetRowIndex) is DataGridRow
                            targetRow)
                            ControlHelper.GetCell(dataGrid, targetRow, cellColumnIndex).IsSelected = true;
                        else
                            dataGrid.UnselectAllCells();
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cancelling the cleanup keeps row containers alive when they scroll out of view.
    /// </summary>
    private void DataGridTC_CleanUpVirtualizedItem(object? sender, CleanUpVirtualizedItemEventArgs e)
    {
        // Permettre de supprimer une ligne qui n'est pas visible actuellement, et qui va déclencher un rafraichissement des items, supprimant alors de fait la ligne en cours de suppression.
        e.Cancel = true;
    }
}
