/*
 * Project maintenance: regenerates ids under a token, offered both blocking and as a task, each
 * returning an error-carrying boolean.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using System.ServiceModel;
using System.Threading.Tasks;
using MyException.FW.Classe;

namespace MyKernel.BI.Service.Maintenance
{
    public interface IMaintenanceProjetSimple
    {
        RetourAvecErreur<bool> RegenerateIds(Jeton jeton);
        Task<RetourAvecErreur<bool>> RegenerateIdsAsync(Jeton jeton);
    }

}
