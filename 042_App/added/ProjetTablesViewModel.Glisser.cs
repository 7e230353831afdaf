/// <summary>The project tree of the tables picker drags its items through the picker's container.</summary>
internal sealed partial class ProjetTablesViewModel
{
    internal ConteneurItemProjetDraggable GetConteneurItemProjetDraggable() => m_conteneurItemProjetDraggable;
}
