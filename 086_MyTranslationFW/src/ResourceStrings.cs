using System.Globalization;
using System.Resources;

/// <summary>
/// The dictionary of the texts (ResourceStrings.resx, embedded as "ResourceStrings.resources") and
/// the culture that Traduction reads them in. The .resx of the first commit is not in the
/// snapshot: the embedded one holds no entry, so every text reads as Traduction's NOREFERENCE
/// marker until a translated .resx is added.
/// </summary>
internal sealed partial class ResourceStrings {
    internal static ResourceManager GetDico() =>
        resourceMan ??= new ResourceManager("ResourceStrings", typeof(ResourceStrings).Assembly);

    /// <summary>
    /// Drops the texts already loaded; the next reads load them again for ci.
    /// </summary>
    internal static void ReloadAllDico(CultureInfo ci) {
        GetDico().ReleaseAllResources();
        resourceCulture = ci;
    }

    /// <summary>
    /// Culture set by the last ReloadAllDico; null (the thread's UI culture) before it.
    /// </summary>
    internal static CultureInfo Cult() => resourceCulture;

    internal static CultureInfo CurrentLCID() => resourceCulture;

    // The lookups below belong to the hidden-string scheme of the Traduction parts (each is
    // passed with a StateHolder key). Stand-ins with the called signature only: they return the
    // default culture (null), so GetRessource reads in the thread's UI culture.
    internal static CultureInfo iir() => default;
    internal static CultureInfo Current() => default;
    internal static CultureInfo CurrentLanguage() => default;
    internal static CultureInfo GetContext() => default;
    internal static CultureInfo GetCulture() => default;
    internal static CultureInfo GetCurrent() => default;
    internal static CultureInfo GetDefault() => default;
    internal static CultureInfo GetResources() => default;
    internal static CultureInfo GetSource() => default;
}
