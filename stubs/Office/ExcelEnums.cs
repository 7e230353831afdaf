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
    public enum XlChartType { xlArea, xlAreaStacked, xlAreaStacked100, xlBarClustered, xlBarStacked, xlBarStacked100, xlBubble, xlColumnClustered, xlColumnStacked, xlColumnStacked100, xl3DColumnClustered, xlDoughnut, xlLine, xlLineMarkers, xlLineStacked, xlPie, xlPieExploded, xl3DPie, xlRadar, xlRadarFilled, xlRadarMarkers, xlWaterfall }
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
    public enum XlFileFormat { xlCSV = 6, xlHtml = 44, xlOpenXMLWorkbook = 51, xlOpenXMLWorkbookMacroEnabled = 52, xlExcel8 = 56 }
    public enum XlFixedFormatQuality { xlQualityStandard }
    public enum XlFixedFormatType { xlTypePDF }
    public enum XlFormatConditionOperator { xlBetween, xlEqual, xlGreater, xlGreaterEqual, xlLess, xlLessEqual, xlNotBetween, xlNotEqual }
    public enum XlFormatConditionType { xlCellValue, xlExpression, xlTextString, xlTimePeriod }
    public enum XlHAlign { xlHAlignCenter, xlHAlignGeneral, xlHAlignLeft, xlHAlignRight }
    public enum XlInsertShiftDirection { xlShiftDown, xlShiftToRight }
    public enum XlLayoutRowType { xlCompactRow, xlOutlineRow }
    public enum XlLineStyle { xlContinuous, xlDash, xlDashDot, xlDashDotDot, xlDot, xlDouble, xlLineStyleNone }
    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone }
    public enum XlPasteType { xlPasteAll, xlPasteFormats, xlPasteValues }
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
    public enum XlXLMMacroType { xlFunction = 1, xlCommand = 2, xlNotXLM = 3 }
    public enum XlIconSet { xl3Arrows = 1, xl3ArrowsGray, xl3Flags, xl3TrafficLights1, xl3TrafficLights2, xl3Signs, xl3Symbols, xl3Symbols2, xl4Arrows, xl4ArrowsGray, xl4RedToBlack, xl4CRV, xl4TrafficLights, xl5Arrows, xl5ArrowsGray, xl5CRV, xl5Quarters }
}
