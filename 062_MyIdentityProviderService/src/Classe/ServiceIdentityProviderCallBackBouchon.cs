/*
 * Implements the identity-provider callback interface with empty bodies. Every notification about
 * a fault, or about a cache load starting, progressing, finishing or failing, is received and
 * discarded. It fits wherever a callback object is required but no reaction is wanted.
 */
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;

namespace MyIdentityProvider.Service.Classe;

public sealed class ServiceIdentityProviderCallBackBouchon : IServiceIdentityProviderCallBack
{
    public void OnFaulted(string identityProviderNom)
    {
    }

    public void CallBack_Chargement_Debut(string identityProviderNom, IConfigurationIdentityProvider configurationIdentityProvider)
    {
    }

    public void CallBack_Chargement_EnCours(string identityProviderNom, IConfigurationIdentityProvider configurationIdentityProvider, EnumProgressionChargementCacheIdP progression)
    {
    }

    /// <summary>
    /// The load summary passed here is ignored, and nothing is stored or forwarded.
    /// </summary>
    public void CallBack_Chargement_Termine(string identityProviderNom, IConfigurationIdentityProvider configurationIdentityProvider, InfoChargementCacheIdentityProvider infoChargementCacheIdP)
    {
    }

    public void CallBack_Chargement_EnErreur(string identityProviderNom, IConfigurationIdentityProvider configurationIdentityProvider, string message)
    {
    }
}
