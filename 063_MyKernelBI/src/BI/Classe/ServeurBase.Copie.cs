namespace MyKernel.BI.BI.Classe
{
    public abstract partial class ServeurBase
    {
        /// <summary>
        /// Un serveur recréé pour être chargé ou copié (used by 027's ServeurCompte, whose constructor
        /// without configuration leans on it): ses valeurs initiales, celles de son Initialiser.
        /// </summary>
        protected ServeurBase()
        {
            Initialiser();
        }
    }
}
