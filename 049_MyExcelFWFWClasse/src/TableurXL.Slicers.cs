/*
 * Creates the slicers and timelines for a pivot table in the Excel interop workbook, then orients
 * the pivot's row and column fields and configures them. AddSlicers lays the slicers out beside or
 * above the pivot range, tracks the furthest row or column they reach, and then hands a shifted
 * range to DeplacerTcd so the pivot sits clear of them. OrientPivotFields relies on a counter
 * passed by reference that the caller carries across calls. ConfigurePivotField applies subtotals,
 * sorting, fixed item order and collapsing to a single pivot field, then releases that COM field.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Office.Interop.Excel;

using GalroVik.FW.Interface;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;

using Range = Microsoft.Office.Interop.Excel.Range;

namespace MyExcel.FW.FW.Classe
{
    /// <summary>
    /// Classe du tableur Excel 
    /// </summary>
    public sealed partial class TableurXL : TableurBase
    {
        #region Membres privés 

        /// <summary>
        /// Ajoute les segments d'un TCD pour Excel
        /// </summary>
        /// <param name="pTableauCroise">Tableau croisé</param>
        /// <param name="oPivotTable">TCD Excel</param>
        private void AddSlicers(ITableauCroiseDynamique pTableauCroise, PivotTable oPivotTable)
        {
            // With no slicer fields the pivot is neither touched nor moved.
            if (pTableauCroise.ChampsSegment.Any())
            {
                Int32 iColonneMax = 0;

                Microsoft.Office.Interop.Excel.Slicer oSlicer;

                Int32 iIncCol = 0;

                Double dEmplacementSegmentX, dEmplacementSegmentY;
                Int32 iIndexSegment = 0;

                Double dDecalageVertical = 0;

                iIncCol = oPivotTable.TableRange2.Column;

                // The X variable holds a top coordinate and the Y variable holds a left
                // coordinate. Both start at the pivot's top-left corner.
                dEmplacementSegmentX = oPivotTable.TableRange1.Top;
                dEmplacementSegmentY = oPivotTable.TableRange1.Left;

                dDecalageVertical = 0;
                Boolean bGoTransforme = false ;
                Int32 iMaxLigne = 0 ;
                Int32 iLigneInit = oPivotTable.TableRange2.Row ;
                // The pivot's range is captured before any slicer is added, so the later shift is
                // measured from where the pivot first sat.
                Microsoft.Office.Interop.Excel.Range oInitRange = oPivotTable.TableRange1 ;
                foreach (IChampSegment oChamp in pTableauCroise.ChampsSegment)
                {
                    // A field flagged IsRetourALaLigne starts a new group at the next field, not
                    // at itself. In top mode the group moves down by HauteurSegment+20. Otherwise
                    // it moves right by LargeurSegment+20. The per-group index and the vertical
                    // offset are reset.
                    if ( bGoTransforme )
                    {
                        dDecalageVertical = 0 ;
                        if (pTableauCroise.IsSegmentEnHaut)
                        {
                            dEmplacementSegmentX += pTableauCroise.HauteurSegment + 20;
                        }
                        else
                        {
                            dEmplacementSegmentY += pTableauCroise.LargeurSegment + 20;
                        }
                        iIndexSegment = 0;
                        bGoTransforme = false ;
                    }

                    if (oChamp.IsRetourALaLigne)
                    {
                        bGoTransforme = true ;
                    }

                    // Top mode lays slicers out left to right: with LargeurSegment 150, the third
                    // slicer of a group sits 2*170 = 340 to the right. Side mode stacks them
                    // downward using the running vertical offset.
                    Double dHaut = pTableauCroise.IsSegmentEnHaut ? dEmplacementSegmentX : dEmplacementSegmentX + dDecalageVertical;
                    Double dGauche = pTableauCroise.IsSegmentEnHaut ? dEmplacementSegmentY + iIndexSegment * (pTableauCroise.LargeurSegment + 20) : dEmplacementSegmentY;

                    // Si le segment est de type date : 
                    if (oChamp.IsDate && IsSupportSlicers)
                    {
                        // The timeline cache type is reached through dynamic, and the timeline is
                        // given only a width, so its height is left as Excel creates it.
                        SlicerCache oSlicerCache = ((dynamic)workbook.SlicerCaches).Add(oPivotTable, oChamp.NomSegment, Type.Missing, XlSlicerCacheType.xlTimeline);
                        Slicers oSlicers = oSlicerCache.Slicers;
                        oSlicer = oSlicers.Add(workbook.ActiveSheet, Type.Missing, Type.Missing, Type.Missing, dHaut, dGauche, pTableauCroise.LargeurSegment);
                        oSlicer.Name = oChamp.IdentifiantSegment;
                    }
                    else  // Sinon normal 
                    {
                        SlicerCache oSlicerCache = workbook.SlicerCaches.Add(oPivotTable, oChamp.NomSegment);
                        Slicers oSlicers = oSlicerCache.Slicers;
                        oSlicer = oSlicers.Add(workbook.ActiveSheet, Type.Missing, Type.Missing, Type.Missing, dHaut, dGauche, pTableauCroise.LargeurSegment, pTableauCroise.HauteurSegment);
                        oSlicer.Name = oChamp.IdentifiantSegment;

                        Double dRowsHeader = oSlicerCache.Slicers[oChamp.IdentifiantSegment].RowHeight;
                        // The height is fitted to the item count. With a row height of 15 and 4
                        // items this gives 15 + 15*5.3 = 94.5. The slicer is only ever shrunk to
                        // this value, never enlarged.
                        Double dNewHeight = oSlicer.RowHeight + dRowsHeader * (oSlicerCache.Slicers[oChamp.IdentifiantSegment].SlicerCache.SlicerItems.Count + 1.3);

                        if (dNewHeight < oSlicer.Height)
                        {
                            oSlicer.Height = dNewHeight;
                        }
                    }
                    // The next slicer in a side-mode stack sits 20 points below this one.
                    dDecalageVertical += oSlicer.Height + 20;

                    // In top mode only the lowest row reached is tracked. In side mode only the
                    // rightmost column is tracked.
                    if (pTableauCroise.IsSegmentEnHaut && oSlicer.Shape.BottomRightCell.Row > iMaxLigne )
                    {
                        iMaxLigne = oSlicer.Shape.BottomRightCell.Row ;
                    }
                    if (! pTableauCroise.IsSegmentEnHaut && oSlicer.Shape.BottomRightCell.Column > iColonneMax )
                    {
                        iColonneMax = oSlicer.Shape.BottomRightCell.Column ;
                    }
                    oSlicer.Shape.Placement = Microsoft.Office.Interop.Excel.XlPlacement.xlFreeFloating;

                    iIndexSegment++;
                }

                ExcelRange oRangeTcd = new ExcelRange(oInitRange, null);

                if (!pTableauCroise.IsSegmentEnHaut)
                {
                    // This autofits the columns from the pivot's first column up to iIncCol plus
                    // the furthest slicer column.
                    for (Int32 col = iIncCol; col <= iColonneMax + iIncCol; col ++)
                    {
                        workbook.ActiveSheet.Columns[col].AutoFit();
                        excelApplication.Selection.ColumnWidth = 10.71;
                    }
                    // On prend la colonne max des segments présents dans le fichier : 
                    foreach (SlicerCache oSlicerCache in workbook.SlicerCaches)
                    {
                        if (oSlicerCache != null)
                        {
                            foreach (Microsoft.Office.Interop.Excel.Slicer oSingleSlicer in oSlicerCache.Slicers)
                            {
                                if (pTableauCroise.ChampsSegment.Any(tkr => tkr.IdentifiantSegment == oSingleSlicer.Name) && oSingleSlicer.Shape.BottomRightCell.Column > iColonneMax)
                                {
                                    iColonneMax = oSingleSlicer.Shape.BottomRightCell.Column;
                                }
                            }
                        }
                    }
                }

                // In top mode the pivot is shifted down by the slicer rows plus a gap. With the
                // pivot starting at row 3 and the slicers ending at row 12, the shift is 12-3+2 =
                // 11. In side mode it is shifted right: with the pivot starting at column 2 and
                // the slicers ending at column 7, the shift is 7-2+1 = 6.
                IMyRange oRange = GetRange(oRangeTcd, 1, 1, pTableauCroise.IsSegmentEnHaut ? 0 : iColonneMax - iIncCol + 1, pTableauCroise.IsSegmentEnHaut ? iMaxLigne - iLigneInit + 2 : 0);
                this.DeplacerTcd(pTableauCroise.Nom, oRange, oRange.NomFeuille);
            }
        }

        private static void OrientPivotFields(Microsoft.Office.Interop.Excel.PivotTable oPivotTable, IMyIndex<IChampTcd> pChamp, Boolean pIsLigne, ref Int32 pNbInvisible)
        {
            // The reference counter advances for every field, visible or not, so later visible
            // fields still pick the pivot field matching their slot. A hidden field is consumed
            // but never oriented.
            if (pChamp.Element.IsVisible)
            {
                PivotField oChamp = oPivotTable.PivotFields(pNbInvisible++);
                oChamp.Orientation = (pIsLigne) ? XlPivotFieldOrientation.xlRowField : XlPivotFieldOrientation.xlColumnField;
                // The zero-based Index becomes Excel's one-based Position.
                oChamp.Position = pChamp.Index + 1;

                ReleaseComObject(ref oChamp);
            }
            else
            {
                pNbInvisible++;
            }
        }

        private  void ConfigurePivotField(Microsoft.Office.Interop.Excel.PivotTable oPivotTable, ITableauCroiseDynamique pTableauCroise, PivotField oPivotField)
        {
            // Column fields are searched before row fields, so on a duplicate name the column
            // definition wins.
            IEnumerable<IChampTcd> oChamps = new List<IChampTcd>(pTableauCroise.ChampsColonne).Concat(pTableauCroise.ChampsLigne);
            IChampTcd oChampTotal = oChamps.FirstOrDefault(t => t.Nom == oPivotField.Name);

            if (oChampTotal != null)
            {
                oPivotField[Type.Missing] = BuildPivotFlags(oChampTotal.AgregationSousTotaux);

                if (!String.IsNullOrEmpty(oChampTotal.TriIndicateur))
                {
                    IChampTcd pIndicateur = pTableauCroise.ChampsIndicateur.FirstOrDefault(t => t.Nom == oChampTotal.TriIndicateur);

                    // The data field index is the indicator's one-based position among the visible
                    // indicators only, because hidden indicators have no data field in the pivot.
                    Int32 iIndex = pTableauCroise.ChampsIndicateur.Where(a => a.IsVisible).ToList().IndexOf(pIndicateur)+1 ;

                    String sCaption = ((PivotField)oPivotTable.get_DataFields(iIndex)).Caption;

                    oPivotField.AutoSort(GetPositionIndex(oChampTotal.IsTriCroissant), sCaption);
                }

                if (oChampTotal.TriFixe != null)
                {
                    // TriFixe values are placed at positions 1, 2, 3 and so on in list order. Each
                    // lookup is by item name.
                    Int32 iIndexTri = 1;
                    foreach (String sValeurTri in oChampTotal.TriFixe)
                    {
                        ((PivotItem)oPivotField.PivotItems(sValeurTri)).Position = iIndexTri++;
                    }
                }

                // Each item of the field is collapsed by switching off its detail.
                if (oChampTotal.IsDrillDown)
                {
                    foreach (PivotItem oElement in oPivotField.PivotItems(Type.Missing))
                    {
                        oElement.ShowDetail = false;
                    }
                }
            }

            // The pivot field is released whether or not a matching definition was found.
            ReleaseComObject(ref oPivotField);
        }

        #endregion

    }
}
