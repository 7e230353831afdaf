namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés sous lesquelles une ligne de commande programmée se persiste.
    /// </summary>
    public static class Propriete
    {
        public const string Description = "Description";
        public const string arguments = "arguments";
        public const string boutonProgramme = "boutonProgramme";
        public const string commande = "commande";
        public const string id = "id";
    }
}
