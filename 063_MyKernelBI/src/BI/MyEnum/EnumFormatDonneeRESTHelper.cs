/*
 * Labels REST data formats, either from the enum value or from its name as text, and lists every
 * format in Enum.GetValues order.
 */
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumFormatDonneeRESTHelper
{
    public static string GetLibelle(this EnumFormatDonneeREST typePagination)
    {
        return typePagination switch
        {
            EnumFormatDonneeREST.JSON => Traduction.rs_JSON,
            EnumFormatDonneeREST.XML => Traduction.rs_XML,
            EnumFormatDonneeREST.CSV => Traduction.rs_CSV,
            _ => throw new ArgumentOutOfRangeException("EnumFormatDonneeREST")
        };
    }

    /// <summary>
    /// Compares the text with each member name ignoring case, so "json", "Xml" or "CSV" all match;
    /// any other text, including an empty string, falls back to the JSON label instead of throwing.
    /// A null argument throws, because Equals is called on it.
    /// </summary>
    public static string GetLibelle(string typePagination)
    {
        if (typePagination.Equals(EnumFormatDonneeREST.JSON.ToString(), StringComparison.OrdinalIgnoreCase))
        {
            return Traduction.rs_JSON;
        }

        if (typePagination.Equals(EnumFormatDonneeREST.XML.ToString(), StringComparison.OrdinalIgnoreCase))
        {
            return Traduction.rs_XML;
        }

        if (typePagination.Equals(EnumFormatDonneeREST.CSV.ToString(), StringComparison.OrdinalIgnoreCase))
        {
            return Traduction.rs_CSV;
        }

        return Traduction.rs_JSON;
    }

    public static IEnumerable<EnumFormatDonneeREST> GetTypePaginations()
    {
        foreach (EnumFormatDonneeREST item in Enum.GetValues(typeof(EnumFormatDonneeREST)))
        {
            yield return item;
        }
    }
}
