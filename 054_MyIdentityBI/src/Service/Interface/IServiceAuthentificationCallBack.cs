/*
 * Declares three WCF operations under fixed wire names; only the is-alive check is two-way, so the
 * caller waits for its completion.
 */
using MyException.FW.Classe;
using System.ServiceModel;

namespace MyIdentity.BI.Service.Interface
{
    public interface IServiceAuthentificationCallBack
    {
        /// <summary>
        /// Name sets the wire operation name, so the C# method can be renamed without breaking
        /// peers.
        /// </summary>
        [OperationContract(Name = "IsAliveCallback",  IsOneWay = false)]
        void CallBack_IsAlive();

        [OperationContract(Name = "DisconnectUserCallback", IsOneWay = true)]
        void CallBack_DeconnecterUtilisateur();

        [OperationContract(Name = "OnFaulted", IsOneWay = true)]
        void OnFaulted();
    }
}
