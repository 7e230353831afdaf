namespace MyKernel.BI.BI.Classe
{
    public partial class SourceProjetClient
    {
        /// <summary>
        /// Vrai pour un projet servi par un serveur MySystem : une source client l'est dès qu'elle est un projet.
        /// </summary>
        public bool IsSourceMySystem => IsSourceProjet();
    }
}
