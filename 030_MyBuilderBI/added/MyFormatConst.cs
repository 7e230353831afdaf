namespace MyBuilder.BI.MyPreference.Classe
{
    /// <summary>
    /// Keys of a saved complete-format file (the Builder's format editor writes the file and reads
    /// it back): the root group, the chosen theme's name and the header disposition.
    /// </summary>
    public static class MyFormatConst
    {
        public const string FormatWord = "Format";
        public const string SelectedThemeProp = "SelectedTheme";
        public const string DispositionEnteteTableauProp = "DispositionEnteteTableau";
    }
}
