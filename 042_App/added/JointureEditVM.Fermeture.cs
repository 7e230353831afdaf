/// <summary>
/// A join edited in place is applied as it changes, so its dialog closes; in creation mode the
/// dialog cancels.
/// </summary>
internal sealed partial class JointureEditVM : App.Views.CloseDialogViewModel
{
    public bool IsCloseMode() => !_IsModeCreation;
}
