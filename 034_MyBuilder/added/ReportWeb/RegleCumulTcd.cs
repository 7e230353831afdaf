using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle de vérification des cumuls TCD.
/// </summary>
public sealed class RegleCumulTcd : RegleBase
{
    private readonly ProprieteCalculDC _proprieteCalculDc;
    private readonly ReportExecutableBase _reportExecutableBase;
    private readonly int _nbChampLignes;
    private readonly int _nbChampColonnes;

    /// <summary>
    /// The row and column field counts are captured once here, as the other pivot calculation rules do.
    /// </summary>
    internal RegleCumulTcd(ProprieteCalculDC proprieteCalculDc, ReportExecutableBase reportExecutableBase)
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
        if (_reportExecutableBase.ProprieteGenerale.IsTcd && _proprieteCalculDc.IsCumul)
        {
            if (_proprieteCalculDc.GetChampReportVm().IsTransformed == false)
            {
                // In a pivot table, a running total cannot be combined with a percentage, a rank or
                // a variation.
                IsRespected = _proprieteCalculDc.IsPourcentage == false && _proprieteCalculDc.IsRang == false && _proprieteCalculDc.IsVariationDifference == false;
                if (IsRespected)
                {
                    // A running total along the rows is refused with more than one row field, and
                    // along the columns with more than one column field.
                    if ((_proprieteCalculDc.IsCumulLigne && _nbChampLignes > 1) || (_proprieteCalculDc.IsCumulColonne && _nbChampColonnes > 1))
                    {
                        IsRespected = false;
                        Description = Traduction.rs_RegleCumulTcdCumulDifferentSiPlusieursDa;
                    }
                }
                else
                {
                    Description = Traduction.rs_EnTCDUnTypeDeCalcul;
                }
            }
            else
            {
                // A running total on a transformed field is always refused in a pivot table.
                IsRespected = false;
                Description = Traduction.rs_RegleCumulTcdPasRangSurChampCalculed;
            }
        }
    }
}
