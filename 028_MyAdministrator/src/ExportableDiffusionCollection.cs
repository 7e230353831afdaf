/*
 * Builds the observable collection of export rows from a list of diffusions, turning each
 * DiffusionBase into an ExportableDiffusionVM tied to the owning export view model.
 */
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using MyMessenger.BI.BI.Classe;
using MyAdministrator.RUI.VueModele;

internal sealed class ExportableDiffusionCollection : MyObservableVueModeleCollectionSimpleBase<ExportableDiffusionVM, DiffusionBase>
{
    private readonly ExportExtensionDiffusionsVM _exportExtensionDiffusionsVM;

    public ExportableDiffusionCollection(List<DiffusionBase> diffusions, ExportExtensionDiffusionsVM exportExtensionDiffusionsVM)
        : base(diffusions)
    {
        _exportExtensionDiffusionsVM = exportExtensionDiffusionsVM;
    }

    public override ExportableDiffusionVM Convertir(DiffusionBase c)
    {
        // The second constructor argument is always null here.
        return new ExportableDiffusionVM(c, null, _exportExtensionDiffusionsVM);
    }
}
