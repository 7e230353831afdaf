/*
 * Adds an Excel conditional format that highlights duplicate or unique values in a range, and maps
 * border thickness values to Excel border weights. The highlight method casts the range to its
 * Excel form, adds a unique-values condition, chooses duplicate or unique mode from the alert's
 * first detail value, and then styles the font, fill or borders according to the alert's
 * FormatAvanced code.
 */
using System;
using Microsoft.Office.Interop.Excel;
using MyCore.FW.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyExcel.FW.FW.Classe;

public sealed partial class TableurXL : TableurBase
{
    /// <summary>
    /// Fine, single-side and Tres_dttes values map to thin, the Moyenne family to medium, and
    /// Epaisse to thick. Any other value, including an unnamed cast integer, throws
    /// ArgumentOutOfRangeException carrying that value.
    /// </summary>
    private static XlBorderWeight ConvertBorderWeight(EnumEpaisseurBordure epaisseur)
    {
        switch (epaisseur)
        {
            case EnumEpaisseurBordure.Fine:
            case EnumEpaisseurBordure.Fine_3cotes:
            case EnumEpaisseurBordure.Droite:
            case EnumEpaisseurBordure.Gauche:
            case EnumEpaisseurBordure.Bas:
            case EnumEpaisseurBordure.Tres_dttes:
                return XlBorderWeight.xlThin;
            case EnumEpaisseurBordure.Moyenne:
            case EnumEpaisseurBordure.Moyennedroite:
            case EnumEpaisseurBordure.Moyennebas:
            case EnumEpaisseurBordure.Moyennehaut:
                return XlBorderWeight.xlMedium;
            case EnumEpaisseurBordure.Epaisse:
                return XlBorderWeight.xlThick;
            default:
                throw new ArgumentOutOfRangeException(BinaryKeyStore.GetString(499505922), epaisseur, null);
        }
    }

    /// <summary>
    /// Answers the base class's order query with a constant false for this workbook type.
    /// </summary>
    protected override bool IsOrdreAlerteInverser() => false;

    protected override void SetAlerteSurbrillanceDouble(IMyRange range, IAlerte iAlerte)
    {
        // The cast requires an ExcelRange, so any other IMyRange implementation throws
        // InvalidCastException. Each call appends a new condition, so repeated calls stack rules.
        UniqueValues val = (UniqueValues)((ExcelRange)range).GetRange()
            .FormatConditions
            .AddUniqueValues();
        // Duplicate mode is chosen only on an exact string match with detail 1, and any other
        // value, null included, selects unique mode.
        val.DupeUnique = (XlDupeUnique)((BinaryKeyStore.GetString(499505949) == iAlerte.GetValeurDetail1()) ? XlDupeUnique.xlDuplicate : XlDupeUnique.xlUnique);
        // Code 0 sets both font and fill, 4 sets the font only, 3 sets the fill only, and 5 draws
        // borders only. Codes outside 0 to 5 leave the condition unformatted.
        switch (iAlerte.FormatAvanced)
        {
            case 0:
            case 4:
                val.Font.Color = -16383844;
                break;
            case 1:
                val.Font.Color = -16751204;
                break;
            case 2:
                val.Font.Color = -16752384;
                break;
        }
        // The tint is reset only for the codes that set a font colour above.
        if (ExtensionsHelper.IsIn<int>(iAlerte.FormatAvanced, 0, 1, 2, 4))
        {
            val.Font.TintAndShade = 0;
        }
        if (ExtensionsHelper.IsIn<int>(iAlerte.FormatAvanced, 0, 1, 2, 3))
        {
            val.Interior.PatternColorIndex = XlPattern.xlPatternAutomatic;
        }
        switch (iAlerte.FormatAvanced)
        {
            case 0:
            case 3:
                val.Interior.Color = 13551615;
                break;
            case 1:
                val.Interior.Color = 10284031;
                break;
            case 2:
                val.Interior.Color = 13561798;
                break;
        }
        if (ExtensionsHelper.IsIn<int>(iAlerte.FormatAvanced, 0, 1, 2, 3))
        {
            val.Interior.TintAndShade = 0;
        }
        // Code 5 outlines each matching cell with a thin continuous line in one colour on all four
        // edges.
        if (iAlerte.FormatAvanced == 5)
        {
            Border leftBorder = val.Borders[XlBordersIndex.xlEdgeLeft];
            leftBorder.LineStyle = XlLineStyle.xlContinuous;
            leftBorder.Color = -16383844;
            leftBorder.TintAndShade = 0;
            leftBorder.Weight = XlBorderWeight.xlThin;
            Border rightBorder = val.Borders[XlBordersIndex.xlEdgeRight];
            rightBorder.LineStyle = XlLineStyle.xlContinuous;
            rightBorder.Color = -16383844;
            rightBorder.TintAndShade = 0;
            rightBorder.Weight = XlBorderWeight.xlThin;
            Border topBorder = val.Borders[XlBordersIndex.xlEdgeTop];
            topBorder.LineStyle = XlLineStyle.xlContinuous;
            topBorder.Color = -16383844;
            topBorder.TintAndShade = 0;
            topBorder.Weight = XlBorderWeight.xlThin;
            Border bottomBorder = val.Borders[XlBordersIndex.xlEdgeBottom];
            bottomBorder.LineStyle = XlLineStyle.xlContinuous;
            bottomBorder.Color = -16383844;
            bottomBorder.TintAndShade = 0;
            bottomBorder.Weight = XlBorderWeight.xlThin;
        }
        // Keeping this false lets later conditions on the same cells still apply when this one
        // matches.
        val.StopIfTrue = false;
    }
}
