namespace MyKernel.BI.BI.Classe
{
    public partial class SourceProjetClient
    {
        /// <summary>
        /// Vrai pour un projet servi par un serveur MySystem : une source client l'est dès qu'elle est un projet.
        /// </summary>
        public bool IsSourceMySystem => IsSourceProjet();

        /// <summary>Le serveur de projets de la source.</summary>
        public override MyKernel.BI.BI.Interface.INom Connexion => Serveur;
    }
}
