using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele;

/// <summary>
/// A tile list's control that its tiles are dragged from and dropped on: their drag and drop
/// managers are built over the control itself.
/// </summary>
public interface IListeTuileDragAndDropManager<T, U> : IConteneurDraggable<TuileVM<T, U>>, IConteneurDroppable<TuileVM<T, U>>
    where T : VueModeleBase<U>, INom, ICommands
{
}
