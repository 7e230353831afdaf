namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des réglages d'un compte.
    /// </summary>
    public static class EWLABDTAttributCompte
    {
        public const string CompteGroupe = "CompteGroupe";
        public const string ID = "ID";
        public const string NOM = "NOM";
    }
}
