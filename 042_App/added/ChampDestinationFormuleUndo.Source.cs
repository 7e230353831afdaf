/// <summary>
/// A destination field whose formula is a single field of the model reads that field as its source; any other formula
/// leaves it with none.
/// </summary>
internal sealed partial class ChampDestinationFormuleUndo
{
    private void MettreAJourListeChampSource()
    {
        _ChampDestinationVM.ObjetBinded.ChampSource = _ChampDestinationVM.ObjetBinded.GetChampSourceFormuleSimple(_ConstructionModeleVM.ObjetBinded);
    }
}
