using System.Threading.Tasks;
using MyException.FW.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.RUI.VueModele.MyEnum;

internal sealed partial class AjoutServeurVM
{
	/// <summary>
	/// Shows the authentication step.
	/// </summary>
	private void AllerEtapeAuthentification()
	{
		TexteErreur = string.Empty;
		Etape = EnumEtapeAjoutServeur.EtapeAuthentification;
	}

	/// <summary>
	/// Back from the authentication step to the login step; from the login step, the back button
	/// cancels and the view model's closing hook runs.
	/// </summary>
	private void EtapePrecedente()
	{
		TexteErreur = string.Empty;
		if (Etape == EnumEtapeAjoutServeur.EtapeAuthentification)
		{
			Etape = EnumEtapeAjoutServeur.EtapeLogin;
		}
		else
		{
			OnFermer();
		}
	}

	/// <summary>
	/// The sign-in to a known project: the server has checked its rights and session while
	/// authenticating, so the result stands as it is, with its warnings.
	/// </summary>
	protected override Task<RetourAvecErreurEtWarning> InnerVerifierAuthentification(ServiceAuthentificationClient serviceAuthentification, RetourAuthentificationClient resultat)
	{
		return Task.FromResult(new RetourAvecErreurEtWarning(resultat));
	}
}
