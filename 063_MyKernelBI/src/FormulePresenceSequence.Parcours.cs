using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;

/// <summary>
/// Yields this presence-sequence formula only when its Formule differs from the requested kind, and
/// yields no children.
/// </summary>
internal sealed class FormulePresenceSequence : FormuleBase
{
    public override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formule)
    {
        if (Formule != formule)
        {
            yield return this;
        }
    }
}
