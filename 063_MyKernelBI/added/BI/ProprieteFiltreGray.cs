namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les opérateurs logiques d'un groupe de filtres de l'ancien format (Gray).
    /// </summary>
    public static class ProprieteFiltreGray
    {
        public const string CONVERSION_OperateurLogique_ET = "ET";
        public const string CONVERSION_OperateurLogique_OU = "OU";
    }
}
