// Stand-in for the Excel interop enums (Microsoft.Office.Interop.Excel): the members that the add-ins and Office wrappers name.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlAboveBelow { xlAboveAverage, xlBelowAverage }
    public enum XlApplicationInternational { xlGeneralFormatName }
    public enum XlAutoFilterOperator { xlAnd }
    public enum XlAxisGroup { xlPrimary, xlSecondary }
    public enum XlAxisType { xlCategory, xlValue }
    public enum XlBorderWeight { xlMedium, xlThick, xlThin }
    public enum XlBordersIndex { xlEdgeBottom, xlEdgeLeft, xlEdgeRight, xlEdgeTop, xlInsideHorizontal, xlInsideVertical }
    public enum XlCalculation { xlCalculationAutomatic, xlCalculationManual }
    public enum XlCellType { xlCellTypeVisible }
    public enum XlChartType { xlArea, xlBarStacked, xlColumnClustered, xlLine, xlPie, xlRadar, xlRadarFilled, xlRadarMarkers, xlWaterfall }
    public enum XlColorIndex { xlColorIndexAutomatic, xlColorIndexNone }
    public enum XlConditionValueTypes { xlConditionValueHighestValue, xlConditionValueLowestValue, xlConditionValueNumber, xlConditionValuePercent, xlConditionValuePercentile }
    public enum XlConsolidationFunction { xlAverage, xlCount, xlCountNums, xlMax, xlMin, xlSum }
    public enum XlContainsOperator { xlContains }
    public enum XlCopyPictureFormat { xlPicture }
    public enum XlCutCopyMode { xlCopy }
    public enum XlDVAlertStyle { xlValidAlertStop }
    public enum XlDVType { xlValidateList }
    public enum XlDataLabelPosition { xlLabelPositionInsideBase }
    public enum XlDataLabelsType { xlDataLabelsShowLabel, xlDataLabelsShowValue }
    public enum XlDeleteShiftDirection { xlShiftToLeft, xlShiftUp }
    public enum XlDisplayBlanksAs {  }
    public enum XlDisplayUnit { xlThousands }
    public enum XlDupeUnique { xlDuplicate, xlUnique }
    public enum XlFileFormat { xlCSV, xlHtml }
    public enum XlFixedFormatQuality { xlQualityStandard }
    public enum XlFixedFormatType { xlTypePDF }
    public enum XlFormatConditionOperator { xlBetween, xlEqual, xlGreater, xlGreaterEqual, xlLess, xlLessEqual, xlNotBetween, xlNotEqual }
    public enum XlFormatConditionType { xlCellValue, xlExpression, xlTextString, xlTimePeriod }
    public enum XlHAlign { xlHAlignCenter, xlHAlignGeneral, xlHAlignLeft, xlHAlignRight }
    public enum XlInsertShiftDirection { xlShiftDown, xlShiftToRight }
    public enum XlLayoutRowType { xlCompactRow, xlOutlineRow }
    public enum XlLineStyle { xlContinuous, xlDash, xlDashDot, xlDashDotDot, xlDot, xlDouble, xlLineStyleNone }
    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone }
    public enum XlPasteType { xlPasteFormats }
    public enum XlPattern { xlPatternAutomatic, xlPatternNone, xlPatternSolid }
    public enum XlPictureAppearance { xlScreen }
    public enum XlPivotFieldCalculation { xlDifferenceFrom, xlPercentDifferenceFrom, xlPercentOfParentColumn, xlPercentOfParentRow, xlRankAscending, xlRankDescending, xlRunningTotal }
    public enum XlPivotFieldOrientation { xlColumnField, xlDataField, xlRowField }
    public enum XlPivotTableSourceType { xlDatabase }
    public enum XlPivotTableVersionList { xlPivotTableVersion14 }
    public enum XlPlacement { xlFreeFloating }
    public enum XlReferenceStyle { xlA1 }
    public enum XlSaveAsAccessMode { xlNoChange }
    public enum XlSheetType {  }
    public enum XlSheetView {  }
    public enum XlSheetVisibility { xlSheetHidden, xlSheetVisible }
    public enum XlSlicerCacheType { xlTimeline }
    public enum XlSparkType { xlSparkLine }
    public enum XlSubtototalLocationType { xlAtBottom, xlAtTop }
    public enum XlTimePeriods { xlLast7Days, xlLastMonth, xlLastWeek, xlNextMonth, xlNextWeek, xlThisMonth, xlThisWeek, xlToday, xlTomorrow, xlYesterday }
    public enum XlTopBottom { xlTop10Bottom, xlTop10Top }
    public enum XlUnderlineStyle { xlUnderlineStyleNone, xlUnderlineStyleSingle }
    public enum XlVAlign { xlVAlignBottom, xlVAlignCenter, xlVAlignTop }
    public enum XlWindowState { xlMaximized, xlMinimized }
    public enum XlXLMMacroType { xlCommand, xlFunction }
}
