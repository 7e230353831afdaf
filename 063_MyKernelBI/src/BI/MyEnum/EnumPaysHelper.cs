/*
 * Gives the translated country name for seven country codes and lists every EnumPays value in
 * Enum.GetValues order; any other value makes GetLibelle throw InterneException.
 */
using MyCore.FW.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumPaysHelper
{
    public static string GetLibelle(this EnumPays pays)
    {
        return pays switch
        {
            EnumPays.FR => Traduction.rs_France,
            EnumPays.BE => Traduction.rs_Belgique,
            EnumPays.NL => Traduction.rs_PaysBas,
            EnumPays.ES => Traduction.rs_Espagne,
            EnumPays.CH => Traduction.rs_Suisse,
            EnumPays.IT => Traduction.rs_Italie,
            EnumPays.DE => Traduction.rs_Allemagne,
            _ => throw new InterneException("Autre cas non prévu"),
        };
    }

    /// <summary>
    /// Yields values lazily, so each enumeration calls Enum.GetValues again.
    /// </summary>
    public static IEnumerable<EnumPays> GetAllEnumChamp()
    {
        foreach (EnumPays item in Enum.GetValues(typeof(EnumPays)))
        {
            yield return item;
        }
    }
}
