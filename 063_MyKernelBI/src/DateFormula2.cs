/*
 * Represents a date-time constant inside a formula: it stores an optional DateTime and reports its
 * field type as DateHeure. Only the DateTime and TimeSpan reads succeed. The boolean, string,
 * integer and decimal reads return an error result with the message Traduction.rs_CasNonPrevu. The
 * TimeSpan read keeps only the time of day of the value from GetDateValue.
 */
using System;
using System.Collections.Generic;

using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyTranslation.FW;

    /// <summary>
    /// Représente une constante date heure.
    /// </summary>
    internal sealed partial class DateFormula2 : FormuleBase
    {
        #region Champ privé
        /// <summary>
        /// Null stands for a constant with no date, and both the DateTime and TimeSpan reads pass
        /// that null through without raising an error.
        /// </summary>
        private readonly DateTime? dateValue;
        #endregion Champ privé

        #region Constructeur
        internal DateFormula2(EnumFormule typeFormule, DateTime? dateHeure)
            : base(typeFormule)
        {
            this.dateValue = dateHeure;
        }

        /// <summary>
        /// The DateTime constructor throws ArgumentOutOfRangeException for impossible parts, such
        /// as mois 13 or jour 30 with mois 2, so a bad constant fails here and not during
        /// evaluation.
        /// </summary>
        internal DateFormula2(EnumFormule typeFormule, int annee, int mois, int jour)
            : this(typeFormule, new DateTime(annee, mois, jour))
        {
        }

        internal DateFormula2(EnumFormule typeFormule, int annee, int mois, int jour, int heure, int minute, int seconde)
            : this(typeFormule, new DateTime(annee, mois, jour, heure, minute, seconde))
        {
        }
        #endregion Constructeur

        #region Méthode interne
        internal override EnumChamp GetChampType()
        {
            return EnumChamp.DateHeure;
        }
        internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver)
        {
            // Reading a date as a boolean is rejected: the result carries the rs_CasNonPrevu error
            // and a null value.
            return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
        }
        internal override RetourAvecErreur<string> GetStringValue(IChampResolver resolver)
        {
            // Unlike the other rejected reads, this one returns string.Empty as its value next to
            // the error.
            return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu, string.Empty);
        }
        internal override RetourAvecErreur<int?> ParseInteger(IChampResolver resolver)
        {
            return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, (string)null);
        }
        internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver)
        {
            return new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, (string)null);
        }
        internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver resolver)
        {
            return RetourAvecErreurHelper.Create<DateTime?>(GetDateValue());
        }
        internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver)
        {
            // With no date, the result is a successful null and not an error.
            if (!GetDateValue().HasValue)
            {
                return RetourAvecErreurHelper.Create<TimeSpan?>(null);
            }
            else
            {
                // The day count is set to 0, so the date part is dropped. For example, a value
                // whose time is 14:05:30.250 gives a TimeSpan of 14:05:30.250.
                return RetourAvecErreurHelper.Create<TimeSpan?>(new TimeSpan(0, GetDateValue().Value.Hour, GetDateValue().Value.Minute, GetDateValue().Value.Second, GetDateValue().Value.Millisecond));
            }
        }
        internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? uniquementFormule)
        {
            // The optional filter goes unchanged to GetFluxFormule, which supplies the
            // enumeration.
            return GetFluxFormule(uniquementFormule);
        }
        #endregion Méthode interne
    }
