/*
 * Records the move of one element inside a non-generic list as an undoable action. Doing it
 * removes the element and reinserts it at the final index, and undoing it removes it again and
 * reinserts it at the initial index.
 */
using System.Collections;
using MyKernel.BI.BI.Interface;

namespace MyKernel.RUI.UndoRedo;

#region

using MyTranslation.FW;

#endregion

/// <summary>
///     Undo redo d'une position d'un l'élément
/// </summary>
public class UndoRedoPosition<T> : UndoRedoBase where T : INom
{
    private readonly int initialIndex;
    private readonly int finalIndex;
    private readonly IList elements;
    private readonly T element;

    /// <summary>
    ///     Constructeur du Undo Redo de a position
    /// </summary>
    public UndoRedoPosition(int indexInitial, int indexFinal, IList listeDElement, T element)
    {
        initialIndex = indexInitial;
        finalIndex = indexFinal;
        elements = listeDElement;
        this.element = element;
    }

    protected override void InternalDo()
    {
        elements.Remove(element);
        // Insert runs after Remove, so the final index counts positions in the list without the
        // element.
        elements.Insert(finalIndex, element);
    }

    protected override void InternalUnDo()
    {
        elements.Remove(element);
        elements.Insert(initialIndex, element);
    }

    protected override bool InternalIsUtile()
    {
        return initialIndex != finalIndex;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_DeplacementElementX, element.Nom);
    }
}
