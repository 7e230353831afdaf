/*
 * Turns a raw value into a formula node that matches a field type, and builds equality filters
 * over a set of records from those nodes. The first GetFormule chooses a branch by EnumChamp:
 * dates become EncodeDate or EncodeDateHeure formulas built from integer parts, while times,
 * integers, decimals and booleans become literal nodes. Any value whose type has no branch, or
 * whose text fails to parse, becomes a Texte string node. The second GetFormule calls the first
 * for each record value. With one field it builds a single Equals over that field and all values;
 * with several fields it builds an Or of one And per record.
 */
#region using
using System;
using System.Collections.Generic;
using System.Globalization;
using MyCore.FW.Helper;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
#endregion using

namespace MyKernel.BI.Moteur.Generateur
{
    public static class GenerateurFormule
    {
        /// <summary>
        /// The value must not be null, because every path that is not a direct type match calls
        /// valeur.ToString(). A value that is already the right type is used as is; otherwise its
        /// text is parsed with the current culture.
        /// </summary>
        public static FormuleBase GetFormule(EnumChamp typeChamp, object valeur)
        {
            if (typeChamp.IsIn(EnumChamp.DateHeure, EnumChamp.Date))
            {
                DateTime dateTime;
                if (valeur is DateTime time)
                {

                    dateTime = time;

                    if (typeChamp == EnumChamp.DateHeure)
                    {
                        // Six integer arguments are passed, with seconds last, so fractions of a
                        // second are dropped: 14:05:09.750 gives hour 14, minute 5 and second 9.
                        return new FormuleXParametre(EnumFormule.EncodeDateHeure, new FormuleEntier(dateTime.Year), new FormuleEntier(dateTime.Month), new FormuleEntier(dateTime.Day), new FormuleEntier(dateTime.Hour), new FormuleEntier(dateTime.Minute), new FormuleEntier(dateTime.Second));
                    }
                    else
                    {
                        // A plain Date keeps only year, month and day, so any time part of the
                        // value is discarded.
                        return new Formule3Parametre(EnumFormule.EncodeDate, new FormuleEntier(dateTime.Year), new FormuleEntier(dateTime.Month), new FormuleEntier(dateTime.Day));
                    }
                }
                else if (DateTime.TryParse(valeur.ToString(), NumberFormatInfo.CurrentInfo, DateTimeStyles.None, out dateTime))
                {
                    if (typeChamp == EnumChamp.DateHeure)
                    {
                        return new FormuleXParametre(EnumFormule.EncodeDateHeure, new FormuleEntier(dateTime.Year), new FormuleEntier(dateTime.Month), new FormuleEntier(dateTime.Day), new FormuleEntier(dateTime.Hour), new FormuleEntier(dateTime.Minute), new FormuleEntier(dateTime.Second));
                    }
                    else
                    {
                        return new Formule3Parametre(EnumFormule.EncodeDate, new FormuleEntier(dateTime.Year), new FormuleEntier(dateTime.Month), new FormuleEntier(dateTime.Day));
                    }
                }
            }
            else if (typeChamp == EnumChamp.Heure)
            {
                TimeSpan timeSpan;
                if (valeur is TimeSpan)
                {
                    timeSpan = (TimeSpan)valeur;
                    // A TimeSpan is wrapped as it is, with no breakdown into components.
                    return new FormuleAbsenceSequence(timeSpan);
                }
                else if (TimeSpan.TryParse(valeur.ToString(), NumberFormatInfo.CurrentInfo, out timeSpan))
                {
                    return new FormuleAbsenceSequence(timeSpan);
                }
            }
            else if (typeChamp == EnumChamp.Entier)
            {
                // Only a boxed int matches here, so a long or short goes through the string parse
                // below. A value outside the int range, such as "3000000000", fails TryParse and
                // becomes text.
                if (valeur is int valeurInt)
                {
                    return new FormuleEntier(valeurInt);
                }
                else if (int.TryParse(valeur.ToString(), NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out var valeurIntNv))
                {
                    return new FormuleEntier(valeurIntNv);
                }
            }
            else if (typeChamp == EnumChamp.Decimal)
            {
                if (valeur is decimal valeurDec)
                {
                    return new FormuleDecimal(valeurDec);
                }
                else if (valeur is double valeurDb)
                {
                    ConsoleHelper.WriteLine("passage par un double");
                    // The explicit double-to-decimal cast throws OverflowException for NaN,
                    // infinities and values beyond the decimal range.
                    return new FormuleDecimal((decimal)valeurDb);
                }
                else
                {
                    var res = ConverterHelper.ToDecimal(valeur.ToString(), NumberFormatInfo.CurrentInfo);
                    // The converted value is used only when the conversion succeeded and returned
                    // a value; otherwise the text fallback applies.
                    if (res.IsOperationReussie && res.Retour != null)
                    {
                        return new FormuleDecimal(res.Retour.Value);
                    }
                }
            }
            else if (typeChamp == EnumChamp.Booleen)
            {
                if (valeur is bool valBool)
                {
                    return new FormuleAncestry(valBool);
                }
                else if (bool.TryParse(valeur.ToString(), out var valeurBoolNv))
                {
                    return new FormuleAncestry(valeurBoolNv);
                }
                else if (valeur.ToString() == "0")
                {
                    return new FormuleAncestry(false);
                }
                else if (valeur.ToString().IsIn("1", "-1"))
                {
                    return new FormuleAncestry(true);
                }
            }

            return new FormuleString(valeur.ToString(), EnumFormule.Texte);
        }

        /// <summary>
        /// Column i of each record is read as the value for champs[i], so records must list their
        /// values in the same order as the fields.
        /// </summary>
        public static FormuleBase GetFormule(IReadOnlyList<IMyIndex<Champ>> champs, IEnumerable<Enregistrement> enregistrements, bool isRequeteSource)
        {
            if (champs.Count == 1)
            {
                IMyIndex<Champ> chpSup = champs[0];

                List<FormuleBase> formules = new List<FormuleBase>();

                // The field goes first and the values follow it, so the Equals formula compares
                // the field against every value after it.
                formules.Add(new FormuleChamp(chpSup.Element, isRequeteSource));

                foreach (Enregistrement enr in enregistrements)
                {
                    // Only the first column of each record is read. With no records, Equals
                    // receives the field alone.
                    formules.Add(GetFormule(chpSup.Element.Type, enr[0]));
                }

                return new FormuleXParametre(EnumFormule.Equals, formules.ToArray());
            }
            else
            {
                List<FormuleBase> formulesOr = new List<FormuleBase>();
                foreach (Enregistrement enr in enregistrements)
                {
                    List<FormuleBase> formulesAnd = new List<FormuleBase>();
                    for (int iChamp = 0; iChamp < champs.Count; iChamp++)
                    {
                        IMyIndex<Champ> chpSup = champs[iChamp];
                        FormuleBase formuleVal = GenerateurFormule.GetFormule(chpSup.Element.Type, enr[iChamp]);
                        // Each record gives one field = value test per field, and the tests are
                        // combined with And.
                        formulesAnd.Add(new FormuleTest(new FormuleChamp(chpSup.Element, isRequeteSource), formuleVal, EnumOperateur.EgalA));
                    }
                    formulesOr.Add(new FormuleXParametre(EnumFormule.And, formulesAnd.ToArray()));
                }

                // With fields A and B and two records, the result is Or(And(A=a1, B=b1), And(A=a2,
                // B=b2)).
                return new FormuleXParametre(EnumFormule.Or, formulesOr.ToArray());
            }
        }
    }
}
