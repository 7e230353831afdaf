namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés sous lesquelles un filtre se persiste.
    /// </summary>
    public static class ProprietesFiltreBase
    {
        public const string ISNOT = "ISNOT";
    }
}
