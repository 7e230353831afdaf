using MyData.RUI.VueModele;

/// <summary>
/// A destination field keeps the default destination column while no SQL name is given to it: the column is then
/// named from the field's name when the model is loaded.
/// </summary>
internal sealed partial class DefaultDestinationUndo
{
    private static bool IsDestinationParDefaut(ChampDestinationVM champ) => string.IsNullOrEmpty(champ.ObjetBinded.NomSQL);
}
