/*
 * Wraps an Excel interop Shape behind the IMyGraphe interface, keeping it through the SharpExcel
 * property and selecting it in Excel on request.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using MyTableur.FW.FW.Interface;

namespace MyExcel.FW.FW.Classe
{
    internal sealed partial class ExcelShapeWrapper : IMyGraphe
    {

        private Microsoft.Office.Interop.Excel.Shape ls_shape;
        internal ExcelShapeWrapper(Microsoft.Office.Interop.Excel.Shape plShape)
        {
            this.SharpExcel = plShape;
        }

        public void Selectionner()
        {
            // Type.Missing fills Select's optional COM argument, so Excel applies its default.
            this.SharpExcel.Select(Type.Missing);
        }

    }
}
