/*
 * Builds the text of filter formulas in the language of each filter. The group method walks a
 * filter tree recursively and joins the texts already stored on its leaf filters with the group's
 * operator label. The single-filter method rebuilds one filter's text and stores it through
 * SetTexte on TexteFormuleTelbeZa. It picks a format pattern from the operator and the number of
 * values, then fills it with the field expression and the values. The private extension helpers
 * turn raw values into formula literals or into calls wrapped in a formula name for that language.
 * The group text reads each leaf's TexteOrigine as it stands, so it only reflects per-filter texts
 * that exist when it is called.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MyKernel.BI.Moteur.Generateur
{
    /// <summary>
    /// Helper pour générer les textes de formule de filtre
    /// </summary>
    public static class GenerateurTexteFormuleFiltre
    {
        /// <summary>
        /// Génère le texte de formule d'un groupe de filtre
        /// </summary>
        /// <param name="groupe">Groupe de filtre</param>
        /// <returns></returns>
        public static string GenererTexteFormuleFiltreGroupe(FiltreGroupe groupe)
        {
            // The result is built by concatenation, so a group with an empty list yields an empty
            // string.
            string retour = string.Empty;
            for (int i = 0; i < groupe.Liste.Count; i++)
            {
                FiltreBase filtreBase = groupe.Liste[i];
                // Parentheses are added only when the group has more than one child; leaves A and
                // B with operator label L give "(A) L (B)", while a single leaf gives plain "A".
                if (groupe.Liste.Count > 1)
                {
                    retour += "(";
                }
                // Nested groups recurse. An item that is neither a group nor a Filtre adds no text
                // but still gets its parentheses and separator.
                if (filtreBase is FiltreGroupe)
                {
                    retour += GenererTexteFormuleFiltreGroupe((FiltreGroupe)filtreBase);
                }
                else if (filtreBase is Filtre)
                {
                    // A leaf's text is taken as already stored and is not regenerated here.
                    retour += ((Filtre)filtreBase).TexteFormuleTelbeZa.TexteOrigine;
                }
                if (groupe.Liste.Count > 1)
                {
                    retour += ")";
                }
                // The separator goes between items only, never after the last one.
                if (i != groupe.Liste.Count - 1)
                {
                    retour += " " + groupe.Operateur.GetLibelle() + " ";
                }
            }
            return retour;
        }

        /// <summary>
        /// Génère le texte de formule d'un filtre
        /// </summary>
        /// <param name="filtre">Filtre</param>
        /// <param name="isLower">Est ce que les valeurs alphanumériques sont en lower case</param>
        public static void GenererTexteFormuleFiltre(Filtre filtre, bool isLower)
        {
            // With no field, the filter's existing text is left untouched.
            if (filtre.Champ == null)
            {
                return;
            }
            // The filter's language selects both the formula names and the format patterns used
            // below.
            MyTranslation.FW.MyEnum.EnumLangue langue = filtre.TexteFormuleTelbeZa.Langue;
            // When isLower is set, the field expression is wrapped in the language's lower-case
            // formula call.
            string champ = MyKernel.BI.Helper.InterpreteurChampHelper.InterpreterChamp(filtre.Champ).GererCasseTexteFormuleFiltre(isLower, langue);
            // This stays 0 unless the operator takes two values. It is read by the Valeur,
            // Attribut, Variable and Champ branches, while the Zone branch asks the operator
            // directly.
            int nbChampAttendu = 0;
            if (filtre.Operateur.IsOperateurSansValeur())
            {
                // Operators without a value use the pattern for 0 values, which receives only the
                // field as {0}.
                filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(0, langue), champ), langue, filtre.Owner);
            }
            else
            {
                if (filtre.Operateur.IsOperateur2Valeurs())
                {
                    nbChampAttendu = 2;
                }
                switch (filtre.FiltreType)
                {
                    case EnumFiltre.Valeur:
                        EnumChamp champType = filtre.Champ.Type;
                        // Counting aggregations produce integers, so the values are formatted as
                        // Entier rather than as the field type; a count on a Texte field with
                        // value 5 is therefore not quoted.
                        if (filtre.Agregation.IsAgreged() && filtre.Agregation.IsIn(EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon))
                        {
                            champType = EnumChamp.Entier;
                        }
                        List<string> valeurs = filtre.Valeur1.Select((string b) => champType.GererValeur(b, langue)).ToList();
                        // Boolean values are normalised: "true"/"false" map to the True/False
                        // names, "0" or the False name map to False, any other integer or the True
                        // name map to True, and anything else is dropped. "0" is tested before the
                        // integer case so it cannot become True.
                        if (filtre.Champ.TypeAvecAgregation == EnumChamp.Booleen)
                        {
                            List<string> list = new List<string>();
                            foreach (string item in valeurs.ToList())
                            {
                                if (bool.TryParse(item, out var result))
                                {
                                    list.Add(FormuleBIHelper.GetNomFormule(result ? EnumFormule.True : EnumFormule.False, langue));
                                }
                                else if (item == "0" || string.Equals(item, FormuleBIHelper.GetNomFormule(EnumFormule.False, langue), StringComparison.OrdinalIgnoreCase))
                                {
                                    list.Add(FormuleBIHelper.GetNomFormule(EnumFormule.False, langue));
                                }
                                else if (int.TryParse(item, out var _) || string.Equals(item, FormuleBIHelper.GetNomFormule(EnumFormule.True, langue), StringComparison.OrdinalIgnoreCase))
                                {
                                    list.Add(FormuleBIHelper.GetNomFormule(EnumFormule.True, langue));
                                }
                            }
                            valeurs = list;
                        }
                        // Several values are comma-joined into one argument, and no values give an
                        // empty one.
                        string valeursMultiple = string.Empty;
                        if (valeurs.Count > 0)
                        {
                            valeursMultiple = string.Join(",", valeurs);
                        }
                        if (nbChampAttendu == 2)
                        {
                            // An empty second bound, as judged by IsVide, becomes the language's
                            // Null formula name.
                            string cle3 = (filtre.Valeur2.IsVide() ? FormuleBIHelper.GetNomFormule(EnumFormule.Null, langue) : champType.GererValeur(filtre.Valeur2, langue));
                            // Patterns for two-value operators use {0} for the field, {1} for the
                            // first values and {2} for the second bound.
                            filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(2, langue), champ, valeursMultiple, cle3), langue, filtre.Owner);
                        }
                        else
                        {
                            // The value count lets the operator choose its pattern. Only here are
                            // the joined values lower-cased as a whole: with isLower on a Texte
                            // field, values a and b become the lower-case call around "a","b".
                            filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(valeurs.Count, langue), champ, valeursMultiple.GererCasseTexteFormuleFiltre(isLower, langue)), langue, filtre.Owner);
                        }
                        break;
                    case EnumFiltre.Attribut:
                        {
                            string valeursAttributs = string.Empty;
                            if (filtre.Attribut1.Count > 0)
                            {
                                // A single attribute is wrapped in the attribute formula for the
                                // field type. Several attributes are joined with "|" without any
                                // wrapper, so ["x","y"] gives x|y.
                                valeursAttributs = ((filtre.Attribut1.Count != 1) ? filtre.Attribut1.Aggregate((string a, string b) => string.Concat(a, "|", b)) : filtre.Attribut1[0].GererValeurAttribut(filtre.Champ.Type, langue));
                            }
                            if (nbChampAttendu == 2)
                            {
                                // An empty second attribute goes through GererValeur with the
                                // field type instead. On a Texte field an empty string becomes two
                                // quotes, and on a Date field the failed parse leaves it empty.
                                string cle = ((!string.IsNullOrEmpty(filtre.Attribut2)) ? filtre.Attribut2.GererValeurAttribut(filtre.Champ.Type, langue) : filtre.Champ.Type.GererValeur(filtre.Attribut2, langue));
                                filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(2, langue), champ, valeursAttributs, cle), langue, filtre.Owner);
                            }
                            else
                            {
                                filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(filtre.Attribut1.Count, langue), champ, valeursAttributs), langue, filtre.Owner);
                            }
                            break;
                        }
                    case EnumFiltre.Variable:
                        {
                            string valeursVariable = string.Empty;
                            if (filtre.Variable1.Count > 0)
                            {
                                // Variables follow the attribute rules but are joined with commas
                                // when there are several.
                                valeursVariable = ((filtre.Variable1.Count != 1) ? filtre.Variable1.Aggregate((string a, string b) => a + "," + b) : filtre.Variable1[0].GererValeurVariable(filtre.Champ.Type, langue));
                            }
                            if (nbChampAttendu == 2)
                            {
                                string cle2 = ((!string.IsNullOrEmpty(filtre.Variable2)) ? filtre.Variable2.GererValeurVariable(filtre.Champ.Type, langue) : filtre.Champ.Type.GererValeur(filtre.Variable2, langue));
                                filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(2, langue), champ, valeursVariable, cle2), langue, filtre.Owner);
                            }
                            else
                            {
                                filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(filtre.Variable1.Count, langue), champ, valeursVariable), langue, filtre.Owner);
                            }
                            break;
                        }
                    case EnumFiltre.Champ:
                        {
                            string champDest = string.Empty;
                            if (filtre.ChampDest1 != null)
                            {
                                // Target fields are interpreted like the source field but are not
                                // lower-cased. A missing target leaves an empty argument in the
                                // pattern.
                                champDest = MyKernel.BI.Helper.InterpreteurChampHelper.InterpreterChamp(filtre.ChampDest1);
                            }
                            if (nbChampAttendu == 2)
                            {
                                string champDest2 = string.Empty;
                                if (filtre.ChampDest2 != null)
                                {
                                    champDest2 = MyKernel.BI.Helper.InterpreteurChampHelper.InterpreterChamp(filtre.ChampDest2);
                                }
                                filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(2, langue), champ, champDest, champDest2), langue, filtre.Owner);
                            }
                            else
                            {
                                // The one-value pattern is used even when ChampDest1 is null.
                                filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(1, langue), champ, champDest), langue, filtre.Owner);
                            }
                            break;
                        }
                    case EnumFiltre.Zone:
                        {
                            // Zone1 is always wrapped, even when empty, and zone values get no
                            // case handling.
                            string parametre = filtre.Zone1.GererValeurZone(filtre.Champ.Type, langue);
                            if (filtre.Operateur.IsOperateur2Valeurs())
                            {
                                string parametre2 = filtre.Zone2.GererValeurZone(filtre.Champ.Type, langue);
                                filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(2, langue), champ, parametre, parametre2), langue, filtre.Owner);
                            }
                            else
                            {
                                filtre.TexteFormuleTelbeZa.SetTexte(string.Format(filtre.Operateur.GetFormatFormule(1, langue), champ, parametre), langue, filtre.Owner);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Turns a raw value into a formula literal for the given type. Types without a case here,
        /// or values that fail to parse, are returned unchanged.
        /// </summary>
        private static string GererValeur(this EnumChamp typeChamp, string valeur, MyTranslation.FW.MyEnum.EnumLangue langue)
        {
            switch (typeChamp)
            {
                case EnumChamp.Texte:
                    {
                        // Embedded double quotes are doubled before the value is quoted, so ab"c
                        // becomes "ab""c".
                        string replaceApostrophe = valeur.Remplacer("\"", "\"\"", StringComparison.OrdinalIgnoreCase);
                        return string.Format("\"{0}\"", replaceApostrophe);
                    }
                case EnumChamp.Date:
                    // Parsing uses the invariant culture, so the input format does not depend on
                    // the machine locale. Year, month and day are concatenated as plain integers,
                    // with no zero padding.
                    if (System.DateTime.TryParse(valeur, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        return string.Concat(FormuleBIHelper.GetNomFormule(EnumFormule.EncodeDate, langue), "(", date.Year, ",", date.Month, ",", date.Day, ")");
                    }
                    break;
                case EnumChamp.DateHeure:
                    // The date-time form adds hour, minute and second as separate integer
                    // arguments to the EncodeDateHeure call.
                    if (System.DateTime.TryParse(valeur, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
                    {
                        return string.Concat(new object[] { FormuleBIHelper.GetNomFormule(EnumFormule.EncodeDateHeure, langue), "(", dateTime.Year, ",", dateTime.Month, ",", dateTime.Day, ",", dateTime.Hour, ",", dateTime.Minute, ",", dateTime.Second, ")" });
                    }
                    break;
                case EnumChamp.Heure:
                    // The time is rewritten as hh:mm:ss inside a StrToTime call. That format shows
                    // only the hours component, so any whole days in the TimeSpan are not shown.
                    if (System.TimeSpan.TryParse(valeur, CultureInfo.InvariantCulture, out var timeSpan))
                    {
                        return FormuleBIHelper.GetNomFormule(EnumFormule.StrToTime, langue) + "(\"" + timeSpan.ToString("hh':'mm':'ss", CultureInfo.InvariantCulture) + "\")";
                    }
                    break;
            }
            return valeur;
        }

        /// <summary>
        /// Wraps the text in the lower-case formula call only when isLower is set; otherwise it
        /// returns the text as is.
        /// </summary>
        private static string GererCasseTexteFormuleFiltre(this string parametre, bool isLower, MyTranslation.FW.MyEnum.EnumLangue langue)
        {
            if (isLower)
            {
                return FormuleBIHelper.GetNomFormule(EnumFormule.LowerCase, langue) + "(" + parametre + ")";
            }
            return parametre;
        }

        /// <summary>
        /// The wrapping formula is chosen by the field type through GetFormuleForAttribut, and the
        /// attribute name is placed unquoted inside the call.
        /// </summary>
        private static string GererValeurAttribut(this string valeur, EnumChamp typeValeur, MyTranslation.FW.MyEnum.EnumLangue langue)
        {
            return FormuleBIHelper.GetNomFormule(FormuleBIHelper.GetFormuleForAttribut(typeValeur), langue) + "(" + valeur + ")";
        }

        /// <summary>
        /// Same wrapping as for attributes, with the formula chosen by GetFormuleForVariable.
        /// </summary>
        private static string GererValeurVariable(this string valeur, EnumChamp typeValeur, MyTranslation.FW.MyEnum.EnumLangue langue)
        {
            return FormuleBIHelper.GetNomFormule(FormuleBIHelper.GetFormuleForVariable(typeValeur), langue) + "(" + valeur + ")";
        }

        private static string GererValeurZone(this string valeur, EnumChamp typeZone, MyTranslation.FW.MyEnum.EnumLangue langue)
        {
            // The formula for the zone comes from GetTypeFormuleZone for the field type, and the
            // zone value is inserted unquoted.
            return FormuleBIHelper.GetNomFormule(FormuleBIHelper.GetTypeFormuleZone(typeZone), langue) + "(" + valeur + ")";
        }
    }
}
