using MyBuilder.Engine.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle de vérification des cumuls.
/// </summary>
public sealed class RegleCumul : RegleBase
{
    private readonly ProprieteCalculDC _proprieteCalculDc;

    internal RegleCumul(ProprieteCalculDC proprieteCalculDc)
    {
        _proprieteCalculDc = proprieteCalculDc;
        Verifier();
    }

    protected override void InternalVerifier()
    {
        IsRespected = true;
        // Skipped when the pivot running-total rule already failed, so only one message is shown.
        if (_proprieteCalculDc.IsCumul && _proprieteCalculDc.RegleCumulTcd.IsRespected)
        {
            // Without a row or column running total, only NbreValeur is accepted.
            if (_proprieteCalculDc.GetChampReportVm().Fonction != EnumFonction.NbreValeur &&
                _proprieteCalculDc.IsCumulColonne == false && _proprieteCalculDc.IsCumulLigne == false)
            {
                IsRespected = false;
            }
        }
        Description = IsRespected ? string.Empty : Traduction.rs_ErreurCumul;
    }
}
