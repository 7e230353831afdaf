/*
 * WCF service contract with one operation, Ping, that returns an error-carrying result.
 */
using MyException.FW.Classe;
using System.ServiceModel;

namespace MyKernel.BI.Service.Interface
{
    [ServiceContract]
    public interface IServicePing
    {
        [OperationContract(Name = "Ping")]
        RetourAvecErreur Ping();
    }
}
