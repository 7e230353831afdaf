/// <summary>
/// Internal two-value choice between Haut and Bas.
/// </summary>
internal enum EnumPositionHautBas
{
    Haut,
    Bas
}
