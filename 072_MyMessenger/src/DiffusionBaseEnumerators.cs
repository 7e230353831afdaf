using MyMessenger.RUI.VueModele;

/// <summary>
/// Helpers for walking the tree of selected distributions.
/// </summary>
internal static class DiffusionBaseEnumerators
{
    /// <summary>
    /// Depth-first and lazy: each item comes before its children, and groups are entered
    /// recursively at any depth.
    /// </summary>
    internal static IEnumerable<SelectedDiffusionBaseVM> Aplatir(IEnumerable<SelectedDiffusionBaseVM> diffusions)
    {
        foreach (var diffusion in diffusions)
        {
            // Groups are yielded too, not only their leaves.
            yield return diffusion;

            if (diffusion is SelectedDiffusionGroupeVM groupe)
            {
                foreach (var enfant in Aplatir(groupe.Liste))
                {
                    yield return enfant;
                }
            }
        }
    }
}
