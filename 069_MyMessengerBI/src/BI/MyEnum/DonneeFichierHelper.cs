/*
 * Lists the EnumDonneeFichier values and turns each one into its translated label from Traduction.
 */
using System;
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

namespace MyMessenger.BI.BI.MyEnum {
    public static partial class DonneeFichierHelper {
        /// <summary>
        /// Returns whatever EnumHelper.GetValeurs yields for EnumDonneeFichier.
        /// </summary>
        public static IEnumerable<EnumDonneeFichier> GetDonneeFichiers() {
            return GalroVik.FW.Helper.EnumHelper.GetValeurs<EnumDonneeFichier>();
        }

        /// <summary>
        /// Extension method that maps each of the nine handled members to a Traduction resource.
        /// The label text comes from the resources, not from the member name.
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

                case EnumDonneeFichier.FichierAvecContenuGras:
                    return Traduction.rs_DonneeFichierFichierAvecContenuGras;

                case EnumDonneeFichier.TCDCalc:
                    return Traduction.rs_DonneeFichierTCDCalc;

                case EnumDonneeFichier.AutocomCalc:
                    return Traduction.rs_DonneeFichierAutocomCalc;

                case EnumDonneeFichier.Tableaux:
                    return Traduction.rs_DonneeFichierTableaux;

                case EnumDonneeFichier.TableauxHistorique:
                    return Traduction.rs_DonneeFichierTableauxHistorique;

                // Any value without a case, such as a new enum member or a cast integer, throws
                // ArgumentOutOfRangeException. Adding a member therefore needs a case here.
                default:
                    throw new ArgumentOutOfRangeException("donnee");
            }
        }
    }
}
