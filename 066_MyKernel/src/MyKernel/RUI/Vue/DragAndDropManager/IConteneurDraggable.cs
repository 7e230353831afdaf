/*
 * Drag-source contract: IsAllowDrag tests an object and FinaliserDrag ends a drag. The generic
 * form adds a selector over ISelectable items.
 */
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.Vue.DragAndDropManager;

public interface IConteneurDraggable
{
    void FinaliserDrag();

    bool IsAllowDrag(object objet);
}

public interface IConteneurDraggable<in T> : IConteneurDraggable
    where T : ISelectable
{
    ISelecteur<T> Selecteur { get; }
}
