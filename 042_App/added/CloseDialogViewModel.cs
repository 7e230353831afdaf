namespace App.Views
{
    /// <summary>
    /// Context of a dialog whose button either closes it (the changes are already applied) or
    /// cancels it (the changes are applied only on validation).
    /// </summary>
    internal interface CloseDialogViewModel
    {
        bool IsCloseMode();
    }
}
