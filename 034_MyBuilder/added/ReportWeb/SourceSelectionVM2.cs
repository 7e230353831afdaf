using GalroVik.RUI.Vue;
using MyKernel.RUI.VueModele;

internal sealed partial class SourceSelectionVM2
{
    /// <summary>
    /// A source checked or unchecked: the "all sources" box shows the new state.
    /// </summary>
    private void OnSelecteurMultipleSelectionChanged(object sender, SelectionEventArgs e)
    {
        OnPropertyChanged(_isAllSourcesSelectedPropertyName);
    }

    /// <summary>
    /// The checked sources are kept: the window closes, confirmed.
    /// </summary>
    private void OkClick()
    {
        WindowManager.CloseWindow(this, true, true);
    }
}
