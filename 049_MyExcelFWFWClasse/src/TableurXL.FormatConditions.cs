/*
 * Turns an alert rule into an Excel conditional format on a range, through the interop
 * FormatConditions collection. BuildFormatCondition takes one of two paths. Alerts applied to
 * whole rows or columns get an xlExpression formula built on a mixed reference to the range's
 * top-left cell. Other alerts mostly get cell-value, text or time-period rules that test each
 * cell's own value. Several expression cases write their formula into a spare cell found by
 * GetRangeBelow, read it back through FormulaLocal and then empty the cell. The method returns the
 * created condition, or null when no case matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using MyCore.FW.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using Excel = Microsoft.Office.Interop.Excel;

namespace MyExcel.FW.FW.Classe
{
    /// <summary>
    /// Classe de gestion de tableur - XL
    /// </summary>
    public sealed partial class TableurXL : TableurBase
    {
        #region Méthodes privées

        /// <summary>
        /// Méthode de création d'alerte
        /// </summary>
        private Excel.FormatCondition BuildFormatCondition(IMyRange range, IAlerte alerte)
        {
            // The cast needs the IMyRange to be an ExcelRange; any other implementation throws
            // InvalidCastException here. Every condition below is added to this interop range.
            Excel.Range excelRange = ((ExcelRange)range).GetRange();
            // Stays null when no case below matches, for example ADate on the row/column path or
            // an ADate code outside "0" to "9", and that null is what gets returned.
            Excel.FormatCondition myExcelFormatCondition = null;

            // Row-wide and column-wide alerts test every cell against one reference cell, so they
            // need an expression formula with a mixed reference instead of a plain cell-value
            // rule.
            if (alerte.AppliqueA.IsIn(EnumAlerteAppliqueA.LigneEntiereSaufEntete, EnumAlerteAppliqueA.Collone))
            {
                // The reference is the first cell of the range, taken with both its column and its
                // row absolute.
                string adresse = range.GetRange(0, 0, 1, 1).AdresseFixe;

                // For whole rows the column stays absolute and the row becomes relative, so each
                // row of the range tests its own cell in that column.
                if (alerte.AppliqueA == EnumAlerteAppliqueA.LigneEntiereSaufEntete)
                {
                    // Splitting on "$" and dropping the empty entries leaves the column letters
                    // and the row number, so "$B$3" gives "B" and "3" and then "$B3". Both parts
                    // must be present or the indexing throws.
                    List<string> lstSplittie = adresse.Split('$').Where(r => !string.IsNullOrEmpty(r)).ToList();

                    adresse = "$" + lstSplittie[0] + lstSplittie[1];
                }
                else
                {
                    // For columns the row stays absolute and the column becomes relative: "$B$3"
                    // becomes "B$3", so each column tests row 3 of that same column.
                    List<string> lstSplittie = adresse.Split('$').Where(r => !string.IsNullOrEmpty(r)).ToList();

                    adresse = lstSplittie[0] + "$" + lstSplittie[1];
                }

                // A leading "=" is removed because the value is joined into a formula that already
                // starts with "=". For example, "=C1" becomes "C1" and then acts as a cell
                // reference inside the expression.
                string valeurDetail1 = alerte.GetValeurDetail1();

                if (valeurDetail1.StartsWith("=", StringComparison.Ordinal))
                {
                    valeurDetail1 = valeurDetail1[1..^0];
                }

                // Only the two-bound cases use this second value, but it is stripped the same way.
                string valeurDetail2 = alerte.GetValeurDetail2();

                if (valeurDetail2.StartsWith("=", StringComparison.Ordinal))
                {
                    valeurDetail2 = valeurDetail2[1..^0];
                }

                EnumAlerteAvanced typeAlerteAvancee = alerte.TypeAlerteAvancee;

                // The single comparisons pass their formula straight to FormatConditions.Add. The
                // cases that call GetRangeBelow first convert their formula to the workbook's
                // local syntax.
                switch (typeAlerteAvancee)
                {
                    case EnumAlerteAvanced.Superieur:
                        // With reference "$B3" and value "10", the condition formula is "=$B3 >
                        // 10".
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlGreater, "=" + adresse + " > " + valeurDetail1) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.SuperieurEgal:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlGreaterEqual, "=" + adresse + " >= " + valeurDetail1) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.Inferieur:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlLess, "=" + adresse + " < " + valeurDetail1) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.InferieurEqual:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlLessEqual, "=" + adresse + " <= " + valeurDetail1) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.EntreLesValeurs:
                        // The range test is built with AND, for example "=AND($B3 >= 5,$B3 <=
                        // 10)". It is written in English syntax to a spare cell below the data,
                        // then read back through FormulaLocal in the workbook's language and
                        // separators. Finally the cell is emptied, so anything it held before is
                        // overwritten and lost.
                        ExcelRange rangeEntre = GetRangeBelow(new ExcelRange(excelRange, null));
                        string formulaEntre = "=AND(" + adresse + " >= " + valeurDetail1 + "," + adresse + " <= " + valeurDetail2 + ")";
                        rangeEntre.GetRange().Formula = formulaEntre;
                        object formulaToWrite = rangeEntre.GetRange().FormulaLocal;
                        rangeEntre.GetRange().Formula = string.Empty;
                        // The localized text read from the spare cell, not the English string,
                        // becomes the condition formula.
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlBetween, formulaToWrite) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.DefCommencePar:
                        ExcelRange rangeCommencePar = GetRangeBelow(new ExcelRange(excelRange, null));
                        // Same spare-cell round trip, with the alert value placed inside double
                        // quotes as a text argument to SEARCH against the reference cell.
                        string formulaCommencePar = "=SEARCH(\"" + valeurDetail1 + "\"," + adresse + ")";
                        rangeCommencePar.GetRange().Formula = formulaCommencePar;
                        object formulaToWriteCommencePar = rangeCommencePar.GetRange().FormulaLocal;
                        rangeCommencePar.GetRange().Formula = string.Empty;
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlBetween, formulaToWriteCommencePar) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.EnDehorsDesVleurs:
                        ExcelRange rangeEnDehors = GetRangeBelow(new ExcelRange(excelRange, null));
                        // Out-of-range test as an OR of the two outer comparisons, for example
                        // "=OR($B3 < 5,$B3 > 10)", localized through the same spare cell.
                        string formulaEnDehors = "=OR(" + adresse + " < " + valeurDetail1 + "," + adresse + " > " + valeurDetail2 + ")";
                        rangeEnDehors.GetRange().Formula = formulaEnDehors;
                        object formulaToWriteEnDehors = rangeEnDehors.GetRange().FormulaLocal;
                        rangeEnDehors.GetRange().Formula = string.Empty;
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlBetween, formulaToWriteEnDehors) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.Egal:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlEqual, "=" + adresse + " = " + valeurDetail1) as Excel.FormatCondition;
                        break;
                    // Both list cases share this branch. Only the keyword written after the
                    // reference differs, and no values from the alert are added to the formula.
                    case EnumAlerteAvanced.ParmiLesValems:
                    case EnumAlerteAvanced.PasParmiLesValeurs:
                        ExcelRange rangeParmi = GetRangeBelow(new ExcelRange(excelRange, null));

                        string formuleParmi = "=" + adresse + " ";

                        if (alerte.TypeAlerteAvancee == EnumAlerteAvanced.ParmiLesValems)
                        {
                            formuleParmi += " IN ";
                        }
                        else
                        {
                            formuleParmi += " NOT IN ";
                        }

                        rangeParmi.GetRange().Formula = formuleParmi;
                        object formulaToWriteParmi = rangeParmi.GetRange().FormulaLocal;
                        rangeParmi.GetRange().Formula = string.Empty;
                        // No operator is passed here, so the expression alone defines the
                        // condition.
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, null, formulaToWriteParmi) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.Different2:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlNotEqual, "=" + adresse + " <> " + valeurDetail1) as Excel.FormatCondition;
                        break;
                }
            }
            else
            {
                // These alerts test each cell's own value, so the alert values are passed
                // unchanged, including any leading "=".
                EnumAlerteAvanced typeAlerteAvancee = alerte.TypeAlerteAvancee;

                switch (typeAlerteAvancee)
                {
                    case EnumAlerteAvanced.Superieur:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlCellValue, XlFormatConditionOperator.xlGreater, alerte.GetValeurDetail1()) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.SuperieurEgal:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlCellValue, XlFormatConditionOperator.xlGreaterEqual, alerte.GetValeurDetail1()) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.Inferieur:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlCellValue, XlFormatConditionOperator.xlLess, alerte.GetValeurDetail1()) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.InferieurEqual:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlCellValue, XlFormatConditionOperator.xlLessEqual, alerte.GetValeurDetail1()) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.EntreLesValeurs:
                        // The two alert values become the lower and upper arguments of an
                        // xlBetween cell-value rule.
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlCellValue, XlFormatConditionOperator.xlBetween, alerte.GetValeurDetail1(), alerte.GetValeurDetail2()) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.EnDehorsDesVleurs:
                        // Same two arguments, with xlNotBetween as the operator.
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlCellValue, XlFormatConditionOperator.xlNotBetween, alerte.GetValeurDetail1(), alerte.GetValeurDetail2()) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.Egal:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlCellValue, XlFormatConditionOperator.xlEqual, alerte.GetValeurDetail1()) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.ParmiLesValems:
                    case EnumAlerteAvanced.PasParmiLesValeurs:
                        // The reference is the relative address of the first cell of the first
                        // sub-range, or of the whole range when it has none. Its row and column
                        // shift for each cell the condition covers.
                        ExcelRange rangeComplet = new ExcelRange(excelRange, null);
                        List<IMyRange> sousRanges = rangeComplet.SousRanges;
                        IMyRange premiereCellule = (sousRanges.Count != 0 ? sousRanges.First() : rangeComplet).GetRange(0, 0, 1, 1);
                        // The spare cell is found below the last sub-range, so it lies outside
                        // every area of the range.
                        ExcelRange rangeParmi = GetRangeBelow(rangeComplet);
                        string formuleParmi = "=" + premiereCellule.Adresse + " ";

                        if (alerte.TypeAlerteAvancee == EnumAlerteAvanced.ParmiLesValems)
                        {
                            formuleParmi += " IN ";
                        }
                        else
                        {
                            formuleParmi += " NOT IN ";
                        }

                        rangeParmi.GetRange().Formula = formuleParmi;
                        object formulaToWriteParmi = rangeParmi.GetRange().FormulaLocal;
                        rangeParmi.GetRange().Formula = string.Empty;
                        // Added the same way as the row/column list case, as an expression with no
                        // operator.
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlExpression, null, formulaToWriteParmi) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.Different2:
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlCellValue, XlFormatConditionOperator.xlNotEqual, alerte.GetValeurDetail1()) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.DefCommencePar:
                        // Text-contains rule: the alert value goes in the String position, with
                        // xlContains as the text operator and every other optional argument left
                        // as Type.Missing.
                        myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTextString, Type.Missing, Type.Missing, Type.Missing, alerte.GetValeurDetail1(), XlContainsOperator.xlContains, Type.Missing, Type.Missing) as Excel.FormatCondition;
                        break;
                    case EnumAlerteAvanced.ADate:
                        // The alert value is a code from "0" to "9" that picks an Excel time
                        // period, for example "1" for today or "8" for this month. Any other
                        // string adds no condition.
                        switch (alerte.GetValeurDetail1())
                        {
                            case "0":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlYesterday, Type.Missing) as Excel.FormatCondition;
                                break;
                            case "1":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlToday, Type.Missing) as Excel.FormatCondition;
                                break;
                            case "2":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlTomorrow, Type.Missing) as Excel.FormatCondition;
                                break;
                            case "3":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlLast7Days, Type.Missing) as Excel.FormatCondition;
                                break;
                            case "4":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlLastWeek, Type.Missing) as Excel.FormatCondition;
                                break;
                            case "5":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlThisWeek, Type.Missing) as Excel.FormatCondition;
                                break;
                            case "6":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlNextWeek, Type.Missing) as Excel.FormatCondition;
                                break;
                            case "7":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlLastMonth, Type.Missing) as Excel.FormatCondition;
                                break;
                            case "8":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlThisMonth, Type.Missing) as Excel.FormatCondition;
                                break;
                            case "9":
                                myExcelFormatCondition = excelRange.FormatConditions.Add(XlFormatConditionType.xlTimePeriod, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlTimePeriods.xlNextMonth, Type.Missing) as Excel.FormatCondition;
                                break;
                        }

                        break;
                }
            }

            // Callers get null when no case matched or when the added object did not cast to
            // FormatCondition.
            return myExcelFormatCondition;
        }

        /// <summary>
        /// Retourne la cellule située sous la dernière sous-plage
        /// </summary>
        private ExcelRange GetRangeBelow(ExcelRange range)
        {
            // For a multi-area range the last area is used, so the chosen cell falls below all the
            // data. A range with no sub-ranges is used as it is.
            List<IMyRange> sousRanges = range.SousRanges;
            ExcelRange derniereRange = (ExcelRange)(sousRanges.Count != 0 ? sousRanges.Last() : range);

            // Offsets from the chosen area by its row count plus one, in its first column and one
            // cell wide. The result is then passed through FindLeafRange and cast back to
            // ExcelRange.
            return (ExcelRange)FindLeafRange(derniereRange.GetRange(derniereRange.GetNbLigne() + 1, 0, 1, 1));
        }
        #endregion
    }
}
