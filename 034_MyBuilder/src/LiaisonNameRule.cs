using System.Linq;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Validation rule for a link name. It fails if the name contains another link's name or if the
/// name is empty, and passes otherwise.
/// </summary>
internal sealed class LiaisonNameRule : RegleBase
{
	private readonly FenetreLiaisonDC _m;

	internal LiaisonNameRule(FenetreLiaisonDC m)
	{
		_m = m;
	}

	protected override void InternalVerifier()
	{
		// The test is substring containment, not equality. If another link is named "A", the name
		// "AB" fails. A null name is treated as empty, and this check runs before the empty-name
		// check.
		if (_m.GetMultiReport().Liaisons.Sauf(_m.GetLiaison()).Select(z => z.Nom).ToList().Any((_m.NomLiaison ?? string.Empty).Contains))
		{
			IsRespected   = false;
			Description = Traduction.rs_ChaqueLiaisonDoitAvoirNomUnique;
			return;
		}
		if (string.IsNullOrEmpty(_m.NomLiaison))
		{
			IsRespected    = false;
			Description = Traduction.rs_LaLiaisonDoitAvoirNom;
			return;
		}
		IsRespected    = true;
		Description = string.Empty;
	}
}
