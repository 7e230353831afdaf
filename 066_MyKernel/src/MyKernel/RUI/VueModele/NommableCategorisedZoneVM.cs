/*
 * Wraps a Zone as a categorized named item. The category depends on whether the zone is a sheet
 * zone, and the display name comes from its reference or its name.
 */
using System;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
	public sealed class NommableCategorisedZoneVM : NommableCategorieValeurBaseVM<Zone>
    {
        internal NommableCategorisedZoneVM(Zone valeur, string categorie, Func<Zone, string> getNom,
            ISelecteur selecteur) : base(valeur, categorie, getNom, selecteur)
        { }
    }

    public static class NommableCategorisedZoneVMHelper
    {
        public static NommableCategorisedZoneVM CreerNommableCategorieValeur(this Zone zone, bool isPrefixerAvecEgal)
        {
            string categorie = zone.IsZoneFeuille
                ? Traduction.rs_FeuillesClasseur
                : Traduction.rs_ZonesDuClasseur;

            // With prefixing requested, the name is the text after the last '!' of Reference. For
            // example, "Feuil1!$A$1" gives "$A$1", and a reference without '!' is kept whole.
            // Otherwise Nom is used.
            return new NommableCategorisedZoneVM(zone, categorie, z => isPrefixerAvecEgal == true ? z.Reference?.Split('!')[^1] : z.Nom, null);
        }
    }
}
