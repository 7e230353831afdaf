/*
 * Evaluates regular-expression formulas over two child formulas, one giving the text to search and
 * one giving the pattern, plus an optional third child. The EnumFormule kind chooses the
 * operation. RegExp tests for a match through ParseBoolean. RegExpExtract and RegExpExtract3Params
 * return a matched substring, and RegExpReplace rewrites the text, all three through
 * GetStringValue. Each operation evaluates InputString first and then gets the pattern from
 * GetRegex, which keeps a compiled Regex in compiledRegex when the pattern child is a
 * FormuleString literal. The *Matches methods let callers check that each child's field type fits
 * what the chosen kind expects.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>
    /// Formule Regex
    /// </summary>
    public sealed class FormuleRegex : FormuleBase
    {
        #region Variables privées
        /// <summary>
        /// Input string
        /// </summary>
        public readonly FormuleBase InputString;
        /// <summary>
        /// Input Regex
        /// </summary>
        public readonly FormuleBase InputRegex;
        /// <summary>
        /// Param 3
        /// </summary>
        public readonly FormuleBase? Param3;
        
        /// <summary>
        /// Built lazily by GetRegex only when InputRegex is a FormuleString; for any other pattern
        /// child it stays null.
        /// </summary>
        private Regex? compiledRegex;
        #endregion
        #region constructeur
        internal FormuleRegex(EnumFormule efm, FormuleBase inputS, FormuleBase inputR, FormuleBase? param3 = null)
            : base(efm)
        {
            InputString = inputS;
            InputRegex = inputR;
            Param3 = param3;
        }
        #endregion
        #region Méthodes Publiques
        /// <summary>
        /// True only when the search child yields Texte, the single input type InputStringType
        /// accepts.
        /// </summary>
        internal bool InputStringMatches()
        {
            return InputStringType() == InputString.GetChampType();
        }

        internal bool InputRegexMatches()
        {
            return InputRegexType() == InputRegex.GetChampType();
        }

        /// <summary>
        /// The third child must have the type that ResultType gives: Entier for the extract kinds,
        /// Texte for RegExpReplace. When Param3 is missing, the null-conditional gives null, which
        /// never equals an enum value, so the result is false. ResultType throws InterneException
        /// for any kind other than the four regex ones.
        /// </summary>
        internal bool Param3Matches()
        {
            if (ResultType() == EnumChamp.Entier || ResultType() == EnumChamp.Texte) {
                return Param3?.GetChampType() == ResultType();
            }
            return false;
        }

        /// <summary>
        /// Le Type EnumChamp de InputString
        /// </summary>
        /// <returns></returns>
        internal EnumChamp InputStringType()
        {
            return EnumChamp.Texte;
        }

        /// <summary>
        /// Le Type EnumChamp de InputRegex
        /// </summary>
        /// <returns></returns>
        internal EnumChamp InputRegexType()
        {
            return EnumChamp.Texte;
        }

        /// <summary>
        /// Le Type EnumChamp de Param3
        /// </summary>
        /// <returns></returns>
        internal EnumChamp ResultType()
        {
            // This is the type Param3 must have, not the formula's own type, which GetChampType
            // gives. For example, RegExpExtract3Params expects an Entier index here but returns
            // Texte.
            switch (Formule) {
                case EnumFormule.RegExp:
                case EnumFormule.RegExpExtract:
                case EnumFormule.RegExpExtract3Params:
                    return EnumChamp.Entier;
                case EnumFormule.RegExpReplace:
                    return EnumChamp.Texte;
                default:
                    throw new InterneException(Traduction.rs_CasNonPrevu);
            }
        }
        #endregion
        #region methodes internes
        /// <summary>
        /// Type de l'élément
        /// </summary>
        /// <returns></returns>
        internal override EnumChamp GetChampType()
        {
            // RegExp yields a boolean match test; the other three kinds yield text.
            switch (Formule) {
                case EnumFormule.RegExp:
                    return EnumChamp.Booleen;
                case EnumFormule.RegExpExtract:
                case EnumFormule.RegExpExtract3Params:
                case EnumFormule.RegExpReplace:
                    return EnumChamp.Texte;
                default:
                    throw new InterneException(Traduction.rs_CasNonPrevu);
            }
        }

        internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver gte)
        {
            switch (Formule) {
                case EnumFormule.RegExp:
                    return MatchesRegex(gte);
                default:
                    // Kinds other than RegExp do not fail here; they report a successful false.
                    return new RetourAvecErreur<bool?>(false);
            }
        }

        internal override RetourAvecErreur<string?> GetStringValue(IChampResolver gte)
        {
            switch (Formule) {
                case EnumFormule.RegExpExtract:
                    return ExtractMatch(gte);
                case EnumFormule.RegExpExtract3Params:
                    return ExtractMatch(gte);
                case EnumFormule.RegExpReplace:
                    return ReplaceInText(gte);
                default:
                    // For RegExp read as a string, the result is built from the search child's own
                    // result rather than from a match.
                    return new RetourAvecErreur<string?>((IRetourAvecErreur)InputString.GetStringValue(gte));
            }
        }

        internal override RetourAvecErreur<int?> ParseInteger(IChampResolver gte)
        {
            return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, string.Empty);
        }

        internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver gte)
        {
            return new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, string.Empty);
        }

        internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver gte)
        {
            return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, string.Empty);
        }

        internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver gte)
        {
            return new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, string.Empty);
        }

        /// <summary>
        /// Éléments internes
        /// </summary>
        /// <param name="efm">i</param>
        /// <returns></returns>
        internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? efm)
        {
            // With efm null, every direct child is yielded; otherwise only the children whose
            // Formule passes IsFlag against efm. The children's own sub-formulas are not walked
            // here.
            if (efm == null || InputString.Formule.IsFlag(efm)) {
                yield return InputString;
            }

            if (efm == null || InputRegex.Formule.IsFlag(efm)) {
                yield return InputRegex;
            }

            if (efm == null || (Param3 != null && Param3.Formule.IsFlag(efm))) {
                // The inner null check covers the efm null case, where Param3 may still be absent.
                if (Param3 != null) yield return Param3;
            }
        }
        #endregion

        #region méthodes privées
        private RetourAvecErreur<bool?> MatchesRegex(IChampResolver gte)
        {
            var rteInput = InputString.GetStringValue(gte);
            // If evaluating the search text fails, that error is returned before any pattern is
            // built.
            if (!rteInput.IsOperationReussie) {
                return new RetourAvecErreur<bool?>((IRetourAvecErreur)rteInput);
            }

            // When the regex input is a literal string formula, the pattern is built once, on first
            // use, then reused for every later call on this instance; later edits to that literal's
            // element are not seen. Other regex inputs are evaluated on each call.
            var regex = GetRegex(gte, out var erreur);
            if (regex == null) {
                return new RetourAvecErreur<bool?>(erreur!);
            }

            // A null search text is matched as the empty string, so a pattern such as ^$ still
            // returns true.
            return regex.IsMatch(rteInput.Retour ?? string.Empty);
        }

        private RetourAvecErreur<string?> ExtractMatch(IChampResolver gte)
        {
            var rteInput = InputString.GetStringValue(gte);
            if (!rteInput.IsOperationReussie) {
                return new RetourAvecErreur<string?>((IRetourAvecErreur)rteInput);
            }

            var regex = GetRegex(gte, out var erreur);
            if (regex == null) {
                return new RetourAvecErreur<string?>(erreur!);
            }

            string? strRetour = string.Empty;
            // Two-parameter form: returns the first match, or the empty string when nothing
            // matches.
            if (Param3 == null) {
                strRetour = regex.Match(rteInput.Retour ?? string.Empty).Value;
            }
            else {
                // Param3 is a 1-based match index. With three matches, 2 returns the second match,
                // 5 is clamped to 3 and returns the last, and 0 or a negative value returns
                // rs_IndexNegatif. With no match at all, 1 is clamped to 0 and the empty string is
                // returned. Only the parsed value is read, not its error state, and a null index
                // also leaves the empty string.
                var param3 = Param3.ParseInteger(gte).Retour;
                var count = regex.Matches(rteInput.Retour ?? string.Empty).Count;
                var param3Tronque = param3 >= count ? regex.Matches(rteInput.Retour ?? string.Empty).Count : param3;
                if (param3 <= 0) {
                    return new RetourAvecErreur<string?>(string.Format(Traduction.rs_IndexNegatif, param3, string.Empty), (string?)null);
                }

                if (param3Tronque != null && param3Tronque.Value > 0) {
                    strRetour = regex.Matches(rteInput.Retour ?? string.Empty)[param3Tronque.Value - 1].Value;
                }
            }
            return strRetour;
        }

        private RetourAvecErreur<string?> ReplaceInText(IChampResolver gte)
        {
            var rteInput = InputString.GetStringValue(gte);
            if (!rteInput.IsOperationReussie) {
                return rteInput;
            }
            // Empty search text is returned as it is, without evaluating the pattern or Param3.
            if (string.IsNullOrEmpty(rteInput.Retour)) {
                return rteInput;
            }

            var rteInputR = InputRegex.GetStringValue(gte);
            if (!rteInputR.IsOperationReussie) {
                return rteInputR;
            }
            // An empty pattern returns the text unchanged, so Regex.Replace is never called with
            // it.
            if (string.IsNullOrEmpty(rteInputR.Retour)) {
                return rteInput;
            }

            var rteP3 = Param3?.GetStringValue(gte);
            // A failing replacement child also returns the text unchanged instead of reporting its
            // error; a missing Param3 makes every match be deleted, e.g. input a1b2 with pattern
            // \d gives ab.
            if (rteP3 != null && !rteP3.IsOperationReussie) {
                return rteInput;
            }

            // Unlike matching and extraction, the pattern here is evaluated on each call and never
            // cached, even when literal.
            return Regex.Replace(rteInput.Retour, rteInputR.Retour, rteP3?.Retour ?? string.Empty);
        }

        private Regex? GetRegex(IChampResolver gte, out IRetourAvecErreur? erreur)
        {
            erreur = null;
            // RegexOptions.Compiled adds a one-time build cost, which later calls on the same
            // instance then reuse.
            if (InputRegex is FormuleString fs) {
                if (compiledRegex == null) {
                    compiledRegex = new Regex(fs.Element, RegexOptions.Compiled);
                }
                return compiledRegex;
            }

            // Non-literal pattern: it is evaluated on each call and built without options. A null
            // value becomes the empty pattern, which matches at every position. An invalid pattern
            // makes the Regex constructor throw ArgumentException rather than return an error
            // result.
            var rteInputR = InputRegex.GetStringValue(gte);
            if (!rteInputR.IsOperationReussie) {
                erreur = (IRetourAvecErreur)rteInputR;
                return null;
            }
            return new Regex(rteInputR.Retour ?? string.Empty);
        }
        #endregion
    }
}
