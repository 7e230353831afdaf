/*
 * Yields this date formula only when its Formule differs from the requested kind, and yields no
 * children.
 */
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;

internal sealed partial class DateFormula : FormuleBase
{
    internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formule)
    {
        if (Formule != formule)
        {
            yield return this;
        }
    }
}
