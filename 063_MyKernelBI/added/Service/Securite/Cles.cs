namespace MyKernel.BI.Securite.Classe
{
    /// <summary>
    /// Clés de persistance (les mêmes que celles des attributs ProprieteAutomatized des classes).
    /// </summary>
    internal static class Cles
    {
        internal static class Securite
        {
            internal static class Utilisateur
            {
                internal const string CleClasse = "User";
                internal const string Login = "Name";
                internal const string Nom = "LastName";
                internal const string Prenom = "FirstName";
                internal const string Email = "Email";
                internal const string IdentifiantUtilisateurLicence = "IdUserLicence";
                internal const string IsActif = "IsActive";
            }
        }

        internal static class Identity
        {
            internal static class Valeurs
            {
                internal const string Login = "Login";
            }
        }
    }
}
