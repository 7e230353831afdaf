/*
 * Gets a maintenance service from FabriqueMaintenanceProjet once and forwards both the blocking
 * and the task-based ID regeneration calls to it unchanged.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using System.Threading.Tasks;

namespace MyKernel.BI.Service.Maintenance
{
    /// <inheritdoc/>
    public class ServiceMaintenanceProjetClient : IMaintenanceProjetSimple
    {
        private readonly IMaintenanceProjetSimple maintenanceProjet;
        public ServiceMaintenanceProjetClient(ConfigurationServeur configuration)
        {
            // FabriqueMaintenanceProjet.Initialiser must already have run, and the wrapped
            // instance stays fixed for this object's lifetime.
            maintenanceProjet = FabriqueMaintenanceProjet.Fabriquer(configuration);
        }

        public RetourAvecErreur<bool> RegenerateIds(Jeton jeton)
        {
            return maintenanceProjet.RegenerateIds(jeton);
        }

        public Task<RetourAvecErreur<bool>> RegenerateIdsAsync(Jeton jeton)
        {
            return maintenanceProjet.RegenerateIdsAsync(jeton);
        }
    }
}
