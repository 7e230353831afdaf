/*
 * Enumeration naming eleven component kinds, from TreeView to ConstructionDashboard, in the
 * drag-and-drop namespace.
 */
namespace MyKernel.RUI.Vue.DragAndDropManager;

public enum EnumComposant
{
    TreeView,
    MultipleSelectionTreeView,
    ListBox,
    ListView,
    TabControl,
    CP_EnteteLigne,
    Listing,
    Report,
    TableSousTotal,
    Centre,
    ConstructionDashboard
}
