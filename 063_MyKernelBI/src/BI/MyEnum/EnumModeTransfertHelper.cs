/*
 * Labels transfer modes with fixed, untranslated strings and exposes a list of all modes built
 * once by the static constructor.
 */
using GalroVik.FW.Helper;

namespace MyKernel.BI.BI.MyEnum;

/// <summary>
/// Helper de l'enum des modes de transfert
/// </summary>
public static class EnumModeTransfertHelper
{
    private static readonly List<EnumModeTransfert> modesTransfert;
    static EnumModeTransfertHelper()
    {
        modesTransfert = EnumHelper.GetValeurs<EnumModeTransfert>().ToList();
    }

    public static string GetLibelle(this EnumModeTransfert donnee)
    {
        return donnee switch
        {
            EnumModeTransfert.Binaire => "Binaire",
            EnumModeTransfert.Ascii => "Ascii",
            _ => throw new ArgumentOutOfRangeException("donnee"),
        };
    }

    /// <summary>
    /// Returns the same shared List instance on every call, so a caller that modifies it changes
    /// what every later caller sees.
    /// </summary>
    public static List<EnumModeTransfert> EnumModesTransfert
    {
        get
        {
            return modesTransfert;
        }
    }
}
