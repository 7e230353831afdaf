/// <summary>
/// Two actions on an item, MettreAJour as 0 and Supprimer as 1.
/// </summary>
internal enum ItemAction
{
    MettreAJour = 0,
    Supprimer = 1,
}
