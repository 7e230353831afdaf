/*
 * Translates BI formula text between languages, and adds or removes a Trim or geolocation
 * normalization wrapper around a formula. Translation runs in three passes. TraduireFormuleEnTmp
 * swaps the text inside each known function's parentheses for generated placeholders.
 * TraduireFormuleTmpEnNom parses the result with the shared Irony grammar and renames the tokens
 * RecupererTokens collects, using a source-to-destination name map. TranslateFormule then writes
 * the saved arguments back. The removal methods parse the formula, find the first matching
 * function node depth-first with RechercherLaFonction, and cut its name and parentheses by
 * position from right to left, while the adding methods only build text and never parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Irony;
using Irony.Parsing;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Diagnostics;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule.Helper;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyKernel.BI.Moteur
{
    public static partial class MoteurGrammaireFormule
    {
        /// <summary>
        /// Built once in the static constructor from GrammaireFormule; every parsing method checks
        /// CanParse on it first, and a grammar that cannot parse makes translation return its
        /// errors while the removal methods throw.
        /// </summary>
        private static readonly LanguageData _languageData;

        #region Constructor

        /// <summary>
        /// The grammar is built once for the type and shared by every call; each parse uses its own parser.
        /// </summary>
        static MoteurGrammaireFormule()
        {
            _languageData = new LanguageData(new GrammaireFormule());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the formula untouched when both languages are equal; otherwise a failure from
        /// the placeholder pass or the parse pass is returned as is, and placeholders are replaced
        /// by their saved argument text only when both succeed.
        /// </summary>
        internal static RetourAvecErreur<string> TranslateFormule(string formule, EnumLangue langueOriginale, EnumLangue langueDestination)
        {
            if (langueOriginale.Equals(langueDestination))
            {
                return RetourAvecErreurHelper.Create(formule);
            }

            // dicoTmpNoms maps each generated placeholder to the argument text it replaced, in
            // insertion order.
            RetourAvecErreur<string> retourTraducTmp = TraduireFormuleEnTmp(formule, langueOriginale, out Dictionary<string, string> dicoTmpNoms);

            if (!retourTraducTmp.IsOperationReussie)
            {
                return retourTraducTmp;
            }

            RetourAvecErreur<string> retourTmp = TraduireFormuleTmpEnNom(retourTraducTmp.Retour, langueOriginale, langueDestination);

            if (!retourTmp.IsOperationReussie)
            {
                return retourTmp;
            }

            string formuleTmp = retourTmp.Retour;

            // Placeholders are restored after translation with an ordinal match, because each key
            // is an exact generated string; the last inserted is restored first, so an outer
            // argument holding an inner placeholder is put back before that placeholder.
            foreach (KeyValuePair<string, string> elt in dicoTmpNoms.Reverse())
            {
                formuleTmp = StringHelper.Remplacer(formuleTmp, elt.Key, elt.Value, StringComparison.Ordinal);
            }

            return RetourAvecErreurHelper.Create(formuleTmp);
        }

        #endregion

        #region Fonction privée

        /// <summary>
        /// Marks function names, then for each occurrence of each marked name moves the text
        /// between its parentheses into dicoTmpNoms under a fresh placeholder, and finally removes
        /// the marks. The result keeps the original names with placeholders as arguments, and a
        /// missing parenthesis stops the pass with a message naming the function.
        /// </summary>
        private static RetourAvecErreur<string> TraduireFormuleEnTmp(string formule, EnumLangue langueOriginale, out Dictionary<string, string> dicoTmpNoms)
        {
            dicoTmpNoms = new Dictionary<string, string>();
            string formuleTmp = formule;

            int numeroTmp = 0;

            #region Protéger les noms de formules dont une autre se termine pareil

            foreach (EnumFormule formuleBiTmp in FormuleBIHelper.GetFormulesSQLAgreges())
            {
                string nomTmp = FormuleBIHelper.GetNomFormule(formuleBiTmp, langueOriginale);
                // Aggregate names are marked by swapping Chaine.InterrogationPoint for
                // Chaine.SimpleEtoile; the search further down uses this marked form.
                string nomEtoileTmp = StringHelper.Remplacer(nomTmp, Chaine.InterrogationPoint, Chaine.SimpleEtoile, StringComparison.OrdinalIgnoreCase);

                formuleTmp = StringHelper.Remplacer(formuleTmp, nomTmp, nomEtoileTmp, StringComparison.OrdinalIgnoreCase);
            }

            #endregion

            #region Rajouter un @ a la fin des noms de formules dont une autre commence pareil

            foreach (EnumFormule enumFormule in FormuleBIHelper.GetFormulesGeneral())
            {
                string nomTmp = FormuleBIHelper.GetNomFormule(enumFormule, langueOriginale);
                string nomArobase = nomTmp + Chaine.Arobase;
                // Every case-insensitive occurrence of a general name gets Chaine.Arobase
                // appended, and the search further down looks for the name with that suffix.
                formuleTmp = StringHelper.Remplacer(formuleTmp, nomTmp, nomArobase, StringComparison.OrdinalIgnoreCase);
            }

            #endregion

            #region Protéger les parenthèse autour des formules
            
            // Each name is searched in the same marked form written above, aggregate names first,
            // then general ones, then Excel ones, which get no mark.
            IEnumerable<EnumFormule> formules = FormuleBIHelper.GetFormulesSQLAgreges().Concat(FormuleBIHelper.GetFormulesGeneral()).Concat(FormuleBIHelper.GetFormulesExcel());
            foreach (EnumFormule enumFormule in formules)
            {
                string nomTmp = FormuleBIHelper.GetNomFormule(enumFormule, langueOriginale);
                if (FormuleBIHelper.IsFormuleSQLAgrege(enumFormule))
                {
                    nomTmp = StringHelper.Remplacer(nomTmp, Chaine.InterrogationPoint, Chaine.SimpleEtoile, StringComparison.OrdinalIgnoreCase);
                }
                else if (FormuleBIHelper.IsFormuleGeneral(enumFormule))
                {
                    nomTmp += Chaine.Arobase;
                }

                int indexTmp = 0;

                do
                {
                    // The search resumes from indexTmp, which after a match sits just past the
                    // name, so the same occurrence is never captured twice.
                    indexTmp = formuleTmp.IndexOf(nomTmp, indexTmp, StringComparison.OrdinalIgnoreCase);

                    if (indexTmp != -1)
                    {
                        // Cherche le premier ouvrante
                        int positionOuvranteTmp = StringHelper.PositionCaractere(formuleTmp, '(', 1, 0, indexTmp, false);

                        if (-1 == positionOuvranteTmp)
                        {
                            // Either missing parenthesis ends the whole translation with an error
                            // carrying the marked name.
                            return RetourAvecErreurHelper.CreateAvecErreur<string>(string.Format(Traduction.rs_ParentheseOuvIntrouvableFonction, nomTmp));
                        }

                        int positionFermanteTmp = StringHelper.PositionCaractere(formuleTmp, ')', 1, 1, indexTmp, false);

                        if (-1 == positionFermanteTmp)
                        {
                            return RetourAvecErreurHelper.CreateAvecErreur<string>(string.Format(Traduction.rs_ParentheseOuvIntrouvableFonction, nomTmp));
                        }

                        // The captured argument excludes both parentheses. For example, '(' at 5
                        // and ')' at 12 give Substring(6, 6).
                        string stringAGarderTmp = formuleTmp.Substring(positionOuvranteTmp + 1, positionFermanteTmp - positionOuvranteTmp - 1);

                        // Placeholders come from a counter that only grows within one call, so
                        // keys never repeat and Add cannot meet a duplicate.
                        string nomFormuleTmp = ObtenirComptateurTmpLibre(ref numeroTmp, formule);
                        dicoTmpNoms.Add(nomFormuleTmp, stringAGarderTmp);

                        formuleTmp = formuleTmp.Remove(positionOuvranteTmp + 1, positionFermanteTmp - positionOuvranteTmp - 1);
                        // The Remove followed by the Insert at the same index swaps the argument
                        // for its placeholder, leaving name(placeholder).
                        formuleTmp = formuleTmp.Insert(positionOuvranteTmp + 1, nomFormuleTmp);

                        // The argument edit lies after the name, so indexTmp plus the name length
                        // still points just past this occurrence.
                        indexTmp += nomTmp.Length;
                    }
                } while (indexTmp != -1);
            }

            #endregion

            #region Convertir internes en textes

            // Undoes both markings, so later passes see the names as written in the source
            // language.
            foreach (EnumFormule enumFormule in FormuleBIHelper.GetFormulesSQLAgreges())
            {
                string nomTmp = FormuleBIHelper.GetNomFormule(enumFormule, langueOriginale);
                string nomEtoileTmp = StringHelper.Remplacer(nomTmp, Chaine.InterrogationPoint, Chaine.SimpleEtoile, StringComparison.OrdinalIgnoreCase);

                formuleTmp = StringHelper.Remplacer(formuleTmp, nomEtoileTmp, nomTmp, StringComparison.OrdinalIgnoreCase);
            }

            foreach (EnumFormule enumFormule in FormuleBIHelper.GetFormulesGeneral())
            {
                string nomTmp = FormuleBIHelper.GetNomFormule(enumFormule, langueOriginale);
                string nomArobase = nomTmp + Chaine.Arobase;
                formuleTmp = StringHelper.Remplacer(formuleTmp, nomArobase, nomTmp, StringComparison.OrdinalIgnoreCase);
            }

            #endregion

            return formuleTmp;
        }

        /// <summary>
        /// Builds Chaine.TmpDebut + number + Chaine.AccoladeFermante and raises the number until
        /// that id is absent from the original formula; compteur is left one past the number used.
        /// For example, compteur 0 and a formula already holding the id for 0 return the id for 1
        /// and leave compteur at 2.
        /// </summary>
        private static string ObtenirComptateurTmpLibre(ref int compteur, string formule)
        {
            string idTmp;
            do
            {
                idTmp = Chaine.TmpDebut + compteur + Chaine.AccoladeFermante;

                compteur++;

            } while (formule.Contains(idTmp, StringComparison.Ordinal));

            return idTmp;
        }

        /// <summary>
        /// Parses the placeholder formula and renames the collected tokens. A parse error returns
        /// the parser's first message with its line and column; a grammar that cannot parse returns
        /// its errors joined with Chaine.DeuxPoint.
        /// </summary>
        private static RetourAvecErreur<string> TraduireFormuleTmpEnNom(string formuleTmp, EnumLangue langueOriginale, EnumLangue langueDestination)
        {
            Dictionary<string, string> dicoTmpNoms = new Dictionary<string, string>();

            foreach (EnumFormule formule in FormuleBIHelper.GetToutesFormules())
            {
                // Keys are lower-cased source names, so the lookup in RemplacerLesFormules ignores
                // case. When two formulas share a source name, the first one listed keeps the
                // entry, and formulas with no source-language name are skipped.
                string nom = FormuleBIHelper.GetNomFormule(formule, langueOriginale)?.ToLower();

                if (!string.IsNullOrEmpty(nom) && !dicoTmpNoms.ContainsKey(nom))
                {
                    dicoTmpNoms.Add(nom, FormuleBIHelper.GetNomFormule(formule, langueDestination));
                }
            }

            if (_languageData.CanParse())
            {
                // Each call creates its own Parser over the shared language data.
                ParseTree parseTreeTmp = new Parser(_languageData).Parse(formuleTmp);

                if (parseTreeTmp.ParserMessages.Any())
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<string>(null, parseTreeTmp.ParserMessages[0].Message + Chaine.Debut + parseTreeTmp.ParserMessages[0].Location.Line + Chaine.VirgureEspace + parseTreeTmp.ParserMessages[0].Location.Column + Chaine.Fin);
                }

                List<Token> tokensTmp = new List<Token>();

                if (parseTreeTmp.Root != null)
                {
                    RecupererTokens(parseTreeTmp.Root, tokensTmp);
                }

                return RetourAvecErreurHelper.Create(RemplacerLesFormules(formuleTmp, tokensTmp, dicoTmpNoms));
            }

            return RetourAvecErreurHelper.CreateAvecErreur<string>(string.Empty, _languageData.Errors.Select(x => $"The grammar has some errors: {x.Message}").Concatener(Chaine.DeuxPoint));
        }

        /// <summary>
        /// Tokens are applied from the highest position down, so replacing a name with one of a
        /// different length never moves tokens still to be handled. For example, with tokens at 0
        /// and 10, editing at 10 first leaves position 0 valid.
        /// </summary>
        private static string RemplacerLesFormules(string formuleATrad, IEnumerable<Token> tokens, IDictionary<string, string> dictionnaire)
        {
            IOrderedEnumerable<Token> orderedTokensTmp = tokens.OrderByDescending(x => x.Location.Position);

            string returnTmp = formuleATrad;

            foreach (Token tokenTmp in orderedTokensTmp)
            {
                // A token whose lower-cased text is not a known source name is left unchanged.
                string keyTmp = tokenTmp.ValueString?.ToLower();

                if (dictionnaire.TryGetValue(keyTmp, out string value))
                {
                    returnTmp = returnTmp.Remove(tokenTmp.Location.Position, tokenTmp.Length);
                    returnTmp = returnTmp.Insert(tokenTmp.Location.Position, value);
                }
            }

            return returnTmp;
        }

        /// <summary>
        /// Walks the tree depth-first and keeps the first child's token of each node whose term is
        /// named Nom.MeTrimFormule or Nom.MeNormalizePrintableFormule, compared without case; these
        /// are the only tokens RemplacerLesFormules can rename.
        /// </summary>
        private static void RecupererTokens(ParseTreeNode noeud, ICollection<Token> tokens)
        {
            if (noeud.Term.Name.Equals(Nom.MeTrimFormule, StringComparison.OrdinalIgnoreCase) ||
                noeud.Term.Name.Equals(Nom.MeNormalizePrintableFormule, StringComparison.OrdinalIgnoreCase))
            {
                if (noeud.ChildNodes[0].Token != null)
                {
                    tokens.Add(noeud.ChildNodes[0].Token);
                }
            }

            if (noeud.ChildNodes.Any())
            {
                foreach (ParseTreeNode parseTreeNode in noeud.ChildNodes)
                {
                    RecupererTokens(parseTreeNode, tokens);
                }
            }
        }

        #endregion

        #region Fonction publique

        /// <summary>
        /// Parse messages are only written to the console, so the formula is still processed from
        /// whatever tree was built. Only the first matching Trim call found depth-first is removed;
        /// with no match or no root the formula comes back unchanged, and a grammar that cannot
        /// parse throws InterneException.
        /// </summary>
        public static string EnleverTrim(string formule, EnumLangue langue)
        {
            if (_languageData.CanParse())
            {
                ParseTree parseTreeTmp = new Parser(_languageData).Parse(formule);

                if (parseTreeTmp.ParserMessages.Any())
                {
                    ConsoleHelper.WriteLine(parseTreeTmp.ParserMessages[0].Message + Chaine.Debut + parseTreeTmp.ParserMessages[0].Location.Line + Chaine.VirgureEspace + parseTreeTmp.ParserMessages[0].Location.Column + Chaine.Fin);
                }

                string nomFormuleTrimTmp = FormuleBIHelper.GetNomFormule(EnumFormule.Trim, langue);

                List<Token> tokensTmp = new List<Token>();

                if (parseTreeTmp.Root != null)
                {
                    RecupererTokens(parseTreeTmp.Root, tokensTmp);
                }

                ParseTreeNode parseTreeNodeTmp = RechercherLaFonction(parseTreeTmp.Root, nomFormuleTrimTmp);

                string retourTmp = formule;

                if (parseTreeNodeTmp != null)
                {
                    // Removals go right to left (closing parenthesis, opening one, then the name)
                    // so each position read from the tree stays valid. For example, a
                    // four-character name at 0, '(' at 4, 'x' at 5 and ')' at 6 leave just 'x'.
                    retourTmp = retourTmp.Remove(parseTreeNodeTmp.ChildNodes[3].Span.Location.Position, 1);
                    retourTmp = retourTmp.Remove(parseTreeNodeTmp.ChildNodes[1].Span.Location.Position, 1);
                    retourTmp = retourTmp.Remove(parseTreeNodeTmp.ChildNodes[0].Token.Location.Position, parseTreeNodeTmp.ChildNodes[0].Token.Length);
                }

                return retourTmp;
            }

            throw new InterneException(TranslationHelper.GetMessage(MessageId.ErreurMoteurGrammaireFormule) + formule);
        }

        /// <summary>
        /// Wraps the whole formula in the Trim function of the given language without parsing, so
        /// an already wrapped formula gets a second wrapper.
        /// </summary>
        public static string AjouterTrim(string formule, EnumLangue langue)
        {
            string retourTmp = formule;
            string lastLaChaine = Chaine.ParentheseFermante;

            // Split always yields at least one element, even for an empty string. When the last
            // line contains Chaine.Commentaire, the closing text switches to
            // Chaine.ParentheseFermanteRetourLigne.
            string[] lsLaChaine = retourTmp.Split('\n');
            if (lsLaChaine[lsLaChaine.Length - 1].Contains(Chaine.Commentaire, StringComparison.OrdinalIgnoreCase))
            {
                lastLaChaine = Chaine.ParentheseFermanteRetourLigne;
            }

            retourTmp = FormuleBIHelper.GetNomFormule(EnumFormule.Trim, langue) + Chaine.ParentheseOuvrante + retourTmp + lastLaChaine;

            return retourTmp;
        }

        #region NormalizePrintable
        /// <summary>
        /// Removes the first call, found depth-first, to the normalization function mapped from
        /// geolocalisation, and geolocations with no mapped function return the formula unchanged.
        /// For FranceCommune, the second and third children of the argument node also go, matching
        /// the two extra arguments AjouterNormalize writes for it.
        /// </summary>
        public static string EnleverNormalize(string formule, EnumGeolocalisation geolocalisation, EnumLangue langue)
        {
            if (_languageData.CanParse())
            {
                ParseTree parseTreeTmp = new Parser(_languageData).Parse(formule);

                bool isCodePostalTmp = false;

                if (parseTreeTmp.ParserMessages.Any())
                {
                    ConsoleHelper.WriteLine(parseTreeTmp.ParserMessages[0].Message + Chaine.Debut + parseTreeTmp.ParserMessages[0].Location.Line + Chaine.VirgureEspace + parseTreeTmp.ParserMessages[0].Location.Column + Chaine.Fin);
                }

                EnumFormule? formuleBITmp = EnumGeolocalisationHelper.GetEnumFormule(geolocalisation);

                if (!formuleBITmp.HasValue)
                {
                    return formule;
                }

                if (geolocalisation == EnumGeolocalisation.FranceCommune)
                {
                    isCodePostalTmp = true;
                }

                string nomFormuleNormalizeTmp = FormuleBIHelper.GetNomFormule(formuleBITmp.Value, langue);

                List<Token> tokensTmp = new List<Token>();

                if (parseTreeTmp.Root != null)
                {
                    RecupererTokens(parseTreeTmp.Root, tokensTmp);
                }

                ParseTreeNode parseTreeNodeTmp = RechercherLaFonction(parseTreeTmp.Root, nomFormuleNormalizeTmp);

                string retourTmp = formule;

                if (parseTreeNodeTmp != null)
                {
                    // Right to left again: ')' first, then for FranceCommune the third and second
                    // argument children, so earlier positions stay correct.
                    retourTmp = retourTmp.Remove(parseTreeNodeTmp.ChildNodes[3].Span.Location.Position, 1);
                    if(isCodePostalTmp)
                    {
                        retourTmp = retourTmp.Remove(((parseTreeNodeTmp.ChildNodes[2] as ParseTreeNode).ChildNodes[2] as ParseTreeNode).Span.Location.Position, ((parseTreeNodeTmp.ChildNodes[2] as ParseTreeNode).ChildNodes[2] as ParseTreeNode).Span.Length);
                        retourTmp = retourTmp.Remove(((parseTreeNodeTmp.ChildNodes[2] as ParseTreeNode).ChildNodes[1] as ParseTreeNode).Span.Location.Position, ((parseTreeNodeTmp.ChildNodes[2] as ParseTreeNode).ChildNodes[1] as ParseTreeNode).Span.Length);

                        // Only the separators left between the inner expression and the removed
                        // closing parenthesis are deleted; commas inside the expression stay.
                        int debutVirgulesTmp = parseTreeNodeTmp.ChildNodes[2].ChildNodes[0].Span.Location.Position + parseTreeNodeTmp.ChildNodes[2].ChildNodes[0].Span.Length;
                        // finVirgulesTmp is the original ')' position moved left by the two
                        // removed lengths. For example, with 'N(a, p, f)', children at 2, 5 and 8
                        // of length 1 and ')' at 9 leave 'N(a, , ', debut 3 and fin 7. The commas
                        // there go, Trim gives 'N(a', and removing '(' and the name gives 'a'.
                        int finVirgulesTmp = parseTreeNodeTmp.ChildNodes[3].Span.Location.Position - parseTreeNodeTmp.ChildNodes[2].ChildNodes[2].Span.Length - parseTreeNodeTmp.ChildNodes[2].ChildNodes[1].Span.Length;
                        retourTmp = retourTmp.Substring(0, debutVirgulesTmp) + StringHelper.Remplacer(retourTmp.Substring(debutVirgulesTmp, finVirgulesTmp - debutVirgulesTmp), Chaine.Virgule, string.Empty, StringComparison.OrdinalIgnoreCase) + retourTmp.Substring(finVirgulesTmp);
                        retourTmp = retourTmp.Trim();
                    }
                    retourTmp = retourTmp.Remove(parseTreeNodeTmp.ChildNodes[1].Span.Location.Position, 1);
                    retourTmp = retourTmp.Remove(parseTreeNodeTmp.ChildNodes[0].Token.Location.Position, parseTreeNodeTmp.ChildNodes[0].Token.Length);
                }

                return retourTmp;
            }

            throw new InterneException(TranslationHelper.GetMessage(MessageId.ErreurMoteurGrammaireFormule) + formule);
        }

        /// <summary>
        /// Builds the wrapper text without parsing. For FranceCommune two extra arguments follow
        /// the formula. By default these are the quoted rs_CodePostal text and the False function
        /// name. When champCodePostal is given, they are a bracketed reference to that field,
        /// translated from identifier to name and back through MoteurTraductionChampFormule, and
        /// the True function name.
        /// </summary>
        public static string AjouterNormalize(string formule, EnumGeolocalisation geolocalisation, Champ champCodePostal, EnumLangue langue, ContainerGenerateurIdentifiantChamp fournisseurChamp)
        {
            string retourTmp = formule;

            string lastLaChaine = Chaine.ParentheseFermante;

            string stateTmp = string.Empty;
            string[] lsLaChaine = retourTmp.Split('\n');
            if (lsLaChaine[lsLaChaine.Length - 1].Contains(Chaine.Commentaire, StringComparison.OrdinalIgnoreCase))
            {
                lastLaChaine = Chaine.ParentheseFermanteRetourLigne;
            }

            EnumFormule? formuleBITmp = EnumGeolocalisationHelper.GetEnumFormule(geolocalisation);

            if (!formuleBITmp.HasValue)
            {
                return formule;
            }
            if (geolocalisation == EnumGeolocalisation.FranceCommune)
            {
                string paramcodePostal = StringHelper.AjouterGuillemets(Traduction.rs_CodePostal);
                string paramFalse = FormuleBIHelper.GetNomFormule(EnumFormule.False, langue);
                if (champCodePostal != null)
                {
                    paramcodePostal = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(
                        new TexteFormule(StringHelper.AjouterCrochet(MoteurTraductionChampFormule.TraduireIdentifiantChampEnNom(champCodePostal.Identifiant, fournisseurChamp)), langue),
                        fournisseurChamp,
                        EnumSensTraductionChamp.NomVersIdentifiant,
                        null);
                    paramFalse = FormuleBIHelper.GetNomFormule(EnumFormule.True, langue);
                }
                stateTmp = Chaine.VirgureEspace + paramcodePostal + Chaine.VirgureEspace + paramFalse;
            }

            retourTmp = FormuleBIHelper.GetNomFormule(formuleBITmp.Value, langue) + Chaine.ParentheseOuvrante + retourTmp + stateTmp + lastLaChaine;

            return retourTmp;
        }
        #endregion

        /// <summary>
        /// Searches depth-first, parent before children, returning the first Trim or normalization
        /// node whose name token equals nomFonction exactly, with case; a null tree or no match
        /// gives null.
        /// </summary>
        private static ParseTreeNode RechercherLaFonction(ParseTreeNode noeud, string nomFonction)
        {
            if (noeud == null)
            {
                return null;
            }

            if (noeud.Term.Name.Equals(Nom.MeTrimFormule, StringComparison.OrdinalIgnoreCase) ||
                                  noeud.Term.Name.Equals(Nom.MeNormalizePrintableFormule, StringComparison.OrdinalIgnoreCase))
            {
                if (noeud.ChildNodes[0].Token != null && noeud.ChildNodes[0].Token.ValueString == nomFonction)
                {
                    return noeud;
                }
            }

            if (noeud.ChildNodes.Any())
            {
                return noeud.ChildNodes.Select(enfant => RechercherLaFonction(enfant, nomFonction)).FirstOrDefault(resultat => resultat != null);
            }
            return null;
        }
        #endregion
    }
}
