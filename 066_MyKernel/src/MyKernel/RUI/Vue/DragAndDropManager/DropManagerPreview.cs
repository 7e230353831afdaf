/*
 * Adds receiver tracking to DropItemsControlManager. On every DragOver and on Drop, it tells the
 * IDroppablePreview which DataContext is under the pointer before DropManager asks whether the
 * drop is allowed. When a position base element is given, Drop also stores the pointer position
 * relative to it in LastPositionConnue.
 */
using System.Windows;
using System.Windows.Controls;

namespace MyKernel.RUI.Vue.DragAndDropManager;

public sealed class DropManagerPreview<T> : DropItemsControlManager<T> where T : FrameworkElement
{
    private readonly IInputElement inputElement;
    private IDroppablePreview droppablePreview;

    public DropManagerPreview(ItemsControl itemsControl, IDroppablePreview droppable, IInputElement positionBaseElement) : this(itemsControl, droppable)
    {
        droppablePreview = droppable;
        inputElement = positionBaseElement;
    }

    public DropManagerPreview(ItemsControl itemsControl, IDroppablePreview droppable) : base(itemsControl, droppable)
    {
        droppablePreview = droppable;
    }

    public override void SetDroppable(IConteneurDroppable droppable)
    {
        base.SetDroppable(droppable);
        // Keeps both references in step; a droppable that is not an IDroppablePreview leaves
        // droppablePreview null.
        droppablePreview = droppable as IDroppablePreview;
    }

    protected override void PreviewDragOver(DragEventArgs e)
    {
        var dataContext = GetDataContextSousSouris(e.GetPosition);
        droppablePreview.SetReceveur(dataContext);
        base.PreviewDragOver(e);
    }

    protected override void PreviewDrop(DragEventArgs e)
    {
        // Without a position base element, LastPositionConnue keeps its previous value.
        if (inputElement != null)
        {
            droppablePreview.LastPositionConnue = e.GetPosition(inputElement);
        }
        
        var dataContext = GetDataContextSousSouris(e.GetPosition);
        droppablePreview.SetReceveur(dataContext);
        base.PreviewDrop(e);
    }
}
