/// <summary>
/// String hider of FiltreUtilisateur and MoteurSQL_agg_: called signature only, the texts stay unreadable.
/// </summary>
internal static class TO
{
    internal static string T(uint id) => string.Empty;
}
