/*
 * Supplies the small shared pieces that report evaluation uses: fixed total instances, equality
 * and sort comparers for record rows and keys, a provider that serves a fixed list of models, a
 * group of records under one break value, and a wrapper that hides parts of an indicator
 * operation. The two default sum totals are built once and handed out as the same objects on every
 * call. The comparers match rows slot by slot through object.Equals and hash them with one shared
 * helper. Sorting walks the sort directions taken from report fields, and the first position that
 * differs decides the order.
 */
#pragma warning disable
using global::System;
using global::System.IO;
using global::System.Linq;
using global::System.Collections.Generic;
using global::System.Runtime.CompilerServices;

internal static class TotalDefaults
{
    private static readonly global::MyBuilder.Engine.Interface.IReadOnlyTotal SumTotalOn;
    private static readonly global::MyBuilder.Engine.Interface.IReadOnlyTotal SumTotalOff;

    /// <summary>
    /// A static constructor runs once, before the first getter call, so each getter returns the
    /// same object every time. Both totals aggregate by sum and differ only in the second
    /// constructor argument: true for SumTotalOn, false for SumTotalOff.
    /// </summary>
    static TotalDefaults()
    {
        SumTotalOn = new global::MyBuilder.BI.BI.Classe.Total(global::MyKernel.BI.BI.MyEnum.EnumAgregation.Somme, true, false);
        SumTotalOff = new global::MyBuilder.BI.BI.Classe.Total(global::MyKernel.BI.BI.MyEnum.EnumAgregation.Somme, false, false);
    }

    /// <summary>
    /// The total a cell's value is read through when it has no cumulable total: the plain sum.
    /// </summary>
    internal static global::MyBuilder.Engine.Interface.IReadOnlyTotal GetTotalSomme() => SumTotalOff;

    /// <summary>
    /// Returns the shared sum total built with the second argument set to true, the counterpart of
    /// GetTotalSomme.
    /// </summary>
    internal static global::MyBuilder.Engine.Interface.IReadOnlyTotal GetTotalGeneral() => SumTotalOn;

    /// <summary>
    /// The key of a cell's record that belongs to no total (no aggregation, no grouping).
    /// </summary>
    internal static global::MyBuilder.Engine.Interface.IReadOnlyTotal GetAucunTotal() => global::MyBuilder.Engine.Moteur.AgregationTotalNull.Instance;

    /// <summary>
    /// Returns a static member held by Total itself rather than an instance built here.
    /// </summary>
    internal static global::MyBuilder.Engine.Interface.IReadOnlyTotal GetTotalTriSurIndicateur() => global::MyBuilder.BI.BI.Classe.Total.TotalTriSurIndicateur;
}

/// <summary>
/// Two keys are equal only when their Values arrays have the same length and each pair of slots
/// matches by object.Equals. For example, {1, "A"} equals {1, "A"} but not {1, "A", null}, because
/// the lengths are 2 and 3.
/// </summary>
internal sealed class RowKeyComparer : IEqualityComparer<RecordKey>
{
    public bool Equals(RecordKey x, RecordKey y)
    {
        if (x.Values.Length != y.Values.Length) return false;
        for (int i = 0; i < x.Values.Length; i++) if (!object.Equals(x.Values[i], y.Values[i])) return false;
        return true;
    }
    
    /// <summary>
    /// The hash covers the whole Values array through the same helper that
    /// RecordSortComparer.GetHashCode uses.
    /// </summary>
    public int GetHashCode(RecordKey x)
    {
        return MyCore.FW.Helper.HashCodeHelper.GetHashCode(x.Values);
    }
}

internal static partial class GroupRecords
{
}

internal static class CellEvaluation
{
}

internal static class Iterators
{
}

/// <summary>
/// Models are served from the list given to the constructor. Identifier prefixes are "I" for models
/// and "U" for users. User lookup and GetModele return null whatever they are passed.
/// </summary>
internal sealed class ModelProvider : global::MyKernel.BI.BI.Interface.IFournisseurModele, global::MyKernel.BI.BI.Interface.IGenerateurIdentifiant<global::MyKernel.BI.BI.Classe.Modele>, global::MyKernel.BI.BI.Interface.IGenerateurIdentifiant<global::MyKernel.BI.Securite.Classe.UtilisateurBase>
{
    public ModelProvider(global::System.Collections.Generic.IReadOnlyList<global::MyKernel.BI.BI.Classe.Modele> models)
    {
        this.models = models;
    }
    
    /// <summary>
    /// The modele argument is ignored. The lookup searches only the stored list, through
    /// IdentifiableHelper, by identifiant.
    /// </summary>
    public global::MyKernel.BI.BI.Classe.Modele GetByIdentifiant(string identifiant, global::MyKernel.BI.BI.Classe.Modele modele)
    {
        return MyKernel.BI.BI.Helper.IdentifiableHelper.GetByIdentifiant<global::MyKernel.BI.BI.Classe.Modele>(this.models, identifiant);
    }
    
    public string GetPrefixeIdentifiant(global::MyKernel.BI.BI.Classe.Modele modele)
    {
        return "I";
    }
    
    public global::MyKernel.BI.Securite.Classe.UtilisateurBase GetByIdentifiant(string identifiant, global::MyKernel.BI.Securite.Classe.UtilisateurBase utilisateur)
    {
        return null;
    }
    
    public string GetPrefixeIdentifiant(global::MyKernel.BI.Securite.Classe.UtilisateurBase utilisateur)
    {
        return "U";
    }
    
    public global::MyKernel.BI.BI.Classe.Modele GetModele(string identifiant)
    {
        return null;
    }
    
    /// <summary>
    /// Returns the very list the constructor received, not a copy.
    /// </summary>
    public global::System.Collections.Generic.IEnumerable<global::MyKernel.BI.BI.Classe.Modele> GetModeles()
    {
        return this.models;
    }
    
    private readonly global::System.Collections.Generic.IReadOnlyList<global::MyKernel.BI.BI.Classe.Modele> models;
}

internal readonly partial struct RuptureGroup : IRowSource, global::MyCore.FW.Interface.IMyKeyedItem<global::MyTableur.FW.FW.Classe.ValeurRupture>
{
    /// <summary>
    /// The totals dictionary starts empty and matches keys through AgregationTotalComparer rather
    /// than by reference. The struct is readonly, but the dictionary is a reference type, so every
    /// copy of one group shares the same dictionary.
    /// </summary>
    internal RuptureGroup(global::System.Collections.Generic.IReadOnlyList<global::MyKernel.BI.Execution.Classe.Enregistrement> records, global::MyTableur.FW.FW.Classe.ValeurRupture key, bool enabled)
    {
        this.records = records;
        this.totals = new global::System.Collections.Generic.Dictionary<global::MyBuilder.Engine.Moteur.AgregationTotalContainer, ReportTotalLookup>(new AgregationTotalComparer());
        this.key = key;
        this.enabled = enabled;
    }
    
    /// <summary>
    /// Returns the break value given at construction, which is how the group is found as a keyed
    /// item.
    /// </summary>
    public global::MyTableur.FW.FW.Classe.ValeurRupture GetKey()
    {
        return this.key;
    }

    private readonly global::System.Collections.Generic.Dictionary<global::MyBuilder.Engine.Moteur.AgregationTotalContainer, ReportTotalLookup> totals;
    private readonly bool enabled;
    private readonly global::System.Collections.Generic.IReadOnlyList<global::MyKernel.BI.Execution.Classe.Enregistrement> records;
    private readonly global::MyTableur.FW.FW.Classe.ValeurRupture key;
}

/// <summary>
/// Forwards every member to the wrapped operation, except that it can force the row or column
/// reference flags to false.
/// </summary>
internal sealed class MaskedOperation : global::MyBuilder.Engine.Interface.IReadOnlyOperationIndicateur
{
    public MaskedOperation(global::MyBuilder.Engine.Interface.IReadOnlyOperationIndicateur operation, bool maskRowReference, bool maskColumnReference)
    {
        this.operation = operation;
        this.maskRowReference = maskRowReference;
        this.maskColumnReference = maskColumnReference;
    }
    
    public bool IsReferenceLigne
    {
        get
        {
            // With maskRowReference true, this returns false even when the wrapped operation
            // reports true. With maskRowReference false, it returns the wrapped value unchanged.
            return !this.maskRowReference && this.operation.IsReferenceLigne;
        }
    }
    
    public bool IsReferenceColonne
    {
        get
        {
            return !this.maskColumnReference && this.operation.IsReferenceColonne;
        }
    }
    
    /// <summary>
    /// The referenced field is still returned when the row flag is masked, so only IsReferenceLigne
    /// tells whether the reference applies.
    /// </summary>
    public global::MyBuilder.Engine.Interface.IChampSousTotal ReferenceLigne
    {
        get
        {
            return this.operation.ReferenceLigne;
        }
    }
    
    public global::MyBuilder.Engine.Interface.IChampSousTotal ReferenceColonne
    {
        get
        {
            return this.operation.ReferenceColonne;
        }
    }
    
    public global::MyBuilder.Engine.Interface.IChampIndicateur ReferenceIndicateur
    {
        get
        {
            return this.operation.ReferenceIndicateur;
        }
    }
    
    public bool IsPrecedent
    {
        get
        {
            return this.operation.IsPrecedent;
        }
    }
    
    public bool IsCumulInverted
    {
        get
        {
            return this.operation.IsCumulInverted;
        }
    }
    
    public global::MyBuilder.Engine.MyEnum.EnumOperation GetOperation()
    {
        return this.operation.GetOperation();
    }
    
    private readonly global::MyBuilder.Engine.Interface.IReadOnlyOperationIndicateur operation;
    private readonly bool maskRowReference;
    private readonly bool maskColumnReference;
}

internal static class RuptureHelpers
{
}

internal sealed partial class RecordSortComparer : IComparer<object[]>, IEqualityComparer<object[]>
{
    /// <summary>
    /// Builds two lists from the report fields: sort directions from the fields that pass one
    /// filter, and field types from the fields that pass a second filter. Each filter and selector
    /// delegate is created on the first construction, stored in a SortFieldCache static field
    /// through ??, and reused by every later comparer.
    /// </summary>
    public RecordSortComparer(global::System.Collections.Generic.IReadOnlyCollection<global::MyBuilder.BI.BI.Classe.ChampReport> champs)
    {
        this.sortDirections = global::System.Linq.Enumerable.ToList<global::MyKernel.BI.BI.MyEnum.EnumTri>(global::System.Linq.Enumerable.Select<global::MyBuilder.BI.BI.Classe.ChampReport, global::MyKernel.BI.BI.MyEnum.EnumTri>(global::System.Linq.Enumerable.Where<global::MyBuilder.BI.BI.Classe.ChampReport>(champs, RecordSortComparer.SortFieldCache.IsSortable ?? (RecordSortComparer.SortFieldCache.IsSortable = new global::System.Func<global::MyBuilder.BI.BI.Classe.ChampReport, bool>(RecordSortComparer.SortFieldCache.Instance.FilterSortable))), RecordSortComparer.SortFieldCache.SortDirectionSelector ?? (RecordSortComparer.SortFieldCache.SortDirectionSelector = new global::System.Func<global::MyBuilder.BI.BI.Classe.ChampReport, global::MyKernel.BI.BI.MyEnum.EnumTri>(RecordSortComparer.SortFieldCache.Instance.SelectSortDirection))));
        this.fieldTypes = global::System.Linq.Enumerable.ToList<global::MyKernel.BI.BI.MyEnum.EnumChamp>(global::System.Linq.Enumerable.Select<global::MyBuilder.BI.BI.Classe.ChampReport, global::MyKernel.BI.BI.MyEnum.EnumChamp>(global::System.Linq.Enumerable.Where<global::MyBuilder.BI.BI.Classe.ChampReport>(champs, RecordSortComparer.SortFieldCache.IsFieldSortable ?? (RecordSortComparer.SortFieldCache.IsFieldSortable = new global::System.Func<global::MyBuilder.BI.BI.Classe.ChampReport, bool>(RecordSortComparer.SortFieldCache.Instance.FilterFieldSortable))), RecordSortComparer.SortFieldCache.SortFieldSelector ?? (RecordSortComparer.SortFieldCache.SortFieldSelector = new global::System.Func<global::MyBuilder.BI.BI.Classe.ChampReport, global::MyKernel.BI.BI.MyEnum.EnumChamp>(RecordSortComparer.SortFieldCache.Instance.SelectSortField))));
    }
    
    /// <summary>
    /// Walks the sort positions in order and returns the first non-zero comparison. Positions
    /// marked Aucun are skipped. Croissant compares x with y, and any other direction swaps the
    /// arguments, which reverses the sign. With no directions, or only Aucun ones, the result is 0.
    /// </summary>
    public int Compare(object[] x, object[] y)
    {
        for (int i = 0; i < this.sortDirections.Count; i++)
        {
            int num;
            switch (this.sortDirections[i])
            {
                case global::MyKernel.BI.BI.MyEnum.EnumTri.Aucun:
                    continue;
                case global::MyKernel.BI.BI.MyEnum.EnumTri.Croissant:
                    num = global::MyKernel.BI.Execution.Helper.ChampTypeHelper.CompareTo(this.fieldTypes[i], x[i], y[i]);
                    break;
                default:
                    // Passing y before x reverses the helper's ordering for this position.
                    num = global::MyKernel.BI.Execution.Helper.ChampTypeHelper.CompareTo(this.fieldTypes[i], y[i], x[i]);
                    break;
            }
            if (num != 0)
            {
                return num;
            }
        }
        return 0;
    }
    
    /// <summary>
    /// Equality checks every slot of x and ignores sort directions and field types. Two rows that
    /// Compare reports as 0, for instance when all positions are Aucun, can still be unequal here.
    /// </summary>
    public bool Equals(object[] x, object[] y)
    {
        for (int i = 0; i < x.Length; i++)
        {
            // Values are matched with object.Equals, so two nulls in the same slot are equal and a
            // null is unequal to any non-null value.
            if (!object.Equals(x[i], y[i]))
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Uses the same array hash helper as RowKeyComparer, so the hash depends on every slot, not
    /// just the sorted ones.
    /// </summary>
    public int GetHashCode(object[] x)
    {
        return MyCore.FW.Helper.HashCodeHelper.GetHashCode(x);
    }

    /// <summary>
    /// Holds one direction per field that passed the sortability filter. Compare reads it by
    /// position i.
    /// </summary>
    private readonly global::System.Collections.Generic.List<global::MyKernel.BI.BI.MyEnum.EnumTri> sortDirections;
    /// <summary>
    /// Field types that tell ChampTypeHelper.CompareTo how to compare the values at position i.
    /// Compare reads it with the same index as sortDirections.
    /// </summary>
    private readonly global::System.Collections.Generic.List<global::MyKernel.BI.BI.MyEnum.EnumChamp> fieldTypes;
    
    [global::System.Serializable]
    private sealed partial class SortFieldCache
    {
        public static global::System.Func<global::MyBuilder.BI.BI.Classe.ChampReport, bool> IsSortable;
        public static global::System.Func<global::MyBuilder.BI.BI.Classe.ChampReport, global::MyKernel.BI.BI.MyEnum.EnumTri> SortDirectionSelector;
        public static global::System.Func<global::MyBuilder.BI.BI.Classe.ChampReport, bool> IsFieldSortable;
        public static global::System.Func<global::MyBuilder.BI.BI.Classe.ChampReport, global::MyKernel.BI.BI.MyEnum.EnumChamp> SortFieldSelector;
        /// <summary>
        /// Created once, when the type is initialized, and used as the target of all four cached
        /// delegates.
        /// </summary>
        public static readonly RecordSortComparer.SortFieldCache Instance = new RecordSortComparer.SortFieldCache();
    }
}
