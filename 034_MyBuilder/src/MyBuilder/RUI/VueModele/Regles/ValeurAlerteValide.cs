/*
 * Requires an alert to have a non-blank value, unless its Excel zone is visible. The assistant
 * button is hidden and has no label. When the assistant is invoked, it puts the value into edit
 * mode.
 */
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele.Regles
{
  public sealed class ValeurAlerteValide : RegleAvecAssistantBase
  {
    private readonly AlerteVM _AlerteVm;

    internal ValeurAlerteValide(AlerteVM alerteVm)
    {
      _AlerteVm = alerteVm;
      // The rule starts as respected, so it has a defined state before Verifier runs.
      IsRespected = true;
      Verifier();
    }

    protected override string LibelleAssistant => null;
    protected override bool IsAfficherAssistant => false;
    protected override void Assister() => _AlerteVm.IsValeurEnEdition = true;

    protected override void InternalVerifier()
    {
      IsRespected = _AlerteVm.IsZoneExcelVisible || !string.IsNullOrWhiteSpace(_AlerteVm.Valeur);
    }
  }
}
