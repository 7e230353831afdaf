using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.UndoRedo;

/// <summary>
/// Wraps an undo/redo action for display, naming it by its GetLibelle text.
/// </summary>
public sealed class UndoRedoVM : NommableValeurTraduisibleVM<UndoRedoBase>
{
    internal UndoRedoVM(UndoRedoBase item) : base(item, a => a.GetLibelle())
    {
    }
}
