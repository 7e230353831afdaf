/*
 * Flattens a tree of gray diffusions into one sequence in depth-first pre-order. Each group is
 * yielded before its descendants, which are found by recursing into ListeDiffusion.
 */
using MyMessenger.BI.BI.Classe.MigrationGray;
using System.Collections.Generic;

internal static class DiffusionGrayExtensions
{
    internal static IEnumerable<DiffusionGrayBase> Aplatir(this IEnumerable<DiffusionGrayBase> diffusions)
    {
        foreach (DiffusionGrayBase diffusion in diffusions)
        {
            yield return diffusion;

            // Only groups have children. For example, group G holding a and b, followed by c,
            // yields G, a, b, c.
            if (diffusion is DiffusionGroupeGray groupe)
            {
                foreach (DiffusionGrayBase enfant in Aplatir(groupe.ListeDiffusion))
                {
                    yield return enfant;
                }
            }
        }
    }
}
