/*
 * Maps each product enum value to a folder name and to the relative path of its workbook.
 * GetProductPath can put a fixed root name and a space in front of the folder name. ToProductPath
 * returns "<value>_NA" instead of throwing when a value has no entry.
 */
#region Using

using System.Collections.Generic;
using Builder.PowerPoint.AddIn.Classe;
using MyFile.Data.Helper;

#endregion

#pragma warning disable CS1591

internal static class ProductCatalog
{
    #region Fields

    private static readonly Dictionary<EnumProduitAddIn, string> ProductFolders = new Dictionary<EnumProduitAddIn, string>
    {
        [EnumProduitAddIn.Cyritia] = "CyriTia",
        [EnumProduitAddIn.Builder] = "Builder",
        [EnumProduitAddIn.Messenger] = "Messenger"
    };

    /// <summary>
    /// MacroMessages appends these relative paths to every folder it searches. The keys are the
    /// same as those of ProductFolders.
    /// </summary>
    public static readonly Dictionary<EnumProduitAddIn, string> ProductPaths = new Dictionary<EnumProduitAddIn, string>
    {
        [EnumProduitAddIn.Cyritia] = PathHelper.Combiner("CyriTia", "CyriTia.xlsm"),
        [EnumProduitAddIn.Builder] = PathHelper.Combiner("Builder", "Builder.xlsm"),
        [EnumProduitAddIn.Messenger] = PathHelper.Combiner("Messenger", "Messenger4.xlsm")
    };

    #endregion

    #region Methods

    private static string GetRootFolder()
    {
        return "Acme";
    }

    /// <summary>
    /// Builder with withRoot false gives "Builder"; with true it gives the root name, a space, then
    /// "Builder". Either way, a missing key throws KeyNotFoundException.
    /// </summary>
    internal static string GetProductPath(EnumProduitAddIn produit, bool withRoot)
    {
        if (!withRoot)
            return ProductFolders[produit];

        return GetRootFolder() + " " + ProductFolders[produit];
    }

    internal static string ToProductPath(this EnumProduitAddIn produit)
    {
        try
        {
            return GetProductPath(produit, true);
        }
        catch
        {
            return produit.ToString() + "_NA";
        }
    }

    #endregion
}
