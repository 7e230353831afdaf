using System;
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

namespace MyMessenger.BI.BI.MyEnum {
    public static partial class DonneeFichierHelper {
        /// <summary>
        /// Yields every value of EnumDonneeFichier, for lists that offer all choices.
        /// </summary>
        public static IEnumerable<EnumDonneeFichier> GetDonneeFichiers() {
            return GalroVik.FW.Helper.EnumHelper.GetValeurs<EnumDonneeFichier>();
        }

        /// <summary>
        /// Gives the translated label for each value; a value without a case throws, so a new enum
        /// member needs its own label here.
        /// </summary>
        public static string GetLibelle(this EnumDonneeFichier donnee) {
            switch (donnee) {
                case EnumDonneeFichier.Aucune:
                    return Traduction.rs_ReportVide;

                case EnumDonneeFichier.Expediteur:
                    return Traduction.rs_DroitExpediteur;

                case EnumDonneeFichier.Destinataire:
                    return Traduction.rs_DroitDestinataire;

                case EnumDonneeFichier.SansMiseAJour:
                    return Traduction.rs_SansMiseAJour;

                default:
                    throw new ArgumentOutOfRangeException("donnee");
            }
        }
    }
}
