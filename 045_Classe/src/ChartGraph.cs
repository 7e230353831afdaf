#region Using

using DevExpress.Spreadsheet.Charts;
using MyTableur.FW.FW.Interface;

#endregion

internal sealed partial class ChartGraph : IMyGraphe
{
    /// <summary>
    /// Wrapped DevExpress chart this graph object adapts.
    /// </summary>
    private Chart chart;

    /// <summary>
    ///     Convertie un Graphique DevExpress en IMyGraphe
    /// </summary>
    /// <param name="graph"></param>
    public ChartGraph(Chart graph)
    {
        chart = graph;
    }

    /// <summary>
    /// Has no effect in this wrapper.
    /// </summary>
    public void Selectionner()
    {
    }
}
