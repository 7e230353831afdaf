using MyKernel.RUI.UndoRedo;

internal sealed partial class ListingPropertyVM
{
    /// <summary>
    /// The listing options edited in the dialog, applied to the report as one undoable step.
    /// </summary>
    internal UndoRedoBase CreerUndoRedoPourModification() => new ListingPropertiesUndoRedo(this, _reportVM);
}
