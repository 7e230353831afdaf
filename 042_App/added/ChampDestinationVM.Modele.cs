namespace MyData.RUI.VueModele
{
    /// <summary>
    /// A model's destination field is the model field that the field changes' undo steps take.
    /// </summary>
    public sealed partial class ChampDestinationVM : IChampModeleVM
    {
    }
}
