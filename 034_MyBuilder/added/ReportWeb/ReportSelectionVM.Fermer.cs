internal sealed partial class ReportSelectionVM
{
    /// <summary>
    /// The folder and model are chosen through the setters as they change, so closing keeps them.
    /// </summary>
    private void ExecuteCloseCommand() => GalroVik.RUI.Vue.WindowManager.CloseWindow(this, true);
}
