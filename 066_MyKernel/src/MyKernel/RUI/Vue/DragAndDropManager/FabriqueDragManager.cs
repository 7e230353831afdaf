/*
 * Creates DragManager instances, either with an explicit EnumComposant or with one chosen from the
 * control's runtime type.
 */
using System.Windows.Controls;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.Vue.DragAndDropManager;

public static class FabriqueDragManager
{
    public static DragManager<T> Create<T>(ItemsControl itemsControl, IConteneurDraggable<T> draggable, EnumComposant composant) where T : ISelectable
    {
        return new DragManager<T>(itemsControl, draggable, composant);
    }

    /// <summary>
    /// The kind of control is read from the control itself.
    /// </summary>
    public static DragManager<T> Create<T>(ItemsControl itemsControl, IConteneurDraggable<T> draggable) where T : ISelectable
    {
        // ListView is tested before ListBox because ListView derives from ListBox and would
        // otherwise match the ListBox arm. Any other ItemsControl maps to Report, for which
        // DragManager finds no control selection.
        EnumComposant composant = itemsControl switch
        {
            TreeView => EnumComposant.TreeView,
            ListView => EnumComposant.ListView,
            ListBox => EnumComposant.ListBox,
            TabControl => EnumComposant.TabControl,
            _ => EnumComposant.Report
        };
        return Create(itemsControl, draggable, composant);
    }
}
