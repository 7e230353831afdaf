/*
 * Checks the position of a pivot-table total, and only for rows. When a total position is
 * possible, the total may not sit at the head; otherwise it may not sit on the left. The
 * constructor does not run a check itself.
 */
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using MyBuilder.Engine.MyEnum;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle de vérification des position des totaux du TCD.
/// </summary>
public sealed class ReglePositionTotauxTcd:RegleBase
{
    private readonly ProprieteSousTotalVM _proprieteSousTotalVM;
    private readonly bool _isLigne;
    private readonly bool _isPositionTotalPossible;
    #region constructeur
    internal ReglePositionTotauxTcd(ProprieteSousTotalVM proprieteSousTotalVM, bool isLigne, bool isPositionTotalPossible)
    {
        _proprieteSousTotalVM = proprieteSousTotalVM;
        _isLigne = isLigne;
        _isPositionTotalPossible = isPositionTotalPossible;
    }
    #endregion constructeur

    protected override void InternalVerifier()
    {
        // Only row settings are checked; the column case assigns neither IsRespected nor
        // Description.
        if (_isLigne)
        {
            if (_isPositionTotalPossible)
            {
                // A head position fails here, while any other position, including the left,
                // passes.
                IsRespected = _proprieteSousTotalVM.PositionTotal != EnumPositionElement.Tete;
                if (IsRespected == false)
                {
                    Description = Traduction.rs_EnTCDTotalPasEnHaut;
                    return;
                }
            }
            else
            {
                // Without a possible total position, the total may not be on the left.
                IsRespected = _proprieteSousTotalVM.PositionTotal != EnumPositionElement.Gauche;
                if (IsRespected == false)
                {
                    Description = Traduction.rs_EnTCDTotalPasAGauche;
                    return;
                }
            }
        }
    }
}
