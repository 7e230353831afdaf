/*
 * Immutable pair holding a dragged object and the draggable container it comes from.
 */
using MyCore.FW.Interface;
using GalroVik.RUI.Component.Menu;
using GalroVik.RUI.Component.Tree;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTableur.FW;

internal sealed class DragSourceInfo
{
    private readonly MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable conteneurDraggable;

    private readonly object objet;

    /// <summary>
    /// Both values are kept as given, with no checks; a null is stored and later returned
    /// unchanged.
    /// </summary>
    internal DragSourceInfo(MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable _vIConteneurDraggable, object _vObject)
    {
        this.conteneurDraggable = _vIConteneurDraggable;
        this.objet = _vObject;
    }

    /// <summary>The dragged item.</summary>
    internal object GetConteneurDraggable() => objet;

    /// <summary>The container the item is dragged from.</summary>
    internal MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable GetDraggable() => conteneurDraggable;
}
