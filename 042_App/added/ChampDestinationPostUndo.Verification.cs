/// <summary>
/// After a destination field's change and its undo, the field's rules are checked again and the field shows its
/// values again.
/// </summary>
internal sealed partial class ChampDestinationPostUndo
{
    private void PostDoOrUnDo()
    {
        _ConstructionModeleVM.TestIndexationChamp(_ChampDestinationVM);
        _ChampDestinationVM.OnPropertyChanged(string.Empty);
    }
}
