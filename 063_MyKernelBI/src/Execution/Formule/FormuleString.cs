/*
 * Wraps a literal piece of text as a formula node. GetStringValue is the only accessor that
 * succeeds, returning the current Element. Every other accessor returns the rs_CasNonPrevu error,
 * and the node has no children to enumerate.
 */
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
    /// Formule string
    /// </summary>
    public sealed class FormuleString : FormuleBase
    {
        #region Variables privées
        /// <summary>
        /// Can be changed through the Element setter, unlike the readonly text held by
        /// FormuleExcel.
        /// </summary>
        private string element;
        #endregion
        #region Constructeur
        /// <summary>
        /// The kind defaults to Texte and the caller may pass another one, but GetChampType reports
        /// Texte whatever kind was given.
        /// </summary>
        internal FormuleString(string texte, EnumFormule enumFormule = EnumFormule.Texte) :
            base(enumFormule)
        {
            element = texte;
        }
        #endregion
        #region Méthodes Publiques

        /// <summary>
        /// L'élément formule
        /// </summary>
        public string Element
        {
            get { return element; }
            // A FormuleRegex that uses this node as its pattern builds its Regex from the value
            // read at its first evaluation, so a later assignment here does not change that
            // pattern.
            set { element = value; }
        }
        #endregion
        #region methodes internes


        internal override EnumChamp GetChampType()
        {
            return EnumChamp.Texte;
        }

        internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver gte)
        {
            return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string?)null);
        }

        internal override RetourAvecErreur<string?> GetStringValue(IChampResolver gte)
        {
            // Element is read afresh on each call, so an assignment through the setter is seen by
            // the next evaluation.
            return RetourAvecErreurHelper.Create(Element);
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
        /// Eléments internes
        /// </summary>
        /// <param name="efm">m</param>
        /// <returns></returns>
        internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? efm)
        {
            // Leaf node: nothing is yielded, whether or not efm is null.
            if (efm == null) {
                yield break;
            }
        }
        #endregion
    }
}
