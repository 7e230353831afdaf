using System;

namespace MyCore.FW.Helper
{
    /// <summary>
    /// Reads a boolean cell of an imported file: an empty cell takes the column's default, otherwise
    /// the text must be a boolean that bool.TryParse reads, case ignored.
    /// </summary>
    public static class BooleanParser
    {
        public static bool TryParse(string valeur, out bool resultat, bool defaut)
        {
            if (string.IsNullOrWhiteSpace(valeur))
            {
                resultat = defaut;
                return true;
            }

            return bool.TryParse(valeur.Trim(), out resultat);
        }
    }
}
