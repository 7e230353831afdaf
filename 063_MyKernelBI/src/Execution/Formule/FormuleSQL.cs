/*
 * Holds a SQL formula: the query text, the field and zone formulas it refers to, and the language
 * it was built for. The class only stores and exposes these parts. Like the other leaf formulas,
 * every value accessor returns the rs_CasNonPrevu error, and GetChampType only maps the declared
 * SQL kind to a field type. The query text is the one part that changes: RemplacerChampDansTexte
 * rewrites field ids in it through the private SetRequete, so a field can be renamed without
 * rebuilding the formula. For example, renaming prix to Cout turns SELECT Prix, PrixHT into SELECT
 * Cout, PrixHT. A $ in the new id is doubled so that it is inserted literally rather than read as
 * a group reference.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>
    /// Formule Sql
    /// </summary>
    public sealed class FormuleSQL : FormuleBase
    {
        #region Variables privées
        /// <summary>
        /// The constructor copies the given sequences into new lists, so later changes to the
        /// caller's collections do not reach this formula. GetChamps and GetZones return these same
        /// lists, so edits made through them do.
        /// </summary>
        private readonly List<FormuleChamp> champs;
        private readonly List<FormuleZone> zones;
        private readonly EnumLangue langue;
        /// <summary>
        /// Set only through SetRequete, both at construction and on each field rename.
        /// </summary>
        private string requete;
        #endregion
        #region constructeur
        /// <summary>
        /// Constructeur formule SQL
        /// </summary>
        /// <param name="efm"></param>
        /// <param name="pRequeteSql"></param>
        /// <param name="pListFChamps"></param>
        /// <param name="pListFZones"></param>
        /// <param name="pLangue"></param>
        internal FormuleSQL(EnumFormule efm, string pRequeteSql, IEnumerable<FormuleChamp> pListFChamps, IEnumerable<FormuleZone> pListFZones, EnumLangue pLangue)
            : base(efm)
        {
            // The query text is stored before the lists are filled; nothing in SetRequete depends
            // on them.
            SetRequete(pRequeteSql);
            champs = new List<FormuleChamp>(pListFChamps);
            zones = new List<FormuleZone>(pListFZones);
            langue = pLangue;
        }
        #endregion
        #region Méthodes Publiques

        internal List<FormuleChamp> GetChamps() {
            return champs;
        }
        internal List<FormuleZone> GetZones() {
            return zones;
        }
        internal EnumLangue GetLangue() {
            return langue;
        }
        /// <summary>
        /// Returns the current text, which includes every rename made so far.
        /// </summary>
        internal string GetRequete() {
            return requete;
        }
        /// <summary>
        /// Permet de modifier la requete SQL
        /// </summary>
        /// <param name="pReqt"></param>
        private void SetRequete(string pReqt)
        {
            requete = pReqt;
        }

        #endregion
        #region methodes internes
        /// <summary>
        /// Type de l'élément
        /// </summary>
        /// <returns></returns>
        internal override EnumChamp GetChampType()
        {
            // The plain and Agrege variants of a kind map to the same field type, e.g.
            // SQLFloatAgrege gives Decimal just like SQLFloat. Any other value throws
            // InterneException.
            switch (Formule) {
                case EnumFormule.SQLString:
                case EnumFormule.SQLStringAgrege:
                    return EnumChamp.Texte;
                case EnumFormule.SQLInteger:
                case EnumFormule.SQLIntegerAgrege:
                    return EnumChamp.Entier;
                case EnumFormule.SQLFloat:
                case EnumFormule.SQLFloatAgrege:
                    return EnumChamp.Decimal;
                case EnumFormule.SQLDate:
                case EnumFormule.SQLDateAgrege:
                    return EnumChamp.Date;
                case EnumFormule.SQLDateTime:
                case EnumFormule.SQLDateTimeAgrege:
                    return EnumChamp.DateHeure;
                case EnumFormule.SQLTime:
                case EnumFormule.SQLTimeAgrege:
                    return EnumChamp.Heure;
                case EnumFormule.SQLBoolean:
                case EnumFormule.SQLBooleanAgrege:
                    return EnumChamp.Booleen;
                default:
                    throw new InterneException(@"Cas non prévu");
            }
        }

        /// <summary>
        /// No SQL is evaluated in this class: each accessor returns a failed result carrying
        /// rs_CasNonPrevu.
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
            // Unlike FormuleRegex, a null efm yields nothing here. When efm has a value, only
            // field formulas whose Formule passes IsFlag are yielded; zones are never enumerated.
            if (efm != null) {
                foreach (var fc in GetChamps()) {
                    if(fc.Formule.IsFlag(efm)) yield return fc;
                }
            }
        }

        /// <summary>
        /// Permet de remplacer un texte par un autre dans la RequeteSql
        /// </summary>
        /// <param name="idChamp"></param>
        /// <param name="idNouveauChamp"></param>
        public void RemplacerChampDansTexte(string idChamp, string idNouveauChamp)
        {
            // Renames a field by replacing every whole occurrence of its id in the query text,
            // ignoring case; an id that is part of a longer name is left untouched.
            SetRequete(Regex.Replace(GetRequete(), @"(?<!\w)" + Regex.Escape(idChamp) + @"(?!\w)", idNouveauChamp.Replace("$", "$$"), RegexOptions.IgnoreCase));
        }
        #endregion
    }
}
