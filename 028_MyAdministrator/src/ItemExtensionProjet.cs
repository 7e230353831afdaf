/*
 * Wraps a project item, which must be a Modele, as an importable entry that exposes its extension
 * info, model type and ETL loading mode.
 */
using System.Collections.Generic;
using MyAdministrator.RUI.VueModele;
using MyData.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed class ItemExtensionProjet : ImportableItemProjetBaseVM, IItemExtensionVM
{
    private readonly ItemExtensionVM _ItemExtensionVM;

    internal ItemExtensionProjet(ProjetData projetData, ItemProjetBase item) : base(projetData, item)
    {
        // The lambda reads TexteFiltre on each call, so the extension view model always sees the
        // current filter text.
        _ItemExtensionVM = new ItemExtensionVM(((Modele)item).InfoExtension, () => TexteFiltre);
    }

    public ItemExtensionVM ItemExtensionVM => _ItemExtensionVM;
    public EnumTypeModele TypeModele => ((Modele)ObjetBinded).GetTypeModele();
    public EnumChargementETL ChargementETL => ((Modele)ObjetBinded).ChargementETL;

    internal override IEnumerable<ImportableItemProjetBaseVM> EnumerateChildren()
    {
        // The foreach casts every stored value to ItemExtensionProjet, so a child of any other
        // type would throw.
        foreach (ItemExtensionProjet? itemProjet in _Itemsprojets.Values)
        {
            yield return itemProjet;
        }
    }
}
