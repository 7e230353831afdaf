using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele;

public sealed partial class MyObservableItemProjetCollection
{
    /// <summary>Every item of the tree, folders' contents included.</summary>
    internal IEnumerable<IItemProjetVM> EnumererArbreItemDataProjet() => ItemProjetHelper2.EnumererItems(this);

    /// <summary>Every model of the tree, folders' contents included.</summary>
    internal IEnumerable<ItemModeleDataVM> GetTousLesModeles() => EnumererArbreItemDataProjet().OfType<ItemModeleDataVM>();
}
