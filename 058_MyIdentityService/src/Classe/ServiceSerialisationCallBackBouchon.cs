/*
 * Implements the login, logout and ghost-connection callback contract with empty bodies, so every
 * notification is accepted and ignored.
 */
using MyIdentity.BI.DTO;
using MyIdentity.Service.Interface;
using MyKernel.BI.Classe;
using System.ServiceModel;

namespace MyIdentity.Service.Classe
{
    /// <summary>
    /// Setting UseSynchronizationContext to false makes WCF run callbacks on its own threads rather
    /// than the context that opened the channel.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed class ServiceSerialisationCallBackBouchon : IServiceSerialisationCallBack
    {
        public ServiceSerialisationCallBackBouchon()
        { }

        public void OnFaulted()
        {
        }
        public void CallBack_Connexion(AuthUserDTO? licence, Jeton jeton)
        {

        }

        public void CallBack_Deconnexion(AuthUserDTO? licence, Jeton jeton)
        {

        }

        public void CallBack_ConnexionFantomeSupprimed()
        {

        }
    }
}
