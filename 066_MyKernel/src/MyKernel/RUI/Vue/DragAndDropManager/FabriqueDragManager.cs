using System.Windows.Controls;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.Vue.DragAndDropManager;

/// <summary>
/// Only way to build a DragManager from outside the assembly, since its constructor is internal.
/// </summary>
public static class FabriqueDragManager
{
    public static DragManager<T> Create<T>(ItemsControl itemsControl, IConteneurDraggable<T> draggable, EnumComposant composant) where T : ISelectable
    {
        return new DragManager<T>(itemsControl, draggable, composant);
    }
}
