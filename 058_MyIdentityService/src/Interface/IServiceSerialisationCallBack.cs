using MyIdentity.BI.DTO;
using MyKernel.BI.Classe;
using System.ServiceModel;

namespace MyIdentity.Service.Interface
{
    /// <summary>
    /// Callback contract pushed to connected clients. Every operation is one-way, so the service
    /// never waits for a client reply. The Name values are the wire names: changing them breaks
    /// clients, while renaming the C# methods does not.
    /// </summary>
    public interface IServiceSerialisationCallBack
    {
        /// <summary>
        /// Has no OperationContract, so it is not part of the wire contract and is only called
        /// locally.
        /// </summary>
        void OnFaulted();
        /// <summary>
        /// CallBack de connexion de la licence
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "LoginCallback")]
        void CallBack_Connexion(AuthUserDTO licence, Jeton jeton);
        /// <summary>
        /// Callback de déconnexion de la licence
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "LogoutCallback")]
        void CallBack_Deconnexion(AuthUserDTO licence, Jeton jeton);
        /// <summary>
        /// CallBack de suppression des connexions fantomes
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "GhostBustedCallback")]
        void CallBack_ConnexionFantomeSupprimed();
    }
}
