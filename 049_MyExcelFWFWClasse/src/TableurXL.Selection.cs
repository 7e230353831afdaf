/*
 * Reads and changes the live Excel selection, active cell, charts and open workbook through Office
 * interop, for the spreadsheet layer built on TableurBase. Selection queries wrap interop ranges
 * in ExcelRange and turn them into FeuillePlage results, preferring a matching defined name over
 * the plain address. The advanced variants look first at the active chart's data range and the
 * source of the active slicer's pivot table, then at the cell selection and the pivot sources
 * found from it. Chart members unwrap an ExcelShapeWrapper to its Shape and give null, zero or
 * nothing when no shape is found. Many interop calls sit in empty catches, so failures come back
 * as null or empty results.
 */
using Microsoft.Office.Interop.Excel;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data;
using GalroVik.FW;
using GalroVik.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.Struct;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static MyTableur.FW.FW.Classe.TableurBase;

namespace MyExcel.FW.FW.Classe
{
  public sealed partial class TableurXL : TableurBase
  {
    /// <summary>
    /// Uses the first visible worksheet in workbook order and stops there; if no sheet is visible
    /// the result is null.
    /// </summary>
    public override MyTableur.FW.FW.Interface.IMyRange GetCellulePremiereFeuille(string adresse)
    {
      ExcelRange rangeXl = (ExcelRange) null;
      foreach (dynamic worksheet in this.workbook.Worksheets)
      {
        // The late-bound Visible value is compared as XlSheetVisibility, so both hidden and very
        // hidden sheets are skipped.
        if ((XlSheetVisibility) worksheet.Visible == XlSheetVisibility.xlSheetVisible)
        {
          dynamic obj = worksheet.Range[(object) adresse];
          rangeXl = new ExcelRange(obj);
          break;
        }
      }
      return (MyTableur.FW.FW.Interface.IMyRange) rangeXl;
    }

    /// <summary>
    /// Assigning Type.Missing to Value clears the cell values. The cast means only an ExcelRange is
    /// accepted; any other IMyRange throws InvalidCastException.
    /// </summary>
    public override void ViderContenu(MyTableur.FW.FW.Interface.IMyRange range) => ((ExcelRange) range).GetRange().Value = (object) Type.Missing;

    public override FeuillePlage GetSelectionActiveBasique()
    {
      // With no active sheet, an empty FeuillePlage is returned.
      if (this.workbook.ActiveSheet == null)
        return new FeuillePlage();
      ExcelRange rangeSelectionBasique = this.GetRangeSelectionBasique() as ExcelRange;
      if (rangeSelectionBasique != null)
      {
        Microsoft.Office.Interop.Excel.Range range = rangeSelectionBasique.GetRange();
        string name = ((_Worksheet) this.workbook.ActiveSheet).Name;
        try
        {
          // The context holds the selection's A1 address and its sheet name, and its Matches
          // method tests each name from EnumerateNames. A match returns the range's own defined
          // name with the named flag true. Any throw here, for example reading range.Name when no
          // name applies, falls through to the plain address.
          RangePairContext context = new RangePairContext();
          // With the default arguments, get_Address gives an absolute reference such as
          // "$A$1:$B$3".
          context.SourceRange = range.get_Address((object) Type.Missing, (object) Type.Missing, XlReferenceStyle.xlA1, (object) Type.Missing, (object) Type.Missing);
          context.TargetRange = range.Worksheet.Name;
          if (EnumerateNames(name).Any<Microsoft.Office.Interop.Excel.Name>(new Func<Microsoft.Office.Interop.Excel.Name, bool>(context.Matches)))
            return new FeuillePlage(name, range.Name.Name, true, false);
        }
        catch
        {
        }
        // Fallback: the sheet name plus the address from GroupSites.GetAddress, with the named
        // flag false.
        return new FeuillePlage(name, GroupSites.GetAddress(range), false, false);
      }
      return new FeuillePlage();
    }

    public override MyTableur.FW.FW.Interface.IMyRange GetRangeSelectionBasique()
    {
      try
      {
        // When a shape, chart or other non-cell object is selected, the as-cast gives null.
        // Interop errors also map to null.
        Microsoft.Office.Interop.Excel.Range range = this.excelApplication.Selection as Microsoft.Office.Interop.Excel.Range;
        if (range != null)
          return (MyTableur.FW.FW.Interface.IMyRange) new ExcelRange(range, null);
        return (MyTableur.FW.FW.Interface.IMyRange) null;
      }
      catch
      {
        return (MyTableur.FW.FW.Interface.IMyRange) null;
      }
    }

    public override MyTableur.FW.FW.Interface.IMyRange GetCelluleActiveBasique()
    {
      try
      {
        // Any interop failure while reading ActiveCell gives null instead of an exception.
        return (MyTableur.FW.FW.Interface.IMyRange) new ExcelRange(this.excelApplication.ActiveCell, null);
      }
      catch
      {
        return (MyTableur.FW.FW.Interface.IMyRange) null;
      }
    }

    /// <summary>
    /// Returns either only the ranges with a matching defined name, or, when none matched, every
    /// range by address. Named and plain results are never mixed in one list.
    /// </summary>
    public override List<FeuillePlage> GetSelectionActiveAvanced()
    {
      List<FeuillePlage> selectionActiveAvanced = new List<FeuillePlage>();
      if (this.workbook.ActiveSheet == null)
        return selectionActiveAvanced;
      List<MyTableur.FW.FW.Interface.IMyRange> rangeSelectionAvanced = this.GetRangeSelectionAvanced();
      // OfType drops any IMyRange that is not an ExcelRange.
      foreach (ExcelRange rangeXl in rangeSelectionAvanced.OfType<ExcelRange>())
      {
        try
        {
          // A range that throws while it is being matched is skipped silently, and the loop goes
          // on.
          AdvancedRangeFilter filter = new AdvancedRangeFilter();
          Microsoft.Office.Interop.Excel.Range w_Range = rangeXl.GetRange();
          filter.PrimaryText = w_Range.get_Address((object) Type.Missing, (object) Type.Missing, XlReferenceStyle.xlA1, (object) Type.Missing, (object) Type.Missing);
          filter.SecondaryText = w_Range.Worksheet.Name;
          if (EnumerateNames(filter.SecondaryText).Any<Microsoft.Office.Interop.Excel.Name>(new Func<Microsoft.Office.Interop.Excel.Name, bool>(filter.Matches)))
            selectionActiveAvanced.Add(new FeuillePlage(rangeXl.NomFeuille, w_Range.Name.Name, true, false));
        }
        catch
        {
        }
      }
      if (!selectionActiveAvanced.Any<FeuillePlage>())
      {
        foreach (ExcelRange rangeXl in rangeSelectionAvanced.OfType<ExcelRange>())
          selectionActiveAvanced.Add(new FeuillePlage(rangeXl.NomFeuille, GroupSites.GetAddress(rangeXl.GetRange()), false, false));
      }
      return selectionActiveAvanced;
    }

    public override List<MyTableur.FW.FW.Interface.IMyRange> GetRangeSelectionAvanced()
    {
      // List order: active chart range, slicer pivot source, selected cells, then the pivot
      // sources found from the selection. An exception stops collecting and returns what was
      // gathered so far.
      List<MyTableur.FW.FW.Interface.IMyRange> selectionAvanced = new List<MyTableur.FW.FW.Interface.IMyRange>();
      try
      {
        MyTableur.FW.FW.Interface.IMyRange graphFromSelection = this.GetActiveChartRange();
        if (graphFromSelection != null)
          selectionAvanced.Add(graphFromSelection);
        MyTableur.FW.FW.Interface.IMyRange pivotFromSelection = this.GetActivePivotRange();
        if (pivotFromSelection != null)
          selectionAvanced.Add(pivotFromSelection);
        Microsoft.Office.Interop.Excel.Range range = this.excelApplication.Selection as Microsoft.Office.Interop.Excel.Range;
        if (range != null)
        {
          selectionAvanced.Add((MyTableur.FW.FW.Interface.IMyRange) new ExcelRange(range, null));
          selectionAvanced.AddRange(this.EnumeratePivotSourceRanges(range));
        }
      }
      catch
      {
      }
      return selectionAvanced;
    }

    /// <summary>
    /// Uses the same priority as GetRangeSelectionAvanced but returns the first hit. A pivot source
    /// found from the active cell wins over the cell itself.
    /// </summary>
    public override MyTableur.FW.FW.Interface.IMyRange GetCelluleActiveAvanced()
    {
      try
      {
        MyTableur.FW.FW.Interface.IMyRange graphFromSelection = this.GetActiveChartRange();
        if (graphFromSelection != null)
          return graphFromSelection;
        MyTableur.FW.FW.Interface.IMyRange pivotFromSelection = this.GetActivePivotRange();
        if (pivotFromSelection != null)
          return pivotFromSelection;
        Microsoft.Office.Interop.Excel.Range activeCell = this.excelApplication.ActiveCell;
        if (activeCell != null)
        {
          List<MyTableur.FW.FW.Interface.IMyRange> list = this.EnumeratePivotSourceRanges(activeCell).ToList<MyTableur.FW.FW.Interface.IMyRange>();
          if (list.Any<MyTableur.FW.FW.Interface.IMyRange>())
            return list.First<MyTableur.FW.FW.Interface.IMyRange>();
          return (MyTableur.FW.FW.Interface.IMyRange) new ExcelRange(activeCell, null);
        }
      }
      catch
      {
      }
      return (MyTableur.FW.FW.Interface.IMyRange) null;
    }

    /// <summary>
    /// Only the first non-null pivot table on the active slicer's cache is used. Its SourceData
    /// text is resolved by GetRangeByZone against the active sheet name. Without an active slicer
    /// the result is null.
    /// </summary>
    private MyTableur.FW.FW.Interface.IMyRange GetActivePivotRange()
    {
      SlicerPivotTables slicerPivotTables = this.workbook.ActiveSlicer?.SlicerCache?.PivotTables;
      string name = ((_Worksheet) this.workbook.ActiveSheet).Name;
      if (slicerPivotTables != null)
      {
        foreach (Microsoft.Office.Interop.Excel.PivotTable pivotTable in slicerPivotTables)
        {
          if (pivotTable != null)
          {
            string sourceData = (string) pivotTable.SourceData;
            return this.GetRangeByZone(sourceData, name);
          }
        }
      }
      return (MyTableur.FW.FW.Interface.IMyRange) null;
    }

    public override MyTableur.FW.FW.Interface.IMyRange GetReportFromGraphique(
      MyTableur.FW.FW.Interface.IMyGraphe graph,
      ICommentaireReader commentaireReader)
    {
      // A null graph gives a null shape through ?., but a graph of any other wrapper type throws
      // on the cast.
      Shape shape = ((ExcelShapeWrapper) graph)?.GetShape();
      if (shape == null)
        return (MyTableur.FW.FW.Interface.IMyRange) null;
      MyTableur.FW.FW.Interface.IMyRange graphFromShape = this.GetShapeRange(shape);
      // Asks the base class for the comment cells tied to the chart's data range and keeps the
      // first, or null. A fresh CancellationTokenSource means the caller cannot cancel this
      // lookup.
      return graphFromShape == null ? (MyTableur.FW.FW.Interface.IMyRange) null : base.GetCelluleCommentaire(graphFromShape, commentaireReader, new CancellationTokenSource()).FirstOrDefault<MyTableur.FW.FW.Interface.IMyRange>();
    }

    public override bool IsGraphiqueSelected() => this.workbook.ActiveChart != null;

    public override void RedimensionnerGraphique(
      MyTableur.FW.FW.Interface.IMyGraphe graph,
      double width,
      double height)
    {
      Shape shape = ((ExcelShapeWrapper) graph)?.GetShape();
      if (shape == null)
        return;
      // The doubles are narrowed to float for the Shape properties.
      shape.Width = (float) width;
      shape.Height = (float) height;
    }

    public override void RecupererDimensionGraphique(
      MyTableur.FW.FW.Interface.IMyGraphe graph,
      out double width,
      out double height)
    {
      Shape shape = ((ExcelShapeWrapper) graph)?.GetShape();
      if (shape == null)
      {
        // Zero width and height stand for "no shape" to the caller.
        width = 0.0;
        height = 0.0;
      }
      else
      {
        width = (double) shape.Width;
        height = (double) shape.Height;
      }
    }

    public override RetourAvecErreurDisposable<FichierTemporaire> ExporterLeGraphique(
      MyTableur.FW.FW.Interface.IMyGraphe graph)
    {
      // A missing graph, shape or chart gives a null chart, which is passed unchanged to
      // ExportChartToFile.
      Chart chart = ((ExcelShapeWrapper) graph)?.GetShape()?.Chart;
      return ExportChartToFile((_Chart) chart);
    }

    public override string GetIdentifiantGraphiqueSelected()
    {
      Chart activeChart = this.workbook.ActiveChart;
      if (activeChart == null)
        return (string) null;
      // An embedded chart's Name includes its sheet name, for example "Feuil1 Graphique 1".
      // Replacing "Feuil1" case-insensitively with empty text and trimming leaves "Graphique 1".
      string chartName = ((_Chart) activeChart).Name;
      string name = ((_Worksheet) this.workbook.ActiveSheet).Name;
      return StringHelper.Remplacer(chartName, name, string.Empty, StringComparison.OrdinalIgnoreCase).Trim();
    }

    protected override bool HasCalculObligatoire() => false;

    public override void ChangerFichier(string chemin)
    {
      _Workbook wClasseur = this.workbook;
      // The new workbook is opened before the old one is closed. If Open throws, the field still
      // points at the old, still open workbook.
      this.workbook = this.excelApplication.Workbooks.Open(chemin, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
      // Close is called with default arguments, so the handling of unsaved changes follows Excel's
      // own settings.
      wClasseur.Close(Type.Missing, Type.Missing, Type.Missing);
      this.workbook.Activate();
    }

    /// <summary>
    /// Returns null for shapes without a chart. A non-empty alternative text anchors the result at
    /// the shape's top-left cell, with the shape attached. Otherwise the range is parsed from a
    /// series formula.
    /// </summary>
    private MyTableur.FW.FW.Interface.IMyRange GetShapeRange(Shape shape)
    {
      Chart chart = shape?.Chart;
      if (chart == null)
        return (MyTableur.FW.FW.Interface.IMyRange) null;
      if (!string.IsNullOrEmpty(shape.AlternativeText))
        return (MyTableur.FW.FW.Interface.IMyRange) new ExcelRange(shape.TopLeftCell, shape);
      SeriesCollection seriesCollection = ((_Chart) chart).SeriesCollection(Type.Missing) as SeriesCollection;
      if (seriesCollection != null && seriesCollection.Count > 0)
      {
        MyTableur.FW.FW.Interface.IMyRange range;
        // Waterfall charts always resolve to null, even when they have series.
        if (chart.ChartType == XlChartType.xlWaterfall)
        {
          range = (MyTableur.FW.FW.Interface.IMyRange) null;
        }
        else
        {
          string formula = seriesCollection.Item((object) 1).Formula;
          range = this.ParseFirstRange(formula);
          // Only the first and last series are tried. With three series, series 1 is parsed and
          // then series 3; series 2 is never read.
          if (range == null && seriesCollection.Count > 1)
          {
            formula = seriesCollection.Item((object) seriesCollection.Count).Formula;
            range = this.ParseFirstRange(formula);
          }
        }
        return range;
      }
      return (MyTableur.FW.FW.Interface.IMyRange) null;
    }
  }
}
