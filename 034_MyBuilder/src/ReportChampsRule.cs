/*
 * Validates every field the report returns as used, records each failure as an error prefixed with
 * the field's name, and marks the rule broken with a translated summary when at least one error is
 * found.
 */
using MyException.FW.Classe;
using MyKernel.RUI.VueModele;
using MyBuilder.RUI.VueModele;
using MyTranslation.FW;
using System.Linq;

internal sealed class ReportChampsRule : RegleBase
{
    private readonly ReportVM _report;
    internal ReportChampsRule(ReportVM report)
    {
        _report = report;
    }

    protected override void InternalVerifier()
    {
        var retour = new RetourAvecListErreur();
        foreach (var item in _report.GetChampsUtilised())
        {
            var check = item.IsValide();
            if(!check.IsOperationReussie)
                retour.Erreurs.Add(new RetourAvecErreur(false, item.Nom + " : " + check.MessageErreur));
        }
        // Reset first so that a failure from an earlier check does not persist once the fields are
        // valid.
        IsRespected = true;
        Description = string.Empty;
        if (retour.Erreurs.Any())
        {
            IsRespected = false;
            Description = string.Format(Traduction.rs_DesChampsReportSontEnErreurX, retour.MessageErreur);
        }
    }
}
