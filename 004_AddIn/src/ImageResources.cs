#region Usings

using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

#endregion

#pragma warning disable CS1591

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ImageResources
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal ImageResources()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceMan == null)
        {
            resourceMan = new ResourceManager("Builder.PowerPoint.AddIn.Properties.Resources", typeof(ImageResources).Assembly);
        }
        return resourceMan;
    }

    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static Bitmap GetInfoIcon()
    {
        return (Bitmap)GetResourceManager().GetObject("Infos", resourceCulture);
    }

    internal static Bitmap GetUpdateSlideIcon()
    {
        return (Bitmap)GetResourceManager().GetObject("UpdateSlide", resourceCulture);
    }

    internal static Bitmap GetUpdatePresentationIcon()
    {
        return (Bitmap)GetResourceManager().GetObject("UpdatePresentation", resourceCulture);
    }

    internal static Bitmap GetPasteIcon()
    {
        return (Bitmap)GetResourceManager().GetObject("Edited", resourceCulture);
    }

    internal static Bitmap GetPasteRedimIcon()
    {
        return (Bitmap)GetResourceManager().GetObject("resizing", resourceCulture);
    }

    internal static Bitmap GetEnglishFlag()
    {
        return (Bitmap)GetResourceManager().GetObject("EN_logoPetit", resourceCulture);
    }

    internal static Bitmap GetFrenchFlag()
    {
        return (Bitmap)GetResourceManager().GetObject("FR_logoPetit", resourceCulture);
    }
}
