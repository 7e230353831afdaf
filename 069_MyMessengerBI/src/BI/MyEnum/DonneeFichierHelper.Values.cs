/*
 * Yields four EnumDonneeFichier values in a fixed order, with SansMiseAJour first and Aucune last.
 */
using System.Collections.Generic;

namespace MyMessenger.BI.BI.MyEnum
{
    public static partial class DonneeFichierHelper
    {
        public static IEnumerable<EnumDonneeFichier> GetValues()
        {
            yield return EnumDonneeFichier.SansMiseAJour;
            yield return EnumDonneeFichier.Destinataire;
            yield return EnumDonneeFichier.Expediteur;
            yield return EnumDonneeFichier.Aucune;
        }
    }
}
