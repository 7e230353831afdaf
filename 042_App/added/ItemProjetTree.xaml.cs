/// <summary>
/// The project's items as a tree (folders, connections and models) from which items are picked or dragged.
/// </summary>
internal sealed partial class ItemProjetTree
{
    public ItemProjetTree()
    {
        InitializeComponent();
    }
}
