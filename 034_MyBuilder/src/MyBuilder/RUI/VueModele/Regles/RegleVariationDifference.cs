/*
 * Checks that a variation/difference calculation has its reference fields set. It runs only when
 * the pivot-table rule for the same calculation is respected. When that rule fails, this one stays
 * respected, so only one rule reports. Every failure uses a single generic message.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyBuilder.Engine.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles
{
  public sealed class RegleVariationDifference : RegleBase
  {
    private readonly ProprieteCalculDC _ProprieteCalculVm;

    internal RegleVariationDifference(ProprieteCalculDC proprieteCalculVm)
    {
      _ProprieteCalculVm = proprieteCalculVm;
      Verifier();
    }

    protected override void InternalVerifier()
    {
      IsRespected = true;

      if (_ProprieteCalculVm.IsVariationDifference && _ProprieteCalculVm.RegleVariationDifferenceTcd.IsRespected)
      {
        // With neither a line nor a column direction chosen, the calculation is invalid for an
        // indicator or an ITcd field.
        if (!_ProprieteCalculVm.IsVariationDifferenceColonne && !_ProprieteCalculVm.IsVariationDifferenceLigne)
        {
          if (_ProprieteCalculVm.IsIndicateur || _ProprieteCalculVm.IsITcd)
          {
            IsRespected = false;
          }
        }
        if (_ProprieteCalculVm.IsVariationDifferenceLigne)
        {
          // A missing reference gives a null name through ?., and IsNullOrEmpty treats that as a
          // failure. The AND keeps any earlier failure.
          IsRespected = IsRespected && !string.IsNullOrEmpty(_ProprieteCalculVm.DiffVarLigne?.Nom);
        }

        if (_ProprieteCalculVm.IsVariationDifferenceColonne)
        {
          // Each selected direction must name its own reference field.
          IsRespected = IsRespected && !string.IsNullOrEmpty(_ProprieteCalculVm.DiffVarColonne?.Nom);
        }
      }
      Description = IsRespected ? string.Empty : Traduction.rs_ErreurVariationDifference;
    }
  }
}
