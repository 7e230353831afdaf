namespace MyBuilder.BI.MyPreference.Classe
{
    /// <summary>
    /// Clés de persistance des préférences (PreferenceBuilder keys them by the member's name).
    /// </summary>
    internal enum EnumCleProp
    {
        LastUsedModels
    }

    /// <summary>
    /// Clé du groupe persisté des préférences (PreferenceBuilder.Cle, the member's name).
    /// </summary>
    internal enum EnumCleFormat
    {
        Preference
    }
}
