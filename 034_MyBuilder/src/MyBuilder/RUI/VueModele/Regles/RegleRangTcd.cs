/*
 * Checks a rank calculation in a pivot-table report. The field must be untransformed, and the rank
 * cannot be combined with percentage, cumulation or variation. A row or column rank is refused
 * when the report has more than one row or column field. The field counts are read once at
 * construction.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle de vérification des rangs TCD.
/// </summary>
public sealed class RegleRangTcd : RegleBase
{
    private readonly ProprieteCalculDC _proprieteCalculDc;
    private readonly ReportExecutableBase _reportExecutableBase;

    private readonly int _nbChampLignes;
    private readonly int _nbChampColonnes;

    internal RegleRangTcd(ProprieteCalculDC proprieteCalculDc, ReportExecutableBase reportExecutableBase)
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
        if (_reportExecutableBase.ProprieteGenerale.IsTcd && _proprieteCalculDc.IsRang)
        {
            if (_proprieteCalculDc.GetChampReportVm().IsTransformed == false)
            {
                // Example: a rank with cumulation also on gives false here and leads to the "one
                // calculation type" message.
                IsRespected = _proprieteCalculDc.IsPourcentage == false && _proprieteCalculDc.IsCumul == false && _proprieteCalculDc.IsVariationDifference == false;
                if (IsRespected)
                {
                    // With two row fields, a row rank fails and the early return skips the column
                    // test.
                    if (_proprieteCalculDc.IsRangLigne && _nbChampLignes > 1)
                    {
                        IsRespected = false;
                        Description = Traduction.rs_RegleRangTcdCalculDifferentSiPlusieursDa;
                        return;
                    }

                    if (_proprieteCalculDc.IsRangColonne && _nbChampColonnes > 1)
                    {
                        IsRespected = false;
                        Description = Traduction.rs_RegleRangTcdCalculDifferentSiPlusieursDa;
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
                // A transformed field can never be ranked in a pivot table.
                IsRespected = false;
                Description = Traduction.rs_RegleRangTcdPasRangSurChampCalculed;
            }
        }
    }
}
