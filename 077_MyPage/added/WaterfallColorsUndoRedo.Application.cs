using VelmeRex.BI.Classe.Theme;

internal sealed partial class WaterfallColorsUndoRedo
{
    /// <summary>Puts the three colours on the waterfall theme: total, losses (fall), gains (rise).</summary>
    private void changerCouleurWaterfall(CouleurNuancier total, CouleurNuancier pertes, CouleurNuancier gains)
    {
        m_themeWaterfall.CouleurTotal = total;
        m_themeWaterfall.CouleurBaisse = pertes;
        m_themeWaterfall.CouleurHausse = gains;
    }
}
