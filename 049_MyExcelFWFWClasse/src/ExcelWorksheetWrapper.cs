/*
 * Wraps an Excel interop worksheet behind the IMyWorksheet interface. The sheet given to the
 * constructor is kept through the WSExcel property, and each call goes through it to Excel. Cell
 * and used-range lookups return new ExcelRange wrappers, and the name property reads and writes
 * the sheet directly. The finalizer hands the COM sheet to TableurXL for release.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;

using MyTableur.FW.FW.Interface;
using GalroVik.FW.Diagnostics;

namespace MyExcel.FW.FW.Classe 
{
    internal sealed partial class ExcelWorksheetWrapper : IMyWorksheet
    {
        private EspionGC espionGarbageCollection;
        #region majDeclaration

        #region Attributs
        private Excel._Worksheet wSheet;
        #endregion // Attributs

        #endregion // majDeclaration
        #region Constructeur / Destructeur
        internal ExcelWorksheetWrapper(Excel._Worksheet plWorkSheet)
        {
            this.WSExcel = plWorkSheet;
            this.espionGarbageCollection = EspionGC.Creer(this, false);
        }
        /// <summary>
        /// The sheet is copied to a local and the property is cleared before release, so the
        /// wrapper no longer holds the object passed by ref to ReleaseComObject.
        /// </summary>
        ~ExcelWorksheetWrapper()
        {
            if (this.WSExcel != null)
            {
                Excel._Worksheet lwSheet = this.WSExcel;
                this.WSExcel = null;
                TableurXL.ReleaseComObject<Excel._Worksheet>(ref lwSheet);
            }
        }
        #endregion // Constructeur / Destructeur
        #region Interface IMyworkSheet
        #region Methodes
        public IMyRange GetRange(int piColonne, int piLigne)
        {            
            // Cells takes the row first, so the arguments are swapped. For example, GetRange(2, 5)
            // reads Cells[5, 2], which is row 5, column B.
            return new ExcelRange(this.WSExcel.Cells[piLigne, piColonne]);
        }
        public IMyRange GetUsedRange()
        {

            Excel.Range lrange = this.WSExcel.UsedRange;
            // Returns null instead of a wrapper when Excel gives no used range.
            if (lrange != null)
            {
                return new ExcelRange(lrange, null);
            }
            return null;
        }
        public Boolean HasShapes()
	    {
            // True as soon as the sheet holds at least one shape.
            return this.WSExcel.Shapes.Count > 0;
	    }
        #endregion  // Methodes

        #region Proprietes
        public string Nom
        {
            get { return this.WSExcel.Name; }
            set { this.WSExcel.Name = value; }
        }
        #endregion
        #endregion
    }
}
