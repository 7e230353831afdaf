namespace MyInterface.Ressource
{
    /// <summary>
    /// Noms et clés de persistance des groupes d'utilisateurs.
    /// </summary>
    internal static class MyKernel_BI_Resume_Securite_Groupe
    {
        internal const string Cle = "UserGroup";
        internal const string Nom = "Name";
        internal const string InfoExtension = "InfoExtension";
        internal const string Enfants = "Children";
        internal const string NomAdmin = "Admin";
        internal const string NomGroupeParDefaut = "Base";
        internal const string PrefixeIdentifiantUtilisateurGroupe = "G";
    }
}
