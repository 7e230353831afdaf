using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe
{
    public partial class GestionUtilisateurs
    {
        /// <summary>
        /// Ends the load of users read partially: their ETL rights on the project's data and their distribution rights on
        /// its messenger, as the server's project ends a reload.
        /// </summary>
        public void FinirChargementComplet(IGenerateurIdentifiant<IProgrammable> projetData, IGenerateurIdentifiant<IProgrammable> projetMessenger)
        {
            FinirChargementAutorisationsEtl(projetData);
            FinirChargementAutorisationsDiffusions(projetMessenger);
        }
    }
}
