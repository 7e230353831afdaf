/*
 * Flattens a programmable tree lazily. Group programmes are replaced by their own flattened
 * children and are never yielded themselves, while every other item is yielded as it is. Example:
 * [A, G{B, H{C}}] gives A, B, C.
 */
using MyAdministrator.RUI.VueModele;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;

internal sealed partial class ProgrammesArbreVM : VueModeleBaseDC
{
    private static IEnumerable<NommableValeurArbreVM<IProgrammable>> AplatirProgrammables(IEnumerable<NommableValeurArbreVM<IProgrammable>> liste)
    {
        foreach (var item in liste)
        {
            if (item is NommableValeurArbreProgrammeVM programme && programme.IsGroupe())
            {
                foreach (var enfant in AplatirProgrammables(programme.Liste))
                {
                    yield return enfant;
                }

                // Skips the final yield, so the group node itself stays out of the result.
                continue;
            }

            yield return item;
        }
    }
}
