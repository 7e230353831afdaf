using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Warning on a total of a pivot table: a total grouped on a field, or computed on the source, is not how a
/// pivot table totals its values. Outside a pivot table it always holds.
/// </summary>
public sealed class RegleAvertissementTotauxTcd : RegleBase
{
    private readonly TotalVM _totalVM;
    private readonly bool _isTcd;

    internal RegleAvertissementTotauxTcd(TotalVM totalVM, bool bTotalTcd)
    {
        _totalVM = totalVM;
        _isTcd = bTotalTcd;
        Verifier();
    }

    protected override void InternalVerifier()
    {
        IsRespected = true;
        Description = string.Empty;
        if (!_isTcd)
            return;

        if (_totalVM.RegroupementSur?.Valeur != null)
        {
            IsRespected = false;
            Description = Traduction.rs_TotalRegroupementEnTCD;
        }
        else if (_totalVM.BaseSurSource)
        {
            IsRespected = false;
            Description = Traduction.rs_TotalSourceEnTCD;
        }
    }
}
