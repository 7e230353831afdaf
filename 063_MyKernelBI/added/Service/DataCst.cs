namespace MyKernel.BI.MyPreference
{
    /// <summary>
    /// Clés de persistance des préférences.
    /// </summary>
    internal static class DataCst
    {
        internal const string Preference = "Preference";
        internal const string IsShowPromptValueFilter = "IsShowPromptValueFilter";
        internal const string IsConfirmWarning = "IsConfirmWarning";
        internal const string IsRibbonMinimized = "IsRibbonMinimized";
        internal const string FormulaLangage = "FormulaLangage";
        internal const string IsDisplayPopupObsolescence = "IsDisplayPopupObsolescence";
        internal const string PreferenceBaseInvalidCastCopyaBle = "PreferenceBase.Copy : ";
        internal const string PreferenceBase = " -> ";
        internal const string ServeurProjet = MyKernel.BI.BI.Classe.ServeurProjet.CleServeurProjet;
        internal const string ConfigurationSourceProjetPersistanceServeur = MyKernel.BI.BI.Classe.ConfigurationMySystemBase.CLE_CONFIGURATION_SERVEUR;
    }
}
