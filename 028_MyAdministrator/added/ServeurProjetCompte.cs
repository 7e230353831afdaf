using MyKernel.BI.BI.Classe;

internal static class ServeurProjetCompte
{
    extension(ServeurProjet serveur)
    {
        /// <summary>
        /// True once the server has an account with a name.
        /// </summary>
        public bool IsCompteAffected => !string.IsNullOrEmpty(serveur.Compte.Nom);
    }
}
