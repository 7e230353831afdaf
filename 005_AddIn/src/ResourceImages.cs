using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceImages
{
	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;

	internal ResourceImages()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		return resourceManager ?? (resourceManager = new ResourceManager(StringCache.am(-84136508), typeof(ResourceImages).Assembly));
	}

	internal static CultureInfo GetResourceCulture()
	{
		return resourceCulture;
	}

	internal static void SetResourceCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}

	internal static Bitmap GetInfoImage()
	{
		return (Bitmap)GetResourceManager().GetObject(StringCache.am(-84136495), resourceCulture);
	}

	internal static Bitmap GetSelectionImage()
	{
		return (Bitmap)GetResourceManager().GetObject(StringCache.am(-84136483), resourceCulture);
	}

	internal static Bitmap GetRefreshImage()
	{
		return (Bitmap)GetResourceManager().GetObject(StringCache.am(-84136468), resourceCulture);
	}

	internal static Bitmap GetEnglishFlagImage()
	{
		return (Bitmap)GetResourceManager().GetObject(StringCache.am(-84136697), resourceCulture);
	}

	internal static Bitmap GetFrenchFlagImage()
	{
		return (Bitmap)GetResourceManager().GetObject(StringCache.am(-84136682), resourceCulture);
	}

	internal static Bitmap GetPasteImage()
	{
		return (Bitmap)GetResourceManager().GetObject(StringCache.am(-84136663), resourceCulture);
	}
}
