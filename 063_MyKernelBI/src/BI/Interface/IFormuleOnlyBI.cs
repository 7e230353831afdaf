/*
 * Exposes one read-write TelbeZa formula, typed as FormuleBase.
 */
using MyKernel.BI.Execution.Formule;


namespace MyKernel.BI.BI.Interface
{
    public interface IFormuleOnlyBI
    {
        FormuleBase FormuleTelbeZa { get; set; }
    }
}
