namespace MyBuilder.RUI.VueModele.Interface
{
    /// <summary>
    /// A link or one of its details, as the multi-report lists them and as they are dragged onto a
    /// report's field lists (the drop target tells the two apart by their class).
    /// </summary>
    public interface ILiaisonVM : GalroVik.RUI.VueModele.Interface.ISelectable
    {
    }
}
