using System.Collections.Generic;
using VelmeRex.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

/// <summary>A glossary definition removed from the dashboard: its tile and its item in the dashboard's glossary, put back on undo.</summary>
internal sealed class DeleteGlossaryItemUndo : SupprimerElement<TuileVM<ItemGlossaireVM, ItemGlossaire>>
{
    private readonly TuileVM<ItemGlossaireVM, ItemGlossaire> _itemGlossaire;
    private readonly int _indexGlossaire;

    internal DeleteGlossaryItemUndo(IList<TuileVM<ItemGlossaireVM, ItemGlossaire>> tuiles, TuileVM<ItemGlossaireVM, ItemGlossaire> item)
        : base(tuiles, item, string.Format(Traduction.rs_SuppressionDefintionX, item.ItemVM.Nom))
    {
        _itemGlossaire = item;
        _indexGlossaire = Glossaire.IndexOf(item.ItemVM.ObjetBinded);
    }

    private List<ItemGlossaire> Glossaire => _itemGlossaire.ItemVM.constructionDashboard.ObjetBinded.Glossaire;

    protected override void InternalDo()
    {
        base.InternalDo();
        Glossaire.Remove(_itemGlossaire.ItemVM.ObjetBinded);
    }

    protected override void InternalUnDo()
    {
        base.InternalUnDo();
        Glossaire.Insert(_indexGlossaire, _itemGlossaire.ItemVM.ObjetBinded);
    }
}
