/*
 * Records the move of one element within an ObservableCollection as an undoable action, using Move
 * so that observers receive a single move notification instead of a remove and an add.
 */
using System.Collections.ObjectModel;
using MyKernel.BI.BI.Interface;

namespace MyKernel.RUI.UndoRedo;

#region

using MyTranslation.FW;

#endregion

public sealed class UndoRedoPositionObservableCollection<T> : UndoRedoBase where T : INom
{
    private readonly int initialIndex;
    private readonly int finalIndex;
    private readonly ObservableCollection<T> elements;
    private readonly T element;

    public UndoRedoPositionObservableCollection(int indexInitial, int indexFinal, ObservableCollection<T> listeDElement,
        T element)
    {
        initialIndex = indexInitial;
        finalIndex = indexFinal;
        elements = listeDElement;
        this.element = element;
    }

    protected override void InternalDo()
    {
        elements.Move(initialIndex, finalIndex);
    }

    protected override void InternalUnDo()
    {
        // Undo swaps the Move arguments to bring the item back; the stored element serves only for
        // the label.
        elements.Move(finalIndex, initialIndex);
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
