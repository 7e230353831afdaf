using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele;

/// <summary>
/// Entry of the tree of published folders (a folder or one of its models): it is selected through
/// the project's single selector, found by the tree's search and knows the folder that holds it.
/// </summary>
public interface IHierarchyItem : ISelectable, IElementArborscentRecherchable, IMyCompositeVM
{
}
