namespace MyKernel.BI.MyManager.Classe
{
    using System.Linq;
    using MyException.FW.Classe;
    using MyKernel.BI.BI.Classe;

    public partial class ManagerProjetClient
    {
        /// <summary>
        /// Reads this workstation's project servers from the configuration and gives the project to
        /// open: the only source when there is one, none when the user must choose.
        /// </summary>
        public RetourAvecErreur<SourceBase> InitialiserDatabase()
        {
            var retour = this.ChargerServeurs();
            if (!retour.IsOperationReussie)
            {
                return retour.ToRetour<SourceBase>();
            }
            var sources = this.GetSources().Take(2).ToList();
            return new RetourAvecErreur<SourceBase>(sources.Count == 1 ? sources[0] : null);
        }
    }
}
