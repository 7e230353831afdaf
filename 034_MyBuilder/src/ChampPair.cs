/*
 * Immutable pair of report fields, each with its order, plus the isRow flag.
 */
using MyBuilder.BI.BI.Classe;

internal readonly struct ChampPair
{
    public readonly bool isRow;
    public readonly ChampReport firstChamp;
    public readonly ChampOrder firstChampOrder;
    public readonly ChampReport secondChamp;
    public readonly ChampOrder secondChampOrder;

    /// <summary>
    /// Stores every argument as given with no checks, so either field may be null.
    /// </summary>
    public ChampPair(bool isRow, ChampReport firstChamp, ChampOrder firstChampOrder, ChampReport secondChamp, ChampOrder secondChampOrder)
    {
        this.isRow = isRow;
        this.firstChamp = firstChamp;
        this.firstChampOrder = firstChampOrder;
        this.secondChamp = secondChamp;
        this.secondChampOrder = secondChampOrder;
    }
}
