namespace MyKernel.RUI.Vue.DragAndDropManager;

public interface IDroppablePreview : IConteneurDroppablePosition
{
    /// <summary>
    /// Takes object, so implementers must check the runtime type themselves.
    /// </summary>
    void SetReceveur(object objet);
}
