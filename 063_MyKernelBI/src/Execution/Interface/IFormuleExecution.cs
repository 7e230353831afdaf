/*
 * An identifiable calculation that holds a TelbeZa formula and lets callers set its aggregation or
 * make it internal.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;


namespace MyKernel.BI.Execution.Interface
{
    public interface IFormuleExecution : ICalculExecution, IIdentifiable
    {
        FormuleBase FormuleTelbeZa { get; }
        void SetAgregation(EnumAgregation agreg);
        void SetCalculInterne();
    }
}
