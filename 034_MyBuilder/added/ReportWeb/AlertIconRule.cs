using System.Globalization;
using GalroVik.FW.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Rule on one threshold of an icon-set alert, named by its property (ValeurIcone1 to ValeurIcone4): unless the
/// thresholds are automatic, the value must be given, as a number in the user's format or as a formula or zone
/// reference starting with "=", the forms the alert converts for the spreadsheet.
/// </summary>
internal sealed class AlertIconRule : RegleBase
{
    private readonly AdvancedAlerteVM _alerteVM;
    private readonly string _nomPropriete;

    internal AlertIconRule(AdvancedAlerteVM alerteVM, string nomPropriete)
    {
        _alerteVM = alerteVM;
        _nomPropriete = nomPropriete;
    }

    protected override void InternalVerifier()
    {
        IsRespected = true;
        Description = string.Empty;
        if (_alerteVM.IsFormatAutomatique)
            return;

        var valeur = typeof(AdvancedAlerteVM).GetProperty(_nomPropriete)?.GetValue(_alerteVM) as string;
        if (string.IsNullOrWhiteSpace(valeur))
        {
            IsRespected = false;
            Description = Traduction.rs_ValeurAlerteDoitEtreRenseignee;
        }
        else if (!valeur.StartsWith("=") && !ConverterHelper.ToDecimal(valeur, NumberFormatInfo.CurrentInfo).IsOperationReussie)
        {
            IsRespected = false;
            Description = Traduction.rs_ValeurAlerteNonValide;
        }
    }
}
