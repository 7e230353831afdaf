namespace GalroVik.FW.Interface
{
    /// <summary>
    /// Element of a tree that can be moved under another group (undo/redo of moves between groups).
    /// </summary>
    public interface IMyCompositeAvecSetParent<C, G, L> : IMyComposite<C, G, L>
        where C : class, IMyComposite<C, G, L>
        where G : class, IMyGroupe<C, G, L>
        where L : class, IReadOnlyList<C>
    {
        void SetParent(G parent);
    }
}
