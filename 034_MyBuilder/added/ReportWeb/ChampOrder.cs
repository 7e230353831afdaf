using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;

/// <summary>
/// The indicators that a field's sort is computed on.
/// </summary>
internal sealed class ChampOrder
{
    public ChampOrder(IReadOnlyList<ChampReport> indicateurs)
    {
        Indicateurs = indicateurs;
    }

    public IReadOnlyList<ChampReport> Indicateurs { get; }
}
