using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

/// <summary>
/// The filter's accessors that its files read: the edited model, the edit mode and the model's
/// item, as the constructor received them.
/// </summary>
internal sealed partial class FiltreChampsVM
{
    internal Modele GetModeleSource() => _ItemModeleData.ObjetBinded;

    internal EnumModeEdition GetModeEdition() => _ModeEdition;

    internal ItemModeleDataVM GetItemModeleData() => _ItemModeleData;
}
