/*
 * Records two sets of waterfall colours when it is constructed: the theme's current total, loss
 * and gain colours, and the three colours edited in the model. Do writes the edited colours
 * through changerCouleurWaterfall, and Undo writes back the theme's earlier ones. The entry counts
 * as useful only if the model reported changes when it was created.
 */
using VelmeRex.BI.Classe.Theme;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed partial class WaterfallColorsUndoRedo(
    WaterfallColorsVM model,
    ThemeWaterfall themeWaterfall) : UndoRedoBase
{
    private readonly ThemeWaterfall m_themeWaterfall = themeWaterfall;
    private readonly CouleurNuancier m_waterfallTotalBackup = themeWaterfall.CouleurTotal;
    private readonly CouleurNuancier m_waterfallPertesBackup = themeWaterfall.CouleurBaisse;
    private readonly CouleurNuancier m_waterfallGainsBackup = themeWaterfall.CouleurHausse;

    /// <summary>
    /// The model list is ordered total, gains, losses: index 0 is total, 1 is gains and 2 is
    /// losses.
    /// </summary>
    private readonly CouleurNuancier m_waterfallCouleurTotalBackup =
        model.CouleursWaterfall[0].ObjetBinded;
    /// <summary>
    /// Losses come from index 2, not 1, to match the argument order total, losses, gains.
    /// </summary>
    private readonly CouleurNuancier m_waterfallCouleurPertesBackup =
        model.CouleursWaterfall[2].ObjetBinded;
    private readonly CouleurNuancier m_waterfallCouleurGainsBackup =
        model.CouleursWaterfall[1].ObjetBinded;
    /// <summary>
    /// Captured once at construction; later changes to IsCouleursModified do not affect
    /// InternalIsUtile.
    /// </summary>
    private readonly bool m_modified = model.IsCouleursModified;

    protected override void InternalDo() =>
        changerCouleurWaterfall(
            m_waterfallCouleurTotalBackup, m_waterfallCouleurPertesBackup, m_waterfallCouleurGainsBackup);

    protected override void InternalUnDo() =>
        changerCouleurWaterfall(m_waterfallTotalBackup, m_waterfallPertesBackup, m_waterfallGainsBackup);

    protected override bool InternalIsUtile() => m_modified;

    public override string GetLibelle() => 
        Traduction.rs_ModificationCouleursGraphique;
}
