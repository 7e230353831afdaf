using GalroVik.RUI.Vue;
using MyBuilder.RUI.VueModele.MyEnum;

internal sealed partial class SourcesDialogVM
{
    /// <summary>
    /// The user goes to manage the sources: the dialog closes with no choice and the builder shows its sources.
    /// </summary>
    private void GestionSources()
    {
        WindowManager.CloseWindow(this, false, true);
        if (_reportContext.ReportVM != null)
            _reportContext.ReportVM.EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueSources;
    }
}
