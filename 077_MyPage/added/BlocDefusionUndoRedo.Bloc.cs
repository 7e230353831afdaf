using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;

internal sealed partial class BlocDefusionUndoRedo
{
    /// <summary>Each merged block is split back into its cells by its own step.</summary>
    private void defusionnerBloc(MyObservableBlocsCollection blocs, BlocVM bloc, SelecteurMultiple<IBlocVM> selecteurBlocs)
        => AddSousAction(new UnmergeCellUndoRedo(blocs, bloc, selecteurBlocs));
}
