using System.Collections.Generic;

namespace GalroVik.FW.Interface
{
    /// <summary>
    /// Leaf of a tree: an element that holds no children.
    /// </summary>
    public interface IMyFeuille : IMyComposite
    {
    }

    /// <summary>
    /// Leaf C of a tree whose groups are G, holding their children in an L.
    /// </summary>
    public interface IMyFeuille<C, G, L> : IMyComposite<C, G, L>, IMyFeuille
        where C : class, IMyComposite<C, G, L>
        where G : class, IMyGroupe<C, G, L>
        where L : class, IReadOnlyList<C>
    {
    }
}
