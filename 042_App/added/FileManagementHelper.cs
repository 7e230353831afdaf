using System;
using System.IO;

namespace MyData.RUI.Helper;

/// <summary>
/// The files that the main window takes when they are dropped on it.
/// </summary>
internal static class FileManagementHelper
{
    private const string ExtensionETH = ".eth";

    public static bool HasExtensionETH(string chemin) => string.Equals(Path.GetExtension(chemin), ExtensionETH, StringComparison.OrdinalIgnoreCase);
}
