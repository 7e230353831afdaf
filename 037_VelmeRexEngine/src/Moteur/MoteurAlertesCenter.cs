/*
 * Marks record fields whose values meet an alert condition by wrapping them with theme colours.
 * GererAlertes walks the records and, for each field that has alerts, hands the stored value to
 * GetValeur. GetValeur keeps the alerts that IsTriggered accepts and wraps the value with the
 * colours of the last one. IsTriggered resolves both thresholds through GetStringValeur, either as
 * literal text or from a named zone. It then compares the value with them as numbers first, then
 * as dates, and falls back to text for equality and containment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;

using MyCore.FW.Helper;
using MyKernel.BI.Execution.Classe;
using MyKernel.Engine.Moteur.Interface;
using MyKernel.WV.Classe;

using MyTableur.FW.FW.MyEnum;

namespace VelmeRex.Engine.Moteur
{
    public static class MoteurAlertesCenter
    {
        #region Méthode   
        public static IEnumerable<Enregistrement> GererAlertes(IReadOnlyList<IChampAlerte> champs,
                IEnumerable<Enregistrement> enregistrements,
                IThemeDashboard themeDashboard,
                IReadOnlyRecuperateurValeursUtilisation recuperateurValeurs)
        {
            // Select is deferred, so records are only updated while the returned sequence is
            // enumerated. Each record is modified in place and then yielded.
            return enregistrements.Select(enregistrement =>
            {
                foreach (IChampAlerte champAlerte in champs)
                {
                    Object valeur = enregistrement.GetValeur(champAlerte.ID);

                    // A field with an empty alert list keeps its stored value untouched.
                    if (champAlerte.Alertes.Count != 0)
                    {
                        enregistrement.SetValeur(champAlerte.ID, GetValeur(champAlerte.Alertes, valeur, themeDashboard, recuperateurValeurs));
                    }
                }

                return enregistrement;
            });
        }

        private static Object GetValeur(IReadOnlyCollection<IAlerteCenter> alerteCenters, Object maValeur, IThemeDashboard themeDashboard, IReadOnlyRecuperateurValeursUtilisation recuperateurValeurs)
        {
            // Every alert is tested. When several match, the last one in collection order supplies
            // the colours; for example, with ">10 red" then ">50 orange", a value of 60 ends up
            // orange.
            List<IAlerteCenter> listValAlertes = alerteCenters.Where<IAlerteCenter>(va => IsTriggered(va, maValeur, recuperateurValeurs)).ToList<IAlerteCenter>();

            if (listValAlertes.Any())
            {
                IAlerteCenter alerte = listValAlertes.Last<IAlerteCenter>();
                // Both shades come from the same theme, one for the background and one for the
                // text, and are built only when an alert matched.
                NuancierAlerte nuancierFond = new NuancierAlerte(themeDashboard, NuancierAlerte.EnumTypeNuancierAlerte.Fond);
                NuancierAlerte nuancierPolice = new NuancierAlerte(themeDashboard, NuancierAlerte.EnumTypeNuancierAlerte.Texte);
                return new ValeurAlerte(maValeur, alerte.GetCouleurFond(nuancierFond), alerte.GetCouleurTexte(nuancierPolice));
            }

            // With no matching alert the original value is returned unwrapped.
            return maValeur;
        }

        /// <summary>
        /// Takes the numeric path when both the value and Detail1 parse as Double, otherwise the
        /// date path. Detail2 only matters for the two range types.
        /// </summary>
        private static Boolean IsTriggered(IAlerteCenter va, Object maValeur, IReadOnlyRecuperateurValeursUtilisation recuperateurValeurs)
        {
            Double number;
            Double floatNumber;
            Double floatNumberMax;
            Boolean isNum = false;
            Boolean isFloat = false;
            DateTime date = default(DateTime);
            DateTime dateMinFloatDate = default(DateTime);
            Boolean isDate = false;
            Boolean isDateTime = false;
            Boolean isDateMax = false;
            DateTime dateMaxFloatDate = default(DateTime);

            String valeur1 = GetStringValeur(va.Detail1, recuperateurValeurs);
            String valeur2 = GetStringValeur(va.Detail2, recuperateurValeurs);

            // For example, a value of "12" with Detail1 "10" gives isNum true, so TypeGreater
            // evaluates 12 > 10 and triggers.
            Boolean valeurUsed = Double.TryParse(maValeur.ToSecureString(), out number);

            isNum = valeurUsed & Double.TryParse(valeur1, out floatNumber);
            isFloat = Double.TryParse(valeur2, out floatNumberMax);

            // Date parsing is attempted only when the numeric path failed, so isNum and isDateTime
            // are never both true.
            if (!isNum)
            {
                valeurUsed = DateTime.TryParse(maValeur.ToSecureString(), out date);
                isDate = DateTime.TryParse(valeur1, out dateMinFloatDate);
                isDateTime = valeurUsed & isDate;
                isDateMax = DateTime.TryParse(valeur2, out dateMaxFloatDate);
            }

            switch (va.TypeAlerteAvancee)
            {
                case EnumAlerteAvanced.TypeGreater:

                    return isNum ? number > floatNumber : isDateTime && date > dateMinFloatDate;

                case EnumAlerteAvanced.TypeGreaterOrEqual:

                    return isNum ? number >= floatNumber : isDateTime && date >= dateMinFloatDate;

                case EnumAlerteAvanced.TypeLess:

                    return isNum ? number < floatNumber : isDateTime && date < dateMinFloatDate;

                // The date test comes first here, but because the two flags exclude each other the
                // result matches the ordering used in the cases above.
                case EnumAlerteAvanced.TypeLessOrEqual:

                    return isDateTime ? date <= dateMinFloatDate : isNum && number <= floatNumber;

                case EnumAlerteAvanced.TypeBetween:

                    // Between is inclusive and requires the upper bound to parse. For example, 5
                    // with bounds 5 and 10 triggers, while NotBetween uses the strict complement.
                    return isNum && isFloat ? number >= floatNumber && number <= floatNumberMax : isDateTime && isDateMax && date >= dateMinFloatDate && date <= dateMaxFloatDate;

                case EnumAlerteAvanced.TypeNotBetween:

                    return isNum && isFloat ? number < floatNumber || number > floatNumberMax : isDateTime && isDateMax && (date < dateMinFloatDate || date > dateMaxFloatDate);

                case EnumAlerteAvanced.TypeEqual:

                    // Outside dates, equality is case-insensitive text, so the value "10.0" does
                    // not equal a Detail1 of "10" even though both parse to the same number.
                    return isDateTime ? DateTime.Compare(dateMinFloatDate, date) == 0 : valeur1.Equals(maValeur.ToSecureString(), StringComparison.OrdinalIgnoreCase);

                case EnumAlerteAvanced.TypeNotEqual:

                    return isDateTime ? DateTime.Compare(dateMinFloatDate, date) != 0 : !valeur1.Equals(maValeur.ToSecureString(), StringComparison.OrdinalIgnoreCase);

                case EnumAlerteAvanced.TypeConteint:

                    // For dates the search runs over the parsed date's string form rather than the
                    // raw input. An empty Detail1 never matches.
                    if (DateTime.TryParse(maValeur.ToSecureString(), out DateTime dateV2))
                    {
                        if (!StringHelper.IsStringNullOrEmpty(valeur1) && dateV2.ToSecureString().Contains(valeur1, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (!StringHelper.IsStringNullOrEmpty(valeur1) && maValeur.ToSecureString().Contains(valeur1, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }

                        break;
                    }

                    break;

                // Alert types without a case never trigger.
                default:

                    return false;
            }

            return false;
        }

        private static String GetStringValeur(String valeurIHM, IReadOnlyRecuperateurValeursUtilisation recuperateurValeurs)
        {
            // A value starting with the parameter sign names a zone (the rest of the string). Its
            // first string is used, and a missing or empty zone yields an empty string, which
            // fails both number and date parsing.
            if (!valeurIHM.StartsWith(ConstanteGenerique.StringSigneParam, StringComparison.OrdinalIgnoreCase))
            {
                return valeurIHM;
            }

            if (recuperateurValeurs.HasZone(valeurIHM.Substring(1)))
            {
                IReadOnlyList<String> listzone = recuperateurValeurs.GetZoneString(valeurIHM.Substring(1));

                if (listzone.Count > 0)
                {
                    return listzone.First<String>();
                }

                return string.Empty;
            }

            return string.Empty;
        }
        #endregion

    }
}
