#pragma warning disable
using global::System.Collections.Generic;

/// <summary>
/// Clé d'une ligne : ses valeurs, par position (RowKeyComparer les compare une à une).
/// </summary>
internal sealed class RecordKey
{
    internal RecordKey(object[] values)
    {
        Values = values;
    }

    /// <summary>
    /// The key of a record made of its values at the indexes that the selector reads.
    /// </summary>
    internal RecordKey(global::MyKernel.BI.Execution.Classe.Enregistrement values, IReadOnlyList<global::MyBuilder.Engine.Moteur.SortChamp> sortChamps, global::System.Func<global::MyBuilder.Engine.Moteur.SortChamp, int> selector)
        : this(global::System.Linq.Enumerable.ToArray(global::System.Linq.Enumerable.Select(sortChamps, sortChamp => values[selector(sortChamp)])))
    {
    }

    public object[] Values { get; }
}

/// <summary>
/// Une source de lignes du moteur (le groupe d'une valeur de rupture).
/// </summary>
internal interface IRowSource
{
}

/// <summary>
/// Le rapport des totaux d'un groupe de rupture, rangé par total demandé ; ses membres sont ceux de la pièce du
/// calcul des totaux (MoteurCalculTotal, hors build).
/// </summary>
internal sealed class ReportTotalLookup(global::MyBuilder.Engine.Interface.IReportTotal report, IReadOnlyDictionary<RecordKey, global::MyKernel.BI.Execution.Classe.Enregistrement> enregistrements, IReadOnlyList<global::MyBuilder.Engine.Moteur.SortChamp> sortChamps)
{
    internal global::MyBuilder.Engine.Interface.IReportTotal GetReport() => report;

    internal IReadOnlyDictionary<RecordKey, global::MyKernel.BI.Execution.Classe.Enregistrement> GetEnregistrements() => enregistrements;

    internal IReadOnlyList<global::MyBuilder.Engine.Moteur.SortChamp> GetSortChamps() => sortChamps;
}

/// <summary>
/// Deux demandes de total sont la même quand elles portent sur les mêmes profondeurs de ligne et de colonne et sur un
/// total égal pour EqualityComparerTotal.
/// </summary>
internal sealed class AgregationTotalComparer : IEqualityComparer<global::MyBuilder.Engine.Moteur.AgregationTotalContainer>
{
    public bool Equals(global::MyBuilder.Engine.Moteur.AgregationTotalContainer x, global::MyBuilder.Engine.Moteur.AgregationTotalContainer y)
    {
        if (ReferenceEquals(x, y)) return true;
        if (x is null || y is null) return false;
        return x.ProfondeurLigne == y.ProfondeurLigne && x.ProfondeurColonne == y.ProfondeurColonne
               && (ReferenceEquals(x.TotalDemanded, y.TotalDemanded)
                   || (x.TotalDemanded != null && y.TotalDemanded != null && global::MyBuilder.Engine.Classe.EqualityComparerTotal.Instance.Equals(x.TotalDemanded, y.TotalDemanded)));
    }

    public int GetHashCode(global::MyBuilder.Engine.Moteur.AgregationTotalContainer obj)
    {
        int total = obj.TotalDemanded == null ? 0 : global::MyBuilder.Engine.Classe.EqualityComparerTotal.Instance.GetHashCode(obj.TotalDemanded);
        return MyCore.FW.Helper.HashCodeHelper.GetHashCode(obj.ProfondeurLigne, obj.ProfondeurColonne, total);
    }
}

internal sealed partial class RecordSortComparer
{
    private sealed partial class SortFieldCache
    {
        /// <summary>
        /// Un champ entre dans la clé de tri quand il est trié.
        /// </summary>
        internal bool FilterSortable(global::MyBuilder.BI.BI.Classe.ChampReport champ) => champ.TypeTri != global::MyKernel.BI.BI.MyEnum.EnumTri.Aucun;

        internal global::MyKernel.BI.BI.MyEnum.EnumTri SelectSortDirection(global::MyBuilder.BI.BI.Classe.ChampReport champ) => champ.TypeTri;

        /// <summary>
        /// Le même filtre que celui du sens de tri, pour que les types restent alignés sur les sens.
        /// </summary>
        internal bool FilterFieldSortable(global::MyBuilder.BI.BI.Classe.ChampReport champ) => FilterSortable(champ);

        /// <summary>
        /// Le type de la valeur triée : celui du champ après son agrégation.
        /// </summary>
        internal global::MyKernel.BI.BI.MyEnum.EnumChamp SelectSortField(global::MyBuilder.BI.BI.Classe.ChampReport champ) => champ.TypeAvecAgregation;
    }
}
