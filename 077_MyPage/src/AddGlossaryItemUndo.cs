/*
 * Undo/redo step that adds a glossary tile. The base class handles the tile list using the item,
 * the index and the translated label. Both directions also select the glossary tab on the left of
 * the construction dashboard, so the change is visible. They then insert the bound glossary item
 * into the dashboard model's glossary list, or remove it from that list, so the model stays in
 * step with the tiles.
 */
using System.Collections.Generic;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI;
using GalroVik.RUI.Factory;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyTranslation.FW;

internal class AddGlossaryItemUndo : AjouterElement<TuileVM<ItemGlossaireVM, ItemGlossaire>>
{
    private readonly TuileVM<ItemGlossaireVM, ItemGlossaire> _itemGlossaire;

    internal AddGlossaryItemUndo(IList<TuileVM<ItemGlossaireVM, ItemGlossaire>> elementApresModification,
        TuileVM<ItemGlossaireVM, ItemGlossaire> item, int index = -1)
        : base(elementApresModification, item, string.Format(Traduction.rs_AjoutItemGlossaireX, item.ItemVM.Nom),
            index)
    {

        _itemGlossaire = item;
    }

    protected override void InternalDo()
    {
        base.InternalDo();

        _itemGlossaire.ItemVM.constructionDashboard.SelectionnerOngletDeGauche(
            ConstructionDashboardVM.EnumIndexOngletDeGauche.Glossaire);
        // The model position is one less than the _Index kept by the base, so an _Index of 3
        // inserts the item at model position 2.
        _itemGlossaire.ItemVM.constructionDashboard.ObjetBinded.Glossaire.Insert(_Index - 1,
            _itemGlossaire.ItemVM.ObjetBinded);
    }

    protected override void InternalUnDo()
    {
        base.InternalUnDo();

        _itemGlossaire.ItemVM.constructionDashboard.SelectionnerOngletDeGauche(
            ConstructionDashboardVM.EnumIndexOngletDeGauche.Glossaire);
        // Removal is by reference, so the item's model position doesn't matter on undo.
        _itemGlossaire.ItemVM.constructionDashboard.ObjetBinded.Glossaire.Remove(_itemGlossaire.ItemVM
            .ObjetBinded);
    }
}
