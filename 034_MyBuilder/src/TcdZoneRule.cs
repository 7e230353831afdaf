/*
 * Fails when the first supplied condition holds and the second does not; both are delegates
 * evaluated at each check, so the result follows the current state.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;

internal sealed class TcdZoneRule : RegleBase
{
    private readonly Func<bool> _possede;
    private readonly Func<bool> _possedeUnReportParent;
    public TcdZoneRule(Func<bool> possede, Func<bool> possedeUnReportParent)
    {
        _possede = possede;
        _possedeUnReportParent = possedeUnReportParent;
    }

    protected override void InternalVerifier()
    {
        IsRespected = true;
        Description = string.Empty;
        // The second delegate is called only when the first one returns true.
        if (_possede() && !_possedeUnReportParent())
        {
            IsRespected = false;
            Description = Traduction.rs_UnReportAvecTCDdoitZoneTableur;
        }
    }
}
