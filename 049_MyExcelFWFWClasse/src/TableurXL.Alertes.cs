/*
 * Turns alert descriptions (IAlerte) into Excel conditional formatting rules through the Interop
 * API. Each overridden method creates one kind of rule on the target range: a highlight rule, an
 * above/below-average or top/bottom rule, a data bar, or a two- or three-colour scale. It then
 * usually moves that rule to first priority with SetFirstPriority and styles it. Predefined styles
 * set font colour, tint, pattern, fill and borders according to FormatAvanced. Custom styles are
 * handed to ApplyCellFormat with the alert's Format. Highlight rules for the current row also get
 * their AppliesTo rectangle recomputed from the alert's totals and label settings.
 */
using System;
using System.Runtime.CompilerServices;
using Excel = Microsoft.Office.Interop.Excel;
using MyCore.FW.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyExcel.FW.FW.Classe;

/// <summary>
/// MyExcel pour environnement Widows du Framework .NET
/// </summary>
public sealed partial class TableurXL : TableurBase
{
   /// <summary>
   /// Gets the rule from BuildFormatCondition, styles it, and for LigneEnCours alerts moves the
   /// rule onto a rectangle of data rows computed from the alert's layout flags.
   /// </summary>
   protected override void SetAlerteSurbrillance(IMyRange range, IAlerte iAlerte)
   {
      Excel.FormatCondition? formatCondition = null;

      formatCondition = this.BuildFormatCondition(range, iAlerte);

      // A null condition means no rule exists to style, so the method stops before any formatting
      // or range change.
      if (formatCondition == null)
      {
         return;
      }

      // Duplicate-value rules keep the position they were created at. Every other highlight rule
      // becomes priority 1, so it is evaluated ahead of rules already on the range.
      if (iAlerte.TypeAlerteAvancee != EnumAlerteAvanced.ValeursEnDouble)
      {
         formatCondition.SetFirstPriority();
      }

      if (iAlerte.IsFormatPersonnalise == false)
      {
         // RougeClair and Autre share one font colour. Formats not listed here leave the font
         // colour as created.
         switch (iAlerte.FormatAvanced)
         {
            case (int)EnumFormatPredefinie.RougeClair:
            case (int)EnumFormatPredefinie.Autre:
               formatCondition.Font.Color = -16383844;
               break;
            case (int)EnumFormatPredefinie.JauneClair:
               formatCondition.Font.Color = -16751204;
               break;
            case (int)EnumFormatPredefinie.VertClair:
               formatCondition.Font.Color = -16752384;
               break;
         }

         // The tint is reset only for the four formats that just received a font colour.
         if (iAlerte.FormatAvanced.IsIn([(int)EnumFormatPredefinie.RougeClair, (int)EnumFormatPredefinie.VertClair, (int)EnumFormatPredefinie.JauneClair, (int)EnumFormatPredefinie.Autre]))
         {
            formatCondition.Font.TintAndShade = 0;
         }

         // Autre is absent here: it gets a font colour but no fill. ImpressionAvecCouleur gets a
         // fill but no font colour.
         if (iAlerte.FormatAvanced.IsIn([(int)EnumFormatPredefinie.RougeClair, (int)EnumFormatPredefinie.VertClair, (int)EnumFormatPredefinie.JauneClair, (int)EnumFormatPredefinie.ImpressionAvecCouleur]))
         {
            formatCondition.Interior.PatternColorIndex = Excel.XlPattern.xlPatternAutomatic;
         }

         // ImpressionAvecCouleur reuses RougeClair's fill value.
         switch (iAlerte.FormatAvanced)
         {
            case (int)EnumFormatPredefinie.RougeClair:
            case (int)EnumFormatPredefinie.ImpressionAvecCouleur:
               formatCondition.Interior.Color = 13551615;
               break;
            case (int)EnumFormatPredefinie.JauneClair:
               formatCondition.Interior.Color = 10284031;
               break;
            case (int)EnumFormatPredefinie.VertClair:
               formatCondition.Interior.Color = 13561798;
               break;
         }

         if (iAlerte.FormatAvanced.IsIn([(int)EnumFormatPredefinie.RougeClair, (int)EnumFormatPredefinie.VertClair, (int)EnumFormatPredefinie.JauneClair, (int)EnumFormatPredefinie.ImpressionAvecCouleur]))
         {
            formatCondition.Interior.TintAndShade = 0;
         }

         // The border format sets no font or fill. It draws all four edges with the same value
         // used for the RougeClair font colour.
         if (iAlerte.FormatAvanced == (int)EnumFormatPredefinie.ImpressionAvecBordure)
         {
            var volet_cell_border_left = formatCondition.Borders[Excel.XlBordersIndex.xlEdgeLeft];
            volet_cell_border_left.Color = -16383844;
            volet_cell_border_left.TintAndShade = 0;

            var volet_cell_border_right = formatCondition.Borders[Excel.XlBordersIndex.xlEdgeRight];
            volet_cell_border_right.Color = -16383844;
            volet_cell_border_right.TintAndShade = 0;

            var volet_cell_border_top = formatCondition.Borders[Excel.XlBordersIndex.xlEdgeTop];
            volet_cell_border_top.Color = -16383844;
            volet_cell_border_top.TintAndShade = 0;

            var volet_cell_border_bottom = formatCondition.Borders[Excel.XlBordersIndex.xlEdgeBottom];
            volet_cell_border_bottom.Color = -16383844;
            volet_cell_border_bottom.TintAndShade = 0;
         }
      }
      else
      {
         // Custom formats skip every predefined branch above and are styled only by
         // ApplyCellFormat.
         ApplyCellFormat(formatCondition, iAlerte.Format);
      }

      // Only LigneEnCours alerts go on to resize the rule. All others keep the range the condition
      // was created with.
      if (iAlerte.AppliqueA != EnumAlerteAppliqueA.LigneEnCours)
      {
         return;
      }

      var excelActiveCell = this.excelApplication.ActiveCell;

      // The rectangle is built on the workbook's active sheet, so that sheet must be the one
      // holding the range when this runs.
      Excel.Worksheet xlsSheet = this.workbook.ActiveSheet;
      // first_row_offset starts at 1 so that Ligne + GetNbLigne() - 1 is the range's last row. A
      // bottom total adds one more, which drops the total row. For example, Ligne 5 with 10 rows
      // gives last row 14, or 13 with a bottom total.
      int first_row_offset = 1;
      int first_column_offset = 0;

      if (iAlerte.HasTotal && iAlerte.GetPositionTotal == (Int32)EnumPosition.Bas)
      {
         first_row_offset++;
      }

      // first_column_offset counts leading rows to skip, because it is added to range.Ligne
      // further down. A top total therefore excludes the first row.
      if (iAlerte.HasTotal && iAlerte.GetPositionTotal == (Int32)EnumPosition.Haut)
      {
         first_column_offset++;
      }

      int last_column_offset = 0;
      int last_column_start = 0;
      int last_column_end = 0;

      // For a listing, a visible label row is skipped too. The columns run from
      // IndexColonneCelluleHautGauche across NombreColonnes: index 3 with 4 columns gives columns
      // 3 to 6.
      if (iAlerte.IsListing == true)
      {
         if (iAlerte.HasLibelleVisible == true)
         {
            first_column_offset++;
         }

         last_column_start = iAlerte.IndexColonneCelluleHautGauche;
         last_column_end = iAlerte.IndexColonneCelluleHautGauche + iAlerte.NombreColonnes - 1;
      }

      // For a table, the columns come from the range itself. If IsListing is also true, these
      // assignments replace the listing bounds. Rows are skipped for each column field and for
      // each visible column-label or indicator-label row.
      if (iAlerte.IsTableau == true)
      {
         if (iAlerte.NombreChampsColonne > 0)
         {
            first_column_offset += iAlerte.NombreChampsColonne;
         }

         last_column_start = range.Colonne;
         last_column_end = range.Colonne + range.GetNbColonne() - 1;

         if (iAlerte.HasLibelleColonneVisible == true)
         {
            first_column_offset++;
         }

         if (iAlerte.HasLibelleIndicateurVisible == true)
         {
            first_column_offset++;
         }
      }

      // Worked case: a listing at Ligne 2 with 12 rows, a top total and a visible label gives
      // offset 2, so rows 4 to 13 are covered.
      int first_row = range.Ligne + first_column_offset;
      int last_row = range.Ligne + range.GetNbLigne() - first_row_offset;

      var rangeXL = xlsSheet.Range[xlsSheet.Cells[first_row, last_column_start],
                                   xlsSheet.Cells[last_row, last_column_end]];
      // Moves the existing rule onto the new rectangle instead of adding a second rule.
      formatCondition.ModifyAppliesToRange(rangeXL);
   }

   /// <summary>
   /// Handles value-based alerts in two branches: average rules for the two average types, and
   /// top/bottom rank rules for every other type. The cast requires range to be an ExcelRange, or
   /// an InvalidCastException is thrown.
   /// </summary>
   protected override void SetAlerteValeur(IMyRange range, IAlerte iAlerte)
   {
      var xlsRange = ((ExcelRange)range).GetRange();

      if (iAlerte.TypeAlerteAvancee.IsIn(EnumAlerteAvanced.PourcentageAuDessusDeLaMoyenne, EnumAlerteAvanced.PourcentageEnDessousDeLaMoyenne))
      {
         var formatCondition = (Excel.AboveAverage)xlsRange.FormatConditions.AddAboveAverage();
         // The direction is chosen from the alert type. Both average types compare against the
         // mean of the whole range.
         formatCondition.AboveBelow = iAlerte.TypeAlerteAvancee == EnumAlerteAvanced.PourcentageAuDessusDeLaMoyenne ?
                                      Excel.XlAboveBelow.xlAboveAverage :
                                      Excel.XlAboveBelow.xlBelowAverage;

         formatCondition.SetFirstPriority();

         // Same predefined styling as the highlight rule, except that this branch has no border
         // case.
         if (iAlerte.IsFormatPersonnalise == false)
         {
            switch (iAlerte.FormatAvanced)
            {
               case (int)EnumFormatPredefinie.RougeClair:
               case (int)EnumFormatPredefinie.Autre:
                  formatCondition.Font.Color = -16383844;
                  break;
               case (int)EnumFormatPredefinie.JauneClair:
                  formatCondition.Font.Color = -16751204;
                  break;
               case (int)EnumFormatPredefinie.VertClair:
                  formatCondition.Font.Color = -16752384;
                  break;
            }

            if (iAlerte.FormatAvanced.IsIn([(int)EnumFormatPredefinie.RougeClair, (int)EnumFormatPredefinie.VertClair, (int)EnumFormatPredefinie.JauneClair, (int)EnumFormatPredefinie.Autre]))
            {
               formatCondition.Font.TintAndShade = 0;
            }

            if (iAlerte.FormatAvanced.IsIn([(int)EnumFormatPredefinie.RougeClair, (int)EnumFormatPredefinie.VertClair, (int)EnumFormatPredefinie.JauneClair, (int)EnumFormatPredefinie.ImpressionAvecCouleur]))
            {
               formatCondition.Interior.PatternColorIndex = Excel.XlPattern.xlPatternAutomatic;
            }

            switch (iAlerte.FormatAvanced)
            {
               case (int)EnumFormatPredefinie.RougeClair:
               case (int)EnumFormatPredefinie.ImpressionAvecCouleur:
                  formatCondition.Interior.Color = 13551615;
                  break;
               case (int)EnumFormatPredefinie.JauneClair:
                  formatCondition.Interior.Color = 10284031;
                  break;
               case (int)EnumFormatPredefinie.VertClair:
                  formatCondition.Interior.Color = 13561798;
                  break;
            }

            if (iAlerte.FormatAvanced.IsIn([(int)EnumFormatPredefinie.RougeClair, (int)EnumFormatPredefinie.VertClair, (int)EnumFormatPredefinie.JauneClair, (int)EnumFormatPredefinie.ImpressionAvecCouleur]))
            {
               formatCondition.Interior.TintAndShade = 0;
            }
         }
         else
         {
            ApplyCellFormat(formatCondition, iAlerte.Format);
         }
      }
      else
      {
         // Every type other than the two average ones lands here as a top/bottom rule.
         var formatCondition = (Excel.Top10)xlsRange.FormatConditions.AddTop10();

         // Only these four types set TopBottom. Any other type keeps TopBottom as AddTop10 created
         // it.
         if (iAlerte.TypeAlerteAvancee.IsIn(EnumAlerteAvanced.NombreAuDessusDe, EnumAlerteAvanced.PourcentageAuDessusDe))
         {
            formatCondition.TopBottom = Excel.XlTopBottom.xlTop10Top;
         }
         else if (iAlerte.TypeAlerteAvancee.IsIn(EnumAlerteAvanced.NombreEnDessousDe,
                                                 EnumAlerteAvanced.PourcentageEnDessousDe))
         {
            formatCondition.TopBottom = Excel.XlTopBottom.xlTop10Bottom;
         }

         // Convert.ToInt32 throws if the detail value cannot be converted to an integer.
         int seuil = Convert.ToInt32(iAlerte.GetValeurDetail1());
         formatCondition.Rank = seuil;
         // With Percent true, Rank is read as a percentage: rank 10 marks the top or bottom 10
         // percent rather than 10 cells.
         formatCondition.Percent =
            iAlerte.TypeAlerteAvancee.IsIn(EnumAlerteAvanced.PourcentageAuDessusDe, EnumAlerteAvanced.PourcentageEnDessousDe);
         formatCondition.SetFirstPriority();

         if (iAlerte.IsFormatPersonnalise == false)
         {
            switch (iAlerte.FormatAvanced)
            {
               case (int)EnumFormatPredefinie.RougeClair:
               case (int)EnumFormatPredefinie.Autre:
                  formatCondition.Font.Color = -16383844;
                  break;
               case (int)EnumFormatPredefinie.JauneClair:
                  formatCondition.Font.Color = -16751204;
                  break;
               case (int)EnumFormatPredefinie.VertClair:
                  formatCondition.Font.Color = -16752384;
                  break;
            }

            if (iAlerte.FormatAvanced.IsIn([(int)EnumFormatPredefinie.RougeClair, (int)EnumFormatPredefinie.VertClair, (int)EnumFormatPredefinie.JauneClair, (int)EnumFormatPredefinie.Autre]))
            {
               formatCondition.Font.TintAndShade = 0;
            }

            if (iAlerte.FormatAvanced.IsIn([(int)EnumFormatPredefinie.RougeClair, (int)EnumFormatPredefinie.VertClair, (int)EnumFormatPredefinie.JauneClair, (int)EnumFormatPredefinie.ImpressionAvecCouleur]))
            {
               formatCondition.Interior.PatternColorIndex = Excel.XlPattern.xlPatternAutomatic;
            }

            switch (iAlerte.FormatAvanced)
            {
               case (int)EnumFormatPredefinie.RougeClair:
               case (int)EnumFormatPredefinie.ImpressionAvecCouleur:
                  formatCondition.Interior.Color = 13551615;
                  break;
               case (int)EnumFormatPredefinie.JauneClair:
                  formatCondition.Interior.Color = 10284031;
                  break;
               case (int)EnumFormatPredefinie.VertClair:
                  formatCondition.Interior.Color = 13561798;
                  break;
            }

            if (iAlerte.FormatAvanced.IsIn([(int)EnumFormatPredefinie.RougeClair, (int)EnumFormatPredefinie.VertClair, (int)EnumFormatPredefinie.JauneClair, (int)EnumFormatPredefinie.ImpressionAvecCouleur]))
            {
               formatCondition.Interior.TintAndShade = 0;
            }

            // The border case here matches the highlight rule, reaching each edge through the
            // Borders indexer twice.
            if (iAlerte.FormatAvanced == (int)EnumFormatPredefinie.ImpressionAvecBordure)
            {
               formatCondition.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = -16383844;
               formatCondition.Borders[Excel.XlBordersIndex.xlEdgeLeft].TintAndShade = 0;

               formatCondition.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = -16383844;
               formatCondition.Borders[Excel.XlBordersIndex.xlEdgeRight].TintAndShade = 0;

               formatCondition.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = -16383844;
               formatCondition.Borders[Excel.XlBordersIndex.xlEdgeTop].TintAndShade = 0;

               formatCondition.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = -16383844;
               formatCondition.Borders[Excel.XlBordersIndex.xlEdgeBottom].TintAndShade = 0;
            }
         }
         else
         {
            ApplyCellFormat(formatCondition, iAlerte.Format);
         }

         // Keeps lower-priority rules on the same cells applying after this one matches. Only the
         // top/bottom branch sets this.
         formatCondition.StopIfTrue = false;
      }
   }

   /// <summary>
   /// Adds a data bar scaled from the range's lowest to highest value, coloured by the alert type.
   /// </summary>
   protected override void SetAlerteBarre(IMyRange range, IAlerte iAlerte)
   {
      var xlsRange = ((ExcelRange)range).GetRange();
      var formatCondition = (Excel.Databar)xlsRange.FormatConditions.AddDatabar();

      // IsAfficherValeur decides whether the cell number stays visible beside the bar.
      formatCondition.ShowValue = iAlerte.IsAfficherValeur;

      formatCondition.SetFirstPriority();

      // Missing.Value is passed because lowest and highest value types need no explicit number.
      formatCondition.MinPoint.Modify(Excel.XlConditionValueTypes.xlConditionValueLowestValue, System.Reflection.Missing.Value);
      formatCondition.MaxPoint.Modify(Excel.XlConditionValueTypes.xlConditionValueHighestValue,
                                      System.Reflection.Missing.Value);

      #region --> Couleur barre de donnée

      // Types not listed keep the bar colour AddDatabar gave them. The tint reset below still
      // applies to every type.
      switch (iAlerte.TypeAlerteAvancee)
      {
         case EnumAlerteAvanced.BarreDonneeBlanc:
            ((Excel.FormatColor)formatCondition.BarColor).Color = 13012579;
            break;

         case EnumAlerteAvanced.BarreDonneeVertClair:
            ((Excel.FormatColor)formatCondition.BarColor).Color = 8700771;
            break;

         case EnumAlerteAvanced.BarreDonneeJauneClair:
            ((Excel.FormatColor)formatCondition.BarColor).Color = 5920255;
            break;

         case EnumAlerteAvanced.BarreDonneeBleuClair:
            ((Excel.FormatColor)formatCondition.BarColor).Color = 2668287;
            break;

         case EnumAlerteAvanced.BarreDonneeBordeauxClair:
            ((Excel.FormatColor)formatCondition.BarColor).Color = 15698432;
            break;

         case EnumAlerteAvanced.BarreDonneeJaune:
            ((Excel.FormatColor)formatCondition.BarColor).Color = 8061142;
            break;
      }

      ((Excel.FormatColor)formatCondition.BarColor).TintAndShade = 0;

      #endregion
   }

   /// <summary>
   /// Builds a two-point colour scale. The tuple from GetCouleurNuanceValeur supplies Item1 for the
   /// lowest value and Item2 for the highest.
   /// </summary>
   protected override void SetAlerteNuance2Couleurs(IMyRange range, IAlerte iAlerte)
   {
      var xlsRange = ((ExcelRange)range).GetRange();
      var couleurs = ChartTypeMapper.GetCouleurNuanceValeur(iAlerte.TypeAlerteAvancee);

      var formatCondition = (Excel.ColorScale)xlsRange.FormatConditions.AddColorScale(2);
      formatCondition.SetFirstPriority();
      // ColorScaleCriteria is 1-based, so indices 1 and 2 are the low and high points.
      var point1 = formatCondition.ColorScaleCriteria[1];
      point1.Type = Excel.XlConditionValueTypes.xlConditionValueLowestValue;
      var formatColor1 = point1.FormatColor;
      formatColor1.Color = couleurs.Item1;
      formatColor1.TintAndShade = 0;
      var point2 = formatCondition.ColorScaleCriteria[2];
      point2.Type = Excel.XlConditionValueTypes.xlConditionValueHighestValue;
      var formatColor2 = point2.FormatColor;
      formatColor2.Color = couleurs.Item2;
      formatColor2.TintAndShade = 0;
   }

   /// <summary>
   /// Builds a three-point colour scale from GetCouleurNuanceValeur2. Item1, Item2 and Item3 colour
   /// the lowest value, the midpoint and the highest value.
   /// </summary>
   protected override void SetAlerteNuance3Couleurs(IMyRange range, IAlerte iAlerte)
   {
      var xlsRange = ((ExcelRange)range).GetRange();
      var couleurs = ChartTypeMapper.GetCouleurNuanceValeur2(iAlerte.TypeAlerteAvancee);

      var formatCondition = (Excel.ColorScale)xlsRange.FormatConditions.AddColorScale(3);
      formatCondition.SetFirstPriority();
      var point1 = formatCondition.ColorScaleCriteria[1];
      point1.Type = Excel.XlConditionValueTypes.xlConditionValueLowestValue;
      var formatColor1 = point1.FormatColor;
      formatColor1.Color = couleurs.Item1;
      formatColor1.TintAndShade = 0;
      var point2 = formatCondition.ColorScaleCriteria[2];
      // A percentile point with Value 50 places the middle colour at the median of the range.
      point2.Type = Excel.XlConditionValueTypes.xlConditionValuePercentile;
      point2.Value = 50;
      var formatColor2 = point2.FormatColor;
      formatColor2.Color = couleurs.Item2;
      formatColor2.TintAndShade = 0;
      var point3 = formatCondition.ColorScaleCriteria[3];
      point3.Type = Excel.XlConditionValueTypes.xlConditionValueHighestValue;
      var formatColor3 = point3.FormatColor;
      formatColor3.Color = couleurs.Item3;
      formatColor3.TintAndShade = 0;
   }

   /// <summary>
   /// Reads the percentage flag of the icon at index: true gives a percent threshold type,
   /// otherwise a plain number.
   /// </summary>
   private static Excel.XlConditionValueTypes GetConditionValueType(IAlerte icone, int index)
   {
      if (icone.GetTypeIconeIsPourcentage(index) == true)
      {
         return Excel.XlConditionValueTypes.xlConditionValuePercent;
      }

      return Excel.XlConditionValueTypes.xlConditionValueNumber;
   }

   /// <summary>
   /// Only SuperieurOuEgalA maps to greater-or-equal. Every other operator value falls through to
   /// strict greater, returned as its integer code.
   /// </summary>
   private static Int32 GetOperatorCode(EnumOperateurTableur iAlerte)
   {
      if (iAlerte == EnumOperateurTableur.SuperieurOuEgalA)
      {
         return (Int32)Excel.XlFormatConditionOperator.xlGreaterEqual;
      }

      return (Int32)Excel.XlFormatConditionOperator.xlGreater;
   }
}
