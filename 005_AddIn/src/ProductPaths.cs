/*
 * Maps each product value to a display name and to a relative executable path. A label with prefix
 * is built as prefix + separator + name. The GetProductName extension uses that label, and if
 * building it throws, it falls back to the enum's ToString plus a suffix.
 */
using Builder.Word.AddIn.Classe;
using MyFile.Data.Helper;
using MyTranslation.FW;
using System.Collections.Generic;

internal static class ProductPaths
{
	private static readonly Dictionary<EnumProduitAddIn, string> productNames = new Dictionary<EnumProduitAddIn, string>
	{
		{
			EnumProduitAddIn.Cyritia,
			StringCache.am(-84136827)
		},
		{
			EnumProduitAddIn.Builder,
			StringCache.am(-84136813)
		},
		{
			EnumProduitAddIn.Messenger,
			StringCache.am(-84136799)
		}
	};

	/// <summary>
	/// First of the two layouts that FindProductExecutable tests at each folder level.
	/// </summary>
	public static readonly Dictionary<EnumProduitAddIn, string> ProductFilePaths = new Dictionary<EnumProduitAddIn, string>
	{
		{
			EnumProduitAddIn.Cyritia,
			PathHelper.Combiner(StringCache.am(-84136827), StringCache.am(-84136783))
		},
		{
			EnumProduitAddIn.Builder,
			PathHelper.Combiner(StringCache.am(-84136813), StringCache.am(-84136765))
		},
		{
			EnumProduitAddIn.Messenger,
			PathHelper.Combiner(StringCache.am(-84136799), StringCache.am(-84136747))
		}
	};

	private static string GetLabelPrefix()
	{
		return StringCache.am(-84136727);
	}

	internal static string GetProductLabel(EnumProduitAddIn product, bool includePrefix)
	{
		if (!includePrefix)
		{
			return productNames[product];
		}
		return GetLabelPrefix() + StringCache.am(-84136959) + productNames[product];
	}

	internal static string GetProductName(this EnumProduitAddIn product)
	{
		try
		{
			return GetProductLabel(product, true);
		}
		catch
		{
			// Reached when the product has no entry in productNames, which throws
			// KeyNotFoundException.
			return product.ToString() + StringCache.am(-84136951);
		}
	}
}
