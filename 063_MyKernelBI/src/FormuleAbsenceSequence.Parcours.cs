/*
 * Yields this absence-sequence formula only when its Formule differs from the requested kind, and
 * yields no children.
 */
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;

internal sealed partial class FormuleAbsenceSequence : FormuleBase
{
    internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formule)
    {
        if (Formule != formule)
        {
            yield return this;
        }
    }
}
