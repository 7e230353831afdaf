internal sealed partial class DeleteRowsUndoAction
{
    /// <summary>Only the tab's blocks move or go with the deleted rows; its ghost cells are laid out again afterwards.</summary>
    private static bool IsBlocConcerne(MyPage.RUI.VueModele.Interface.IBlocVM bloc) => !bloc.IsFantome;
}
