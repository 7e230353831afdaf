using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

internal sealed partial class SubReportFieldsAction
{
    /// <summary>
    /// The field's aggregation or, when it has none, the first one set along the fields that it reads.
    /// </summary>
    private static EnumAgregation GetFistAgregationFromChampSource(Champ champSource)
    {
        for (Champ champ = champSource; champ != null; champ = champ.ChampSource)
        {
            if (champ.Agregation != EnumAgregation.Aucune)
                return champ.Agregation;
        }
        return EnumAgregation.Aucune;
    }
}
