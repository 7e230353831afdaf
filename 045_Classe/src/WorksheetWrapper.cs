#region Using

using DevExpress.Spreadsheet;
using MyTableur.FW.FW.Interface;

#endregion

internal sealed partial class WorksheetWrapper : IMyWorksheet
{
    private readonly Worksheet item;

    /// <summary>
    ///     Convertie une Worksheet DevExpress en IMyWorksheet
    /// </summary>
    /// <param name="range"></param>
    public WorksheetWrapper(Worksheet range)
    {
        item = range;
    }
    public IMyRange GetRange(int column, int row)
    {
        // Takes one-based column and row and converts them to the zero-based Cells[row, column]
        // order.
        return RangeRegistry.Get(item.Cells[row - 1, column - 1], null);
    }
    public IMyRange GetUsedRange()
    {
        // The data area covers only the part of the sheet in use; when it is null, null is
        // returned instead of a wrapper.
        var range = item.GetDataRange();
        return range == null ? null : RangeRegistry.Get(range, null);
    }

    /// <summary>
    /// Indique si la feuille a des formes
    /// </summary>
    /// <returns></returns>
    public bool HasShapes()
    {
        // Only charts are counted; other drawing objects on the sheet are not checked.
        return item.Charts.Any();
    }
    public string Nom { get { return item.Name; } set { item.Name = value; } }
}
