/*
 * Implements the identity-provider callback interface by forwarding each notification, with its
 * arguments unchanged, to the static ControleurIdentityProvider method of the same name. The
 * controller passes a new instance to the factory each time it builds a provider for a
 * configuration. Load start, progress, completion and error events raised by that provider
 * therefore reach the controller, which turns them into stream messages for sessions.
 */
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Server.Classe;

internal sealed class IdentityProviderCallBackRelay : IServiceIdentityProviderCallBack
{
	public void OnFaulted(System.String identifiant)
	{
		ControleurIdentityProvider.OnFaulted(identifiant);
	}

	public void CallBack_Chargement_Debut(System.String identifiant, IConfigurationIdentityProvider configurationIdentityProvider)
	{
		ControleurIdentityProvider.CallBack_Chargement_Debut(identifiant, configurationIdentityProvider);
	}

	public void CallBack_Chargement_EnCours(System.String identifiant, IConfigurationIdentityProvider configurationIdentityProvider, EnumProgressionChargementCacheIdP progression)
	{
		ControleurIdentityProvider.CallBack_Chargement_EnCours(identifiant, configurationIdentityProvider, progression);
	}

	/// <summary>
	/// Completion carries the load information, which the controller converts to proto for each
	/// session that has a stream attached.
	/// </summary>
	public void CallBack_Chargement_Termine(System.String identifiant, IConfigurationIdentityProvider configurationIdentityProvider, InfoChargementCacheIdentityProvider infoChargementCacheIdP)
	{
		ControleurIdentityProvider.CallBack_Chargement_Termine(identifiant, configurationIdentityProvider, infoChargementCacheIdP);
	}

	public void CallBack_Chargement_EnErreur(System.String identifiant, IConfigurationIdentityProvider configurationIdentityProvider, System.String message)
	{
		ControleurIdentityProvider.CallBack_Chargement_EnErreur(identifiant, configurationIdentityProvider, message);
	}

}
