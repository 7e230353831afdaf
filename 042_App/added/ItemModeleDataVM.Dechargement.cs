namespace MyData.RUI.VueModele;

public partial class ItemModeleDataVM
{
    /// <summary>A model left without changes drops its editor; the next selection builds it again.</summary>
    internal void Decharger()
    {
        if (!IsModified)
            _ConstructionModeleVM = null;
    }
}
