using VelmeRex.BI.Classe;
using MyPage.RUI.VueModele;

internal sealed partial class GlossaryItemEditUndoRedo
{
    /// <summary>
    /// The dashboard's glossary and the tile hold the definition <paramref name="apres"/> in place
    /// of <paramref name="avant"/>.
    /// </summary>
    private void glissee(ItemGlossaire avant, ItemGlossaire apres)
    {
        int index = dashboard.Glossaire.IndexOf(avant);
        if (index >= 0)
        {
            dashboard.Glossaire[index] = apres;
        }
        ItemGlossaireVM itemVM = item.ItemVM;
        item.ItemVM = new ItemGlossaireVM(apres, itemVM.Selecteur, itemVM.constructionDashboard, item);
    }
}
