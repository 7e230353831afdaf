/*
 * Walks a switch formula depth-first for callers that need every node of a formula tree. It yields
 * itself, then each child's subtree in a fixed order: first, second, flag, third. Optional
 * children that are null are skipped. The kind filter is never applied to this node; it is only
 * passed down to each child.
 */
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;

internal sealed partial class FormuleBoolTextSwitch : FormuleBase
{
    public override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formule)
    {
        // Yielded whatever the filter is, so a switch node always appears in the traversal even
        // when its own kind matches.
        yield return this;
        // firstFormule is dereferenced without a null check, so it must be set before enumeration,
        // while the three other children may be absent.
        foreach (FormuleBase formuleEnfant in firstFormule.EnumerateFormulas(formule))
        {
            yield return formuleEnfant;
        }
        if (secondFormule != null)
        {
            foreach (FormuleBase formuleEnfant in secondFormule.EnumerateFormulas(formule))
            {
                yield return formuleEnfant;
            }
        }
        if (flagFormule != null)
        {
            foreach (FormuleBase formuleEnfant in flagFormule.EnumerateFormulas(formule))
            {
                yield return formuleEnfant;
            }
        }
        if (thirdFormule != null)
        {
            foreach (FormuleBase formuleEnfant in thirdFormule.EnumerateFormulas(formule))
            {
                yield return formuleEnfant;
            }
        }
    }
}
