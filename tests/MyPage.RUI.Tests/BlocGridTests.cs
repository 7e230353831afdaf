using Dialogs;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.MyEnum;
using Xunit;

/// <summary>The dashboard grid's merge rule over a tab's cells.</summary>
public class BlocGridTests
{
    private static IBlocVM Cellule(int ligne, int colonne) => new GhostCellVM(null, ligne, colonne);

    [Fact]
    public void Cells_merge_only_when_they_fill_their_rectangle()
    {
        IBlocVM[] carre = { Cellule(0, 0), Cellule(0, 1), Cellule(1, 0), Cellule(1, 1) };
        Assert.Equal(EnumEtatFusion.FusionPossible, MyPage.RUI.VueModele.BlocCacheHolder.aft(carre));

        IBlocVM[] enL = { Cellule(0, 0), Cellule(1, 0), Cellule(1, 1) };
        Assert.Equal(EnumEtatFusion.Impossible, MyPage.RUI.VueModele.BlocCacheHolder.aft(enL));
    }
}
