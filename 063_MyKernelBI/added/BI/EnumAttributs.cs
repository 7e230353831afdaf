namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des attributs persistés des bases CData.
    /// </summary>
    public static class EnumAttributs
    {
        public const string IsOAuth2AuthNavDefaut = "IsOAuth2AuthNavDefaut";
        public const string Recurrence = "Recurrence";
        public const string RecurrenceHebdomadaire = "RecurrenceHebdomadaire";
    }
}
