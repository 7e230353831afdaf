using System.Collections.ObjectModel;
using GalroVik.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;

/// <summary>
/// Helpers for walking the tree of selected distributions.
/// </summary>
internal static class DiffusionBaseEnumerators
{
    /// <summary>
    /// The selectable tree of the given diffusions: a group node for each group, a job node for
    /// each diffusion, each handed its parent.
    /// </summary>
    internal static ObservableCollection<SelectedDiffusionBaseVM> ConvertirEn(IEnumerable<IDiffusionBaseVM> diffusions, SelectedDiffusionGroupeVM? parent, ProjetMessengerDC projet, ISelecteur selecteur) =>
        new(diffusions.Select(d => d is DiffusionGroupeVM groupe
            ? (SelectedDiffusionBaseVM)new SelectedDiffusionGroupeVM(groupe, parent!, projet, selecteur)
            : new SelectedDiffusionVM((DiffusionVM)d, parent!, projet, selecteur)));

    internal static ObservableCollection<SelectedDiffusionBaseVM> GetListeSelectedDiffusion(IEnumerable<IDiffusionBaseVM> diffusions, SelectedDiffusionGroupeVM parent, ProjetMessengerDC projet, ISelecteur selecteur) =>
        ConvertirEn(diffusions, parent, projet, selecteur);

    /// <summary>
    /// Every node of the tree, groups and jobs.
    /// </summary>
    internal static IEnumerable<SelectedDiffusionBaseVM> ConvertirEn(IEnumerable<SelectedDiffusionBaseVM> diffusions) => Aplatir(diffusions);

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
