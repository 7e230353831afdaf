using MyTranslation.FW;

namespace GalroVik.FW.Resources
{
    /// <summary>
    /// Extensions and file-dialog filters of the report format files.
    /// </summary>
    public static class Extension
    {
        /// <summary>A complete report format, written as XML; without the point, as the file dialogs take it.</summary>
        public const string FichierFormat = "xml";

        /// <summary>The complete format files first, then the older format files.</summary>
        public static string FilterFichierFormatReport =>
            string.Format("{0} (*.{1})|*.{1}|{0} (*{2})|*{2}", Traduction.rs_Format, FichierFormat, MyFile.Data.Resources.Resource.ExtensionMrf);
    }
}
