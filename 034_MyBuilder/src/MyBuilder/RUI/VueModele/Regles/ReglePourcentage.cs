/*
 * Validates the percentage settings of a calculation property, but only when the pivot percentage
 * rule on the same property is respected. A row or column percentage is required unless the
 * field's function is NbreValeur. Each selected axis needs a name, and PourcentageIndicateur
 * always needs one.
 */
using MyBuilder.Engine.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle de vérification des pourcentages.
/// </summary>
public sealed class ReglePourcentage : RegleBase
{
    #region fields

    private readonly ProprieteCalculDC _proprieteCalculDc;
    #endregion fields

    #region constructeur

    internal ReglePourcentage(ProprieteCalculDC proprieteCalculDc)
    {
        _proprieteCalculDc = proprieteCalculDc;
        Verifier();
    }

    #endregion constructeur

    protected override void InternalVerifier()
    {
        IsRespected = true;
        if (_proprieteCalculDc.IsPourcentage && _proprieteCalculDc.ReglePourcentageTcd.IsRespected)
        {
            // Turning off both row and column percentage is allowed only for a value-count field;
            // for example, a sum with both flags off fails.
            if ((!_proprieteCalculDc.IsPourcentageLigne && !_proprieteCalculDc.IsPourcentageColonne && _proprieteCalculDc.GetChampReportVm().Fonction != EnumFonction.NbreValeur))
            {
                IsRespected = false;
            }

            if (_proprieteCalculDc.IsPourcentageColonne)
            {
                IsRespected = IsRespected && !string.IsNullOrEmpty(_proprieteCalculDc.PourcentageColonne?.Nom);
            }

            if (_proprieteCalculDc.IsPourcentageLigne)
            {
                IsRespected = IsRespected && !string.IsNullOrEmpty(_proprieteCalculDc.PourcentageLigne?.Nom);
            }

            // The indicator name is required in every percentage case, whatever axis is chosen.
            IsRespected = IsRespected && !string.IsNullOrEmpty(_proprieteCalculDc.PourcentageIndicateur?.Nom);
        }

        Description = IsRespected ? string.Empty : Traduction.rs_ErreurPourcentage;
    }
}
