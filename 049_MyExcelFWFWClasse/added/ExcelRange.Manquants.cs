using System.Collections.Generic;
using System.Linq;
using MyTableur.FW.FW.Interface;
using Range = Microsoft.Office.Interop.Excel.Range;

/// <summary>The wrapped Excel range, and the areas of a multiple range.</summary>
internal sealed partial class ExcelRange
{
    public List<IMyRange> SousRanges => _rg.Areas.Cast<Range>().Select(area => (IMyRange)new ExcelRange(area)).ToList();

    internal Range GetRange() => _rg;
}

namespace MyExcel.FW.FW.Classe
{
    /// <summary>The wrapped Excel sheet.</summary>
    internal sealed partial class ExcelWorksheetWrapper
    {
        private Microsoft.Office.Interop.Excel._Worksheet WSExcel
        {
            get => wSheet;
            set => wSheet = value;
        }

        internal Microsoft.Office.Interop.Excel._Worksheet GetExcelWorksheet() => WSExcel;
    }

    /// <summary>The wrapped Excel shape.</summary>
    internal sealed partial class ExcelShapeWrapper
    {
        private Microsoft.Office.Interop.Excel.Shape SharpExcel
        {
            get => ls_shape;
            set => ls_shape = value;
        }

        internal Microsoft.Office.Interop.Excel.Shape GetShape() => SharpExcel;
    }
}
