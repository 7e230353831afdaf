/*
 * Derives a calculation's aggregated field type by passing its aggregation and type to Champ's
 * static rule.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Interface;

public static class CalculExecutionHelper
{
    public static EnumChamp GetTypeAvecAgregation(this ICalculExecution formulenew)
    {
        return Champ.StaticTypeAvecAgregation(formulenew.Agregation, formulenew.Type);
    }
}
