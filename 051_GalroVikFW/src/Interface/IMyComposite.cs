using System.Collections.Generic;

namespace GalroVik.FW.Interface
{
    /// <summary>
    /// Element of a tree; its Parent is the group holding it (null at the root).
    /// </summary>
    public interface IMyComposite
    {
        IMyGroupe Parent { get; }
    }

    public partial interface IMyGroupe : IMyComposite
    {
    }

    /// <summary>
    /// Element C of a tree whose groups are G, holding their children in an L.
    /// </summary>
    public partial interface IMyComposite<C, G, L> : IMyComposite
        where C : class, IMyComposite<C, G, L>
        where G : class, IMyGroupe<C, G, L>
        where L : class, IReadOnlyList<C>
    {
    }

    /// <summary>
    /// Group of a tree: enumerating it gives its direct children (ArbreHelper walks them).
    /// </summary>
    public partial interface IMyGroupe<C, G, L> : IMyComposite<C, G, L>, IMyGroupe, IEnumerable<C>
        where C : class, IMyComposite<C, G, L>
        where G : class, IMyGroupe<C, G, L>
        where L : class, IReadOnlyList<C>
    {
    }
}
