namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés sous lesquelles une ligne de commande programmée se persiste (celles que nomment ses ProprieteAutomatized).
    /// </summary>
    public static class Propriete
    {
        public const string Description = "Description";
        public const string arguments = "Arguments";
        public const string boutonProgramme = "boutonProgramme";
        public const string commande = "Command";
        public const string id = "ID";
    }
}
