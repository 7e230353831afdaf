using System.Collections.Generic;
using GalroVik.FW.Interface;

namespace GalroVik.RUI.VueModele.Interface
{
  /// <summary>
  /// View model of an element of a tree (IMyComposite); CompositeVMHelper opens its parents.
  /// </summary>
  public interface IMyCompositeVM : IMyComposite
  {
  }

  /// <summary>
  /// View model of a group of a tree; TreeViewOpenerHelper opens or closes it with its children.
  /// </summary>
  public interface IMyGroupeVM : IMyCompositeVM, IMyGroupe
  {
  }

  /// <summary>
  /// View model of an element C of a tree whose groups are G, holding their children in an L.
  /// </summary>
  public interface IMyCompositeVM<C, G, L> : IMyComposite<C, G, L>, IMyCompositeVM
      where C : class, IMyComposite<C, G, L>
      where G : class, IMyGroupe<C, G, L>
      where L : class, IReadOnlyList<C>
  {
  }

  /// <summary>
  /// View model of an element of a tree that can be moved under another group.
  /// </summary>
  public interface IMyCompositeVMAvecSetParent<C, G, L> : IMyCompositeVM<C, G, L>, IMyCompositeAvecSetParent<C, G, L>
      where C : class, IMyComposite<C, G, L>
      where G : class, IMyGroupe<C, G, L>
      where L : class, IReadOnlyList<C>
  {
  }
}
