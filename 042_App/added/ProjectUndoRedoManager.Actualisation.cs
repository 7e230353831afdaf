using System.Windows.Input;
using MyKernel.RUI.UndoRedo;

/// <summary>After an action of the project's history, done or undone, the commands are asked again whether they can run.</summary>
internal sealed partial class ProjectUndoRedoManager
{
    private void Actualiser(UndoRedoBase undoRedoBase, bool isDo) => CommandManager.InvalidateRequerySuggested();
}
