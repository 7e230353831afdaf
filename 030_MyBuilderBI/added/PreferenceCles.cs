namespace MyBuilder.BI.MyPreference.Classe
{
    /// <summary>
    /// Clés de persistance des préférences (written from PreferenceBuilder, which keys by the member's name).
    /// </summary>
    internal enum EnumCleProp
    {
        LastUsedModels
    }

    /// <summary>
    /// Clé du groupe persisté des préférences (written from PreferenceBuilder.Cle, the member's name).
    /// </summary>
    internal enum EnumCleFormat
    {
        Preference
    }
}
