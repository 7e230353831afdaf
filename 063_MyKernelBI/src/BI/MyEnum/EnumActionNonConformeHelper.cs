/*
 * Returns the translated label for the two EnumActionNonConforme values, MiseDefaut and
 * LigneIgnoree; any other value throws ArgumentOutOfRangeException naming the parameter.
 */
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

/// <summary>
/// Helper de <see cref="EnumActionNonConforme"/>.
/// </summary>
public static class EnumActionNonConformeHelper
{
    public static string GetLibelle(this EnumActionNonConforme value)
    {
        return value switch
        {
            EnumActionNonConforme.MiseDefaut => Traduction.rs_ActionNonConformeMiseADefaut,
            EnumActionNonConforme.LigneIgnoree => Traduction.rs_EnumActionNonConformeLigneIgnoree,
            _ => throw new ArgumentOutOfRangeException("value"),
        };
    }
}
