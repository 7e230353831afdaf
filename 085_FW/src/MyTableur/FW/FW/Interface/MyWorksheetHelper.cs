/*
 * Treats a worksheet as empty when it has no used range, or a used range of one cell whose Valeur
 * is null.
 */
using System;
using System.Linq;



namespace MyTableur.FW.FW.Interface
{
    public static class MyWorksheetHelper
    {
        public static bool IsUsedRangeVide(this IMyWorksheet worksheet)
        {
            var usedRange = worksheet.GetUsedRange();
            return usedRange is null || usedRange.Count() == 1 && usedRange.Valeur is null;
        }
    }
}
