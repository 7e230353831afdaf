namespace MyPage.RUI.VueModele.MyEnum;

/// <summary>
/// Defines the <see cref="EnumEtatFusion" />
/// </summary>
public enum EnumEtatFusion
{
    /// <summary>
    /// Defines the FusionPossible
    /// </summary>
    FusionPossible,

    /// <summary>
    /// Defines the DefusionPossible
    /// </summary>
    DefusionPossible,

    /// <summary>
    /// Defines the Impossible
    /// </summary>
    Impossible
}
