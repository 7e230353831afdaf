using App.Views;
using GalroVik.RUI.Vue;

internal sealed partial class SourcesDialogVM
{
    /// <summary>
    /// Shows the dialog of the sources (DataWindow); true once a source is chosen with OK.
    /// </summary>
    internal bool ShowView() => WindowManager.ShowWindow(new DataWindow(this), this);

    private void Ok()
    {
        WindowManager.CloseWindow(this, SelecteurSource.SelectedItem != null, true);
    }

    private void Annuler()
    {
        WindowManager.CloseWindow(this, false, true);
    }
}
