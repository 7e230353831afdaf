/*
 * Checks a percentage calculation in a pivot-table report. The field must be untransformed, and
 * the percentage cannot be combined with rank, cumulation or variation. A row or column percentage
 * is refused when the report has more than one row or column field. The field counts are read once
 * in the constructor, so this rule does not see later changes to the report's fields.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle de vérification des pourcentage TCD.
/// </summary>
public sealed class ReglePourcentageTcd : RegleBase
{
    private readonly ProprieteCalculDC _proprieteCalculDc;
    private readonly ReportExecutableBase _reportExecutableBase;
    private readonly int _nbChampLignes;
    private readonly int _nbChampColonnes;

    internal ReglePourcentageTcd(ProprieteCalculDC proprieteCalculDc, ReportExecutableBase reportExecutableBase)
    {
        _proprieteCalculDc = proprieteCalculDc;
        _reportExecutableBase = reportExecutableBase;
        _nbChampLignes = reportExecutableBase.ChampLignes.Count;
        _nbChampColonnes = reportExecutableBase.ChampColonnes.Count;
        Verifier();
    }

    protected override void InternalVerifier()
    {
        IsRespected = true;
        if (_reportExecutableBase.ProprieteGenerale.IsTcd && _proprieteCalculDc.IsPourcentage)
        {
            if (_proprieteCalculDc.GetChampReportVm().IsTransformed == false)
            {
                // IsPourcentage is already known to be true here, so this is true only when rank,
                // cumulation and variation are all off.
                IsRespected = _proprieteCalculDc.IsRang == false && _proprieteCalculDc.IsPourcentage && _proprieteCalculDc.IsCumul == false && _proprieteCalculDc.IsVariationDifference == false;
                if (IsRespected)
                {
                    // With two row fields, a row percentage fails and the early return skips the
                    // column test.
                    if (_proprieteCalculDc.IsPourcentageLigne && _nbChampLignes > 1)
                    {
                        IsRespected = false;
                        Description = Traduction.rs_TCDPourcentageCalculDifferent;
                        return;
                    }

                    if (_proprieteCalculDc.IsPourcentageColonne && _nbChampColonnes > 1)
                    {
                        IsRespected = false;
                        Description = Traduction.rs_TCDPourcentageCalculDifferent;
                        return;
                    }
                }
                else
                {
                    Description = Traduction.rs_EnTCDUnTypeDeCalcul;
                    return;
                }
            }
            else
            {
                // A transformed field can never carry a percentage in a pivot table.
                IsRespected = false;
                Description = Traduction.rs_TCDChampCalculePourcentageInterdit;
            }
        }
    }
}
