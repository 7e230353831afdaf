// GoogleDriveHelper's names for types that stand under another name: the Drive API's file list and the token type.
global using FileList = Google.Apis.Drive.v3.Data.FileList;
global using EnumTokenDrive = MyKernel.BI.BI.Classe.EnumTypeToken;

namespace MyKernel.BI.BI.Helper
{
    /// <summary>
    /// Les membres que GoogleDriveHelper demande.
    /// </summary>
    public static class GoogleDriveHelperExtensions
    {
        /// <summary>
        /// Le type MIME d'une extension de fichier (".xlsx", "xlsx"), tel que Google Drive l'attend.
        /// </summary>
        public static string WindowsToGoogle(this string extension)
            => MimeKit.MimeTypes.GetMimeType("fichier." + (extension ?? string.Empty).TrimStart('.'));

        /// <summary>
        /// L'extension du dernier élément du chemin.
        /// </summary>
        internal static string GetExtensionFichier(this MyKernel.BI.BI.Classe.MyPath chemin) => chemin._GetExtension() ?? string.Empty;
    }
}
