using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyTranslation.FW;
using System.Globalization;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Permet de Générer un masque d'affichage.
    /// </summary>
    public static class MasqueAffichageHelper
    {
        #region Méthodes Publics

        /// <summary>
        /// Retourne le masque natif correspondant au masque d'affichage donné en paramètre
        /// </summary>
        /// <param name="typeMasque">Type du masque</param>
        /// <returns>retourne le masque Natif associé.</returns>
        public static string GetMasqueNatif(EnumMasqueAffichage typeMasque)
        {
            // Builds the culture-independent mask stored for each type. Custom has no fixed mask
            // and throws, as does any unknown value.
            switch (typeMasque)
            {
                case EnumMasqueAffichage.MasqueStandard: return GetMasqueNatif_StandardInvariant();
                case EnumMasqueAffichage.MasqueTexte: return GetMasqueNatif_Texte();
                case EnumMasqueAffichage.Oui_Non: return GetMasqueNatif_Texte();
                case EnumMasqueAffichage.Oui_Non_Chiffre: return "\"" + Traduction.rs_Oui + "\";\"" + Traduction.rs_Oui + "\";\"" + Traduction.rs_Non + "\"";
                case EnumMasqueAffichage.Masque0Decimale: return GetMasqueNatif_0Decimale();
                case EnumMasqueAffichage.Masque1Decimale: return GetMasqueNatif_StandardInvariant(1);
                case EnumMasqueAffichage.Masque2Decimales: return GetMasqueNatif_StandardInvariant(2);
                case EnumMasqueAffichage.Masque3Decimales: return GetMasqueNatif_StandardInvariant(3);
                case EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale: return GetMasqueNatif_MonetaireMilliersInvariant(0);
                case EnumMasqueAffichage.MasqueKiloMonetaireEuro1Decimale: return GetMasqueNatif_MonetaireMilliersInvariant(1);
                case EnumMasqueAffichage.MasqueKiloMonetaireEuro2Decimales: return GetMasqueNatif_MonetaireMilliersInvariant(2);
                case EnumMasqueAffichage.MasqueKiloMonetaireEuro3Decimales: return GetMasqueNatif_MonetaireMilliersInvariant(3);
                case EnumMasqueAffichage.MasqueEuros0Decimale: return GetMasqueNatif_MonetaireSymboleInvariant(0);
                case EnumMasqueAffichage.MasqueEuros1Decimale: return GetMasqueNatif_MonetaireSymboleInvariant(1);
                case EnumMasqueAffichage.MasqueEuros2Decimales: return GetMasqueNatif_MonetaireSymboleInvariant(2);
                case EnumMasqueAffichage.MasqueEuros3Decimales: return GetMasqueNatif_MonetaireSymboleInvariant(3);
                case EnumMasqueAffichage.MasqueKiloMonetaireDollar0Decimale: return GetMasqueNatif_MonetaireMilliersDollarInvariant(0);
                case EnumMasqueAffichage.MasqueKiloMonetaireDollar1Decimale: return GetMasqueNatif_MonetaireMilliersDollarInvariant(1);
                case EnumMasqueAffichage.MasqueKiloMonetaireDollar2Decimales: return GetMasqueNatif_MonetaireMilliersDollarInvariant(2);
                case EnumMasqueAffichage.MasqueKiloMonetaireDollar3Decimales: return GetMasqueNatif_MonetaireMilliersDollarInvariant(3);
                case EnumMasqueAffichage.MasqueDollars0Decimale: return GetMasqueNatif_MonetaireSymboleDollarInvariant(0);
                case EnumMasqueAffichage.MasqueDollars1Decimale: return GetMasqueNatif_MonetaireSymboleDollarInvariant(1);
                case EnumMasqueAffichage.MasqueDollars2Decimales: return GetMasqueNatif_MonetaireSymboleDollarInvariant(2);
                case EnumMasqueAffichage.MasqueDollars3Decimales: return GetMasqueNatif_MonetaireSymboleDollarInvariant(3);
                case EnumMasqueAffichage.MasquePourcentage0Decimale: return GetMasqueNatif_PourcentageInvariant(0);
                case EnumMasqueAffichage.MasquePourcentage1Decimale: return GetMasqueNatif_PourcentageInvariant(1);
                case EnumMasqueAffichage.MasquePourcentage2Decimales: return GetMasqueNatif_PourcentageInvariant(2);
                case EnumMasqueAffichage.MasquePourcentage3Decimales: return GetMasqueNatif_PourcentageInvariant(3);
                case EnumMasqueAffichage.MasqueComptable0Decimale: return GetMasqueNatif_ComptableInvariant0Decimales();
                case EnumMasqueAffichage.MasqueComptable2Decimales: return GetMasqueNatif_ComptableInvariant2Decimales();
                case EnumMasqueAffichage.MasqueDateCourte: return GetMasqueNatif_DateCourte_Iso();
                case EnumMasqueAffichage.MasqueDateLongue: return GetMasqueNatif_DateLongue_Iso();
                case EnumMasqueAffichage.MasqueHeureCourte: return GetMasqueNatif_HeureCourte_Iso();
                case EnumMasqueAffichage.MasqueHeureLongue: return GetMasqueNatif_HeureLongue_Iso();
                case EnumMasqueAffichage.MasqueDateHeure: return GetMasqueNatif_DateHeure_Iso();
                case EnumMasqueAffichage.MasqueDureeCourte: return GetMasqueNatif_DureeCourte_Iso();
                case EnumMasqueAffichage.MasqueDureeLongue: return GetMasqueNatif_DureeLongue_Iso();
                case EnumMasqueAffichage.MasquePersonnalised:
                default:
                    // Callers must handle custom masks themselves before calling this.
                    throw new InterneException("On ne peut pas créer un masque natif Custom à partir du type de masque Custom");
            }
        }

        /// <summary>
        /// Retourne le masque natif correspondant au masque d'affichage donné en paramètre
        /// </summary>
        /// <param name="typeMasque">Type du masque</param>
        /// <param name="general">The general.</param>
        /// <param name="separateurMillier">The separateur millier.</param>
        /// <param name="separateurDecimal">The separateur decimal.</param>
        /// <returns>retourne le masque Natif associé.</returns>
        public static string GetMasqueAffichage(EnumMasqueAffichage typeMasque, string general, string separateurMillier, string separateurDecimal)
        {
            // Unknown types fall through and give null instead of throwing, unlike GetMasqueNatif.
            string masqueNatif = null;
            switch (typeMasque)
            {
                case EnumMasqueAffichage.MasqueStandard: masqueNatif = GetMasqueAffichage_Standard(general); break;
                case EnumMasqueAffichage.MasqueTexte: masqueNatif = GetMasqueAffichage_Texte(); break;
                case EnumMasqueAffichage.Masque0Decimale: masqueNatif = GetMasqueAffichage_0Decimale(separateurMillier); break;
                case EnumMasqueAffichage.Masque1Decimale: masqueNatif = GetMasqueAffichage_Standard(separateurMillier, separateurDecimal, 1); break;
                case EnumMasqueAffichage.Masque2Decimales: masqueNatif = GetMasqueAffichage_Standard(separateurMillier, separateurDecimal, 2); break;
                case EnumMasqueAffichage.Masque3Decimales: masqueNatif = GetMasqueAffichage_Standard(separateurMillier, separateurDecimal, 3); break;
                case EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale: masqueNatif = GetMasqueAffichage_MonetaireMilliersInvariant(separateurMillier, 0); break;
                case EnumMasqueAffichage.MasqueKiloMonetaireEuro1Decimale: masqueNatif = GetMasqueAffichage_MonetaireMilliersInvariant(separateurMillier, 1); break;
                case EnumMasqueAffichage.MasqueKiloMonetaireEuro2Decimales: masqueNatif = GetMasqueAffichage_MonetaireMilliersInvariant(separateurMillier, 2); break;
                case EnumMasqueAffichage.MasqueKiloMonetaireEuro3Decimales: masqueNatif = GetMasqueAffichage_MonetaireMilliersInvariant(separateurMillier, 3); break;
                case EnumMasqueAffichage.MasqueEuros0Decimale: masqueNatif = GetMasqueAffichage_MonetaireSymboleInvariant(separateurMillier, separateurDecimal, 0); break;
                case EnumMasqueAffichage.MasqueEuros1Decimale: masqueNatif = GetMasqueAffichage_MonetaireSymboleInvariant(separateurMillier, separateurDecimal, 1); break;
                case EnumMasqueAffichage.MasqueEuros2Decimales: masqueNatif = GetMasqueAffichage_MonetaireSymboleInvariant(separateurMillier, separateurDecimal, 2); break;
                case EnumMasqueAffichage.MasqueEuros3Decimales: masqueNatif = GetMasqueAffichage_MonetaireSymboleInvariant(separateurMillier, separateurDecimal, 3); break;
                case EnumMasqueAffichage.MasqueKiloMonetaireDollar0Decimale: masqueNatif = GetMasqueAffichage_MonetaireMilliersDollarInvariant(separateurMillier, 0); break;
                case EnumMasqueAffichage.MasqueKiloMonetaireDollar1Decimale: masqueNatif = GetMasqueAffichage_MonetaireMilliersDollarInvariant(separateurMillier, 1); break;
                case EnumMasqueAffichage.MasqueKiloMonetaireDollar2Decimales: masqueNatif = GetMasqueAffichage_MonetaireMilliersDollarInvariant(separateurMillier, 2); break;
                case EnumMasqueAffichage.MasqueKiloMonetaireDollar3Decimales: masqueNatif = GetMasqueAffichage_MonetaireMilliersDollarInvariant(separateurMillier, 3); break;
                case EnumMasqueAffichage.MasqueDollars0Decimale: masqueNatif = GetMasqueAffichage_MonetaireSymboleDollarInvariant(separateurMillier, separateurDecimal, 0); break;
                case EnumMasqueAffichage.MasqueDollars1Decimale: masqueNatif = GetMasqueAffichage_MonetaireSymboleDollarInvariant(separateurMillier, separateurDecimal, 1); break;
                case EnumMasqueAffichage.MasqueDollars2Decimales: masqueNatif = GetMasqueAffichage_MonetaireSymboleDollarInvariant(separateurMillier, separateurDecimal, 2); break;
                case EnumMasqueAffichage.MasqueDollars3Decimales: masqueNatif = GetMasqueAffichage_MonetaireSymboleDollarInvariant(separateurMillier, separateurDecimal, 3); break;
                case EnumMasqueAffichage.MasquePourcentage0Decimale: masqueNatif = GetMasqueAffichage_PourcentageInvariant(); break;
                case EnumMasqueAffichage.MasquePourcentage1Decimale: masqueNatif = GetMasqueAffichage_PourcentageInvariant(separateurDecimal, 1); break;
                case EnumMasqueAffichage.MasquePourcentage2Decimales: masqueNatif = GetMasqueAffichage_PourcentageInvariant(separateurDecimal, 2); break;
                case EnumMasqueAffichage.MasquePourcentage3Decimales: masqueNatif = GetMasqueAffichage_PourcentageInvariant(separateurDecimal, 3); break;
                case EnumMasqueAffichage.MasqueComptable0Decimale: masqueNatif = GetMasqueAffichage_ComptableInvariant0Decimales(separateurMillier); break;
                case EnumMasqueAffichage.MasqueComptable2Decimales: masqueNatif = GetMasqueAffichage_ComptableInvariant2Decimales(separateurMillier, separateurDecimal); break;
                case EnumMasqueAffichage.MasqueDateCourte: masqueNatif = GetMasqueAffichage_DateCourte(); break;
                case EnumMasqueAffichage.MasqueDateLongue: masqueNatif = GetMasqueAffichage_DateLongue(); break;
                case EnumMasqueAffichage.MasqueHeureCourte: masqueNatif = GetMasqueAffichage_HeureCourte(); break;
                case EnumMasqueAffichage.MasqueHeureLongue: masqueNatif = GetMasqueAffichage_HeureLongue(); break;
                case EnumMasqueAffichage.MasqueDateHeure: masqueNatif = GetMasqueAffichage_DateHeure(); break;
                case EnumMasqueAffichage.MasqueDureeCourte: masqueNatif = GetMasqueAffichage_DureeCourte(); break;
                case EnumMasqueAffichage.MasqueDureeLongue: masqueNatif = GetMasqueAffichage_DureeLongue(); break;
                default: break;
            }
            // All backslashes are removed from the display result, so escaped characters come out
            // as plain text.
            return masqueNatif == null ? null : StringHelper.Remplacer(masqueNatif, @"\", string.Empty, System.StringComparison.OrdinalIgnoreCase);
        }
        #endregion


        #region Méthodes privées
        private static string GetMasqueAffichage_Standard(string general)
        {
            return general;
        }

        /// <summary>
        /// Retourne le masque natif standard
        /// </summary>
        /// <returns>Retourne le masque d'affichage</returns>
        private static string GetMasqueNatif_StandardInvariant()
        {
            return @"#,0.###############";
        }

        /// <summary>
        /// Retourne le masque d'affichage Texte
        /// </summary>
        /// <returns>Retourne le masque d'affichage</returns>
        private static string GetMasqueAffichage_Texte()
        {
            return Traduction.rs_Texte;
        }

        /// <summary>
        /// Retourne le masque natif
        /// </summary>
        /// <returns>retourne le masque natif</returns>
        private static string GetMasqueNatif_Texte()
        {
            return @"@";
        }

        /// <summary>
        /// Retourne le masque d'affichage à 0 décimale avec un séparateur de millier donné en paramètre.
        /// </summary>
        /// <param name="separateurMillier">Chaîne de caractères du séparateur de millier.</param>
        /// <returns>Retourne le masque d'affichage</returns>
        private static string GetMasqueAffichage_0Decimale(string separateurMillier)
        {
            // The culture sets the group size, while the separator comes from the caller.
            return GetMasqueAffichage_StandardInvariant(CultureInfo.CurrentCulture, separateurMillier);
        }

        /// <summary>
        /// Retourne le masque natif à 0 décimale avec le séparateur de millier de la culture invariante.
        /// </summary>
        private static string GetMasqueNatif_0Decimale()
        {
            CultureInfo cultureInvariante = CultureInfo.InvariantCulture;

            return GetMasqueAffichage_StandardInvariant(cultureInvariante, cultureInvariante.NumberFormat.NumberGroupSeparator);
        }

        /// <summary>
        /// Retourne le masque d'affichage à 0 décimale avec un séparateur de millier donné en paramètre.
        /// </summary>
        /// <param name="cultureInfo">Culture info.</param>
        /// <param name="separateurMillier">Chaîne de caractères du séparateur de millier.</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_StandardInvariant(CultureInfo cultureInfo, string separateurMillier)
        {
            // One '#' is already written before the separator, so size-1 more are padded. For a
            // group size of 3 with ",", the result is "#,##0".
            int tailleGroupe = cultureInfo.NumberFormat.NumberGroupSizes[0] == 0 ? 0 : cultureInfo.NumberFormat.NumberGroupSizes[0] - 1;
            return @"#" + separateurMillier + string.Empty.PadRight(tailleGroupe, '#') + "0";
        }

        /// <summary>
        /// Retourne le masque d'affichage à n décimales avec les séparateurs culturels ainsi que le séparateur décimal en paramètres.
        /// </summary>
        /// <param name="separateurMillier">Le séparateur utilisé pour les groupes de milliers.</param>
        /// <param name="separateurDecimal">Le séparateur utilisé pour sépéarer les décimales.</param>
        /// <param name="decimales">Le nombre de décimales à afficher.</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_Standard(string separateurMillier, string separateurDecimal, int decimales)
        {
            return GetMasqueAffichage_StandardInvariant(CultureInfo.CurrentCulture, separateurMillier, separateurDecimal, decimales);
        }

        /// <summary>
        /// Retourne le masque d'affichage à n décimales.
        /// </summary>
        /// <param name="decimales">Le nombre de décimales à afficher.</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueNatif_StandardInvariant(int decimales)
        {
            CultureInfo ciInvariante = CultureInfo.InvariantCulture;

            return GetMasqueAffichage_StandardInvariant(ciInvariante, ciInvariante.NumberFormat.NumberGroupSeparator, ciInvariante.NumberFormat.NumberDecimalSeparator, decimales);
        }

        /// <summary>
        /// Retourne le masque d'affichage à n décimales avec les séparateurs culturels ainsi que le séparateur décimal en paramètres.
        /// </summary>
        /// <param name="cultureInfo">Info de la culture.</param>
        /// <param name="separateurMillier">Le séparateur utilisé pour les groupes de milliers.</param>
        /// <param name="separateurDecimal">Le séparateur utilisé pour sépéarer les décimales.</param>
        /// <param name="decimales">Le nombre de décimales à afficher.</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_StandardInvariant(CultureInfo cultureInfo, string separateurMillier, string separateurDecimal, int decimales)
        {
            // For 2 decimals with "," and "." and a group size of 3, the result is "#,##0.00".
            return GetMasqueAffichage_StandardInvariant(cultureInfo, separateurMillier) + separateurDecimal + string.Empty.PadRight(decimales, '0');
        }

        /// <summary>
        /// Retourne le masque d'affichage monétaire en milliers d'euros.
        /// </summary>
        /// <param name="separateurMillier">Le séparateur entre les milliers utilisé</param>
        /// <param name="decimales">Le nombre de décimales à afficher</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_MonetaireMilliersInvariant(string separateurMillier, int decimales)
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            // Group size is read from the currency sizes here, not from the number sizes.
            int tailleGroupe = ci.NumberFormat.CurrencyGroupSizes[0] == 0 ? 0 : ci.NumberFormat.CurrencyGroupSizes[0] - 1;
            // With 0 decimals there is no decimal part; otherwise the culture separator is used.
            string stringDecimales = string.Empty;
            if (decimales > 0)
                stringDecimales = ci.NumberFormat.CurrencyDecimalSeparator + string.Empty.PadRight(decimales, '0');

            // The trailing comma follows the format rule that a comma right before the decimal
            // point, or at the end, divides the value by 1000.
            return @"#" + separateurMillier + string.Empty.PadRight(tailleGroupe, '#') + @"0" + stringDecimales + ",";
        }

        /// <summary>
        /// Retourne le masque natif monétaire en milliers d'euros.
        /// </summary>
        /// <param name="decimales">Le nombre de décimales à afficher</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueNatif_MonetaireMilliersInvariant(int decimales)
        {
            // Each extra decimal adds one more '0' after the comma. For 2 decimals the result is
            // "#,##0,00,".
            if (decimales == 0)
            {
                return "#,##0,";
            }
            return @"#,##0," + StringHelper.Repeter(@"0", decimales) + ",";
        }

        /// <summary>
        /// Retourne le masque d'affichage en euro (avec symbole monétaire, selon la culture) à N décimales.
        /// </summary>
        /// <param name="separateurMillier">chaine de caractère<see cref="string" />, le séparateur de millier utilisé</param>
        /// <param name="separateurDecimal">chaine de caractère<see cref="string" />, le séparateur decimal utilisé</param>
        /// <param name="decimales">entier<see cref="int" />, le nombre de décimales à afficher</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_MonetaireSymboleInvariant(string separateurMillier, string separateurDecimal, int decimales)
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            int tailleGroupe = ci.NumberFormat.CurrencyGroupSizes[0] == 0 ? 0 : ci.NumberFormat.CurrencyGroupSizes[0] - 1;
            string stringDecimales = string.Empty;
            if (decimales > 0)
            {
                stringDecimales = separateurDecimal + string.Empty.PadRight(decimales, '0');
            }

            // The last characters are appended exactly as they appear in the source; the resulting
            // string is stored and shown as is.
            return @"#" + separateurMillier + string.Empty.PadRight(tailleGroupe, '#') + @"0" + stringDecimales + "Â¤";
        }

        /// <summary>
        /// Retourne le masque natif en euro (avec symbole monétaire) à N décimales.
        /// </summary>
        /// <param name="decimales">entier<see cref="int" />, le nombre de décimales à afficher</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueNatif_MonetaireSymboleInvariant(int decimales)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            int tailleGroupe = ci.NumberFormat.CurrencyGroupSizes[0] == 0 ? 0 : ci.NumberFormat.CurrencyGroupSizes[0] - 1;
            string stringDecimales = string.Empty;
            if (decimales > 0)
            {
                stringDecimales = ci.NumberFormat.CurrencyDecimalSeparator + string.Empty.PadRight(decimales, '0');
            }

            // Uses the invariant currency separators, so the result does not depend on the user
            // culture.
            return @"#" + ci.NumberFormat.CurrencyGroupSeparator + string.Empty.PadRight(tailleGroupe, '#') + @"0" + stringDecimales + "Â¤";
        }

        /// <summary>
        /// Retourne le masque d'affichage monétaire en milliers de dollars.
        /// </summary>
        /// <param name="separateurMillier">chaine de caractère<see cref="string" />, le séparateur de millier utilisé</param>
        /// <param name="decimales">entier<see cref="int" />, le nombre de décimales à afficher</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_MonetaireMilliersDollarInvariant(string separateurMillier, int decimales)
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            int tailleGroupe = ci.NumberFormat.CurrencyGroupSizes[0] == 0 ? 0 : ci.NumberFormat.CurrencyGroupSizes[0] - 1;
            // Same as the euro thousands mask, but "$" sits before the scaling comma.
            string stringDecimales = ".00";
            if (decimales > 0)
                stringDecimales = ci.NumberFormat.CurrencyDecimalSeparator + string.Empty.PadRight(decimales, '0');

            return @"#" + separateurMillier + string.Empty.PadRight(tailleGroupe, '#') + @"0" + stringDecimales + "$,";
        }

        /// <summary>
        /// Retourne le masque natif monétaire en milliers de dollars.
        /// </summary>
        /// <param name="decimales">entier<see cref="int" />, le nombre de décimales à afficher</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueNatif_MonetaireMilliersDollarInvariant(int decimales)
        {
            // The result is identical to the euro thousands native mask, so the two types share
            // the same native text.
            if (decimales == 0)
            {
                return @"#,##0,";
            }
            return @"#,##0," + StringHelper.Repeter(@"0", decimales) + ",";
        }

        /// <summary>
        /// Retourne le masque d'affichage en dollar (avec symbole monétaire, selon la culture) à N décimales.
        /// </summary>
        /// <param name="separateurMillier">chaine de caractère<see cref="string" />, le séparateur de millier utilisé</param>
        /// <param name="separateurDecimal">chaine de caractère<see cref="string" />, le séparateur decimal utilisé</param>
        /// <param name="decimales">entier<see cref="int" />, le nombre de décimales à afficher</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_MonetaireSymboleDollarInvariant(string separateurMillier, string separateurDecimal, int decimales)
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            int tailleGroupe = ci.NumberFormat.CurrencyGroupSizes[0] == 0 ? 0 : ci.NumberFormat.CurrencyGroupSizes[0] - 1;
            string stringDecimales = string.Empty;
            if (decimales > 0)
            {
                stringDecimales = separateurDecimal + string.Empty.PadRight(decimales, '0');
            }

            return @"#" + separateurMillier + string.Empty.PadRight(tailleGroupe, '#') + @"0" + stringDecimales + "$";
        }

        /// <summary>
        /// Retourne le masque natif en dollar (avec symbole monétaire) à N décimales.
        /// </summary>
        /// <param name="decimales">entier<see cref="int" />, le nombre de décimales à afficher</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueNatif_MonetaireSymboleDollarInvariant(int decimales)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            int tailleGroupe = ci.NumberFormat.CurrencyGroupSizes[0] == 0 ? 0 : ci.NumberFormat.CurrencyGroupSizes[0] - 1;
            string stringDecimales = string.Empty;
            if (decimales > 0)
            {
                stringDecimales = ci.NumberFormat.CurrencyDecimalSeparator + string.Empty.PadRight(decimales, '0');
            }

            return @"#" + ci.NumberFormat.CurrencyGroupSeparator + string.Empty.PadRight(tailleGroupe, '#') + @"0" + stringDecimales + "$";
        }

        /// <summary>
        /// Retourne le masque d'affichage en pourcent.
        /// </summary>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_PourcentageInvariant()
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            // PercentPositivePattern values 0 to 3 place the symbol around the number. Any other
            // value throws.
            switch (ci.NumberFormat.PercentPositivePattern)
            {
                case 0: // n %
                    // In this branch the result is the "#,0" digit part, a space, then the symbol.
                    return @"#,0 " + ci.NumberFormat.PercentSymbol;

                case 1: // n%
                    return @"#,0" + ci.NumberFormat.PercentSymbol;

                case 2: // %n
                    return ci.NumberFormat.PercentSymbol + @" #,0";

                case 3: // % n
                    return ci.NumberFormat.PercentSymbol + @"#,0";

                default:
                    throw new InterneException(string.Format("CultureInfo.NumberFormat.PercentPositivePattern invalide : {0}", ci.NumberFormat.PercentPositivePattern));
            }
        }

        private static string GetMasqueAffichage_PourcentageInvariant(string separateurMillier, int decimales)
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            // The separateurMillier parameter is filled with the decimal separator by the caller.
            // For 2 decimals with "." the mask is "#,0.00".
            string masque = @"#,0" + separateurMillier + string.Empty.PadRight(decimales, '0');

            switch (ci.NumberFormat.PercentPositivePattern)
            {
                case 0: // n %
                    return masque + @" " + ci.NumberFormat.PercentSymbol;

                case 1: // n%
                    return masque + ci.NumberFormat.PercentSymbol;

                case 2: // %n
                    return ci.NumberFormat.PercentSymbol + @" " + masque;

                case 3: // % n
                    return ci.NumberFormat.PercentSymbol + masque;

                default:
                    throw new InterneException(string.Format("CultureInfo.NumberFormat.PercentPositivePattern invalide : {0}", ci.NumberFormat.PercentPositivePattern));
            }
        }

        /// <summary>
        /// Retourne le masque d'affichage en pourcent.
        /// </summary>
        /// <param name="decimales">entier<see cref="int" />, le nombre de décimales du masque.</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueNatif_PourcentageInvariant(int decimales)
        {
            // Always uses a period and a space before "%", whatever the culture. For 1 decimal the
            // result is "#,0.0 %".
            string masque = "#,0";

            if (decimales > 0)
                masque = masque + @"." + string.Empty.PadRight(decimales, '0');

            masque += " %";

            return masque;
        }

        /// <summary>
        /// Retourne le masque d'affichage du mode comptable sans décimale.
        /// </summary>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueNatif_ComptableInvariant0Decimales()
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            return GetMasqueNatif_ComptableInvariant(ci, ci.NumberFormat.NumberGroupSeparator);
        }

        /// <summary>
        /// Obtient le format natif comptable invariant.
        /// </summary>
        /// <param name="culture">Culture invariante</param>
        /// <param name="separateurMillier">Séparateur</param>
        /// <returns>Format</returns>
        private static string GetMasqueNatif_ComptableInvariant(CultureInfo culture, string separateurMillier)
        {
            int tailleGroupe = culture.NumberFormat.NumberGroupSizes[0] == 0 ? 0 : culture.NumberFormat.NumberGroupSizes[0] - 1;
            // Three sections are separated by ";": positive, negative in brackets, and zero shown
            // as "-". The negative section has no leading '#'.
            return "#" + separateurMillier + string.Empty.PadRight(tailleGroupe, '#') + @"0" + ";(" + separateurMillier + string.Empty.PadRight(tailleGroupe, '#') + "0);\"-\"";
        }

        /// <summary>
        /// Retourne le masque d'affichage du mode comptable sans décimale.
        /// </summary>
        /// <param name="separateurMillier">Le séparateur des milliers.</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_ComptableInvariant0Decimales(string separateurMillier)
        {
            return GetMasqueNatif_ComptableInvariant(CultureInfo.CurrentCulture, separateurMillier);
        }

        /// <summary>
        /// Retourne le masque d'affichage du mode comptable à 2 décimales.
        /// </summary>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueNatif_ComptableInvariant2Decimales()
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            return GetMasqueNatif_ComptableInvariant(ci, ci.NumberFormat.NumberGroupSeparator, ci.NumberFormat.NumberDecimalSeparator);
        }

        /// <summary>
        /// Retourne le masque d'affichage du mode comptable à 2 décimales.
        /// </summary>
        /// <param name="separateurMillier">Le séparateur des milliers</param>
        /// <param name="separateurDecimal">Le séparateur entre la partie entière et la partie décimale.</param>
        /// <returns>
        /// Retourne le masque d'affichage
        /// </returns>
        private static string GetMasqueAffichage_ComptableInvariant2Decimales(string separateurMillier, string separateurDecimal)
        {
            return GetMasqueNatif_ComptableInvariant(CultureInfo.CurrentCulture, separateurMillier, separateurDecimal);
        }

        /// <summary>
        /// Obtient le format natif comptable invariant.
        /// </summary>
        /// <param name="culture">Culture invariante</param>
        /// <param name="separateurMillier">Séparateur des milliers</param>
        /// <param name="separateurDecimal">Séparateur des décimales</param>
        /// <returns>Format de l'affichage comptable invariant.</returns>
        private static string GetMasqueNatif_ComptableInvariant(CultureInfo culture, string separateurMillier, string separateurDecimal)
        {
            int tailleGroupe = culture.NumberFormat.NumberGroupSizes[0] == 0 ? 0 : culture.NumberFormat.NumberGroupSizes[0] - 1;
            // The number of decimals comes from the culture's NumberDecimalDigits, not a fixed 2,
            // so the invariant culture gives 2 here.
            return "#" + separateurMillier + string.Empty.PadRight(tailleGroupe, '#') + @"0" + separateurDecimal + string.Empty.PadRight(culture.NumberFormat.NumberDecimalDigits, '0') + ";(" + separateurMillier + string.Empty.PadRight(tailleGroupe, '#') + "0" + separateurDecimal + string.Empty.PadRight(culture.NumberFormat.NumberDecimalDigits, '0') + ");\"-\"";
        }

        /// <summary>
        /// Retourne le masque d'affichage de date culturel à laide.
        /// </summary>
        /// <returns>Retourne un masaue d'affichage.</returns>
        private static string GetMasqueAffichage_DateCourte()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        /// <summary>
        /// Retourne le masque d'affichage de date courte ISO à laide.
        /// </summary>
        /// <returns>Retourne un masque d'affichage.</returns>
        private static string GetMasqueNatif_DateCourte_Iso()
        {
            return @"yyyy-MM-dd";
        }

        /// <summary>
        /// Retourne le masque d'affichage de date longue culturel à laide.
        /// </summary>
        /// <returns>Retourne un masque d'affichage.</returns>
        private static string GetMasqueAffichage_DateLongue()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
        }

        /// <summary>
        /// Retourne le masque d'affichage de date longue ISO à laide.
        /// </summary>
        /// <returns>Retourne un masque d'affichage.</returns>
        private static string GetMasqueNatif_DateLongue_Iso()
        {
            // "MMM" gives an abbreviated month name, so this native date mask still depends on the
            // formatting culture.
            return @"yyyy-MMM-dd";
        }

        /// <summary>
        /// Retourne le masque d'affichage d'heure culturel court à laide.
        /// </summary>
        /// <returns>Retourne un masque d'affichage.</returns>
        private static string GetMasqueAffichage_HeureCourte()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        }

        /// <summary>
        /// Retourne le masque d'affichage d'heure court à laide.
        /// </summary>
        /// <returns>Retourne un masque d'affichage.</returns>
        private static string GetMasqueNatif_HeureCourte_Iso()
        {
            return @"HH:mm";
        }

        /// <summary>
        /// Retourne le masque d'affichage d'heure culturel long à laide.
        /// </summary>
        /// <returns>Retourne un masque d'affichage.</returns>
        private static string GetMasqueAffichage_HeureLongue()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
        }

        /// <summary>
        /// Retourne le masque d'affichage d'heure long à laide.
        /// </summary>
        /// <returns>Retourne un masque d'affichage.</returns>
        private static string GetMasqueNatif_HeureLongue_Iso()
        {
            return @"HH:mm:ss";
        }

        private static string GetMasqueAffichage_DureeCourte()
        {
            string separateurTemps = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
            // Uses "HH", which formats as an hour of the day; it does not hold a total duration.
            return @"HH" + separateurTemps + @"mm";
        }

        private static string GetMasqueNatif_DureeCourte_Iso()
        {
            return IDS.masque_DureeCourte;
        }

        private static string GetMasqueAffichage_DureeLongue()
        {
            string separateurTemps = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
            return @"HH" + separateurTemps + @"mm" + separateurTemps + @"ss";
        }

        private static string GetMasqueNatif_DureeLongue_Iso()
        {
            return IDS.masque_DureeLongue;
        }

        /// <summary>
        /// Retourne le masque d'affichage de date-heure culturel à laide.
        /// </summary>
        /// <returns>Retourne un masque d'affichage.</returns>
        private static string GetMasqueAffichage_DateHeure()
        {
            return GetMasqueAffichage_DateCourte() + " " + GetMasqueAffichage_HeureCourte();
        }

        /// <summary>
        /// Retourne le masque d'affichage de date-heure ISO à laide.
        /// </summary>
        /// <returns>Retourne un masque d'affichage.</returns>
        private static string GetMasqueNatif_DateHeure_Iso()
        {
            return GetMasqueNatif_DateCourte_Iso() + " " + GetMasqueNatif_HeureCourte_Iso();
        }
        #endregion

        #region Methodes internes

        /// <summary>
        /// Permet la transformation du masque natif Access /WinDev en un masque .Net
        /// </summary>
        /// <param name="format">Le format du masque d'affichge au format natif Access/ WinDev</param>
        /// <returns>Le format du masque d'affichage au format .Net</returns>
        internal static string NettoyerMasque(string format)
        {
            // Null input stays null. This lets CorrigerMasqueSiBesoin detect a missing mask.
            if (format != null)
            {
                // A mask that already contains a backslash is treated as converted and returned
                // unchanged, which keeps repeated calls from escaping twice.
                if ((!format.Contains(@"\", System.StringComparison.Ordinal)) && (format.Contains(",", System.StringComparison.Ordinal)))
                {
                    string formatConverti = StringHelper.Remplacer(format, ",", @"\,", System.StringComparison.Ordinal);

                    // A "$0" mask gets two fixed decimals. Otherwise the escaped commas become
                    // escaped periods unless one is already present.
                    if (formatConverti.Contains(@"$0", System.StringComparison.Ordinal))
                        formatConverti = StringHelper.Remplacer(formatConverti, @"$0", "$0.00", System.StringComparison.Ordinal); // QR 1501
                    else
                    {
                        if ((formatConverti.Contains(@"\,", System.StringComparison.OrdinalIgnoreCase)) && (!formatConverti.Contains(@"\.", System.StringComparison.Ordinal))) // QR 1501
                        {
                            formatConverti = StringHelper.Remplacer(formatConverti, @"\,", @"\.", System.StringComparison.Ordinal);
                        }
                    }


                    return formatConverti;
                }
                return format;
            }
            return null;
        }
        #endregion
    }
}
