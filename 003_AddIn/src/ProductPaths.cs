/*
 * Maps add-in products to folder names and executable paths, and builds product titles from a
 * shared prefix and separator.
 */
using System.Collections.Generic;
using Builder.AddIn.Classe;
using MyFile.Data.Helper;

internal static partial class ProductPaths
{
    /// <summary>
    /// Covers four products, Center included, so GetProductName works for all four, while
    /// ExecutablePaths has no Center entry.
    /// </summary>
    private static readonly Dictionary<EnumProduitAddIn, string> _nomsProduits = new Dictionary<EnumProduitAddIn, string>
    {
        [EnumProduitAddIn.Cyritia] = _nomDossierProduitCyritia,
        [EnumProduitAddIn.Builder] = _nomDossierProduitBuilder,
        [EnumProduitAddIn.Messenger] = _nomDossierAppMessenger,
        [EnumProduitAddIn.Center] = _nomDossierProduitCenter
    };

    public static readonly Dictionary<EnumProduitAddIn, string> ExecutablePaths = new Dictionary<EnumProduitAddIn, string>
    {
        [EnumProduitAddIn.Cyritia] = PathHelper.Combiner(_nomDossierProduitCyritia, _nomExeCyritia),
        [EnumProduitAddIn.Builder] = PathHelper.Combiner(_nomDossierProduitBuilder, _nomExeBuilder),
        [EnumProduitAddIn.Messenger] = PathHelper.Combiner(_nomDossierAppMessenger, _nomExeMessenger)
    };

    public static bool IsEnabled()
    {
        return false;
    }

    private static string GetPrefixeTitre()
    {
        return _prefixeTitre;
    }

    /// <summary>
    /// The short form is the folder name alone; the full form is prefix + separator + name. A
    /// product missing from the dictionary throws KeyNotFoundException.
    /// </summary>
    internal static string GetProductName(EnumProduitAddIn pEnumProduitAddIn, bool pIsTitreComplet)
    {
        if (!pIsTitreComplet)
        {
            return _nomsProduits[pEnumProduitAddIn];
        }

        return GetPrefixeTitre() + _separateurTitre + _nomsProduits[pEnumProduitAddIn];
    }

    /// <summary>
    /// Any failure in the lookup becomes the enum name followed by _suffixeProduitInconnu instead
    /// of an exception reaching the caller.
    /// </summary>
    internal static string ToDisplayName(this EnumProduitAddIn pEnumProduitAddIn)
    {
        try
        {
            return GetProductName(pEnumProduitAddIn, true);
        }
        catch
        {
            return pEnumProduitAddIn.ToString() + _suffixeProduitInconnu;
        }
    }
}
