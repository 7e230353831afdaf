using System;
using System.Linq;
using System.Threading.Tasks;

namespace MyData.RUI.VueModele;

/// <summary>
/// A published folder's models laid out again after its publication is computed.
/// </summary>
internal static class DossierPubliedHierarchieVMPublication
{
    /// <summary>The folder's models, in the order of their full names.</summary>
    internal static Task RecalculerLesDossiersPublicationsAsync(this DossierPubliedHierarchieVM dossier)
    {
        var tries = dossier.Hierarchies.OrderBy(h => h.NomComplet, StringComparer.CurrentCultureIgnoreCase).ToList();
        for (int i = 0; i < tries.Count; i++)
        {
            int index = dossier.Hierarchies.IndexOf(tries[i]);
            if (index != i)
                dossier.Hierarchies.Move(index, i);
        }

        return Task.CompletedTask;
    }
}
