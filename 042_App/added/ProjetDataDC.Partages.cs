using System.Collections.Generic;
using IxbeRix.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele;

/// <summary>
/// A model's shares: the model's item and the folders above it, whose rights it inherits.
/// </summary>
public sealed partial class ProjetDataDC
{
    internal static IEnumerable<IPartageVM> GetPartagesVM(ConstructionModeleVM modele)
    {
        for (IItemProjetVM item = modele.ItemModeleDataVM; item != null; item = item.Parent)
            yield return item;
    }

    internal IEnumerable<IPartageVM> ObtenirPartages(ConstructionModeleVM modele) => GetPartagesVM(modele);
}
