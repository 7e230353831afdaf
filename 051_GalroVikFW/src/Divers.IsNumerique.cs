using System.Globalization;

namespace GalroVik.FW
{
    public static partial class Divers
    {
        /// <summary>
        /// Vrai pour une valeur numérique, ou un texte qui se lit comme un nombre dans la culture courante.
        /// </summary>
        public static bool IsNumerique(object valeur)
        {
            return valeur is sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal
                || (valeur is string texte && decimal.TryParse(texte, NumberStyles.Number, CultureInfo.CurrentCulture, out _));
        }
    }
}
