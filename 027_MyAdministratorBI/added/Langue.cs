namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// Libellés des colonnes du CSV des utilisateurs d'un projet (StructureUtilisateurProjet) :
    /// chaque libellé est son propre nom, comme ceux de MyResource.BI.Ressource.
    /// </summary>
    internal static class Langue
    {
        public static string NomUtilisateur => nameof(NomUtilisateur);
        public static string Nom => nameof(Nom);
        public static string Email => nameof(Email);
        public static string Actif => nameof(Actif);
    }
}
