/*
 * Computes derived indicator values (cumulative sums, ranks, differences, variations, ratios to a
 * mean) and writes each result into one column index of every cell's main record and of the
 * per-total records the cell holds in EnregistrementsAgregationTotalSsTotal. ApplyOperation is the
 * entry point; it builds an action with CreateOperationAction and hands it, with the table and
 * subtotal collections, to an overload. The helpers walk cells in order, carrying the previous
 * value or running sum from one cell to the next. Results stay in step between a cell's main
 * record and its total records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Moteur
{
    public static partial class MoteurOperation
    {
        internal static void ApplyOperation(IReadOnlyOperationIndicateur operation, Tableau tableau, IReadOnlyCollection<IChampSousTotal> sousTotaux, IReadOnlyCollection<IChampSousTotal> sousTotauxTotal, IMyIndex<IChampIndicateur> champIndicateur, bool isLigne)
        {
            // A cumulative operation that references both columns and rows runs as two passes,
            // each wrapping the operation in a MaskedOperation with opposite flags; the second
            // pass always builds its action with isLigne false.
            if (operation.GetOperation() == EnumOperation.Cumul && operation.IsReferenceColonne && operation.IsReferenceLigne)
            {
                ApplyOperation(new MaskedOperation(operation, true, false), tableau, sousTotaux, sousTotauxTotal, CreateOperationAction(operation, champIndicateur, isLigne));
                ApplyOperation(new MaskedOperation(operation, false, true), tableau, sousTotaux, sousTotauxTotal, CreateOperationAction(operation, champIndicateur, false));
            }
            else
            {
                ApplyOperation(operation, tableau, sousTotaux, sousTotauxTotal, CreateOperationAction(operation, champIndicateur, isLigne));
            }
        }

        /// <summary>
        /// Sets the slot at index to null in the main record and in every per-total record, so no
        /// value from an earlier computation is left behind.
        /// </summary>
        private static void ClearCellValues(IEnumerable<Cellule> cellules, int index)
        {
            foreach (Cellule cell in cellules)
            {
                cell.Enregistrement[index] = null;
                if (cell.EnregistrementsAgregationTotalSsTotal != null)
                {
                    foreach (KeyValuePair<IReadOnlyTotal, Enregistrement> enrSsTotal in cell.EnregistrementsAgregationTotalSsTotal)
                        enrSsTotal.Value[index] = null;
                }
            }
        }

        /// <summary>
        /// Prefers the record stored under the "no total" key from TotalDefaults.GetAucunTotal();
        /// it falls back to the main record when the dictionary is null or lacks that key.
        /// </summary>
        private static Enregistrement GetCellRecord(Cellule cellule)
        {
            Enregistrement res;
            if (cellule.EnregistrementsAgregationTotalSsTotal != null && cellule.EnregistrementsAgregationTotalSsTotal.TryGetValue(TotalDefaults.GetAucunTotal(), out res))
            {
                return res;
            }
            return cellule.Enregistrement;
        }

        private static void ApplyRanking(IEnumerable<Cellule> cellules, IChampIndicateur champIndicateur, int index)
        {
            // Single ascending alphanumeric sort key on the column being ranked; GetCellRecord
            // supplies the record each cell is compared by.
            IndexKeyedCollection<TriChampDescriptor> tris = new IndexKeyedCollection<TriChampDescriptor> { { new TriChampDescriptor(new TriAlphaNumerique(EnumTri.Croissant)), index } };
            List<Cellule> cellList = cellules.OrderBy<Cellule, IReadOnlyList<object>>(GetCellRecord, new HierarchicalSortComparer(tris)).ToList();
            for (int i = 0; i < cellList.Count; i++)
            {
                // Example with three cells sorted ascending as 5, 8, 9: IsRangParLeBas gives ranks
                // 1, 2, 3; otherwise 3, 2, 1, so the largest value ranks first.
                int rang = champIndicateur.IsRangParLeBas ? i + 1 : cellList.Count - i;
                // The same rank goes to the main record and to every total record, so total rows
                // show the cell's rank too.
                cellList[i].Enregistrement[index] = rang;
                var totaux = cellList[i].EnregistrementsAgregationTotalSsTotal;
                if (totaux != null)
                {
                    foreach (KeyValuePair<IReadOnlyTotal, Enregistrement> enrSsTotal in totaux)
                        enrSsTotal.Value[index] = rang;
                }
            }
        }

        private static void ApplyTotals(IReadOnlyCollection<Cellule> cellules, IChampIndicateur champIndicateur, int index, bool hasRangDecroissantOuabaisse, bool avecValeurPrecedenteNull)
        {
            // First pass works on the main values (total null); the per-total passes below reuse
            // the same cells.
            ComputeTotalValues(cellules, index, null, champIndicateur.IsDifference, champIndicateur.TypeAvecAgregation, hasRangDecroissantOuabaisse, avecValeurPrecedenteNull);
            Cellule premiereCellule = cellules.FirstOrDefault();
            if (premiereCellule != null)
            {
                // The cells whose disposition includes Ligne are cleared for all totals after the
                // main pass and before the per-total passes run.
                if (premiereCellule.Disposition == EnumDisposition.Nouveau && cellules.Any(x => x.IsValeurRupture()))
                {
                    foreach (var cellule in cellules)
                    {
                        if (DispositionHelper.Has(cellule.Disposition, EnumDisposition.Ligne))
                            cellule.SetValueForAllTotals(index, null);
                    }
                }
                if (premiereCellule.EnregistrementsAgregationTotalSsTotal != null)
                {
                    foreach (var totalStructure in premiereCellule.EnregistrementsAgregationTotalSsTotal.Keys)
                    {
                        // Only the total keys of the first cell drive the per-total passes, each
                        // with an aggregation type derived from that total's general aggregation.
                        EnumChamp typeAvecAgregation = Champ.StaticTypeAvecAgregation(totalStructure.AgregationGenerale, champIndicateur.TypeAvecAgregation);
                        ComputeTotalValues(cellules, index, totalStructure, champIndicateur.IsDifference, typeAvecAgregation, hasRangDecroissantOuabaisse, avecValeurPrecedenteNull);
                    }
                }
            }
        }

        private static void ComputeTotalValues(IEnumerable<Cellule> cellules, int index, IReadOnlyTotal? total, bool isDifference, EnumChamp typeAvecAgregation, bool hasRangDecroissantOuabaisse, bool avecValeurPrecedenteNull)
        {
            // When hasRangDecroissantOuabaisse is false the cells are walked in reverse, so
            // "previous" is the next cell in the original order.
            IEnumerable<Cellule> cellsBis = hasRangDecroissantOuabaisse ? cellules : cellules.Reverse();
            var valeurPosPrecedente = (object?)null;
            bool isPremiereCellule = true;
            var defaut = ChampTypeHelper.DefaultValue(typeAvecAgregation);
            foreach (Cellule cell in cellsBis)
            {
                // A cell without a record for this total is skipped entirely and does not become
                // the previous value.
                if (total != null && (cell.EnregistrementsAgregationTotalSsTotal == null || !cell.EnregistrementsAgregationTotalSsTotal.ContainsKey(total)))
                    continue;
                var valeur = cell.GetValueOrStored(index, avecValeurPrecedenteNull, total);
                object? res;
                // The first cell visited has no predecessor, so its result is null.
                if (isPremiereCellule)
                {
                    isPremiereCellule = false;
                    res = null;
                }
                else
                {
                    if (isDifference)
                    {
                        // Both sides null gives null; otherwise a missing side takes the type
                        // default. With default 0: 12 after 10 gives 2, and null after 10 gives
                        // -10.
                        if (valeurPosPrecedente == null && valeur == null)
                            res = null;
                        else
                            res = CalculerDifference(typeAvecAgregation, valeur, valeurPosPrecedente, defaut);
                    }
                    else
                    {
                        res = CalculerVariation(typeAvecAgregation, valeur, valeurPosPrecedente, defaut);
                    }
                }

                cell.SetValueIfTotalExists(index, res, total);
                // The raw value, not the computed result, becomes the reference for the next cell.
                valeurPosPrecedente = valeur;
            }
        }

        public static object? CalculerDifference(EnumChamp type, object? x, object? y, object? defaut)
        {
            return ChampTypeHelper.Soustraction(type, x ?? defaut, y ?? defaut);
        }

        public static object? CalculerVariation(EnumChamp type, object? x, object? y, object? defaut)
        {
            // Variation is (x - y) / |y|, null when y is null or equals the default. Example: x =
            // 15, y = -10 gives 25 / 10 = 2.5.
            if (y == null || defaut.Equals(y))
                return null;

            return ChampTypeHelper.Division(type, ChampTypeHelper.Soustraction(type, x ?? defaut, y), ChampTypeHelper.Abs(type, y));
        }


        /// <summary>
        /// Ratio x / y with a missing x taken as the default, null under the same rule as the
        /// variation; for example 3 and 4 give 0.75.
        /// </summary>
        public static object? CalculerCompletion(EnumChamp type, object? x, object? y, object? defaut)
        {
            if (y == null || defaut.Equals(y))
                return null;

            return ChampTypeHelper.Division(type, x ?? defaut, y);
        }

        /// <summary>
        /// Running sum, walked in reverse when sousTotalTotal is set. Leading nulls leave the sum
        /// null, and later nulls keep it unchanged. Values null, 2, null, 5 give null, 2, 2, 7.
        /// </summary>
        private static void ApplyAggregation(IEnumerable<Cellule> cellules, EnumChamp type, int index, bool sousTotal, bool sousTotalTotal)
        {
            object? sommeAvant = null;
            bool isPremiereCellule = true;
            foreach (var cell in sousTotalTotal ? cellules.Reverse() : cellules)
            {
                var valeur = cell.GetValueOrStored(index, sousTotal, null);
                if (isPremiereCellule)
                {
                    if (valeur != null)
                    {
                        sommeAvant = valeur;
                        isPremiereCellule = false;
                    }
                }
                else if (valeur != null)
                {
                    sommeAvant = ChampTypeHelper.Somme(type, sommeAvant, valeur);
                }

                // Cells holding a special value keep it; the others receive the running sum on
                // each total that GetCellTotals returns.
                if (!cell.HasSpecialValue(index))
                {
                    foreach (IReadOnlyTotal total in GetCellTotals(cell))
                        cell.SetValueForTotal(index, sommeAvant, total);
                }
            }
        }

        /// <summary>
        /// Divides each non-break cell's value by value, stores the result as a decimal and marks
        /// the cell; cells with a null value are left as they are.
        /// </summary>
        private static void ApplyMean(object value, IEnumerable<Cellule> cellules, EnumChamp type, int index)
        {
            foreach (var cell in cellules.Where(x => !x.IsValeurRupture()))
            {
                var advValeur = cell.GetValeur(index);
                if (advValeur != null)
                {
                    switch (type)
                    {
                        case EnumChamp.Entier:
                            var nombreInt = (int)value;
                            // Integer values are converted to decimal before dividing, so 7 over 2
                            // gives 3.5 rather than 3.
                            var res = (decimal)(int)advValeur / nombreInt;
                            cell.SetValueForTotal(index, res, null);
                            cell.SetMarked(true);
                            break;
                        case EnumChamp.Decimal:
                            var nombreDec = (decimal)value;
                            var resDec = (decimal)advValeur / nombreDec;
                            cell.SetValueForTotal(index, resDec, null);
                            cell.SetMarked(true);
                            break;
                        default:
                            // Any type other than Entier or Decimal throws
                            // ArgumentOutOfRangeException.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }
    }
}
