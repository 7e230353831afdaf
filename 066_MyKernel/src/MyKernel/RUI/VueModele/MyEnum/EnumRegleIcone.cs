/*
 * Rule icon kinds, from Warning to Erreur, numbered implicitly.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumRegleIcone
{
    Warning,
    WarningRond,
    WarningTrianglePleinRouge,
    Information,
    WarningTrianglePleinOrange,
    WarningTrianglePleinGris,
    Error,
    Aucun,
    Checked,
    Erreur,
    /// <summary>
    /// Alias that shares Warning's value, 0, so the two compare equal.
    /// </summary>
    WarningType = Warning
}
