#region

using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;

#endregion

namespace MyKernel.RUI.Helper;

/// <summary>
///     The aggregation vm helper class.
/// </summary>
public static partial class AgregationVMHelper {
    #region IEnumerable

    /// <summary>
    ///     当 显示 时，获取枚举聚合。
    /// </summary>
    /// <param name="automatique">是否 自动。</param>
    /// <param name="avecAucune">是否 包含 无。</param>
    /// <param name="champ">字段。</param>
    /// <param name="qualification">限定。</param>
    /// <param name="simplifie">是否 简化。</param>
    /// <returns>
    ///     一个 IEnumerable:EnumAgregation。
    /// </returns>
    public static IEnumerable<EnumAgregation> GetEnumAggregationWhenShow(
        bool automatique,
        bool avecAucune,
        EnumChamp champ,
        EnumQualification qualification,
        bool simplifie)
    {
        // The options come out in a fixed order that the list shows as is: automatic and none come
        // first, each only when asked for.
        if (automatique) yield return EnumAgregation.AutoMatique;

        if (avecAucune) yield return EnumAgregation.Aucune;

        // Cumule, and Solde when not simplified, are offered only for quantitative values of Item1
        // or Item2. In every other case the list starts at Somme.
        if (champ.IsIn(EnumChamp.Item1, EnumChamp.Item2) && qualification == EnumQualification.Quantitative) {
            yield return EnumAgregation.Cumule;

            if (simplifie == false) yield return EnumAgregation.Solde;
        }

        // Somme is always offered. Simplified mode leaves it as the only plain aggregate, with no
        // Moyenne, Minimum or Maximum.
        yield return EnumAgregation.Somme;

        if (simplifie == false) {
            yield return EnumAgregation.Moyenne;
            yield return EnumAgregation.Minimum;
            yield return EnumAgregation.Maximum;
        }
    }

    #endregion
}
