namespace MyKernel.BI
{
    /// <summary>
    /// Les chaînes et symboles que le noyau assemble dans ses textes (formules, chemins, messages).
    /// </summary>
    public static class Chaine
    {
        public const string AccoladeFermante = "}";
        public const string Arobase = "@";
        public const string Commentaire = "//";
        public const string DEFAUT_CHEMIN_RELATIF = "\\";
        public const string Debut = " (";
        public const string DeuxPoint = ":";
        public const string Fin = ")";
        public const string IDENTIFIEUR_DW = "DW";
        public const string InterrogationPoint = "?";
        public const string ParentheseFermante = ")";
        public const string ParentheseFermanteRetourLigne = "\n)";
        public const string ParentheseOuvrante = "(";
        public const string SimpleEtoile = "*";
        public const string TmpDebut = "{TMP";
        public const string Virgule = ",";
        public const string VirgureEspace = ", ";
    }
}
