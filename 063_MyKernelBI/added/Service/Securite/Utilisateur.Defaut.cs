namespace MyKernel.BI.Securite.Classe
{
    public sealed partial class Utilisateur
    {
        /// <summary>
        /// Vrai pour l'utilisateur administrateur, présent dans tout projet.
        /// </summary>
        public bool IsDefaut => IsUtilisateurAdmin;
    }
}
