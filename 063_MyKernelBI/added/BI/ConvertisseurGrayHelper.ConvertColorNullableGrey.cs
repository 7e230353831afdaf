using System.Drawing;

namespace MyKernel.BI.BI.Helper
{
    public static partial class ConvertisseurGrayHelper
    {
        /// <summary>
        /// Couleur Gray facultative (Format de 030) : valeur vide, pas de couleur ; sinon comme ConvertColorGrey.
        /// </summary>
        public static Color? ConvertColorNullableGrey(string valeur)
        {
            return string.IsNullOrEmpty(valeur) ? null : ConvertColorGrey(valeur);
        }
    }
}
