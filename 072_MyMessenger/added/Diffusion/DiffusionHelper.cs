using System.Collections.Generic;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;

namespace MyMessenger.RUI.VueModele;

internal static class DiffusionHelper
{
    /// <summary>
    /// Every diffusion and group of the tree, depth first, each group before its content.
    /// </summary>
    internal static IEnumerable<IDiffusionBaseVM> Aplatir(IEnumerable<IDiffusionBaseVM> diffusions)
    {
        foreach (IDiffusionBaseVM diffusion in diffusions)
        {
            yield return diffusion;
            if (diffusion is DiffusionGroupeVM groupe)
                foreach (IDiffusionBaseVM enfant in Aplatir(groupe.Liste))
                    yield return enfant;
        }
    }
}
