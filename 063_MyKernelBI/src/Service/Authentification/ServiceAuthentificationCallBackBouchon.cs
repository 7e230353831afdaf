/*
 * No-op callback: keep-alive, user-disconnect and fault notifications are ignored. WCF may invoke
 * them without going through a synchronization context.
 */
using System.ServiceModel;
namespace MyKernel.BI.Service.Authentification;

[CallbackBehavior(UseSynchronizationContext = false)]
public sealed class ServiceAuthentificationCallBackBouchon : MyIdentity.BI.Service.Interface.IServiceAuthentificationCallBack
{
    public void CallBack_IsAlive()
    {
   }

    public void CallBack_DeconnecterUtilisateur()
    {
   }

    public void OnFaulted()
    {
   }
}
