/*
 * Holds the exportable project items as a collection of ExportableItemProjetVM built from
 * ItemProjetBase entries. The item list goes to the base class, and the constructor keeps the four
 * shared objects passed in. Convertir is the override that builds a view model for one item and
 * hands it those same four objects.
 */
using MyCore.FW.Helper;
using MyCore.FW.Helper.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.ImportExportProjet;
using MyKernel.RUI.VueModele;
using MyAdministrator.RUI.VueModele;
using System.Collections.Generic;


internal sealed class ExportableItemCollection : MyObservableVueModeleCollectionSimpleBase<ExportableItemProjetVM, ItemProjetBase>
{
    #region Propriétés

    private readonly ExportExtensionDC _ExportExtensionDC;
    private readonly ExportExtensionModelesVM _ExportExtensionModeles;
    private readonly GestionUtilisateurs _GestionUtilisateurs;
    private readonly SourceProjetClient _SourceProjetClient;

    #endregion Propriétés

    public ExportableItemCollection(List<ItemProjetBase> itemProjet,
                                            ExportExtensionDC exportExtensionDC,
                                            ExportExtensionModelesVM exportExtensionModeles,
                                            GestionUtilisateurs lanceurGestionUtilisateurs,
                                            SourceProjetClient sourceProjetClient)
                            : base(itemProjet)
    {
        this._ExportExtensionDC = exportExtensionDC;
        this._ExportExtensionModeles = exportExtensionModeles;
        this._GestionUtilisateurs = lanceurGestionUtilisateurs;
        this._SourceProjetClient = sourceProjetClient;
    }

    public override ExportableItemProjetVM Convertir(ItemProjetBase p)
    {
        // Every item view model receives the same shared objects, and the fourth argument is
        // always null.
        return new ExportableItemProjetVM(this._ExportExtensionDC, this._ExportExtensionModeles, p, null, this._GestionUtilisateurs, this._SourceProjetClient);
    }
}
