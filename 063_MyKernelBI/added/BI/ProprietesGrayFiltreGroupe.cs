namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés d'un groupe de filtres de l'ancien format (Gray).
    /// </summary>
    public static class ProprietesGrayFiltreGroupe
    {
        public const string ID = "ID";
        public const string OPERATEURLOGIQUE = "OPERATEURLOGIQUE";
        public const string PARENT = "PARENT";
    }
}
