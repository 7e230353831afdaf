/*
 * Data grid column whose cells each show one DataGridElementVM taken from the row item by the
 * column's position. The element's value is shown as trimmed text, and its grey, indicator and
 * suggested-indicator states are bound onto MrDataGridCell cells. Editing reuses the same display
 * element, so the column has no separate editor.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.VueModele;
using System.Linq;
using System.Windows;
using System.Windows.Data;

/// <summary> Colonne de la datagrid </summary>
internal sealed class ElementDataGridColumn : DataGridBoundColumn
{
    /// <summary> Constructeur </summary>
    public ElementDataGridColumn()
    {
    }

    #region Méthodes

    /// <summary>
    /// Editing mode builds the same read-only text element as display mode.
    /// </summary>
    protected override FrameworkElement GenerateEditingElement(DataGridCell dataGridCell,
        object dataItem)
    {
        return GenerateElement(dataGridCell, dataItem);
    }


    protected override FrameworkElement GenerateElement(DataGridCell dataGridCell, object dataItem)
    {
        // Each row item must enumerate one DataGridElementVM per column; the cell is picked by the
        // column's position in the grid's Columns collection, so reordering keeps the same element.
        var indexColonne = DataGridOwner?.Columns.IndexOf(this) ?? DisplayIndex;
        // The row item must be an IEnumerable<DataGridElementVM>. The cast throws otherwise, and
        // ElementAt throws if the row has fewer elements than the column index.
        var laveurTrailingCell = ((IEnumerable<DataGridElementVM>)dataItem).ElementAt(indexColonne);
        // The three state bindings are set only on MrDataGridCell. Other cell types get the text
        // alone.
        if (dataGridCell is MrDataGridCell mrDataGridCell)
        {
            mrDataGridCell.SetBinding(MrDataGridCell.IsGrisedProperty,
                new Binding(DataGridElementVM.GrisedPropertyName)
                {
                    Source = laveurTrailingCell
                });
            mrDataGridCell.SetBinding(MrDataGridCell.IsIndicateurProperty,
                new Binding(DataGridElementVM.IndicateurPropertyName)
                {
                    Source = laveurTrailingCell
                });
            mrDataGridCell.SetBinding(MrDataGridCell.IsIndicateurSuggeredProperty,
                new Binding(DataGridElementVM.IndicateurSuggeredPropertyName)
                {
                    Source = laveurTrailingCell
                });                
        }

        // The text is read once when the cell is generated and is not bound, unlike the three cell
        // states. A null value gives empty text, and long text is cut with an ellipsis.
        var texteBlock = new TextBlock
        {
            Text = laveurTrailingCell.GetDataValue()?.ToString(),
            Padding = new Thickness(7, 0, 7, 0),
            TextTrimming = TextTrimming.CharacterEllipsis
        };

        var grid = new Grid
        {
            IsManipulationEnabled = true,
            Children = {texteBlock}
        };

        return grid;
    }

    #endregion
}
