/*
 * Refuses a rank combined with cumulation, variation or percentage, whatever the report type,
 * unlike the pivot rank rule. Every other case is respected, with an empty Description.
 */
using MyKernel.RUI.VueModele;
using MyTranslation.FW;


namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle des rangs unique.
/// </summary>
public sealed class RegleRangUnique : RegleBase
{
    private readonly ProprieteCalculDC _proprieteCalculDc;

    internal RegleRangUnique(ProprieteCalculDC proprieteCalculDc)
    {
        _proprieteCalculDc = proprieteCalculDc;
        Verifier();
    }

    protected override void InternalVerifier()
    {
        if (_proprieteCalculDc.IsRang)
        {
            // Any one of the three other calculations is enough to make the rule fail.
            if (_proprieteCalculDc.IsCumul || _proprieteCalculDc.IsVariationDifference || _proprieteCalculDc.IsPourcentage)
            {
                IsRespected = false;
                Description = Traduction.rs_RangPasAssocieAutreCalcul;
                return;
            }
        }

        IsRespected = true;
        Description = string.Empty;
    }
}
