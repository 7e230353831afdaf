namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des groupes de l'ancien format.
    /// </summary>
    public static class EnumGroupeOld
    {
        public const string Conso = "Conso";
        public const string Excel = "Excel";
        public const string Modele = "Modele";
        public const string Rest = "Rest";
        public const string Text = "Text";
        public const string Type = "Type";
        public const string WebService = "WebService";
    }
}
