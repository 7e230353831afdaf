/*
 * Drop-target contract: IsAllowDrop returns the WPF DragDropEffects allowed for an object, and
 * Dropper receives it at an index with its drag source.
 */
namespace MyKernel.RUI.Vue.DragAndDropManager;

public interface IConteneurDroppable
{
    System.Windows.DragDropEffects IsAllowDrop(object objet);

    void Dropper(object objet, int index, IConteneurDraggable draggable);

    bool IsReceveurGroupe(object objet);
}

/// <summary>
/// Typed overloads take T; because T is contravariant, a target for a base type can stand in for
/// one of a derived type.
/// </summary>
public interface IConteneurDroppable<in T> : IConteneurDroppable
{
    System.Windows.DragDropEffects IsAllowDrop(T objetADropper);

    void Dropper(T objet, int index, IConteneurDraggable draggable);
}
