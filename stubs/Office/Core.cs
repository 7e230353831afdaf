// Stand-in for the shared Office types (Microsoft.Office.Core): the enums that the add-ins and the Office wrappers use.
namespace Microsoft.Office.Core
{
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }

    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1, msoTriStateToggle = -3, msoTriStateMixed = -2 }

    public enum MsoLineDashStyle { msoLineDashStyleMixed = -2, msoLineSolid = 1, msoLineSquareDot = 2, msoLineRoundDot = 3, msoLineDash = 4, msoLineDashDot = 5, msoLineDashDotDot = 6 }

    public enum MsoLineStyle { msoLineStyleMixed = -2, msoLineSingle = 1, msoLineThinThin = 2 }

    public enum MsoDocProperties { msoPropertyTypeNumber = 1, msoPropertyTypeBoolean = 2, msoPropertyTypeDate = 3, msoPropertyTypeString = 4, msoPropertyTypeFloat = 5 }

    public enum MsoChartElementType { msoElementPrimaryValueGridLinesMajor = 330 }
}
