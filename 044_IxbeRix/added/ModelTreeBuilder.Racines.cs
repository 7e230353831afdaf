using System.Collections.ObjectModel;
using IxbeRix.RUI.VueModele;

internal sealed partial class ModelTreeBuilder
{
    /// <summary>
    /// Roots of the built tree, which the run screen lists as its model tree.
    /// </summary>
    internal ObservableCollection<ArbreModeleVM> GetRacines() => _racines;
}
