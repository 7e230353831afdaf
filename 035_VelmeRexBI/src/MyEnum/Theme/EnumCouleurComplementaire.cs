using System;
using System.Collections.Generic;
using System.Linq;

namespace VelmeRex.BI.MyEnum.Theme
{
    /// <summary>
    /// The complementary colours that a theme gives a swatch, in groups (a name and its number in the group):
    /// ValueTarget for the target-value charts (NuancierValeurCible).
    /// </summary>
    public enum EnumCouleurComplementaire
    {
        ValueTarget0,
        ValueTarget1,
        ValueTarget2,
    }

    public static class EnumCouleurComplementaireHelper
    {
        /// <summary>The values of the group of this one, in order (ValueTarget0.GetValues() gives ValueTarget0 to ValueTarget2).</summary>
        public static IEnumerable<EnumCouleurComplementaire> GetValues(this EnumCouleurComplementaire couleur)
        {
            string groupe = GetGroupe(couleur);
            return Enum.GetValues<EnumCouleurComplementaire>().Where(c => GetGroupe(c) == groupe);
        }

        /// <summary>The number of this value in its group (ValueTarget1 gives 1).</summary>
        public static int GetNumero(this EnumCouleurComplementaire couleur) => couleur.GetValues().ToList().IndexOf(couleur);

        private static string GetGroupe(EnumCouleurComplementaire couleur) => couleur.ToString().TrimEnd("0123456789".ToCharArray());
    }
}
