/*
 * Rule that fails only when the workbook holds an Inside element and the Inside licence is not
 * authorised. The two flags are set through the setters before verification. The description
 * always names the workbook source, whether or not the rule passes.
 */
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele.Regles;

public sealed class RegleClasseurContientElementInside : RegleBase
{
    private bool _contientElementInside;
    private bool _isLicenceInsideAutorise = true;
    private readonly FichierDiffusedVM _classeurVM;

    internal RegleClasseurContientElementInside(FichierDiffusedVM classeurVM)
    {
        _classeurVM = classeurVM;
    }

    internal void SetContainsInside(bool inside)
    {
        _contientElementInside = inside;
    }

    internal void SetInsideAuthorized(bool autorise)
    {
        _isLicenceInsideAutorise = autorise;
    }

    protected override void InternalVerifier()
    {
        // Authorisation starts as true, so the rule passes until SetInsideAuthorized(false) is
        // called, whatever SetContainsInside has recorded.
        IsRespected = _isLicenceInsideAutorise || !_contientElementInside;
        Description = string.Format(Traduction.rs_LicenceInsideNonAutoriseFichierDiffuse, _classeurVM.Source);
    }
}
