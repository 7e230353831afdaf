using MyKernel.BI.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.Service.Persistance.Interface
{
    /// <summary>
    /// Le rappel qu'un client authentifié reçoit quand l'arborescence des modèles publiés change sur le serveur.
    /// </summary>
    public interface IAuthentificationPersistanceMySystemCallback : MyIdentity.BI.Service.Interface.IServiceAuthentificationCallBack, IServicePersistanceMySystemCallBack
    {
        void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers, Jeton jetonModificateur);
    }
}
