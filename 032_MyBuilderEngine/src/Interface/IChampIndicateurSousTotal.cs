/*
 * Marks an indicator field that also carries subtotals and can be given a new aggregation.
 */
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.Engine.Interface;

public interface IChampIndicateurSousTotal : IChampSousTotal, IChampIndicateur
{
    void SetAgregation(EnumAgregation agregation);
}
