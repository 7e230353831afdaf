/*
 * The calculation mode, data type and aggregation that a calculation runs with.
 */
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Interface
{
    public interface ICalculExecution 
    {
        EnumCalcul Calcul { get; }
        EnumChamp Type { get; }
        EnumAgregation Agregation { get; }
    }

}
