using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

/// <summary>
/// The project's items by identifier, registered as the tree is built, moved or renamed; and the tree collapsed.
/// </summary>
internal static class ItemProjetRegistry
{
    private static readonly Dictionary<string, ItemProjetBase> _items = new Dictionary<string, ItemProjetBase>();

    internal static void Enregistrer(IEnumerable<ItemProjetBase> items)
    {
        foreach (var item in items.Where(i => i?.Identifiant != null))
            _items[item.Identifiant] = item;
    }

    internal static void Enregistrer(IEnumerable<IItemProjetVM> liste) => Enregistrer(ItemProjetHelper2.EnumererItems(liste).OfType<IItemProjetVM<ItemProjetBase>>().Select(vm => vm.ObjetBinded));

    internal static void AddOrUpdate(IEnumerable<IItemProjetVM> liste) => Enregistrer(liste);

    internal static void ReplierTout(IEnumerable<IItemProjetVM> liste)
    {
        foreach (var item in ItemProjetHelper2.EnumererItems(liste).OfType<IOuvrable>())
            item.IsOuvert = false;
    }
}
