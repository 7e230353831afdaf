/*
 * Loads Messenger data from a binary persistent group, using the project's persistence object.
 */
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.BI.Interface
{
    public interface IProjetMessenger
    {
        void ChargerMessenger(GroupePersistantBinaire groupe, PersistanceProjetBase persistanceProjet);
    }
}
