/*
 * Checks and prepares formula text for the interpreter. The public checks parse the text with
 * Interpreter, then walk the tree: referenced fields must pass their own check, SQL-only or
 * Excel-only functions must not meet incompatible ones, and aggregated fields must not be mixed
 * with plain or differently flagged ones. The first failure is returned as a RetourAvecErreur.
 * Text helpers strip // comments, peel enclosing parentheses, count top-level separators and split
 * three-part calls. Type helpers match a parameter's type to a function kind, and FindChamp
 * resolves a field reference through the field provider.
 */
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyCore.FW.Helper;
using MyEnum =MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI;

namespace MyKernel.BI.Execution
{
    public static partial class Interpreteur
    {
        #region GetTypeFormule

        /// <summary>
        /// Parses the text with Interpreter, with no field owner and no number or date formats.
        /// References to the previous record are let through only when the execution kind allows
        /// them. On a parse failure its error is carried into a typed result; otherwise the parsed
        /// tree's TypeRetour is returned, and the return type's implicit conversion wraps it as a
        /// success.
        /// </summary>
        public static MyException.FW.Classe.RetourAvecErreur<MyEnum.EnumChamp> GetTypeFormule(string formule, MyTranslation.FW.MyEnum.EnumLangue langue, BI.Interface.IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp, Moteur.MyEnum.EnumTypeExecution execution)
        {
            var interpreteFormule = Interpreter(formule, langue, Moteur.MyEnum.TypeExecutionHelper.IsAutorisePreviousRecord(execution), fournisseurChamp, null, tableCorrespondanceOwner, null, null);

            if (!interpreteFormule.IsOperationReussie)
            {
                return MyException.FW.Classe.RetourAvecErreurHelper.ToRetour<MyEnum.EnumChamp>(interpreteFormule);
            }

            return interpreteFormule.Retour.TypeRetour;

        }

        #endregion GetTypeFormule

        #region IsFormuleValide

        /// <summary>
        /// Runs four checks in a fixed order and returns the first failure. The text must parse,
        /// and every field it references must pass RemplirChampUtilise. The tree must not combine
        /// SQL-only or Excel-only functions with incompatible ones. Aggregated fields must not be
        /// mixed with plain ones. Parsing comes first because each later check walks the parsed
        /// tree, and success is returned only when all four pass.
        /// </summary>
        public static IRetourAvecErreur IsFormuleValide(string formule, MyTranslation.FW.MyEnum.EnumLangue langue, BI.Interface.IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp, bool isTraductionFonctionSQLPossible, Moteur.MyEnum.EnumTypeExecution execution)
        {
            var interpreteFormule = Interpreter(formule, langue, Moteur.MyEnum.TypeExecutionHelper.IsAutorisePreviousRecord(execution), fournisseurChamp, null, tableCorrespondanceOwner, null, null);

            if (!interpreteFormule.IsOperationReussie)
            {
                return interpreteFormule;
            }

            // Distinct removes repeated field nodes before they are projected to their fields. The
            // loop stops at the first field whose check fails.
            foreach (var champUtilise in interpreteFormule.Retour.EnumererFormulesChamp().Distinct().Select(x => x.Champ))
            {
                // A new empty list is passed for each field, so nothing collected while checking
                // one field carries over to the next.
                var estChampValide = champUtilise.RemplirChampUtilise(new List<BI.Classe.Champ>(), champUtilise.Owner, true);

                if (!estChampValide.IsOperationReussie)
                {
                    return estChampValide;
                }

            }

            // The function-compatibility test runs before the aggregation rule, so a formula
            // breaking both reports the function conflict.
            IRetourAvecErreur isFormuleValide = IsFormuleValide(interpreteFormule.Retour, langue, execution, isTraductionFonctionSQLPossible);

            if (!isFormuleValide.IsOperationReussie)
            {
                return isFormuleValide;
            }

            // The field nodes are copied into a list because the aggregation check enumerates them
            // several times through All and FirstOrDefault.
            isFormuleValide = IsMelangeChampsAgreges(new List<Formule.FormuleChamp>(interpreteFormule.Retour.EnumererFormulesChamp()), execution, fournisseurChamp);

            if (!isFormuleValide.IsOperationReussie)
            {
                return isFormuleValide;
            }

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Unpacks the stored text and its language and delegates to the string-based check,
        /// passing every other argument unchanged.
        /// </summary>
        public static IRetourAvecErreur IsFormuleValide(BI.Classe.TexteFormule texteFormule, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp, BI.Interface.IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool isTraductionFonctionSQLPossible, Moteur.MyEnum.EnumTypeExecution execution)
        {
            return IsFormuleValide(texteFormule.TexteOrigine, texteFormule.Langue, tableCorrespondanceOwner, fournisseurChamp, isTraductionFonctionSQLPossible, execution);
        }

        #region IsFormuleValide private

        /// <summary>
        /// A Normal execution is accepted outright when the provider reports all generators valid.
        /// Otherwise a formula with no aggregated field passes, including one with no fields at
        /// all. If any field is aggregated, every field must be, and all must share the
        /// destination, source or possible flag. Example: two aggregated fields, one flagged
        /// destination only and the other source only, neither flagged possible, fail with the
        /// source-and-destination message.
        /// </summary>
        private static IRetourAvecErreur IsMelangeChampsAgreges(System.Collections.Generic.IReadOnlyCollection<Formule.FormuleChamp> listeChampsUtilises, Moteur.MyEnum.EnumTypeExecution execution, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp)
        {
            if (execution == Moteur.MyEnum.EnumTypeExecution.Normal)
            {
                if (fournisseurChamp.AllGenerateursValid())
                {
                    return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
                }
            }

            var premierChampAgrege = listeChampsUtilises.FirstOrDefault(x => x.Champ.IsAgrege);

            if (premierChampAgrege?.Champ == null)
            {
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }

            // From here at least one field is aggregated, so a single plain field is enough to
            // reject the formula.
            bool tousLesChampsSontAgregesOuTousDest = listeChampsUtilises.All(x => x.Champ.IsAgrege == true);

            if (!tousLesChampsSontAgregesOuTousDest)
            {
                return new MyException.FW.Classe.RetourAvecErreur(false, Traduction.rs_FormuleInvalideChampAgregeEtNonAgrege, null, false, null);
            }

            // Each flag is tested across the whole list, so the fields only need to agree on one
            // of the three flags.
            if (!listeChampsUtilises.All(x => x.Champ.IsTousChampsAgregeDestination) && !listeChampsUtilises.All(x => x.Champ.IsTousChampsAgregeSource) && !listeChampsUtilises.All(x => x.Champ.IsTousChampsAgregePossible))
            {
                return new MyException.FW.Classe.RetourAvecErreur(false, Traduction.rs_FormuleInvalideChampAgregeSourceEtDest, null, false, null);
            }

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }


        /// <summary>
        /// Runs two checks of the same shape, each failing when both of its lists have entries. The
        /// first sets SQL-only formulas against those the execution enumeration returns for this
        /// execution kind and translation setting. The second sets Excel-only formulas against
        /// those EnumerateFilteredByKind returns. Only the first entry of each list is named,
        /// translated into the requested language.
        /// </summary>
        private static IRetourAvecErreur IsFormuleValide(Formule.FormuleBase formuleBase, MyTranslation.FW.MyEnum.EnumLangue langue, Moteur.MyEnum.EnumTypeExecution execution, bool isTraductionFonctionSQLPossible)
        {
            // Both lists are materialized so they can be tested with Any and indexed at 0 without
            // enumerating the tree twice.
            var listFormuleSql = formuleBase.EnumererFormuleUniquementSQL().ToList();
            var formulesNonCompatibleAvecExecution = formuleBase.EnumerateFormulesForExecution(execution, isTraductionFonctionSQLPossible).ToList();

            if (listFormuleSql.Any() && formulesNonCompatibleAvecExecution.Any())
            {
                string nomFormuleSql = Formule.Helper.FormuleBIHelper.GetNomFormule(formulesNonCompatibleAvecExecution[0].Formule, langue);
                string nomFormuleNonCompatibleAvecExecution = Formule.Helper.FormuleBIHelper.GetNomFormule(listFormuleSql[0].Formule, langue);

                // The message receives the SQL-only formula's name first and the name taken from
                // the execution list second.
                return new MyException.FW.Classe.RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_LesFormulesXetYneSontPasCompatibles, nomFormuleNonCompatibleAvecExecution, nomFormuleSql), null, false, null);
            }

            var listeFormuleUniquementExcel = formuleBase.EnumererFormuleUniquementExcel().ToList();
            var formulesExcel = formuleBase.EnumerateFilteredByKind().ToList();

            // The Excel check is reached only when the SQL check passed, and the Excel-only name
            // comes first in its message.
            if (listeFormuleUniquementExcel.Any() && formulesExcel.Any())
            {
                string nomFormuleUniquementExcel = Formule.Helper.FormuleBIHelper.GetNomFormule(listeFormuleUniquementExcel[0].Formule, langue);
                string nomFormuleExcel = Formule.Helper.FormuleBIHelper.GetNomFormule(formulesExcel[0].Formule, langue);

                return new MyException.FW.Classe.RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_LesFormulesXetYneSontPasCompatibles, nomFormuleUniquementExcel, nomFormuleExcel), null, false, null);
            }

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }

        #endregion

        #endregion IsFormuleValide



        /// <summary>
        /// fonction pour traduire une formule
        /// </summary>
        public static IRetourAvecErreur<Formule.FormuleBase> Interpreter(BI.Classe.TexteFormule texteformule, bool aIsAutoriserPreviousRecord, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp, BI.Interface.IChampOwner gestionnaireChamp, BI.Interface.IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, NumberFormatInfo formatNumerique, DateTimeFormatInfo formatDate, MyEnum.EnumAgregation? agregationFiltre = null)
        {
            // Passes the original text and language of the stored formula on, together with every
            // other argument unchanged, including the optional aggregation filter.
            return Interpreter(texteformule.TexteOrigine, texteformule.Langue, aIsAutoriserPreviousRecord, fournisseurChamp, gestionnaireChamp, tableCorrespondanceOwner, formatNumerique, formatDate, agregationFiltre);
        }

        #region Interpreter Private

        /// <summary>
        /// Wraps the raw text in a result of the requested formula type, with the remaining
        /// constructor arguments set to null, false and an empty string; no parsing happens here.
        /// </summary>
        private static ResultatInterpretation<T> CreerFormule<T>(string formuleChamp) where T : Formule.FormuleBase
        {
            return new ResultatInterpretation<T>(formuleChamp, null, false, string.Empty);
        }

        #region CleanupFormule

        /// <summary>
        /// Removes // comments and trims the result. A // counts only outside single quotes, double
        /// quotes and square brackets, so text literals and bracketed column names keep their
        /// slashes. A backslash just before a quote or bracket stops it from toggling a literal or
        /// changing the depth. A comment runs up to the next \r\n, which is kept. With no \r\n
        /// later in the text, everything from the // onward is dropped, and a lone \n is not
        /// searched for.
        /// </summary>
        internal static string CleanupFormule(string formule)
        {
            // Annuler les commentaires inline
            bool isSimpleGuillemet = false;
            // Each quote kind toggles only while the other is closed, so an apostrophe inside
            // double quotes does not open a single-quoted literal.
            bool isDoubleGuillemet = false;
            // Square bracket nesting depth; quotes and comment markers are ignored while it is
            // above zero.
            int crochetOuvrant = 0;

            bool isWithSlash;

            for (var pos = 0; pos < formule.Length; pos++)
            {
                isWithSlash = (pos > 0 && formule[pos - 1] == '\\');

                if (!isDoubleGuillemet && !isSimpleGuillemet && !isWithSlash && formule[pos] == '[')
                {
                    crochetOuvrant++;
                }

                // Requiring a positive depth keeps a stray ']' from pushing the counter below
                // zero.
                if (!isSimpleGuillemet && !isDoubleGuillemet && !isWithSlash && formule[pos] == ']' && crochetOuvrant > 0)
                {
                    crochetOuvrant--;
                }

                // Ne pas en tenir compte si dans déclaration d'un nom de colonne. ["a//b" = champ]

                if (crochetOuvrant <= 0)
                {

                    // Si dans un texte, attention de bien ouvrir le guillemet
                    if (!isDoubleGuillemet && !isWithSlash && formule[pos] == '\'')
                    {
                        isSimpleGuillemet = !isSimpleGuillemet;
                    }

                    // Si dans un texte entre guillemets doubles
                    if (!isSimpleGuillemet && !isWithSlash && formule[pos] == '"')
                    {
                        isDoubleGuillemet = !isDoubleGuillemet;
                    }

                    // Si début de commentaire
                    if (!isDoubleGuillemet && !isSimpleGuillemet && formule[pos] == '/' && pos < formule.Length - 1 && formule[pos + 1] == '/')
                    {
                        // The loop bound reads the current length, so after a cut the scan carries
                        // on over the shortened text.
                        int index = formule.IndexOf("\r\n", pos + 1, StringComparison.Ordinal);
                        if (index == -1)
                        {
                            formule = formule.Substring(0, pos);
                        }
                        else
                        {
                            // Index moves back so that Substring(index + 1) resumes at the '\r'
                            // and the line break survives. Example: in "a // x\r\nb" the comment
                            // starts at 2 and \r\n is found at 6. Index becomes 5, and the text
                            // becomes "a \r\nb". When another '\r' comes just before the pair,
                            // index moves back two so that it is kept as well.
                            index = formule[index - 1] == '\r' ? index - 2 : index - 1;
                            formule = formule.Substring(0, pos) + formule.Substring(index + 1);
                        }
                    }
                }
            }

            return formule.Trim();
        }

        #endregion

        /// <summary>
        /// Peels outer parentheses only when they enclose the whole text. While the text starts
        /// with '(', the ')' position reported by StringHelper.PositionCaractere decides the step.
        /// No position drops just the leading '('. A position at the last character drops both
        /// ends. Any other position stops the loop. Empty text and text not starting with '(' come
        /// back untrimmed. Otherwise the result is trimmed once at the end, so inner whitespace, as
        /// in "( (a) )", ends the loop after one layer.
        /// </summary>
        private static string RetourneSousParenthese(string valeur)
        {
            // Cas ou il y a une parenthèse en debut et fin : (FL_MONTANT) 
            // On ne les supprime que s'il 'agit des parentheses de debut et fin 
            // et que le bon nombre de parenthèse
            // Ex : si le parametre est : (...) + (...) , il ne faut pas supprimer les parentheses

            if (valeur.Length == 0)
            {
                return valeur;
            }

            if (valeur[0] != '(')
            {
                return valeur;
            }

            do
            {
                var indexParentheseFermante = StringHelper.PositionCaractere(valeur, ')', 1, 1, 0, false);

                if (indexParentheseFermante == -1)
                {
                    //on revoit la chaine sans la premiere parenthese
                    valeur = valeur.Substring(1, valeur.Length - 1);
                }
                else if (indexParentheseFermante + 1 == valeur.Length)
                {
                    // on revoit la chaine sans les parentheses
                    valeur = valeur.Substring(1, valeur.Length - 2);
                }
                else
                {
                    break;
                }
            } while (valeur.Length > 0 && valeur[0] == '(');

            return valeur.Trim();
        }

        /// <summary>
        /// Repeats trim-then-peel until a pass changes nothing. This reaches the layers
        /// RetourneSousParenthese leaves behind when whitespace separates nested parentheses. "(
        /// (a) )" needs a second pass to reach "a", and a third pass finds no change.
        /// </summary>
        private static string RetourneFormuleValide(string formule)
        {
            string strContenu;
            do
            {
                strContenu = formule.Trim();
                formule = RetourneSousParenthese(strContenu);
            } while (!formule.Equals(strContenu, StringComparison.Ordinal));

            return formule.Trim();
        }

        /// <summary>
        /// True when PositionCaractere reports any one of '&lt;', '&gt;' or '='; each character is
        /// looked up on its own.
        /// </summary>
        private static bool ContientParametreComparaison(string strPartieTraitement)
        {
            return (StringHelper.PositionCaractere(strPartieTraitement, '<', 1, 0, 0, false) != -1 || StringHelper.PositionCaractere(strPartieTraitement, '>', 1, 0, 0, false) != -1 || StringHelper.PositionCaractere(strPartieTraitement, '=', 1, 0, 0, false) != -1);
        }

        /// <summary>
        /// Counts characters from the given set that sit at the top level: outside double-quoted
        /// text and outside any parentheses or square brackets. Single quotes are not tracked, and
        /// a double quote toggles even after a backslash. Example with ';': a;f(b;c);"x;y" gives 2,
        /// because the ';' inside f(...) and inside the quotes are skipped. A ')' before its '('
        /// makes the depth negative, and nothing is counted until it returns to zero.
        /// </summary>
        private static int NombreCaractereSepare(string strChaine, char[] tabCaractereAChercher)
        {
            int i;
            int intParenthese = 0;
            int intCrochetOuvert = 0;
            int intNombreParamCorrespondant = 0;
            bool isGuillemet = false;

            for (i = 0; i <= strChaine.Length - 1; i++)
            {
                if ('"' == strChaine[i])
                {
                    isGuillemet = !isGuillemet;
                }

                if (!isGuillemet)
                {
                    if ('(' == strChaine[i])
                    {
                        intParenthese++;
                    }

                    if (')' == strChaine[i])
                    {
                        intParenthese--;
                    }

                    if ('[' == strChaine[i])
                    {
                        intCrochetOuvert++;
                    }

                    if (']' == strChaine[i])
                    {
                        intCrochetOuvert--;
                    }

                    if (intParenthese == 0 && intCrochetOuvert == 0 && tabCaractereAChercher.Contains(strChaine[i]))
                    {
                        intNombreParamCorrespondant += 1;
                    }
                }
            }

            return intNombreParamCorrespondant;
        }

        /// <summary>
        /// Rejects text holding '.', ',' or the current culture's decimal separator, then relies on
        /// int.TryParse. Examples: "12" is true, "12.0" is false, and "3000000000" is false because
        /// it overflows Int32.
        /// </summary>
        private static bool CompareIsIntegerString(string valeurAComparer)
        {
            if (valeurAComparer.Contains('.'))
            {
                return false;
            }

            if (valeurAComparer.Contains(','))
            {
                return false;
            }

            if (valeurAComparer.Contains(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            bool integer = int.TryParse(valeurAComparer, out _);
            return integer;
        }

        /// <summary>
        /// Both ',' and '.' are first mapped to the current culture's decimal separator, so "1.5"
        /// and "1,5" parse alike under any culture.
        /// </summary>
        private static bool CompareIsNumeric(string valeurAComparer)
        {
            return decimal.TryParse(RemplacerSeparateurDecimal(valeurAComparer), out _);
        }

        private static string RemplacerSeparateurDecimal(string valeurAComparer)
        {
            string decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            // ',' is replaced first and '.' second. A text holding both marks, such as "1,000.5",
            // ends up with two separators and fails to parse.
            return StringHelper.Remplacer(StringHelper.Remplacer(valeurAComparer, ",", decimalSeparator, StringComparison.OrdinalIgnoreCase), ".", decimalSeparator, StringComparison.OrdinalIgnoreCase);
        }

        #region RetourneIndiceVariable

        /// <summary>
        /// Walks left from indiceDebut over characters that IsCaractereInutilisable accepts and
        /// stops at the first other character, returning the position just before the run. Position
        /// 0 is never examined. When the character at indiceDebut is itself outside the set,
        /// indiceDebut - 1 is returned, so the caller's Substring still starts at indiceDebut.
        /// </summary>
        private static int PositionCaractereDebutVariable(string texteATraite, int indiceDebut)
        {
            int i = indiceDebut;

            for (; i > 0; i--)
            {
                if (!IsCaractereInutilisable(texteATraite[i]))
                {
                    break;
                }
            }

            if (i == indiceDebut)
            {
                i = indiceDebut - 1;
            }

            return i;
        }

        /// <summary>
        /// Walks right over characters of the same set and returns the last one of the run, or the
        /// last character of the text. If the character at indiceDebut is outside the set,
        /// indiceDebut is returned unchanged.
        /// </summary>
        private static int PositionCaractereFinVariable(string texteATraite, int indiceDebut)
        {
            int i = indiceDebut;

            for (; i < texteATraite.Length; i++)
            {
                if (!IsCaractereInutilisable(texteATraite[i]))
                {
                    break;
                }
            }

            if (i != indiceDebut)
            {
                i--;
            }

            return i;
        }

        /// <summary>
        /// Returns, trimmed, the run of set characters and spaces around the position. When the
        /// character there is outside the set, the start is p - 1 and the end is p, so Substring(p,
        /// 1) yields that single character.
        /// </summary>
        private static string RetourneNomVariable(string texteATraiter, int indicePositionVariableATraiter)
        {
            int indexDebut = PositionCaractereDebutVariable(texteATraiter, indicePositionVariableATraiter);
            int indexFin = PositionCaractereFinVariable(texteATraiter, indicePositionVariableATraiter);

            return texteATraiter.Substring(indexDebut + 1, indexFin - indexDebut).Trim();
        }

        #endregion

        /// <summary>
        /// The set is Constante.StringFormule plus a space, rebuilt on each call.
        /// </summary>
        private static bool IsCaractereInutilisable(char caractere)
        {
            var caracteresInutilisables = Constante.StringFormule + ' ';
            return caracteresInutilisables.Contains(caractere);
        }

        /// <summary>
        /// Collects zone placeholders for seven value types in a fixed order: text, boolean, date,
        /// date-time, decimal, integer and time. For each type, the localized name of its zone
        /// formula drives RegexHelper.RetrouverNomZone. The names it returns are deduplicated per
        /// type, and each becomes a zone object of that type. The same name found under two types
        /// yields two zones.
        /// </summary>
        private static List<Formule.FormuleZone> CreerFormuleZones(string strFormuleAvecMotCle, MyTranslation.FW.MyEnum.EnumLangue langue)
        {
            var listeRetour = new List<Formule.FormuleZone>();

            // texte
            IEnumerable<string> listeTmpTexte = RegexHelper.RetrouverNomZone(strFormuleAvecMotCle, Formule.Helper.FormuleBIHelper.GetNomFormule(Formule.Helper.FormuleBIHelper.GetTypeFormuleZone(MyEnum.EnumChamp.Texte), langue)).Distinct();
            listeRetour.AddRange(listeTmpTexte.Select(x => new Formule.FormuleZoneTexte(x)));

            // booleen
            IEnumerable<string> listeTmpBool = RegexHelper.RetrouverNomZone(strFormuleAvecMotCle, Formule.Helper.FormuleBIHelper.GetNomFormule(Formule.Helper.FormuleBIHelper.GetTypeFormuleZone(MyEnum.EnumChamp.Booleen), langue)).Distinct();
            listeRetour.AddRange(listeTmpBool.Select(x => new Formule.FormuleZoneBool(x)));
            // date

            IEnumerable<string> listeTmpDate = RegexHelper.RetrouverNomZone(strFormuleAvecMotCle, Formule.Helper.FormuleBIHelper.GetNomFormule(Formule.Helper.FormuleBIHelper.GetTypeFormuleZone(MyEnum.EnumChamp.Date), langue)).Distinct();
            listeRetour.AddRange(listeTmpDate.Select(x => new Formule.FormuleZoneDate(x)));
            // datetime

            IEnumerable<string> listeTmpDatetime = RegexHelper.RetrouverNomZone(strFormuleAvecMotCle, Formule.Helper.FormuleBIHelper.GetNomFormule(Formule.Helper.FormuleBIHelper.GetTypeFormuleZone(MyEnum.EnumChamp.DateHeure), langue)).Distinct();
            listeRetour.AddRange(listeTmpDatetime.Select(x => new Formule.FormuleZoneDateHeure(x)));

            // decimal
            IEnumerable<string> listeTmpDouble = RegexHelper.RetrouverNomZone(strFormuleAvecMotCle, Formule.Helper.FormuleBIHelper.GetNomFormule(Formule.Helper.FormuleBIHelper.GetTypeFormuleZone(MyEnum.EnumChamp.Decimal), langue)).Distinct();
            listeRetour.AddRange(listeTmpDouble.Select(x => new Formule.FormuleZoneDecimal(x)));
            // entier
            IEnumerable<string> listeTmpInt = RegexHelper.RetrouverNomZone(strFormuleAvecMotCle, Formule.Helper.FormuleBIHelper.GetNomFormule(Formule.Helper.FormuleBIHelper.GetTypeFormuleZone(MyEnum.EnumChamp.Entier), langue)).Distinct();
            listeRetour.AddRange(listeTmpInt.Select(x => new Formule.FormuleZoneEntier(x)));
            // time
            IEnumerable<string> listeTmpTimeSpan = RegexHelper.RetrouverNomZone(strFormuleAvecMotCle, Formule.Helper.FormuleBIHelper.GetNomFormule(Formule.Helper.FormuleBIHelper.GetTypeFormuleZone(MyEnum.EnumChamp.Heure), langue)).Distinct();
            listeRetour.AddRange(listeTmpTimeSpan.Select(x => new Formule.FormuleZoneHeure(x)));

            return listeRetour;
        }

        /// <summary>
        /// Splits a three-argument call into its test, true and false parts. The text is first
        /// stripped of enclosing parentheses. It then needs an opening and a closing parenthesis
        /// reported by PositionCaractere, and exactly two top-level ';' between them; otherwise all
        /// three parts are null. The parts are cut at the first and second ';' that
        /// PositionCaractere reports in the whole text, and they are not trimmed.
        /// </summary>
        public static (string, string, string) RecupererParametres3Elements(string texte)
        {
            texte = RetourneFormuleValide(texte);

            int indiceomParenthese = StringHelper.PositionCaractere(texte, '(', 1, 0, 0, false);
            if (-1 == indiceomParenthese)
            {
                return (null, null, null);
            }

            int indiceParenthese = StringHelper.PositionCaractere(texte, ')', 1, 1, 0, false);
            if (-1 == indiceParenthese)
            {
                return (null, null, null);
            }

            var parametres = texte.Substring(indiceomParenthese + 1, indiceParenthese - indiceomParenthese - 1);
            // Nested calls, brackets and quoted text are skipped by the count, so a parameter text
            // such as a;g(b;c);d still has exactly two separators.
            int nombreSeparateur = NombreCaractereSepare(parametres, new[] { ';' });

            if (nombreSeparateur != 2)
            {
                return (null, null, null);
            }

            int indicePremierPointVirgule = StringHelper.PositionCaractere(texte, ';', 1, 1, 0, false);
            int indiceDeuxiemePointVirgule = StringHelper.PositionCaractere(texte, ';', 2, 1, 0, false);

            string partieTest = texte.Substring(indiceomParenthese + 1, indicePremierPointVirgule - indiceomParenthese - 1);
            string partiParametreVrai = texte.Substring(indicePremierPointVirgule + 1, indiceDeuxiemePointVirgule - indicePremierPointVirgule - 1);
            string partieParametreFaux = texte.Substring(indiceDeuxiemePointVirgule + 1, indiceParenthese - indiceDeuxiemePointVirgule - 1);

            return (partieTest, partiParametreVrai, partieParametreFaux);
        }

        #region InterpreterParNode private
        /// <summary>
        /// Builds the random-constant node: a presence-sequence formula of kind Random, already
        /// wrapped as a result.
        /// </summary>
        private static ResultatInterpretation<FormulePresenceSequence> InterpreterParNodeConstanteRandom()
        {
            return new ResultatInterpretation<FormulePresenceSequence>(new FormulePresenceSequence(MyEnum.EnumFormule.Random));
        }

        /// <summary>
        /// Builds the previous-record node as a new FormuleSiblings wrapped in a result.
        /// </summary>
        private static ResultatInterpretation<FormuleSiblings> InterpreterParNodePreviousRecord()
        {
            return new ResultatInterpretation<FormuleSiblings>(new FormuleSiblings());
        }

        /// <summary>
        /// Asks FormuleXParametre.GetParameterType for the type expected at index, passing only the
        /// parameters that parsed successfully. The index therefore counts within that filtered
        /// array, so a failed earlier parameter shifts later positions.
        /// </summary>
        private static MyEnum.EnumChamp FormulasTypeChampFromModalite(IEnumerable<IRetourAvecErreur<Formule.FormuleBase>> parametresValides, MyEnum.EnumFormule typeFormule, int index)
        {
            return Formule.FormuleXParametre.GetParameterType(parametresValides.Where(x => x.IsOperationReussie).Select(x => x.Retour).ToArray(), typeFormule, index);
        }

        /// <summary>
        /// Decides whether the parameter at indexParametre fits the type expected there for the
        /// given function kind. The parameter comes from the full array, while the expected type
        /// comes from the successful parameters only. Each kind has its own rule.
        /// </summary>
        private static bool RetourneValeurTypeParametre(IRetourAvecErreur<Formule.FormuleBase>[] parametresValides, MyEnum.EnumFormule typeFormule, int indexParametre)
        {
            var formule = parametresValides[indexParametre].Retour;
            MyEnum.EnumChamp typeChamp = FormulasTypeChampFromModalite(parametresValides, typeFormule, indexParametre);

            switch (typeFormule)
            {
                // For Min and Max, integer and time need an exact match. Decimal also accepts an
                // integer parameter, and date or date-time also accept a date-time one; text and
                // boolean never fit. Example: expected Decimal with an Entier parameter gives
                // true, and expected Entier with a Decimal parameter gives false.
                case MyEnum.EnumFormule.Max:
                case MyEnum.EnumFormule.Min:
                    switch (typeChamp) //est acceptable mais chiant à cause du format SQL et Excel
                    {
                        case MyEnum.EnumChamp.Entier:
                        case MyEnum.EnumChamp.Heure:
                            return formule.GetChampType() == typeChamp;

                        case MyEnum.EnumChamp.Decimal:
                            return formule.GetChampType() == typeChamp || formule.GetChampType() == MyEnum.EnumChamp.Entier;

                        case MyEnum.EnumChamp.Date:
                        case MyEnum.EnumChamp.DateHeure:
                            return formule.GetChampType() == typeChamp || formule.GetChampType() == MyEnum.EnumChamp.DateHeure;

                        default:
                            return false;
                    }
                // Addition and Multiplication look only at the expected type and ignore the
                // parameter's own type. Numeric, date and time expectations pass; text and boolean
                // fail.
                case MyEnum.EnumFormule.Addition:
                case MyEnum.EnumFormule.Multiplication:
                    switch (typeChamp)
                    {
                        case MyEnum.EnumChamp.Entier:
                        case MyEnum.EnumChamp.Decimal:
                        case MyEnum.EnumChamp.Date:
                        case MyEnum.EnumChamp.Heure:
                        case MyEnum.EnumChamp.DateHeure:
                            return true;

                        case MyEnum.EnumChamp.Texte:
                        case MyEnum.EnumChamp.Booleen:
                            // probleme avec cast div multiplication ou addition (moins accepte texte mais ça fonctionne quand même)
                            return false;

                        default:
                            return false;
                    }

                // Concat needs an exact match, except that a date or time position also takes a
                // date-time value; any other expected type falls through to false.
                case MyEnum.EnumFormule.Concat:
                    switch (typeChamp)
                    {
                        case MyEnum.EnumChamp.Texte:
                        case MyEnum.EnumChamp.Entier:
                        case MyEnum.EnumChamp.Decimal:
                        case MyEnum.EnumChamp.DateHeure:
                        case MyEnum.EnumChamp.Booleen:
                            if (formule.GetChampType() == typeChamp)
                            {
                                return true;
                            }
                            break;

                        case MyEnum.EnumChamp.Date:
                        case MyEnum.EnumChamp.Heure:
                            if (formule.GetChampType() == typeChamp || formule.GetChampType() == MyEnum.EnumChamp.DateHeure)
                            {
                                return true;
                            }
                            break;
                    }
                    return false;

                // CaseWhen switches on the parameter's own type instead. Integer and decimal are
                // interchangeable, and so are date and date-time; text, time and boolean need the
                // same expected type.
                case MyEnum.EnumFormule.CaseWhen:
                    switch (formule.GetChampType())
                    {
                        case MyEnum.EnumChamp.Texte:
                            return typeChamp == MyEnum.EnumChamp.Texte;

                        case MyEnum.EnumChamp.Entier:
                        case MyEnum.EnumChamp.Decimal:
                            return typeChamp.IsIn(MyEnum.EnumChamp.Entier, MyEnum.EnumChamp.Decimal);

                        case MyEnum.EnumChamp.Heure:
                            return typeChamp == MyEnum.EnumChamp.Heure;

                        case MyEnum.EnumChamp.Date:
                        case MyEnum.EnumChamp.DateHeure:
                            return typeChamp.IsIn(MyEnum.EnumChamp.Date, MyEnum.EnumChamp.DateHeure);

                        case MyEnum.EnumChamp.Booleen:
                            return typeChamp.IsIn(MyEnum.EnumChamp.Booleen);
                        default:
                            return false;
                    };

                // Equals and NotEquals require the parameter type to equal the expected type
                // exactly.
                case MyEnum.EnumFormule.Equals:
                case MyEnum.EnumFormule.NotEquals:
                    return formule.GetChampType() == typeChamp;

                // Every other kind: a text, date, date-time, time or boolean position accepts a
                // parameter of that type or of date-time. Any other expected type, integer and
                // decimal included, gives false.
                default:

                    if (typeChamp == MyEnum.EnumChamp.Texte || typeChamp == MyEnum.EnumChamp.Date || typeChamp == MyEnum.EnumChamp.DateHeure || typeChamp == MyEnum.EnumChamp.Heure || typeChamp == MyEnum.EnumChamp.Booleen)
                    {
                        return formule.GetChampType() == typeChamp || formule.GetChampType() == MyEnum.EnumChamp.DateHeure;
                    }

                    return false;
            }
        }

        #endregion

        /// <summary>
        /// Only a field-formula child has its identifier-based text translated into a display name,
        /// through MoteurTraductionChampFormule with the given language and lookup tables. Any
        /// other child gets the text back unchanged.
        /// </summary>
        private static string ExtraireNomChampDefinitionFormule(Formule.FormuleBase formuleEnfant, string nomSensFormule, MyTranslation.FW.MyEnum.EnumLangue langue, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp, BI.Interface.IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner)
        {
            if (formuleEnfant.Formule == MyEnum.EnumFormule.FormuleChamp)
            {
                return Moteur.MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new BI.Classe.TexteFormule(nomSensFormule, langue), fournisseurChamp, Moteur.EnumSensTraductionChamp.IdentifiantVersNom, tableCorrespondanceOwner);
            }

            return nomSensFormule;
        }



        #region FindChamp

        /// <summary>
        /// Resolves a field reference written as a name, or as name|other. The part before the
        /// first '|' is looked up by name first. If that misses, a text containing
        /// Constante.TableSeparateur is split by RegexHelper into table and field names for a table
        /// lookup. Otherwise the part after '|' is looked up with an empty table name, and parts
        /// after a second '|' are ignored. Example: "A|B" with no separator tries "A" and then "B";
        /// if both miss, the error names "B".
        /// </summary>
        internal static MyException.FW.Classe.RetourAvecErreur<BI.Classe.Champ> FindChamp(string champString, BI.Classe.ContainerGenerateurIdentifiantChamp fournisseurChamp)
        {
            var split = champString.Split('|');
            var champ = fournisseurChamp.FindChampByName(split[0]);
            if (champ == null)
            {
                if (champString.Contains(Constante.TableSeparateur, StringComparison.OrdinalIgnoreCase))
                {
                    RegexHelper.RecupererTableEtNomChamp(champString, out string nomTable, out string nomChamp);
                    champ = fournisseurChamp.FindChamp(nomTable, nomChamp, false, true);
                }
                else if (split.Length > 1)
                {
                    champ = fournisseurChamp.FindChamp(string.Empty, split[1], false, false);
                }
            }

            if (champ == null)
            {
                // The error names the part after '|' when there is one, else the text itself.
                if (split.Length > 1)
                {
                    return new MyException.FW.Classe.RetourAvecErreur<BI.Classe.Champ>((Exception)null, false, string.Format(Traduction.rs_ChpIntrouvable, split[1]));
                }

                return new MyException.FW.Classe.RetourAvecErreur<BI.Classe.Champ>((Exception)null, false, string.Format(Traduction.rs_ChpIntrouvable, split[0]));
            }

            return champ;
        }

        #endregion
        #endregion Interpreter Private
    }
}
