/*
 * Writes one formatted cell's block into a spreadsheet grid. The block has an optional indicator
 * label row, then one row per visible field. Each field row holds either the record value or one
 * cell per line total that isn't recalculated on the source. Compact mode and indicators placed
 * above the values set the column stride and a one-row downward shift. The grid is changed in
 * place. Cells that hold distinct-count formulas are also added to the caller's collection.
 * Formats, masks, alerts and parent values come from the report, the field list and the cell's
 * records, read from StartIndex onward.
 */
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur.Calculs;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Interface;
using MyBuilder.Engine.Parser;
using MyBuilder.Engine.Parser.Arbre;
using MyBuilder.Engine.Parser.Arbre.Condition;
using MyCore.FW.Ado.Definition.SqlQuery;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Constante;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyBuilder.Engine.Moteur
{
    public static partial class MoteurMiseEnForme<T> where T : ICelluleMoteurMiseEnForme<T>
    {
        /// <summary>
        /// Fills tableau starting at the given column. columnCount is the number of indicator
        /// labels to write, and step is their column spacing when they sit beside the values.
        /// distinctCells collects every distinct-count cell written.
        /// </summary>
        private static void WriteFormattedCells(bool isCompact, T cellule, Execution.ReportMiseEnForme report, IReadOnlyList<Execution.ChampMiseEnForme> champs, TableauTableur tableau, int column, int columnCount, string label, int step, int startIndex, ICollection<CelluleTableur> distinctCells, Helper.FusionneurFormat fusionneur)
        {
            // The state's IsInRange and IsInRangeB predicates later filter the records cloned into
            // each written cell.
            var state = new FormatState { StartIndex = startIndex, Champs = champs };
            // The line totals the loops below walk: those not recalculated on the source.
            var totauxLigne = cellule.ReadOnlyTotauxLigne?.Where(totalLigne => !totalLigne.IsBaseSurSource).ToList();
            // Totals and indicators advance one column at a time when compact or when indicators
            // sit above. Otherwise they advance step columns each, so step 3 puts indicator 2 at
            // column + 6.
            var columnStep = isCompact || report.IsIndicatorAbove() ? 1 : step;
            // When an indicator label is shown above (not compact), row 0 holds that label, so
            // every field row moves down by one.
            var rowOffset = report.IsIndicatorLabelShown() && report.IsIndicatorAbove() && !isCompact ? 1 : 0;
            // Defaults to the total-column disposition. A top placement wins over a bottom one,
            // and bottom is only used when the cell isn't itself a line total.
            EnumDisposition disposition = EnumDisposition.LigneTotal | EnumDisposition.ColonneTotale;
            if (DispositionHelper.Has(cellule.Disposition, EnumDisposition.Haut))
            {
                disposition = EnumDisposition.LigneTotal | EnumDisposition.Haut;
            }
            else if (DispositionHelper.Has(cellule.Disposition, EnumDisposition.Bas) &&
                     !DispositionHelper.Has(cellule.Disposition, EnumDisposition.LigneTotal))
            {
                disposition = EnumDisposition.LigneTotal | EnumDisposition.Bas;
            }

            // Resolved once and shared by the beside-value labels and by fields at or past the
            // column depth.
            var format = report.GetFormat(disposition, fusionneur);
            // Label cells use the standard mask; field cells use each field's own mask.
            var masque = MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueStandard);
            if (report.IsIndicatorLabelShown() && !isCompact)
            {
                var labelRow = 0;
                // A label row of 0 applies when indicators sit above.
                if (!report.IsIndicatorAbove())
                {
                    // With indicators beside the values, the label row is placed after the visible
                    // fields. For example, two visible fields put the label at row 2.
                    labelRow += state.Champs.Count(champ => champ.IsVisible());
                }

                if (report.IsIndicatorAbove())
                {
                    // Unlike the block disposition, this one has no top case, so a top-placed cell
                    // keeps the total-column format for its label.
                    var totalDisposition = EnumDisposition.LigneTotal | EnumDisposition.ColonneTotale;
                    if (DispositionHelper.Has(cellule.Disposition, EnumDisposition.Bas) &&
                        !DispositionHelper.Has(cellule.Disposition, EnumDisposition.LigneTotal))
                    {
                        totalDisposition = EnumDisposition.LigneTotal | EnumDisposition.Bas;
                    }

                    IReadOnlyFormat totalFormat = report.GetFormat(totalDisposition, fusionneur);
                    // Only the first column is checked here; shifted total columns go through
                    // SetCelluleIfInBounds.
                    if (column < tableau.Largeur && labelRow < tableau.Hauteur)
                    {
                        if (DispositionHelper.Has(totalDisposition, EnumDisposition.Bas) &&
                            !DispositionHelper.Has(totalDisposition, EnumDisposition.Ligne))
                        {
                            if (cellule.ReadOnlyTotauxLigne != null)
                            {
                                // One label cell per line total, in consecutive columns from
                                // column.
                                for (var totalIndex = 0;
                                     totalIndex < totauxLigne.Count; totalIndex++)
                                {
                                    var totalLabel = string.Empty;
                                    // The total's name is only written in a one-row grid;
                                    // otherwise the text stays empty but parent values are still
                                    // attached.
                                    if (tableau.Hauteur == 1)
                                    {
                                        totalLabel = totauxLigne[totalIndex].Libelle;
                                    }

                                    var totalCell = new CelluleTableur(totalFormat, totalLabel, masque, totalDisposition, null)
                                    {
                                        Sens = EnumSensFusion.Ligne, IsFusion = report.IsMerged()
                                    };
                                    if (cellule.EnregistrementsAgregationTotalSsTotal != null)
                                    {
                                        // The parent value is that total's aggregated record at
                                        // StartIndex, the first field's slot.
                                        totalCell.AjouterValeursParentes(new object[]
                                        {
                                            cellule.EnregistrementsAgregationTotalSsTotal[totauxLigne[totalIndex]][state.StartIndex]
                                        });
                                    }

                                    SetCelluleIfInBounds(tableau, column + totalIndex, labelRow, totalCell);
                                }
                            }
                        }
                        else
                        {
                            // A single label cell, merged along the column direction, that also
                            // carries the label as its parent value.
                            var labelCell = new CelluleTableur(totalFormat, label, masque, totalDisposition, null)
                            {
                                Sens = EnumSensFusion.Colonne, IsFusion = report.IsMerged()
                            };
                            labelCell.AjouterValeursParentes(new object[] { label });
                            tableau[column, labelRow] = labelCell;
                        }
                    }
                }
                else
                {
                    // Bottom-only applies when no field is hidden and the block is at the bottom.
                    // Each indicator label is then prefixed with its total column label.
                    var isBottomOnly = state.Champs.Count(champ => !champ.IsVisible()) == 0 && DispositionHelper.Has(disposition, EnumDisposition.Bas);
                    for (var indicator = 0; indicator < columnCount; indicator++)
                    {
                        var indicatorLabel = label;
                        if (isBottomOnly)
                        {
                            indicatorLabel = report.GetTotalColumnLabel(indicator) + EnumCore.ChaineCaracteresSeparation + label;
                        }

                        // Labels that fall outside the grid's width or height are dropped.
                        if (tableau != null && column + indicator * columnStep < tableau.Largeur && labelRow < tableau.Hauteur)
                        {
                            tableau[column + indicator * columnStep, labelRow] =
                                new CelluleTableur(format, indicatorLabel, masque, disposition, true);
                        }
                    }
                }
            }

            // row counts visible fields only, so hidden fields leave no gap. index still counts
            // every field and addresses records at StartIndex + index.
            var row = 0;
            for (var index = 0; index < state.Champs.Count; index++)
            {
                if (!state.Champs[index].IsVisible())
                {
                    continue;
                }

                var alertes = MoteurMiseEnForme<T>.AssignColumnIndexes(state.Champs[index], report);
                IReadOnlyFormat champFormat;
                EnumDisposition champDisposition;
                // With a column depth of 3, fields 0 and 1 get the total-column format, and field
                // 2 onward gets the block's format.
                if (index < cellule.ProfondeurColonne - 1)
                {
                    champFormat = report.GetFormat(EnumDisposition.LigneTotal | EnumDisposition.ColonneTotale, fusionneur);
                    champDisposition = EnumDisposition.LigneTotal | EnumDisposition.ColonneTotale;
                }
                else
                {
                    champFormat = format;
                    champDisposition = disposition;
                }

                var formatSecondaire = cellule.GetFormatSecondaire(state.StartIndex + index);
                // Fusion is adjusted with the block disposition, not the field's own.
                champFormat = MoteurMiseEnForme<T>.ApplyFusionFormat(champFormat, disposition, state.Champs[index], fusionneur);
                var masqueChamp = state.Champs[index].GetDisplayMask().MasqueNatif;
                object value;
                // With no line totals to spread, the field gets one cell holding the record value.
                if (cellule.Disposition == EnumDisposition.ReportSansLigneTotal ||
                    cellule.ReadOnlyTotauxLigne == null ||
                    cellule.ReadOnlyTotauxLigne.Count(totalLigne => !totalLigne.IsBaseSurSource) == 0)
                {
                    value = cellule.Enregistrement[state.StartIndex + index];
                    var isDistinct = false;
                    if (state.Champs[index].GetCalculation() == EnumCalcul.NbOccurrencesDistinct)
                    {
                        // Maps each field's Identifiant to its position in the field list, for the
                        // formula builder.
                        var positions = new Dictionary<string, int>();
                        // positions is keyed by Identifiant, so two fields with the same Identifiant
                        // make this add fail or conflict.
                        EnumerableHelper.AddRange(positions,
                            state.Champs.Select((champ, position) => new KeyValuePair<string, int>(champ.Identifiant, position)));
                        // The formula replaces the aggregated value. It uses the cell's own grid
                        // coordinates, including rowOffset, so they match where the cell is
                        // written below.
                        value = MoteurMiseEnForme<T>.BuildFormatedFormule(report.IsIndicatorAbove(), index, positions, 1, state.Champs[index].GetFormulaDisplay().GetValueOrDefault(), null, true, column,
                            row + rowOffset);
                        isDistinct = true;
                        masqueChamp = MoteurMiseEnForme<T>.NormalizeMasque(masqueChamp);
                    }

                    // Clones the cell's records filtered by IsInRange; the totals branch uses
                    // IsInRangeB instead.
                    var enregistrement = MoteurMiseEnForme<T>.CloneEnregistrementFiltered(cellule, state.IsInRange);
                    if (column < tableau.Largeur && (row + rowOffset) < tableau.Hauteur)
                    {
                        var cell = MoteurMiseEnForme<T>.CreateCell(enregistrement, champFormat, value, state.Champs[index].GetHyperlink(), masqueChamp, champDisposition, alertes, null, false);
                        cell.Sens = EnumSensFusion.Colonne;
                        cell.IsFusion = report.IsMerged();
                        cell.IsDrill = state.Champs[index].IsOutlineMode();
                        cell.SetFormatSecondaire(formatSecondaire);
                        // Parent values are the line-total entries in the record from StartIndex
                        // through this field. For index 2, three values are checked.
                        cell.AjouterValeursParentes(cellule.Enregistrement
                            .Skip(state.StartIndex)
                            .Take(index + 1)
                            .Where(valeur => valeur.IsIn(EnumDisposition.LigneTotal))
                            .ToArray());
                        tableau[column, row + rowOffset] = cell;
                        if (isDistinct)
                        {
                            distinctCells.Add(cell);
                        }
                    }
                }
                else if (cellule.ReadOnlyTotauxLigne != null)
                {
                    // One cell per line total, written at column + totalIndex * columnStep on this
                    // field's row.
                    for (int totalIndex = 0;
                        totalIndex < totauxLigne.Count;
                        totalIndex++)
                    {
                        // Totals outside the grid are skipped, but the field still takes its row.
                        if (!(column + totalIndex * columnStep < tableau.Largeur) || !(row + rowOffset < tableau.Hauteur))
                        {
                            continue;
                        }
                        // Only an exact total-column disposition merges along the column; other
                        // dispositions merge along the row.
                        var isTotalColumn = ExtensionsHelper.IsIn<EnumDisposition>(champDisposition, new[] { EnumDisposition.LigneTotal | EnumDisposition.ColonneTotale });
                        value = MoteurMiseEnForme<T>.GetValeurAt(cellule, totauxLigne[totalIndex],
                            state.StartIndex + index);
                        var previous = index - 1;
                        // For top or bottom totals, the value is borrowed from earlier fields
                        // while it is null, or is an empty string after a hidden field. For
                        // example, a null at field 2 takes field 1's value. The walk ends once
                        // previous drops below 0.
                        while (true)
                        {
                            if (
                                !ExtensionsHelper.IsIn<EnumDisposition>(champDisposition,
                                    new[] { EnumDisposition.LigneTotal | EnumDisposition.Haut, EnumDisposition.LigneTotal | EnumDisposition.Bas }) ||
                                (!(previous >= 0 && !state.Champs[previous].IsVisible() && value is string { Length: 0 }) &&
                                 (previous < 0 || value != null)))
                            {
                                break;
                            }

                            value = MoteurMiseEnForme<T>.GetValeurAt(cellule, totauxLigne[totalIndex],
                                state.StartIndex + previous);
                            previous--;
                        }

                        // Clones the records with the IsInRangeB filter.
                        var totalEnregistrement = MoteurMiseEnForme<T>.CloneEnregistrementFiltered(cellule, state.IsInRangeB);
                        var totalCell = MoteurMiseEnForme<T>.CreateCell(totalEnregistrement, champFormat, value, state.Champs[index].GetHyperlink(), masqueChamp, champDisposition, alertes, null, false);
                        totalCell.Sens = isTotalColumn ? EnumSensFusion.Colonne : EnumSensFusion.Ligne;
                        totalCell.IsFusion = report.IsMerged();
                        totalCell.IsDrill = state.Champs[index].IsOutlineMode();
                        totalCell.SetFormatSecondaire(formatSecondaire);
                        if (cellule.EnregistrementsAgregationTotalSsTotal != null)
                        {
                            // Parent values come from this total's aggregated record, over the
                            // same StartIndex-to-field slice.
                            IEnumerable<object> parentValues =
                                cellule.EnregistrementsAgregationTotalSsTotal[totauxLigne[totalIndex]]
                                    .Skip(state.StartIndex)
                                    .Take(index + 1)
                                    .Where(valeur => valeur.IsIn(EnumDisposition.LigneTotal));
                            if (ExtensionsHelper.IsIn<EnumDisposition>(champDisposition,
                                    new[] { EnumDisposition.LigneTotal | EnumDisposition.Haut, EnumDisposition.LigneTotal | EnumDisposition.Bas }))
                            {
                                parentValues = parentValues.Where(valeur => valeur.IsIn(EnumDisposition.LigneTotal));
                            }

                            totalCell.AjouterValeursParentes(parentValues.ToArray());
                        }

                        tableau[column + totalIndex * columnStep, row + rowOffset] = totalCell;
                    }
                }

                // Only reached for visible fields, so the next visible field is written on the
                // following row.
                row++;
            }
        }

    }
}
