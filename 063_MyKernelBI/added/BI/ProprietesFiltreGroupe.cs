namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés sous lesquelles un groupe de filtres se persiste.
    /// </summary>
    public static class ProprietesFiltreGroupe
    {
        public const string CLE = "CLE";
        public const string ID = "ID";
        public const string OPERATEURLOGIQUE = "OPERATEURLOGIQUE";
        public const string PARENT = "PARENT";
    }
}
