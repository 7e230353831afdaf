/*
 * Undo step that refreshes the properties of a multi-field view model in one direction only. The
 * isDo flag picks the direction. With true, InternalDo calls InitialiserProprietes and
 * InternalUnDo does nothing; with false, it is the reverse. The step always reports itself as
 * useful and has an empty label.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;

internal sealed partial class ProprieteMultiChampsUndo : UndoRedoBase
{
    private readonly ProprieteMultiChampsVM _proprieteMultiChampsVM;

    private readonly bool _isModifierConstantes;

    private readonly bool _isModifierIsAgregationAutomatique;

    private readonly bool _isModifierAppliquerModificationAutoColonnes;

    private readonly bool _isModifierAppliquerModificationAutoTypeDonnee;

    private readonly bool _isModifierAppliquerModificationAutoFiltreRestreindre;

    private readonly bool _isModifierAppliquerModificationAutoFiltreAjouter;

    private readonly ConstructionModeleVM _constructionModeleVM;

    /// <summary>
    /// Chooses whether the refresh happens when the step is done (true) or when it is undone
    /// (false).
    /// </summary>
    private readonly bool _isDo;

    /// <summary>
    /// Only stores the view model, the modification flags and the construction model. No work
    /// happens until the step is done or undone.
    /// </summary>
    public ProprieteMultiChampsUndo(ProprieteMultiChampsVM proprieteMultiChampsVM, bool isModifierConstantes, bool isModifierIsAgregationAutomatique, bool isModifierAppliquerModificationAutoColonnes, bool isModifierAppliquerModificationAutoTypeDonnee, bool isModifierAppliquerModificationAutoFiltreRestreindre, bool isModifierAppliquerModificationAutoFiltreAjouter, ConstructionModeleVM constructionModeleVM, bool isDo)
    {
        _proprieteMultiChampsVM = proprieteMultiChampsVM;
        _isModifierConstantes = isModifierConstantes;
        _isModifierIsAgregationAutomatique = isModifierIsAgregationAutomatique;
        _isModifierAppliquerModificationAutoColonnes = isModifierAppliquerModificationAutoColonnes;
        _isModifierAppliquerModificationAutoTypeDonnee = isModifierAppliquerModificationAutoTypeDonnee;
        _isModifierAppliquerModificationAutoFiltreRestreindre = isModifierAppliquerModificationAutoFiltreRestreindre;
        _isModifierAppliquerModificationAutoFiltreAjouter = isModifierAppliquerModificationAutoFiltreAjouter;
        _constructionModeleVM = constructionModeleVM;
        _isDo = isDo;
    }

    protected override void InternalDo()
    {
        if (_isDo)
        {
            _proprieteMultiChampsVM.InitialiserProprietes();
        }
    }

    protected override void InternalUnDo()
    {
        if (!_isDo)
        {
            _proprieteMultiChampsVM.InitialiserProprietes();
        }
    }

    protected override bool InternalIsUtile()
    {
        // Returning true unconditionally keeps the step even though it records no value change of
        // its own.
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
