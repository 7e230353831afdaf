/*
 * Lazily walks an Excel workbook through Interop to produce its named ranges as Zone objects, the
 * full paths of open workbooks, shapes matching a name, the source ranges of pivot tables
 * overlapping a range, and cell comments with an optional text filter. EnumerateNames filters the
 * workbook's or a sheet's Name objects, and EnumerateZones builds on it. All methods read the
 * shared workbook and excelApplication fields. Being iterators, none of them touches Excel until
 * enumerated, so the workbook must still be open while a result is consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using MyCore.FW.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.Struct;

namespace MyExcel.FW.FW.Classe
{
    public sealed partial class TableurXL : TableurBase
    {
        /// <summary>
        /// Takes only the names that pass EnumerateNames' filter at workbook level, since null is
        /// passed as the sheet name.
        /// </summary>
        private IEnumerable<Zone> EnumerateZones()
        {
            foreach (Name name in this.EnumerateNames(null))
            {
                Range range = name.RefersToRange;
                string text;
                // Only a single-cell range has its comment read, so a name covering several cells
                // gets empty text even if one of its cells is commented.
                if (range.Count == 1 && range.Comment != null)
                {
                    text = range.Comment.Text(Type.Missing, Type.Missing, Type.Missing);
                }
                else
                {
                    text = string.Empty;
                }
                Zone zone = new Zone(name.Name, false, string.Empty, name.RefersToLocal, text);
                yield return zone;
            }
        }

        private IEnumerable<string> EnumerateChemins()
        {
            // Yields the FullName of every workbook open in the application, not just
            // this.workbook.
            Workbooks workbooks = this.excelApplication.Workbooks;
            foreach (_Workbook openWorkbook in workbooks)
            {
                yield return openWorkbook.FullName;
            }
        }

        private IEnumerable<IMyGraphe> EnumerateGraphes(string nom)
        {
            IEnumerable<_Worksheet> enumerable = this.GetWorksheets(false);
            // OfType drops sheets that are not Worksheet; names are compared ignoring case, so
            // "Graph1" and "GRAPH1" both match, and each matching shape on every sheet is yielded.
            foreach (Worksheet worksheet in enumerable.OfType<Worksheet>())
            {
                Shapes shapes = worksheet.Shapes;
                foreach (Shape shape in shapes)
                {
                    if (!string.Equals(shape.Name, nom, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    yield return new ExcelShapeWrapper(shape);
                }
            }
        }

        private IEnumerable<IMyRange> EnumeratePivotSourceRanges(Range sourceRange)
        {
            ExcelRange plage = new ExcelRange(sourceRange, null);
            // Only the active sheet's pivot tables are scanned, whatever sheet the source range
            // belongs to.
            PivotTables pivotTables = this.workbook.ActiveSheet.PivotTables();
            string nomFeuille = plage.NomFeuille;
            if (pivotTables == null)
            {
                yield break;
            }
            foreach (PivotTable pivotTable in pivotTables)
            {
                Range range = pivotTable.TableRange2;
                // Passes the corner cells of TableRange2: for a table spanning 5 rows and 3
                // columns, range[1,1] and range[5,3].
                ExcelRange range2 = new ExcelRange(range[1, 1], null);
                ExcelRange range3 = new ExcelRange(range[range.Rows.Count, range.Columns.Count], null);
                if (!TableurBase.IsIntersecte(range2, range3, plage))
                {
                    continue;
                }
                // The source data is read from the intersecting pivotTable, so each intersecting
                // table yields its own source range.
                string text = pivotTable.SourceData;
                // The sheet name of the given range is passed with the SourceData text; a null
                // result skips that table instead of ending the sequence.
                IMyRange myRange = this.GetRangeByZone(text, nomFeuille);
                if (myRange == null)
                {
                    continue;
                }
                yield return myRange;
            }
        }

        private IEnumerable<Tuple<IMyRange, string>> EnumerateCommentaires(string nomFeuille, Func<string, bool> filtre)
        {
            // A null or empty sheet name means every sheet is scanned.
            if (string.IsNullOrEmpty(nomFeuille))
            {
                List<_Worksheet> list = this.GetWorksheets(false).ToList<_Worksheet>();
                // Putting the active sheet at index 0 makes its comments come first; Distinct then
                // drops any later entry equal to an earlier one under default equality.
                list.Insert(0, this.workbook.ActiveSheet);
                foreach (_Worksheet worksheet2 in list.Distinct<_Worksheet>())
                {
                    Comments comments2 = worksheet2.Comments;
                    foreach (Comment comment in comments2)
                    {
                        string text = comment.Text(Type.Missing, Type.Missing, Type.Missing);
                        // A null filter keeps every comment; otherwise only texts for which it
                        // returns true are yielded.
                        if (filtre != null && !filtre(text))
                        {
                            continue;
                        }
                        // The comment's Parent is cast to Range, the commented cell, which is
                        // wrapped with its text.
                        yield return new Tuple<IMyRange, string>(new ExcelRange((Range)comment.Parent, null), text);
                    }
                }
                yield break;
            }
            // The as cast yields null when the wrapped sheet is not a Worksheet, and the sequence
            // then ends empty.
            Worksheet worksheet = ((ExcelWorksheetWrapper)this.GetFeuille(nomFeuille)).GetExcelWorksheet() as Worksheet;
            if (worksheet == null)
            {
                yield break;
            }
            Comments comments = worksheet.Comments;
            foreach (Comment comment2 in comments)
            {
                string text2 = comment2.Text(Type.Missing, Type.Missing, Type.Missing);
                if (filtre != null && !filtre(text2))
                {
                    continue;
                }
                yield return new Tuple<IMyRange, string>(new ExcelRange((Range)comment2.Parent, null), comment2.Text(Type.Missing, Type.Missing, Type.Missing));
            }
        }

        private IEnumerable<Name> EnumerateNames(string nomFeuille)
        {
            ExcelWorksheetWrapper feuille = null;
            // With no sheet name, or a sheet that is not an ExcelWorksheetWrapper, the
            // workbook-wide Names collection is used.
            if (!string.IsNullOrEmpty(nomFeuille))
            {
                feuille = this.GetFeuille(nomFeuille) as ExcelWorksheetWrapper;
            }
            Names names;
            if (feuille != null)
            {
                names = feuille.GetExcelWorksheet().Names;
            }
            else
            {
                names = this.workbook.Names;
            }
            foreach (Name name in names)
            {
                bool flag2;
                try
                {
                    // Each check runs only if the previous one passed, so later property reads are
                    // skipped for rejected names: XLM function or command names, hidden names,
                    // names without a local reference, names whose value or name contains one of
                    // the BinaryKeyStore strings, and names with no range.
                    flag2 = !ExtensionsHelper.IsIn<XlXLMMacroType>(name.MacroType, new XlXLMMacroType[]
                    {
                        XlXLMMacroType.xlFunction,
                        XlXLMMacroType.xlCommand
                    });
                    if (flag2)
                    {
                        flag2 = name.Visible;
                    }
                    if (flag2)
                    {
                        object obj = name.RefersToLocal;
                        flag2 = (obj != null);
                    }
                    if (flag2)
                    {
                        flag2 = !name.Value.Contains(BinaryKeyStore.jr(499505480), StringComparison.OrdinalIgnoreCase);
                    }
                    if (flag2)
                    {
                        flag2 = (name.RefersToRange != null);
                    }
                    if (flag2)
                    {
                        string text = name.Name;
                        bool flag3 = !text.Contains(BinaryKeyStore.jr(499505476), StringComparison.OrdinalIgnoreCase);
                        if (flag3)
                        {
                            flag3 = !text.Contains(BinaryKeyStore.jr(499505493), StringComparison.OrdinalIgnoreCase);
                        }
                        flag2 = flag3;
                    }
                }
                catch
                {
                    flag2 = false;
                }
                if (!flag2)
                {
                    continue;
                }
                yield return name;
            }
        }
    }
}
