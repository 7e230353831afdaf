using System.Globalization;
using MyTranslation.FW;

/// <summary>
/// The Builder's view messages: each text read by its
/// name from the translation resources, in the current language.
/// </summary>
internal static class RessourceXaml_Builder
{
    internal static string ERR_pk2i4m7qjm => Traduction.GetRessource(nameof(ERR_pk2i4m7qjm), CultureInfo.CurrentUICulture);
}

/// <summary>
/// A value of the filters that the Builder builds for its checks.
/// </summary>
internal static class Keys
{
    internal const string Key_FiltreGroupe = "FiltreGroupe";
}

namespace MyBuilder.RUI.Properties
{
    /// <summary>
    /// The Builder's messages, read by
    /// their names.
    /// </summary>
    internal static class Resources
    {
        internal static string ExceptionInterne_ModificationUnicite => Traduction.GetRessource(nameof(ExceptionInterne_ModificationUnicite), CultureInfo.CurrentUICulture);
    }
}
