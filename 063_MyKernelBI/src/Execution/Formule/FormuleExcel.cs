/*
 * Represents an Excel formula that is kept only as text, together with the EnumFormule value that
 * declares its result kind. GetChampType turns that kind into an EnumChamp field type. Every value
 * accessor returns the rs_CasNonPrevu error instead of computing anything. EnumerateFormulas
 * yields no children, so the text is opaque to the rest of the formula tree.
 */
using MyCore.FW.Classe;
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>
    /// Formule Excel
    /// </summary>
    public sealed class FormuleExcel : FormuleBase
    {
        #region Variables privées
        /// <summary>
        /// Formula text exactly as passed to the constructor; this class never parses or changes
        /// it.
        /// </summary>
        private readonly string texteFormule;
        #endregion
        #region constructeur
        internal FormuleExcel(EnumFormule efm, string pTexteFormuleExcel)
            : base(efm)
        {
            texteFormule = pTexteFormuleExcel;
        }
        #endregion
        #region Méthodes Publiques
        /// <summary>
        /// Texte formule Excel
        /// </summary>
        public string TexteFormuleExcel {
            get { return texteFormule; }
        }
        #endregion
        #region methodes internes
        /// <summary>
        /// Type de l'élément
        /// </summary>
        /// <returns></returns>
        internal override EnumChamp GetChampType()
        {
            // Each Excel kind maps to exactly one field type, e.g. ExcelFloat gives Decimal. Any
            // other EnumFormule value throws InterneException, so a wrong kind passed to the
            // constructor is only caught here, when the type is first asked for.
            switch (Formule) {
                case EnumFormule.ExcelString:
                    return EnumChamp.Texte;
                case EnumFormule.ExcelInteger:
                    return EnumChamp.Entier;
                case EnumFormule.ExcelFloat:
                    return EnumChamp.Decimal;
                case EnumFormule.ExcelDate:
                    return EnumChamp.Date;
                case EnumFormule.ExcelDateTime:
                    return EnumChamp.DateHeure;
                case EnumFormule.ExcelTime:
                    return EnumChamp.Heure;
                case EnumFormule.ExcelBoolean:
                    return EnumChamp.Booleen;
                default:
                    throw new InterneException(@"Cas non prévu");
            }
        }
        /// <summary>
        /// None of the value accessors evaluates the formula: each one returns a failed result
        /// carrying rs_CasNonPrevu.
        /// </summary>
        internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver gte)
        {
            return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string?)null);
        }

        internal override RetourAvecErreur<string?> GetStringValue(IChampResolver gte)
        {
            return new RetourAvecErreur<string?>(Traduction.rs_CasNonPrevu, string.Empty);
        }

        internal override RetourAvecErreur<int?> ParseInteger(IChampResolver gte)
        {
            return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, (string?)null);
        }

        internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver gte)
        {
            return new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, (string?)null);
        }

        internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver gte)
        {
            return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, (string?)null);
        }

        internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver gte)
        {
            return new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, (string?)null);
        }

        /// <summary>
        /// Éléments internes
        /// </summary>
        /// <param name="efm">i</param>
        /// <returns></returns>
        internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? efm)
        {
            // Leaf node: it holds no sub-formula, so nothing is yielded whatever efm is.
            yield break;
        }
        #endregion
    }
}
