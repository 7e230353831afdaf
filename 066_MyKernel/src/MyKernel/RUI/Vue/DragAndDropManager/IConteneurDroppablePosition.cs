/*
 * Drop-target contract that also holds the last known WPF Point as a read-write property.
 */
namespace MyKernel.RUI.Vue.DragAndDropManager;

public interface IConteneurDroppablePosition : IConteneurDroppable
{
    System.Windows.Point LastPositionConnue { get; set; }
}
