/*
 * Shades System.Drawing colours and formats them as hex strings by blending each RGB component
 * toward a lighter "complementary" colour. GetNuanceCouleur and ToHexaWithOpacity both turn a
 * percentage or an alpha into a rate between 0 and 1. Each component then goes through the
 * memoised CalculerComposante, so repeated inputs reuse earlier results. GetCouleurComplementaire
 * supplies the usual backdrop: white, or a light grey when the colour is white itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GalroVik.FW.Helper
{
    public static class TraitementCouleursHelper
    {
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Memoised shade keyed on the whole (colour, percentage, complement) tuple, and called
        /// here only under SyncRoot.
        /// </summary>
        private static readonly Func<(Color, int, Color), Color> GetNuanceCouleurMemoise = MemoiseurHelper.Memoiser<(Color, int, Color), Color>(((Color Couleur, int ResultatAfficheTauxNuanceDemande, Color couleurComplementaire) t) => CalculerNuanceCouleur(t.Couleur, t.ResultatAfficheTauxNuanceDemande, t.couleurComplementaire));

        private static readonly IEnumerable<Color> couleursNonOpacifiables = new List<Color> { Color.Transparent, Color.White };

        private static readonly Func<(int Comp, decimal taux, int couleurComplementaire), int> OpacityMemoise = MemoiseurHelper.Memoiser<(int Comp, decimal taux, int couleurComplementaire), int>(t => CalculerComposante(t.Comp, t.taux, t.couleurComplementaire));

        /// <summary>
        /// For example, black at nuance 50 over White gives each component 255 - 0.5*255 = 127.5,
        /// rounded up to 128. The result is (128,128,128), fully opaque because FromArgb(r,g,b)
        /// sets alpha to 255.
        /// </summary>
        private static Color CalculerNuanceCouleur(Color couleur, int nuance, Color couleurComplementaire)
        {
            decimal taux = decimal.Divide(nuance, 100);

            int r = OpacityMemoise((couleur.R, taux, couleurComplementaire.R));
            int g = OpacityMemoise((couleur.G, taux, couleurComplementaire.G));
            int b = OpacityMemoise((couleur.B, taux, couleurComplementaire.B));
            return Color.FromArgb(r, g, b);
        }

        public static Color GetNuanceCouleur(Color couleur, int nuance, Color couleurComplement)
        {
            // The two ends skip the computation: 100 returns the input colour as is, alpha
            // included, and 0 returns the complement.
            if (nuance == 100)
                return couleur;
            if (nuance == 0)
                return couleurComplement;

            lock (SyncRoot)
            {
                return GetNuanceCouleurMemoise((couleur, nuance, couleurComplement));
            }
        }

        public static Color GetCouleurComplementaire(Color couleur)
        {
            Color couleurComplementaire;
            // System.Drawing equality also compares the colour's name, so a white built with
            // FromArgb(255,255,255) takes this first branch.
            if (!couleur.Equals(Color.White))
            {
                couleurComplementaire = Color.White;
            }
            else
            {
                couleurComplementaire = Color.FromArgb(208, 208, 208);
            }
            return couleurComplementaire;
        }

        public static bool IsOpacifiable(this Color couleur)
        {
            return !couleursNonOpacifiables.Contains(couleur);
        }

        public static string ToHexaString(this Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        /// <summary>
        /// Réalise l'opacité d'une couleur sur un blanc (ou blanc simili pour les couleurs contenant du blanc)
        /// </summary>
        /// <param name="color">La couleur de base</param>
        /// <param name="tauxNuanceDemande">Opacité souhaitée entre 0 (transparent) et 100 (opaque)</param>
        /// <returns>La couleur hexadécimale associé</returns>
        public static string ToHexaWithOpacity(this Color color, int? tauxNuanceDemande = null)
        {
            // si aucun opacité ou opacité à 100% je calcul pas
            if ((tauxNuanceDemande == null && color.A == 255) || tauxNuanceDemande == 100)
            {
                return color.ToHexaString();
            }

            // With no percentage given, the colour's own alpha becomes the rate; for example A=128
            // gives about 0.502. White blends toward 208 rather than 255.
            var t = (taux: tauxNuanceDemande != null ? decimal.Divide(tauxNuanceDemande.Value, 100) : decimal.Divide(color.A, 255), couleurComplementaire: color == Color.White ? 208 : 255);

            var r = GetComposanteOpacite(color.R, ref t);
            var g = GetComposanteOpacite(color.G, ref t);
            var b = GetComposanteOpacite(color.B, ref t);

            return string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);
        }

        /// <summary>
        /// Linear blend from the complement at rate 0 to the component at rate 1, rounded up. For
        /// example, component 100 at rate 0.25 over 255 gives 255 - 0.25*155 = 216.25, so 217.
        /// </summary>
        private static int CalculerComposante(int Comp, decimal taux, int couleurComplementaire)
            => (int)Math.Ceiling(couleurComplementaire - taux * (couleurComplementaire - Comp));

        public static string ToHexaWithOpacityInversed(this Color color)
        {
            // Alpha comes first, giving #AARRGGBB.
            return (string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B));
        }

        public static bool EqualsColors(Color? color, Color? color2)
        {
            // Compares ARGB values only, ignoring names; two nulls count as equal, and a single
            // null as different.
            return color2?.A == color?.A && color2?.R == color?.R && color2?.G == color?.G && color2?.B == color?.B;
        }

        private static int GetComposanteOpacite(int Comp, ref (decimal taux, int couleurComplementaire) taux) => OpacityMemoise((Comp, taux.taux, taux.couleurComplementaire));
    }
}
