using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyPersistance.FW.Persistance.Interface
{
    /// <summary>
    /// Un groupe persistant reçu sous une autre forme (binaire) que l'objet charge par son dictionnaire.
    /// </summary>
    public interface IGroupePersistantIndirect
    {
        GroupePersistantDico ToGroupePersistantDico();
    }

    public static partial class EnregistrableHelper
    {
        /// <summary>Charge l'objet depuis le groupe, sans attendre : Charger sur sa forme dictionnaire.</summary>
        public static RetourAvecListErreur ChargerSynchrone(this IEnregistrable objet, IGroupePersistantIndirect groupe, EnumEnregistrerArgs args)
            => objet.Charger(groupe.ToGroupePersistantDico(), args, false);
    }
}

namespace MyPersistance.FW.Persistance.Classe
{
    public readonly partial struct GroupePersistantBinaire : Interface.IGroupePersistantIndirect
    {
    }
}
