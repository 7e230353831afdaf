/*
 * Distribution client: initializes against a main server given as a binary group, tests a return
 * connection with the same server data, and reads availability.
 */
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using System.ServiceModel;
using MyException.FW.Classe;

namespace MyKernel.BI.Service.Interface
{
    public interface IServiceRepartitionSimple
    {
        RetourAvecErreur Initialiser(GroupePersistantBinaire serveurPrincipal);

        RetourAvecErreur TesterConnexionRetour(GroupePersistantBinaire serveurPrincipal);

        RetourAvecErreur<Disponibilite> GetDisponibilite();
    }
}
