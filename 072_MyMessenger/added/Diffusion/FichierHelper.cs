using System.IO;
using MyTableur.FW.FW.MyEnum;

namespace MyMessenger.RUI;

/// <summary>
/// The document type of a file, read from its extension.
/// </summary>
internal static class FichierHelper
{
    /// <summary>
    /// Null for a file that is no document a diffusion sends.
    /// </summary>
    internal static EnumFormat? GetTypeDocumentFichier(string chemin) => Path.GetExtension(chemin).ToLowerInvariant() switch
    {
        ".xlsx" or ".xlsm" or ".xlsb" or ".xls" => EnumFormat.Classeur,
        ".ods" => EnumFormat.OpenOffice,
        ".csv" => EnumFormat.Csv,
        ".txt" => EnumFormat.Texte,
        ".pdf" => EnumFormat.Pdf,
        ".xps" => EnumFormat.Xps,
        ".htm" or ".html" => EnumFormat.Html,
        _ => null
    };
}
