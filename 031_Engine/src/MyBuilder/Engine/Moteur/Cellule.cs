/*
 * Models one cell of a report's row and column tree, together with helpers that select cells by
 * depth. Each Cellule holds a main record, optional per-total records, lazily created lists of row
 * and column child cells, secondary formats and a cache of values. Reads and writes use the same
 * fallback order, so a value written for no total lands in the record that a read for no total
 * returns. Changing the child lists resets the cached disposition, because the disposition methods
 * depend on whether those lists are empty. CelluleHelper turns an operation's row and column
 * references into depths and uses them to collect matching cells from the tree.
 */
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyBuilder.Engine.Moteur;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MyBuilder.BI;
using MyBuilder.Engine.MyEnum;
using GalroVik.FW.Interface;
using MyTableur.FW;
using MyTranslation.FW;

namespace MyBuilder.Engine.Moteur
{
    [DebuggerDisplay("Profondeur = {ProfondeurLigne}-{ProfondeurColonne}, GetEnregistrement() = {_Debug._Debug}, Enregistrement = {Enregistrement._Debug}, Stocked = {new MyKernel.Moteur.Classe.Enregistrement(_ValeurStocked)._Debug}")]
    public sealed partial class Cellule : IValueProvider, ICelluleMoteurMiseEnForme<Cellule>
    {
        private readonly EnumTypeReport reportType;
        /// <summary>
        /// Row and column totals stay null until AddTotal first targets that side, and each list
        /// keeps one entry per total as judged by the comparer passed to AddTotal.
        /// </summary>
        private List<IReadOnlyTotal> rowTotals;
        private List<IReadOnlyTotal> columnTotals;
        private MyGroupe rowGroup;
        private MyGroupe columnGroup;

        /// <summary>
        /// Per-total records, keyed with EqualityComparerTotal.Instance once created. When
        /// non-empty, they take precedence over the main record in GetRecordForTotal.
        /// </summary>
        private Dictionary<IReadOnlyTotal, Enregistrement> totalRecords;

        private Enregistrement _enregistrement;
        /// <summary>
        /// Child cells in each direction stay null until the first add, so readers of CelluleLigne
        /// and CelluleColonne must treat null like an empty list.
        /// </summary>
        private List<Cellule> rowCells;
        private List<Cellule> columnCells;

        /// <summary>
        /// Set back to null by every method that changes the child lists, so a stale disposition
        /// computed from the old children is not reused.
        /// </summary>
        private EnumDisposition? cachedDisposition;

        private readonly int lineDepth, columnDepth;

        private Dictionary<int, IReadOnlyFormatPodium> formatsByIndex;

        private bool isCached;

        /// <summary>
        /// Parallel arrays: values caches one slot per record field, and loadedFlags tells whether
        /// that slot was already filled. Both are allocated together by EnsureValueLoaded.
        /// </summary>
        private object[] values;
        private bool[] loadedFlags;
        private HashSet<string> hiddenFirstIds;

        private bool isMarked;

        /// <summary>
        /// Every other constructor chains here. The groups may be null, and the cell starts with no
        /// totals, children, formats or cached values.
        /// </summary>
        internal Cellule(EnumTypeReport typeReport, Enregistrement enregistrement, int profondeurLigne, int profondeurColonne, MyGroupe groupe, MyGroupe groupePoignee)
        {
            reportType = typeReport;
            cachedDisposition = null;

            Enregistrement = enregistrement;


            lineDepth = profondeurLigne;
            columnDepth = profondeurColonne;

            SetRowGroup(groupe);
            SetColumnGroup(groupePoignee);
            SetCached(false);
        }

        #region Constructor

        internal Cellule(EnumTypeReport typeReport, Enregistrement enregistrement)
            : this(typeReport, enregistrement, 0, 0, null, null) { }

        internal Cellule(EnumTypeReport typeReport, Enregistrement enregistrement, int profondeurLigne, int profondeurColonne)
            : this(typeReport, enregistrement, profondeurLigne, profondeurColonne, null, null) { }

        #endregion
        #region Méthodes et propiétés

        internal EnumTypeReport GetReportType()
        {
            return reportType;
        }

        #region Totaux

        public IReadOnlyList<IReadOnlyTotal> ReadOnlyTotauxLigne
        {
            get { return rowTotals; }
        }

        public IReadOnlyList<IReadOnlyTotal> ReadOnlyTotauxColonne
        {
            get { return columnTotals; }
        }

        /// <summary>
        /// The first total is kept in insertion order, and any later total the comparer treats as
        /// equal is ignored. For example, adding the same row total twice leaves one entry.
        /// </summary>
        internal void AddTotal(bool isLigne, IReadOnlyTotal total, IEqualityComparer<IReadOnlyTotal> comparer)
        {
            if (isLigne)
            {
                if (rowTotals == null)
                    rowTotals = new List<IReadOnlyTotal>();
                if (!rowTotals.Contains(total, comparer))
                    rowTotals.Add(total);
            }
            else
            {
                if (columnTotals == null)
                    columnTotals = new List<IReadOnlyTotal>();
                if (!columnTotals.Contains(total, comparer))
                    columnTotals.Add(total);
            }
        }

        #endregion
        internal MyGroupe GetRowGroup()
        {
            return rowGroup;
        }

        private void SetRowGroup(MyGroupe groupe)
        {
            rowGroup = groupe;
        }

        internal void AssignRowGroup(MyGroupe groupe)
        {
            SetRowGroup(groupe);
        }

        #region GroupePoignee

        internal MyGroupe GetColumnGroup()
        {
            return columnGroup;
        }

        private void SetColumnGroup(MyGroupe groupePoignee)
        {
            columnGroup = groupePoignee;
        }

        internal void AssignColumnGroup(MyGroupe groupePoignee)
        {
            SetColumnGroup(groupePoignee);
        }

        #endregion

        #region Agregation ssTotal

        /// <summary>
        /// Exposes the live dictionary rather than a copy, and it is null until AddTotalRecord is
        /// first called.
        /// </summary>
        public Dictionary<IReadOnlyTotal, Enregistrement> EnregistrementsAgregationTotalSsTotal
        {
            get { return totalRecords; }
        }

        private void SetTotalRecords(Dictionary<IReadOnlyTotal, Enregistrement> dicoEnregistrementsAgregation)
        {
            totalRecords = dicoEnregistrementsAgregation;
        }

        /// <summary>
        /// Only the first record given for a total is kept. A later call with an equal key leaves
        /// the stored record untouched, which SetValueForTotal relies on so that it does not
        /// overwrite existing values.
        /// </summary>
        internal void AddTotalRecord(IReadOnlyTotal total, Enregistrement enregistrement)
        {
            if (EnregistrementsAgregationTotalSsTotal == null)
                SetTotalRecords(new Dictionary<IReadOnlyTotal, Enregistrement>(EqualityComparerTotal.Instance));
            if (!EnregistrementsAgregationTotalSsTotal.ContainsKey(total))
                EnregistrementsAgregationTotalSsTotal.Add(total, enregistrement);

        }

        #endregion
        public Enregistrement Enregistrement
        {
            get { return _enregistrement; }
            set { _enregistrement = value; }
        }

        public IReadOnlyList<Cellule> CelluleLigne
        {
            get { return rowCells; }
        }

        public IReadOnlyList<Cellule> CelluleColonne
        {
            get { return columnCells; }
        }

        /// <summary>
        /// A null list is left null; in both cases the cached disposition is reset.
        /// </summary>
        internal void ClearCells(bool isLigne)
        {
            if (isLigne)
            {
                rowCells?.Clear();
            }
            else
            {
                columnCells?.Clear();
            }
            cachedDisposition = null;
        }

        internal void AddCell(bool isLigne, Cellule cellule)
        {
            if (isLigne)
            {
                if (rowCells == null)
                    rowCells = new List<Cellule>();
                rowCells.Add(cellule);
            }
            else
            {
                if (columnCells == null)
                    columnCells = new List<Cellule>();
                columnCells.Add(cellule);
            }
            cachedDisposition = null;
        }

        /// <summary>
        /// The sequence is appended in enumeration order after any existing children.
        /// </summary>
        internal void AddCells(bool isLigne, IEnumerable<Cellule> cellules)
        {
            if (isLigne)
            {
                if (rowCells == null)
                    rowCells = new List<Cellule>();
                rowCells.AddRange(cellules);
            }
            else
            {
                if (columnCells == null)
                    columnCells = new List<Cellule>();
                columnCells.AddRange(cellules);
            }
            cachedDisposition = null;
        }



        /// <summary>
        /// Does nothing when that side's list is null. Otherwise List.RemoveRange throws
        /// ArgumentOutOfRangeException if index and count do not describe a range inside the list.
        /// </summary>
        internal void RemoveCells(bool isLigne, int index, int count)
        {
            if (isLigne)
            {
                rowCells?.RemoveRange(index, count);
            }
            else
            {
                columnCells?.RemoveRange(index, count);
            }
            cachedDisposition = null;
        }

        /// <summary>
        /// Looks only at the row side. Depth 0 gives Fin_Vide; a deeper cell with no row children
        /// gives Fin_Sous_Disposition; for example, depth 2 with three row children gives Fin.
        /// </summary>
        private EnumDisposition ComputeLeafRowDisposition()
        {
            if (ProfondeurLigne == 0)
            {
                return EnumDisposition.Fin_Vide;
            }
            if (CelluleLigne == null || CelluleLigne.Count == 0)
                return EnumDisposition.Fin_Sous_Disposition;
            return EnumDisposition.Fin;
        }

        /// <summary>
        /// Classifies each axis into exactly one of three states: depth 0, depth above 0 with no
        /// children, or depth above 0 with children. The pair then selects one of nine
        /// dispositions. For example, row depth 2 with row children and column depth 0 gives
        /// Fin_Sparadrap, while both depths 0 give Fin_DoubleSparadrap.
        /// </summary>
        private EnumDisposition ComputeDisposition()
        {
            bool isLigneVide, isLigne, isLigneSparadrap;
            isLigneVide = false;
            isLigne = false;
            isLigneSparadrap = false;
            if (ProfondeurLigne == 0)
            {
                isLigneSparadrap = true;
            }
            else
            {
                if (CelluleLigne == null || CelluleLigne.Count == 0)
                    isLigneVide = true;
                else
                    isLigne = true;
            }


            bool isColonneVide, isColonne, isColonneSparadrap;
            isColonneVide = false;
            isColonne = false;
            isColonneSparadrap = false;
            if (ProfondeurColonne == 0)
            {
                isColonneSparadrap = true;
            }
            else
            {
                if (CelluleColonne == null || CelluleColonne.Count == 0)
                    isColonneVide = true;
                else
                    isColonne = true;
            }

            if (isLigneSparadrap)
            {
                if (isColonneVide) return EnumDisposition.Fin_Vide;
                else if (isColonneSparadrap) return EnumDisposition.Fin_DoubleSparadrap;
                else if (isColonne) return EnumDisposition.Fin_Sudivision;
            }
            else if (isLigne)
            {
                if (isColonneVide) return EnumDisposition.Fin;
                else if (isColonneSparadrap) return EnumDisposition.Fin_Sparadrap;
                else if (isColonne) return EnumDisposition.Fin_Double_Sous_Disposition;
            }
            else if (isLigneVide)
            {
                if (isColonneVide) return EnumDisposition.Fin_Sous_Disposition;
                else if (isColonneSparadrap) return EnumDisposition.Fin_Vide_Sparadrap;
                else if (isColonne) return EnumDisposition.Fin_Vide_Sous_Disposition;
            }

            // Each axis sets exactly one of its three flags, so one of the nine branches above
            // returns before this point.
            throw new InterneException(StringEngine.GetString(10));
        }

        /// <summary>
        /// Differs from ComputeLeafRowDisposition only at depth 1, which returns Fin_Sudivision
        /// whether or not row children exist.
        /// </summary>
        private EnumDisposition ComputeTopRowDisposition()
        {
            if (ProfondeurLigne == 0)
            {
                return EnumDisposition.Fin_Vide;
            }
            if (ProfondeurLigne == 1)
            {
                return EnumDisposition.Fin_Sudivision;
            }
            if (CelluleLigne == null || CelluleLigne.Count == 0)
                return EnumDisposition.Fin_Sous_Disposition;
            return EnumDisposition.Fin;
        }

        public int ProfondeurLigne
        {
            get { return lineDepth; }
        }

        public int ProfondeurColonne
        {
            get { return columnDepth; }
        }

        /// <summary>
        /// The as-cast yields null both when no format is stored and when the stored format does
        /// not implement IReadOnlyFormat.
        /// </summary>
        public IReadOnlyFormat GetFormatSecondaire(int index)
        {
            return GetFormatSecondairePodium(index) as IReadOnlyFormat;
        }

        /// <summary>
        /// Returns null if no format was ever set or if none exists for this index.
        /// </summary>
        public IReadOnlyFormatPodium GetFormatSecondairePodium(int index)
        {
            if (formatsByIndex != null)
            {
                formatsByIndex.TryGetValue(index, out var format);
                return format;
            }
            return null;
        }

        /// <summary>
        /// The dictionary is created on first use; setting an index again replaces its previous
        /// format.
        /// </summary>
        internal void SetFormatSecondaire(int index, IReadOnlyFormatPodium format)
        {
            if (formatsByIndex == null)
                formatsByIndex = new Dictionary<int, IReadOnlyFormatPodium>();
            if (formatsByIndex.ContainsKey(index))
            {
                formatsByIndex[index] = format;
            }
            else
            {
                formatsByIndex.Add(index, format);
            }
        }

        internal bool IsCached()
        {
            return isCached;
        }

        internal void SetCached(bool value)
        {
            isCached = value;
        }

        #region Valeur (Enregistrement)

        /// <summary>
        /// Passing a null total selects the default record chain used by GetRecordForTotal.
        /// </summary>
        public object GetValeur(int index)
        {
            return GetValeur(index, null);
        }
        #region Valeur Stocké

        /// <summary>
        /// Reads only the cache. EnsureValueLoaded must have allocated the array first, or the
        /// array is null and the access throws.
        /// </summary>
        private object GetStoredValue(int index)
        {
            return values[index];
        }

        internal object[] GetStoredValues()
        {
            return values;
        }

        /// <summary>
        /// On first call both arrays are sized from the default record's Taille. Each index is then
        /// read through GetValeur at most once, because the flag also records slots whose loaded
        /// value was null. For example, with Taille 5, EnsureValueLoaded(2) allocates five slots
        /// and fills only slot 2.
        /// </summary>
        internal void EnsureValueLoaded(int index)
        {
            if (values == null)
            {
                values = new object[GetRecordForTotal(null).Taille];
                loadedFlags = new bool[values.Length];
            }
            if (!loadedFlags[index])
            {
                values[index] = GetValeur(index);
                loadedFlags[index] = true;
            }
        }

        /// <summary>
        /// Writes the cached value back into the default record chain: the blank-total entry, then
        /// the null-total entry, then the main record.
        /// </summary>
        internal void RefreshValue(int index)
        {
            SetValueForTotal(index, values[index], null);
        }

        /// <summary>
        /// Changes only the cache; the underlying records keep their values until RefreshValue
        /// copies this slot back.
        /// </summary>
        internal void SetStoredValue(int index, object value)
        {
            values[index] = value;
        }

        /// <summary>
        /// With stocked true the cache is read and total is ignored; otherwise the record chosen
        /// for total is read.
        /// </summary>
        internal object GetValueOrStored(int index, bool stocked, IReadOnlyTotal total)
        {
            if (stocked)
                return GetStoredValue(index);

            return GetValeur(index, total);

        }
        #endregion
        /// <summary>
        /// Picks the record through GetRecordForTotal, so a missing record yields null rather than
        /// an exception. When the disposition marks a total cell, the raw value is passed through
        /// ObjectValueHelper.GetMoyenne before being returned.
        /// </summary>
        public object GetValeur(int index, IReadOnlyTotal total)
        {
            Enregistrement enregistrement = GetRecordForTotal(total);

            if (MyTableur.FW.FW.MyEnum.DispositionHelper.IsCelluleTotal(Disposition))
                return ObjectValueHelper.GetMoyenne(enregistrement?[index]);

            return enregistrement?[index];
        }

        /// <summary>
        /// Checks the default record's field against the IndicateurPositionne marker value.
        /// </summary>
        internal bool HasSpecialValue(int index)
        {
            return EnumValeurSpeciale.IndicateurPositionne.Equals(GetRecordForTotal(null)[index]);
        }

        /// <summary>
        /// With no per-total records, this always returns the main record. Otherwise a non-null
        /// total whose AgregationGenerale is not Aucune must have its own entry, or the result is
        /// null with no fallback. The other cases try, in order, the exact total, the blank-total
        /// entry, the null-total entry and finally the main record. For example, a total with
        /// Aucune and no entry falls back to the blank-total record if one exists.
        /// </summary>
        internal Enregistrement GetRecordForTotal(IReadOnlyTotal total)
        {
            if (EnregistrementsAgregationTotalSsTotal != null && EnregistrementsAgregationTotalSsTotal.Count > 0)
            {
                if (total != null)
                {
                    if (total.AgregationGenerale != EnumAgregation.Aucune)
                    {
                        if (!EnregistrementsAgregationTotalSsTotal.ContainsKey(total))
                            return null;
                    }
                }
                if (total != null && EnregistrementsAgregationTotalSsTotal.TryGetValue(total, out Enregistrement enregistrement))
                {
                    return enregistrement;
                }

                if (EnregistrementsAgregationTotalSsTotal.TryGetValue(AgregationTotalVide.Instance, out Enregistrement enregistrementBlank))
                {
                    return enregistrementBlank;
                }

                if (EnregistrementsAgregationTotalSsTotal.TryGetValue(AgregationTotalNull.Instance, out Enregistrement enregistrementNull))
                {
                    return enregistrementNull;
                }
            }

            return Enregistrement;
        }

        /// <summary>
        /// With a total, this first ensures the total has an entry, seeded from the main record
        /// only when absent, and then writes into that entry. Without a total, it writes into the
        /// first record GetRecordForTotal(null) would return (blank entry, then null entry, then
        /// main record), so a following read without a total sees the new value.
        /// </summary>
        internal void SetValueForTotal(int index, object value, IReadOnlyTotal total)
        {
            if (total != null)
            {
                AddTotalRecord(total, new Enregistrement(Enregistrement));//copie de l'enregistrement courrant.
                if (EnregistrementsAgregationTotalSsTotal != null)
                {
                    EnregistrementsAgregationTotalSsTotal[total][index] = value;
                }
            }
            else
            {
                if (EnregistrementsAgregationTotalSsTotal != null)
                {
                    if (EnregistrementsAgregationTotalSsTotal.ContainsKey(AgregationTotalVide.Instance))
                    {
                        EnregistrementsAgregationTotalSsTotal[AgregationTotalVide.Instance][index] = value;
                        return;
                    }
                    else if (EnregistrementsAgregationTotalSsTotal.ContainsKey(AgregationTotalNull.Instance))
                    {
                        EnregistrementsAgregationTotalSsTotal[AgregationTotalNull.Instance][index] = value;
                        return;
                    }
                }

                if (Enregistrement != null)
                {
                    Enregistrement[index] = value;
                }
            }

        }

        /// <summary>
        /// Unlike SetValueForTotal, this never creates an entry: an unknown total is ignored. A
        /// null total writes straight to the main record, skipping the blank and null entries.
        /// </summary>
        internal void SetValueIfTotalExists(int index, object value, IReadOnlyTotal total)
        {
            if (total != null)
            {
                if (EnregistrementsAgregationTotalSsTotal != null && EnregistrementsAgregationTotalSsTotal.ContainsKey(total))
                {
                    EnregistrementsAgregationTotalSsTotal[total][index] = value;
                }
            }
            else
            {
                Enregistrement[index] = value;
            }
        }

        /// <summary>
        /// Only the records held as dictionary values are modified, never the keys, so writing to
        /// them while enumerating the dictionary does not change its structure. The blank and null
        /// entries receive the value both from the first call and from the loop.
        /// </summary>
        internal void SetValueForAllTotals(int index, object valeur)
        {
            SetValueForTotal(index, valeur, null);
            if (EnregistrementsAgregationTotalSsTotal != null)
            {
                foreach (KeyValuePair<IReadOnlyTotal, Enregistrement> kvp in EnregistrementsAgregationTotalSsTotal)
                {
                    SetValueIfTotalExists(index, valeur, kvp.Key);
                }
            }
        }

        #endregion

        #region IEnumerable
        /// <summary>
        /// Passes the total depth for the chosen direction, from GetProfondeurTotal, to
        /// AddTotalSsTotal and returns its sequence.
        /// </summary>
        public IEnumerable<Cellule> MiseAPlat(bool isEnLigne)
        {
            return this.AddTotalSsTotal(isEnLigne, this.GetProfondeurTotal(isEnLigne));
        }
        #endregion

        #region Spécifique
        /// <summary>
        /// Both calls act on the main record, so it must be non-null here.
        /// </summary>
        internal void ResetAggregationDetails()
        {
            _enregistrement.ReinitialiserIsDupliqued();
            Enregistrement.SetDetailsAgregation(null);
        }
        #endregion

        /// <summary>
        /// Ids are kept in a set created on first use, so adding the same id twice has no further
        /// effect.
        /// </summary>
        public void AjouterIdIndicateurCacherPremierElement(string id)
        {
            if (hiddenFirstIds == null)
            {
                hiddenFirstIds = new HashSet<string>();
            }
            hiddenFirstIds.Add(id);
        }

        /// <summary>
        /// Returns false when no id was ever added.
        /// </summary>
        public bool IsIndicateurCacherPremierElement(string id)
        {
            if (hiddenFirstIds == null)
            {
                return false;
            }
            return hiddenFirstIds.Contains(id);
        }

        internal bool IsMarked()
        {
            return isMarked;
        }

        internal void SetMarked(bool value)
        {
            isMarked = value;
        }

        #endregion
    }

    public static class CelluleHelper
    {
        /// <summary>
        /// For each axis, a non-reference operation takes the axis item count, and a reference
        /// operation takes the 1-based position of the item equal by == to the reference, or 0 if
        /// the reference is null. With isSparadrap, an empty axis is raised by one. For example,
        /// three rows with the second referenced give 2, and empty columns without a reference give
        /// 0, then 1 with sparadrap.
        /// </summary>
        internal static ValueTuple<int, int> ComputeReferenceIndices(bool isSparadrap, IReadOnlyOperationIndicateur operation, IReadOnlyCollection<IIdentifiable> lignes, IReadOnlyCollection<IIdentifiable> colonnes)
        {
            int profondeurLigne, profondeurColonne;
            if (!operation.IsReferenceLigne)
            {
                profondeurLigne = lignes.Count;
            }
            else if (operation.ReferenceLigne != null)
            {
                profondeurLigne = lignes.IndexOf(ligne => ligne == operation.ReferenceLigne) + 1;
            }
            else
            {
                profondeurLigne = 0;
            }

            if (!operation.IsReferenceColonne)
            {
                profondeurColonne = colonnes.Count;
            }
            else if (operation.ReferenceColonne != null)
            {
                profondeurColonne = colonnes.IndexOf(colonne => colonne == operation.ReferenceColonne) + 1;
            }
            else
            {
                profondeurColonne = 0;
            }

            if (isSparadrap)
            {
                if (lignes.Count == 0)
                    ++profondeurLigne;
                if (colonnes.Count == 0)
                    ++profondeurColonne;
            }

            return (profondeurLigne, profondeurColonne);
        }

        internal static ValueTuple<int, int, int, int> ComputeGroupingBounds(bool isSparadrap, IReadOnlyOperationIndicateur operation, IReadOnlyCollection<IIdentifiable> lignes, IReadOnlyCollection<IIdentifiable> colonnes)
        {
            (int profondeurLigne, int profondeurColonne) = ComputeReferenceIndices(isSparadrap, operation, lignes, colonnes);

            // The grouping spans ignore isSparadrap here: an empty axis always counts as a span of
            // 1, so three rows and no columns give spans (3, 1).
            int profondeurLigneRegroupement = lignes.Count == 0 ? 1 : lignes.Count;
            int profondeurColonneRegroupement = colonnes.Count == 0 ? 1 : colonnes.Count;
            return (profondeurLigne, profondeurColonne, profondeurLigneRegroupement, profondeurColonneRegroupement);
        }

        /// <returns>
        /// profondeurLigne, profondeurColonne, profondeurLigneRegroupement, profondeurColonneRegroupement
        /// </returns>
        public static ValueTuple<int, int, int, int> CalculerNiveauRegroupementAvecProfondeurMaxAvecSparadrap(bool isSparadrap, IReadOnlyOperationIndicateur operation, IReadOnlyCollection<IIdentifiable> lignes, IReadOnlyCollection<IIdentifiable> colonnes)
        {
            (int profondeurLigne, int profondeurColonne) = ComputeReferenceIndices(isSparadrap, operation, lignes, colonnes);

            // Unlike ComputeGroupingBounds, an empty axis gives a span of 0 without sparadrap and
            // 1 with it. For example, no columns give 0, or 1 when isSparadrap is true.
            int profondeurLigneRegroupement;
            if (isSparadrap)
            {
                profondeurLigneRegroupement = lignes.Count == 0 ? 1 : lignes.Count;
            }
            else
            {
                profondeurLigneRegroupement = lignes.Count;
            }

            int profondeurColonneRegroupement;
            if (isSparadrap)
            {
                profondeurColonneRegroupement = colonnes.Count == 0 ? 1 : colonnes.Count;
            }
            else
            {
                profondeurColonneRegroupement = colonnes.Count;
            }
            return (profondeurLigne, profondeurColonne, profondeurLigneRegroupement, profondeurColonneRegroupement);
        }


        /// <summary>
        /// Always yields exactly one tuple with indices (0, 0). If both spans in Item3 and Item4
        /// are 1, the tuple holds the cell alone. Otherwise it holds the cells found over the depth
        /// grid starting at (Item1, Item2); for example, (2, 1, 2, 1) gathers the cells at depths
        /// (2, 1) and (3, 1).
        /// </summary>
        internal static IEnumerable<(IEnumerable<T> Cellules, int IndexLigne, int IndexColonne)> EnumerateWithBounds<T>(this T cellule, ValueTuple<int, int, int, int> builderSplit) where T : ICelluleMoteurMiseEnForme<T>
        {
            #region En-Tête (Disposition + Nombre de ligne et colonne de cette donnée)

            #region En-Tête (Disposition)

            if (builderSplit.Item3 != 1 || builderSplit.Item4 != 1)
            {
                yield return (GetMultipleCellules(cellule, builderSplit.Item1, builderSplit.Item2, builderSplit.Item3, builderSplit.Item4).SelectMany(x => x), 0, 0);
            }
            else
            {
                yield return (MyCore.FW.Helper.EnumerableHelper.ToEnumerable(cellule), 0, 0);

            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Walks the grid row by row and yields sizeLigne × sizeColonne lazily evaluated sequences,
        /// one per depth pair. A zero span yields nothing.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> GetMultipleCellules<T>(this T cellule, int indexLigne, int indexColonne, int sizeLigne, int sizeColonne) where T : ICelluleMoteurMiseEnForme<T>
        {
            for (int i = 0; i < sizeLigne; i++)
            {
                for (int j = 0; j < sizeColonne; j++)
                {
                    yield return cellule.GetAllCellule(indexLigne + i, indexColonne + j, false);
                }
            }
        }

        /// <summary>
        /// Depth-first search that stops at the first cell matching both depths, without looking
        /// below it. With isEnLigne true only row children are searched; here it is called with
        /// false, so both child lists are searched and their results are concatenated, row results
        /// first.
        /// </summary>
        private static IEnumerable<T> GetAllCellule<T>(this T cellule, int profondeurLigne, int profondeurColonne, bool isEnLigne) where T : ICelluleMoteurMiseEnForme<T>
        {
            if (cellule.ProfondeurLigne == profondeurLigne && cellule.ProfondeurColonne == profondeurColonne)
            {
                return cellule.ToEnumerable();
            }
            IEnumerable<T> celluleLigne = cellule.CelluleLigne != null ? cellule.CelluleLigne.SelectMany(enfant => enfant.GetAllCellule(profondeurLigne, profondeurColonne, isEnLigne)) : Enumerable.Empty<T>();
            if (!isEnLigne)
            {
                IEnumerable<T> celluleColonne = cellule.CelluleColonne != null ? cellule.CelluleColonne.SelectMany(enfant => enfant.GetAllCellule(profondeurLigne, profondeurColonne, isEnLigne)) : Enumerable.Empty<T>();
                return celluleLigne.Concat(celluleColonne);
            }
            return celluleLigne;
        }
    }
}
