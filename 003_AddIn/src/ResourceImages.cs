using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
internal sealed partial class ResourceImages
{
    private static ResourceManager _resourceManager;
    private static CultureInfo _culture;

    internal ResourceImages()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (_resourceManager == null)
        {
            _resourceManager = new ResourceManager(NomRessources, typeof(ResourceImages).Assembly);
        }
        return _resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return _culture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        _culture = culture;
    }

    internal static Bitmap GetBitmap01()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage01, _culture);
    }

    internal static Bitmap GetBitmap02()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage02, _culture);
    }

    internal static Bitmap GetBitmap03()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage03, _culture);
    }

    internal static Bitmap GetBitmap04()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage04, _culture);
    }

    internal static Bitmap GetBitmap05()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage05, _culture);
    }

    internal static Bitmap GetBitmap06()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage06, _culture);
    }

    internal static Bitmap GetBitmap07()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage07, _culture);
    }

    internal static Bitmap GetBitmap08()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage08, _culture);
    }

    internal static Bitmap GetBitmap09()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage09, _culture);
    }

    internal static Bitmap GetBitmap10()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage10, _culture);
    }

    internal static Bitmap GetBitmap11()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage11, _culture);
    }

    internal static Bitmap GetBitmap12()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage12, _culture);
    }

    internal static Bitmap GetBitmap13()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage13, _culture);
    }

    internal static Bitmap GetBitmap14()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage14, _culture);
    }

    internal static Bitmap GetBitmap15()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage15, _culture);
    }

    internal static Bitmap GetBitmap16()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage16, _culture);
    }

    internal static Bitmap GetBitmap17()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage17, _culture);
    }

    internal static Bitmap GetBitmap18()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage18, _culture);
    }

    internal static Bitmap GetBitmap19()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage19, _culture);
    }

    internal static Bitmap GetBitmap20()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage20, _culture);
    }

    internal static Bitmap GetBitmap21()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage21, _culture);
    }

    internal static Bitmap GetBitmap22()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage22, _culture);
    }

    internal static Bitmap GetBitmap23()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage23, _culture);
    }

    internal static Bitmap GetBitmap24()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage24, _culture);
    }

    internal static Bitmap GetBitmap25()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage25, _culture);
    }

    internal static Bitmap GetBitmap26()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage26, _culture);
    }

    internal static Bitmap GetBitmap27()
    {
        return (Bitmap)GetResourceManager().GetObject(CleImage27, _culture);
    }
}
