using MyTranslation.FW;

namespace MyTableur.FW.FW.MyEnum
{
    /// <summary>
    /// Libellés des zones de format d'un report.
    /// </summary>
    internal static class DispositionHelper
    {
        /// <summary>
        /// Le libellé d'une zone, lu dans les ressources sous le nom de sa disposition.
        /// </summary>
        internal static string GetLibelle(EnumDisposition disposition) => Traduction.GetString(disposition.ToString());
    }
}
