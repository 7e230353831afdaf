/*
 * Loads a preference group by file name and key, saves one by file name, and reports errors
 * through returned results.
 */
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.PersistanceConfiguration.Interface
{
    public interface IPersistanceConfigurationPreference
    {
        RetourAvecErreur<GroupePersistantDico> ChargerPreference(string nomFichierPreference, string clePersistance);

        RetourAvecErreur EnregistrerPreference(GroupePersistantDico groupe, string nomFichierPreference);
    }
}
