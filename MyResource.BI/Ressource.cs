namespace MyResource.BI
{
    /// <summary>
    /// Textes des fichiers CSV d'administration (écrits d'après leurs appelants, 027) : chaque libellé de colonne est
    /// son propre nom ; les valeurs booléennes sont celles que bool.Parse lit à l'import ; les valeurs d'une cellule
    /// multiple sont séparées par le point-virgule que l'import découpe.
    /// </summary>
    public static class Ressource
    {
        public static string Login => nameof(Login);
        public static string Email => nameof(Email);
        public static string Nom => nameof(Nom);
        public static string Prenom => nameof(Prenom);
        public static string MotDePasse => nameof(MotDePasse);
        public static string Groupe => nameof(Groupe);
        public static string NomGroupe => nameof(NomGroupe);
        public static string IsAD => nameof(IsAD);
        public static string IsActif => nameof(IsActif);
        public static string IsCreationProjet => nameof(IsCreationProjet);
        public static string Standard => nameof(Standard);
        public static string Premium => nameof(Premium);
        public static string Developpeur => nameof(Developpeur);
        public static string NormalAD => nameof(NormalAD);
        public static string StandardAD => nameof(StandardAD);
        public static string PremiumAD => nameof(PremiumAD);
        public static string ValeurTrue => bool.TrueString;
        public static string ValeurFalse => bool.FalseString;
        public static string DelimiteurValeur => "\"";
        public static string SeparateurValeur => ";";
    }
}
