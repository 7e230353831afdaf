using MyException.FW.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Interface;
using System.ServiceModel;

namespace MyServer.Service
{
    /// <summary>
    /// WCF contract exposed to clients; the Name values are the wire operation names, so renaming
    /// the C# methods does not break clients but changing Name does.
    /// </summary>
    public interface IProjetsServiceContract : IServicePing
    {
        /// <summary>
        /// Méthode d'initialisation du service applicatif
        /// </summary>
        [OperationContract(IsInitiating = true, Name = "Initialize")]
        RetourAvecErreur Initialiser();

        /// <summary>
        /// Obtenir la version du serveur
        /// </summary>
        [OperationContract(Name = "GetVersion")]
        string GetVersion();

        /// <summary>
        /// Valider la compatibilité de la version avec le client
        /// </summary>
        /// <param name="jeton">Jeton du client</param>
        /// <param name="nomServeur">Nom du serveur pour afficher le warning</param>
        [OperationContract(Name = "CheckVersionCompatibility")]
        RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Jeton jeton, string nomServeur);
    }
}
