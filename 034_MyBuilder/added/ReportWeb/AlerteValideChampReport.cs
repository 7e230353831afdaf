using System.Globalization;
using GalroVik.FW.Helper;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Rule on a field's alerts: on a numeric field, each value that an alert compares with is a number in the user's
/// format or a formula or zone reference starting with "=".
/// </summary>
internal sealed class AlerteValideChampReport : RegleBase
{
    private readonly ChampReport _champ;

    public AlerteValideChampReport(ChampReport champ)
    {
        _champ = champ;
    }

    protected override void InternalVerifier()
    {
        IsRespected = true;
        Description = string.Empty;
        if (!_champ.TypeAvecAgregation.IsNumerique())
            return;

        for (int i = 0; i < _champ.Alertes.Count; i++)
        {
            Alerte alerte = _champ.Alertes[i];
            if (!IsValeurValide(alerte.Detail1) || !IsValeurValide(alerte.Detail2))
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_ValeurNAlerteNonValide, i + 1);
                return;
            }
        }
    }

    private static bool IsValeurValide(string valeur)
    {
        return string.IsNullOrEmpty(valeur) || valeur.StartsWith("=") || ConverterHelper.ToDecimal(valeur, NumberFormatInfo.CurrentInfo).IsOperationReussie;
    }
}
