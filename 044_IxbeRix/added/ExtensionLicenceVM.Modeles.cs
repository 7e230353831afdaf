using System.Collections.Generic;
using IxbeRix.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

partial class ExtensionLicenceVM
{
    /// <summary>
    /// Extension state of a model's row in a run screen, named after the row.
    /// </summary>
    internal ExtensionLicenceVM(InfoExtension infoExtension, ModeleExecutionETLVM vm) : base(infoExtension, () => vm.Nom)
    {
        _vm = vm;
        _modelesExtensionNonActive = new List<Modele>();
    }

    /// <summary>
    /// Marks the model as refused because it uses <paramref name="modele"/>, whose extension is not active.
    /// </summary>
    internal void SetLicenceCommercialeInvalide(Modele modele)
    {
        _modelesExtensionNonActive.Add(modele);
        UpdateAllProperty();
    }
}
