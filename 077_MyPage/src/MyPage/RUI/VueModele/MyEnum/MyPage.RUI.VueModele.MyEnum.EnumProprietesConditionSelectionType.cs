namespace MyPage.RUI.VueModele.MyEnum;

/// <summary>
/// Defines the <see cref="EnumProprietesConditionSelectionType" />
/// </summary>
public enum EnumProprietesConditionSelectionType
{
    /// <summary>
    /// Les rubriques peuvent être identiques ou différentes.
    /// </summary>
    Multiple,
    /// <summary>
    /// La sélection des propriétés conduit forcément à une sélection unique. Ex : toutes les dimensions du filtrage obligatoire
    /// </summary>
    Unique,
    /// <summary>
    /// Sélectionne toutes les possibilités. Ex : Tous les indicateurs disponibles
    /// </summary>
    UniqueTout
}
