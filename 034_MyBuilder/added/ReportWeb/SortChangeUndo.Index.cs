using System.Linq;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;

internal sealed partial class SortChangeUndo
{
    /// <summary>
    /// A field that stops sorting leaves the order (index 0); one that starts sorting comes after the fields of its
    /// list that already sort.
    /// </summary>
    private static int GetIndexTriIndicateur(ChampReportVM champReportVM, EnumTri newTypeTri)
    {
        if (newTypeTri == EnumTri.Aucun)
            return 0;
        return champReportVM.GetListeChamps().Where(c => c != champReportVM && c.TypeTri != EnumTri.Aucun).Select(c => c.IndexTri).DefaultIfEmpty(0).Max() + 1;
    }
}
