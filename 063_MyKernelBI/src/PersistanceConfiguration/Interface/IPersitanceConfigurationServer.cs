/*
 * Adds secondary-server persistence to preferences: a list-shaped persisted group, loaded by file
 * name and key and saved by file name.
 */
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.PersistanceConfiguration.Interface
{
    public interface IPersitanceConfigurationServer : IPersistanceConfigurationPreference
    {
        RetourAvecErreur<GroupePersistantList> ChargerServeursSecondaires(string serveurSecondaireFichier, string clePersistance);

        RetourAvecErreur EnregistrerServeursSecondaires(GroupePersistantList groupe, string nomFichierServeursSecondaires);
    }
}
