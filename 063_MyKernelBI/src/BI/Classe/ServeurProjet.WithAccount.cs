namespace MyKernel.BI.BI.Classe
{
    public partial class ServeurProjet
    {
        /// <summary>A server of projects reached with the given account.</summary>
        public ServeurProjet(ConfigurationServeur configurationServeur, InfoCompte compte) : this(configurationServeur)
        {
            Compte = compte;
        }
    }
}
