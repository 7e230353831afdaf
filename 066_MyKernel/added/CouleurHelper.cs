using System.Collections.Generic;
using System.Windows.Media;
using GalroVik.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyKernel.RUI.Vue.Helper
{
    /// <summary>
    /// The colours a colour picker offers (its callers are the format and chart settings):
    /// the theme colours then the standard ones, each named by its hexadecimal code and grouped by
    /// its category, chosen through the given selector.
    /// </summary>
    public static class CouleurHelper
    {
        public static List<NommableCouleurVM> FillCollectionBrush(this SelecteurUnique<NommableCouleurVM> selecteur)
        {
            var couleurs = new List<NommableCouleurVM>();
            foreach (Color couleur in ColorPalettes.GetStandardColors())
                couleurs.Add(new NommableCouleurVM(couleur, Traduction.rs_CouleursDuTheme, c => c.ToHexaString(), selecteur));
            foreach (Color couleur in ColorPalettes.GetStandard())
                couleurs.Add(new NommableCouleurVM(couleur, Traduction.rs_CouleursStandards, c => c.ToHexaString(), selecteur));
            return couleurs;
        }
    }
}
