using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// The custom order's list takes the values dropped on it (IsAllowDrop, Dropper,
    /// IsReceveurGroupe): it receives its own drags.
    /// </summary>
    public sealed partial class TriPersonnaliseDC : IConteneurDroppable<ValeurTexteModifiableVM>
    {
    }
}
