/*
 * Accepts hierarchies dragged onto a published hierarchy folder and performs the move through the
 * session's undo/redo manager. The drag framework sets the receiving folder with SetReceveur, asks
 * IsAllowDrop which effect to show, then calls Dropper. The object overloads ignore anything that
 * is not a HierarchieVM.
 */
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using System.Windows;

internal sealed class HierarchieDropTarget : IDroppablePreview<HierarchieVM>
{
    private readonly ProjetDataDC _donneeSession;
    private DossierPubliedHierarchieVM _receveur;
    private Point _lastKnowPosition;
    public HierarchieDropTarget(ProjetDataDC donneeSession)
    {
        _donneeSession = donneeSession;
    }

    public DragDropEffects IsAllowDrop(object item)
    {
        var hierarchieVM = item as HierarchieVM;
        if (hierarchieVM != null)
        {
            return this.IsAllowDrop(hierarchieVM);
        }

        return DragDropEffects.None;
    }

    public void Dropper(object item, int index, IConteneurDraggable conteneurDraggable)
    {
        var hierarchieVM = item as HierarchieVM;
        if (hierarchieVM != null)
        {
            this.Dropper(hierarchieVM, index, conteneurDraggable);
        }
    }

    public bool IsReceveurGroupe(object receveur)
    {
        return true;
    }

    public void SetReceveur(object e)
    {
        // Any other receiver type leaves this null, which makes IsAllowDrop refuse every item.
        _receveur = e as DossierPubliedHierarchieVM;
    }

    #region IDroppablePreview<HierarchieVM>
    public DragDropEffects IsAllowDrop(HierarchieVM item)
    {
        if (item == null)
            return DragDropEffects.None;

        if (_receveur == null)
            return DragDropEffects.None;

        // The check compares names, so a drop is refused on the folder that already holds the item
        // and on any folder with the same name.
        if (_receveur.Nom == item.GetParent().Nom)
            return DragDropEffects.None;

        return DragDropEffects.Move;
    }

    public void Dropper(HierarchieVM item, int index, IConteneurDraggable conteneurDraggable)
    {
        MoveHierarchyAction undo = new MoveHierarchyAction(_donneeSession, item, index, _receveur);
        // AjouterEtDo registers the move and runs it, so the drop can be undone.
        _donneeSession.GetUndoRedoManager().AjouterEtDo(undo);
    }

    public Point LastPositionConnue { get { return _lastKnowPosition; } set { _lastKnowPosition = value; } }

    #endregion
}
