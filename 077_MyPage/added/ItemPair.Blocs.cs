internal readonly partial struct ItemPair
{
    internal System.Collections.Generic.List<Dialogs.GhostCellVM> BlocToRemove => _premiers;

    internal System.Collections.Generic.List<Dialogs.GhostCellVM> BlocToAdd => _seconds;
}
