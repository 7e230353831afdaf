/*
 * Validates the rank settings of a calculation property, but only when the pivot rank rule on the
 * same property is respected. A rank must be by row or by column unless the field's function is
 * NbreValeur. On failure Description holds the rank error message; otherwise it is empty.
 */
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using MyBuilder.Engine.MyEnum;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle de vérification des rangs.
/// </summary>
public sealed class RegleRang : RegleBase
{
    private readonly ProprieteCalculDC _proprieteCalculDc;

    internal RegleRang(ProprieteCalculDC proprieteCalculDc)
    {
        _proprieteCalculDc = proprieteCalculDc;
        Verifier();
    }

    protected override void InternalVerifier()
    {
        IsRespected = true;
        if (_proprieteCalculDc.IsRang && _proprieteCalculDc.RegleRangTcd.IsRespected)
        {
            if (_proprieteCalculDc.GetChampReportVm().Fonction != EnumFonction.NbreValeur &&
                _proprieteCalculDc.IsRangColonne == false && _proprieteCalculDc.IsRangLigne == false)
            {
                IsRespected = false;
            }
        }

        Description = IsRespected ? string.Empty : Traduction.rs_ErreurRang;
    }
}
