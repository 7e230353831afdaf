namespace MyKernel.RUI.Vue.DragAndDropManager;

public interface IDroppablePreview : IConteneurDroppablePosition
{
    /// <summary>
    /// Takes object, so implementers must check the runtime type themselves.
    /// </summary>
    void SetReceveur(object objet);
}

/// <summary>
/// Preview-aware droppable that takes items of type T.
/// </summary>
public interface IDroppablePreview<in T> : IDroppablePreview, IConteneurDroppable<T>
{
}
