/*
 * Recognises the "empty" and "all" keywords whether they appear as a fixed label or as a
 * translation. A static constructor fills one list for each keyword, starting with a fixed label
 * from StringResources and adding the translated resource for every interface language. The
 * replace methods rewrite any listed label inside a value to the fixed label, and the test methods
 * match a whole value against a list, ignoring case.
 */
using MyCore.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyKernel.BI.Execution.Helper;

public static class ToutEmptyHelper
{
    private static readonly List<string> videLabels;
    private static readonly List<string> toutLabels;

    static ToutEmptyHelper()
    {
        videLabels = new List<string>() { StringResources.arw(-2049168617) };
        // The resource key is read from the property through the lambda, so it can be looked up
        // again for each language's culture.
        string rsVide = ReflexionHelper.GetNomMembreStatique(() => Traduction.rs_Vide);
        toutLabels = new List<string>() { StringResources.arw(-2049168533) };
        string rsTout = ReflexionHelper.GetNomMembreStatique(() => Traduction.rs_Tout);

        foreach (EnumLangue enumLangue in EnumLangueHelper.GetLanguesIHM())
        {
            videLabels.Add(Traduction.GetRessource(rsVide, enumLangue.GetCultureInfo()));
            toutLabels.Add(Traduction.GetRessource(rsTout, enumLangue.GetCultureInfo()));
        }
    }

    public static string ReplaceIsVide(string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;

        foreach (string rsVide in videLabels)
        {
            // Each listed label is checked in turn, and every match is replaced by the fixed label
            // using the same case-insensitive comparison.
            if (value.Contains(rsVide, StringComparison.InvariantCultureIgnoreCase))
                value = value.Remplacer(rsVide, StringResources.arw(-2049168617), StringComparison.InvariantCultureIgnoreCase);
        }

        return value;
    }

    public static string ReplaceIsTout(string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;

        foreach (string rsTout in toutLabels)
        {
            if (value.Contains(rsTout, StringComparison.InvariantCultureIgnoreCase))
                value = value.Remplacer(rsTout, StringResources.arw(-2049168533), StringComparison.InvariantCultureIgnoreCase);
        }

        return value;
    }

    public static bool IsVide(this string value)
    {
        if (string.IsNullOrEmpty(value))
            return true;

        // Surrounding double quotes are stripped only when the value has at least two characters
        // and both ends are quotes, so a lone quote is compared as it is.
        if (value[0] == '\"' && value.Length > 1 && value[value.Length - 1] == '\"')
            value = value.Substring(1, value.Length - 2);

        return videLabels.Contains(value, StringComparer.InvariantCultureIgnoreCase);
    }

    public static bool IsEgalATout(string value)
    {
        // Unlike IsVide, this check strips no quotes; the whole value must equal one label.
        return toutLabels.Any(_ => value.Equals(_, StringComparison.InvariantCultureIgnoreCase));
    }
}
