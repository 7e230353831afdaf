/*
 * Holds a task schedule (frequency type, interval, weekdays, monthly day or weekday position,
 * shift, start/end window and intra-day repeats) and answers two questions about it: GenererResume
 * builds a human-readable summary from translated fragments, and ValiderFrequence decides whether
 * a given execution time matches the schedule. Both static entry points take the schedule's values
 * rather than relying on instance state, so the summary can be built from unsaved editor values.
 * Persistence runs through Charger and Enregistrer, which share the same keys; Charger resets
 * every field first and then applies ApplyLegacyStartDate to turn older layouts into the current
 * one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(
         Cle = nameof(Frequence),
         HasPostCharger = true)
     ]
    public sealed partial class Frequence : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Resetting in the constructor guarantees RecurrenceHebdomadaire is a non-null list, which
        /// ValiderFrequence, ApplyLegacyStartDate and Copy all dereference without a check.
        /// </summary>
        public Frequence()
        {
            ResetDefaults();
        }

        #region Static Method

        /// <summary>
        /// Tries the stored text as an enum name first, then again without its first character. If
        /// both attempts fail, Enum.TryParse leaves the result at default(EnumFrequenceMAJ), which
        /// is returned rather than an error.
        /// </summary>
        private static EnumFrequenceMAJ ParseFrequenceType(string enumFrequenceMAJ)
        {
            var enumFrequenceMAJ2 = enumFrequenceMAJ.Substring(1);
            if (Enum.TryParse(enumFrequenceMAJ, out EnumFrequenceMAJ frequenceMAJ))
            {
                return frequenceMAJ;
            }
            Enum.TryParse(enumFrequenceMAJ2, out frequenceMAJ);
            return frequenceMAJ;
        }

        #endregion

        #region Proprietary

        /// <summary>
        /// Master switch: when false, GenererResume returns the on-demand label and
        /// ValiderFrequence rejects every date.
        /// </summary>
        [ProprieteAutomatized(Cle = "FrequencyActive", ValeurParDefaut = false)]
        public bool IsRecurrenceActive { get; set; }

        [ProprieteAutomatized(
             Cle = "Frequency",
             CleGray = "FrequenceMAJ",
             NomFonctionConvertionGrayPink = "ConvertEnumFrequenceMAJGrey",
             ValeurParDefaut = EnumFrequenceMAJ.Quotidienne)]
        public EnumFrequenceMAJ FrequenceType { get; set; }

        /// <summary>
        /// Signification en fonction de la fréquence de la tache
        /// Quotidienne : Tous les x jour(s)
        /// Hebdomadaire: Toutes les x semaine(s)
        /// Mensuel: Tous les x mois
        /// Chaque année: Tous les x an(s)
        /// </summary>
        [ProprieteAutomatized(Cle = "Recurrence", ValeurParDefaut = 1)]
        public int Recurrence { get; set; }

        /// <summary>
        /// Only meaningful for weekly schedules; it is saved only when FrequenceType is
        /// Hebdomadaire, so after a reload of any other type it comes back empty.
        /// </summary>
        [ProprieteAutomatized(
             Cle = "RecurrenceWeekly",
             ValeurParDefaut = "$new List<DayOfWeek>()$",
             TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase,
             ConditionEnregistrer = nameof(FrequenceType) + " == EnumFrequenceMAJ.Hebdomadaire")]
        public List<DayOfWeek> RecurrenceHebdomadaire { get; set; }

        /// <summary>
        /// Selects between the two monthly modes: a fixed day number (RecurrenceMoisJourDuMois) or
        /// an ordinal weekday (PositionOrdinale plus JourDelaSemaine).
        /// </summary>
        [ProprieteAutomatized(Cle = "RecurrenceMonthly", ValeurParDefaut = EnumRecurrenceMensuelle.JoursDuMois)]
        public EnumRecurrenceMensuelle RecurrenceMois { get; set; }

        /// <summary>
        /// Day number used in the JoursDuMois monthly mode; ValiderFrequence adds Decalage to it,
        /// so day 1 with Decalage 2 matches the 3rd.
        /// </summary>
        [ProprieteAutomatized(
             Cle = "DayOfMonth",
             ValeurParDefaut = 1,
             ConditionEnregistrer = nameof(FrequenceType) + " == EnumFrequenceMAJ.Mensuelle && " +
                                    nameof(RecurrenceMois) + " == EnumRecurrenceMensuelle.JoursDuMois")]
        public int RecurrenceMoisJourDuMois { get; set; }

        /// <summary>
        /// Le premier jour, le second jour, le troisième jour,le quatrième jour, le dernier jour du mois:
        /// </summary>
        [ProprieteAutomatized(
             Cle = "OrdinalPosition",
             ValeurParDefaut = EnumPositionOrdinale.First,
             ConditionEnregistrer = nameof(FrequenceType) + " == EnumFrequenceMAJ.Mensuelle && " +
                                    nameof(RecurrenceMois) + " == EnumRecurrenceMensuelle.JoursDeLaSemaine")]
        public EnumPositionOrdinale PositionOrdinale { get; set; }

        /// <summary>
        /// Weekday used with PositionOrdinale in the JoursDeLaSemaine monthly mode, e.g. First +
        /// Monday means the first Monday of the month.
        /// </summary>
        [ProprieteAutomatized(
             Cle = "MonthlyDay",
             ValeurParDefaut = DayOfWeek.Monday,
             ConditionEnregistrer = nameof(FrequenceType) + " == EnumFrequenceMAJ.Mensuelle && " +
                                    nameof(RecurrenceMois) + " == EnumRecurrenceMensuelle.JoursDeLaSemaine")]
        public DayOfWeek JourDelaSemaine { get; set; }

        /// <summary>
        /// C'est le décalage
        /// Exemple jour du mois 1er mois tous les 2 mois soit l'impair soit le pair suivant si c'est le 1
        /// </summary>
        [ProprieteAutomatized(Cle = "Shift", ValeurParDefaut = 0)]
        public int Decalage { get; set; }

        /// <summary>
        /// Anchor of the schedule: its date bounds the valid range, its time of day fixes when
        /// occurrences fall each day, and its week or month is the origin for counting every N
        /// weeks or months.
        /// </summary>
        [ProprieteAutomatized(Cle = "StartDate", ValeurParDefaut = null)]
        public DateTime? DateDebut { get; set; }

        /// <summary>
        /// Inclusive upper bound checked by IsWithinRange; null means no end.
        /// </summary>
        [ProprieteAutomatized(Cle = "EndDate", ValeurParDefaut = null)]
        public DateTime? DateFin { get; set; }

        /// <summary>
        /// Espacement en minute après la première conssomation de la planification, la conssomation suivante.
        /// Exemple : Date de Début : 2025-05-25 08:00 et Espacement en minute est de 10 min.
        /// Permet de répeter la planification toutes les 10 minutes après la date de début de 08:10 à 08:50 
        /// </summary>
        [ProprieteAutomatized(Cle = "MinutesSpace", ValeurParDefaut = 0)]
        public int EspacementMinutes { get; set; }

        /// <summary>
        /// Step in minutes between occurrences inside the EspacementMinutes window; with a window
        /// of 30 and a step of 10, the occurrences are at +0, +10, +20 and +30.
        /// </summary>
        [ProprieteAutomatized(Cle = "MinutesRecurrence", ValeurParDefaut = 1)]
        public int RecurrenceMinutes { get; set; }

        /// <summary>
        /// In the JoursDuMois monthly mode this flag takes precedence over RecurrenceMoisJourDuMois
        /// and Decalage, both in the summary and in ValiderFrequence.
        /// </summary>
        [ProprieteAutomatized(Cle = "LastDayMonthActive", ValeurParDefaut = false)]
        public bool IsDernierJourDuMois { get; set; }

        #endregion

        #region Methods public

        /// <summary>
        /// Convenience overload that feeds the current property values to the static builder.
        /// </summary>
        public string GenererResume()
        {
            return GenererResume(
                this.IsRecurrenceActive,
                this.FrequenceType,
                this.Recurrence,
                this.RecurrenceHebdomadaire,
                this.RecurrenceMois,
                this.PositionOrdinale,
                this.JourDelaSemaine,
                this.DateDebut,
                this.DateFin,
                this.Decalage,
                this.RecurrenceMoisJourDuMois,
                this.EspacementMinutes,
                this.RecurrenceMinutes,
                this.IsDernierJourDuMois);
        }

        /// <summary>
        /// Produces the summary by appending fragments: frequence label or interval text, then the
        /// monthly detail, then the occurrence times, then the end date. Manuelle and Unique return
        /// early, so the end date is never shown for them.
        /// </summary>
        public static string GenererResume(
            bool isActiverRecurrence,
            EnumFrequenceMAJ frequence,
            int recurrence,
            List<DayOfWeek> recurrenceHebdomadaire,
            EnumRecurrenceMensuelle recurrenceMois,
            EnumPositionOrdinale position,
            DayOfWeek jourDeLaSemaine,
            DateTime? dateDebut,
            DateTime? dateFin,
            int decalage,
            int jourDuMois,
            int espacementMinutes,
            int recurrenceMinutes,
            bool? isDernierJourMois)
        {
            // Stays null for any frequence value the switch does not handle, so such values yield
            // only the start and end fragments.
            string result = null;
            if (!isActiverRecurrence)
            {
                return Traduction.rs_AuLancementSurOrdre;
            }

            switch (frequence)
            {
                case EnumFrequenceMAJ.Manuelle:
                    return FrequenceMAJHelper.GetLibelle(frequence);
                // A single run shows its date followed by each occurrence time on that day.
                case EnumFrequenceMAJ.Unique:
                    if (dateDebut != null)
                    {
                        return FrequenceMAJHelper.GetLibelle(frequence) + " - " + Traduction.rs_Le + dateDebut.Value.ToShortDateString() + " - " +
                               DescribeOccurrences(dateDebut.Value, espacementMinutes, recurrenceMinutes);
                    }

                    return FrequenceMAJHelper.GetLibelle(frequence);
                case EnumFrequenceMAJ.Quotidienne:
                    result = DescribeRecurrence(recurrenceHebdomadaire, recurrence, EnumFrequenceMAJ.Quotidienne);
                    break;
                case EnumFrequenceMAJ.Hebdomadaire:
                    result = DescribeRecurrence(recurrenceHebdomadaire, recurrence, EnumFrequenceMAJ.Hebdomadaire);
                    break;
                case EnumFrequenceMAJ.Mensuelle:
                    result = DescribeRecurrence(recurrenceHebdomadaire, recurrence, EnumFrequenceMAJ.Mensuelle) + " - ";

                    //Si  l'utilisateur veux exécuter la tache tous les jours dans ce cas dans ce cas naturellement il doit selectionner la case Jours du mois et mettre 1. Si il selectionne les jours de la semaine on a pas d'ambiguité
                    if (recurrenceMois == EnumRecurrenceMensuelle.JoursDuMois)
                    {
                        // A null flag counts as false, so the day number and its shift are shown
                        // instead.
                        if (isDernierJourMois != null && isDernierJourMois.Value)
                        {
                            result += Traduction.rs_Le + Traduction.rs_DernierJourDuMois;
                        }
                        else
                        {
                            result += Traduction.rs_Le + jourDuMois;
                            result += DescribeDayShift(decalage);
                        }
                    }
                    else
                    {
                        // Built once because both branches use it; only the position of the shift
                        // text around it differs.
                        var constuireJourSemaine = Traduction.rs_Le + DescribePosition(position) + " " +
                                                   JourSemaineHelper.GetLibelle(jourDeLaSemaine) + " " +
                                                   Traduction.rs_DuMois;

                        // DayOfWeek has seven values, so shifts from -7 to +7 are described as a
                        // named weekday before or after, and larger shifts as a signed day count
                        // after it.
                        var joursDeSemaineDisponibles = Enum.GetValues(typeof(DayOfWeek)).Length;

                        if (decalage <= joursDeSemaineDisponibles && decalage >= -joursDeSemaineDisponibles)
                        {
                            result += DescribeWeekdayShift(jourDeLaSemaine, decalage);
                            result += constuireJourSemaine;
                        }
                        else
                        {
                            result += constuireJourSemaine;
                            result += DescribeDayShift(decalage);
                        }
                    }

                    break;
            }

            // The end date is shown only when one is set, using the short date pattern of the
            // current culture.
            string constuireFin = dateFin == null ? string.Empty : " - " + Traduction.rs_JusquAu + ' ' + dateFin.Value.ToShortDateString();
            // Lists the actual times generated for the start date's time of day, e.g. a start at
            // 08:00 with a 20-minute window and 10-minute step gives three times.
            string constuireDebut = dateDebut == null ? string.Empty : " - " + DescribeOccurrences(dateDebut.Value, espacementMinutes, recurrenceMinutes);

            return result + constuireDebut + constuireFin;
        }

        #endregion

        #region Methods static
        /// <summary>
        /// Create a description of weekOfMonth
        /// </summary>
        /// <param name="position">Ordinal position</param>
        /// <returns>Description of the local representation of weekOfMonth</returns>
        private static string DescribePosition(EnumPositionOrdinale position)
        {
            // Maps each supported ordinal to its translated label; an unknown value throws rather
            // than producing an incomplete summary.
            switch (position)
            {
                case EnumPositionOrdinale.First:
                    return Traduction.rs_PremierEnChiffre;
                case EnumPositionOrdinale.Second:
                    return Traduction.rs_SecondEnChiffre;
                case EnumPositionOrdinale.Third:
                    return Traduction.rs_TroisiemeEnChiffre;
                case EnumPositionOrdinale.Fourth:
                    return Traduction.rs_QuatriemeEnChiffre;
                case EnumPositionOrdinale.Last:
                    return Traduction.rs_Dernier;
                default:
                    throw new InterneException(position + " n'est pas pris en compte");
            }
        }

        /// <summary>
        /// Used for managed descriptor creation
        /// </summary>
        /// <param name="jourDeSemaine">Jours de la semaine</param>
        /// <param name="decalage">Jours avant et après</param>
        /// <returns></returns>
        private static string DescribeWeekdayShift(DayOfWeek jourDeSemaine, int decalage)
        {
            // A zero shift adds nothing, so the summary reads just "the Nth weekday of the month".
            if (decalage != 0)
            {
                var joursDeSemaineDisponibles = Enum.GetValues(typeof(DayOfWeek)).Length;

                // Wraps the shifted index into the 0..6 range of DayOfWeek. Example: Monday (1)
                // shifted by -2 gives -1 % 7 = -1, corrected to 6, i.e. Saturday, labelled
                // "before".
                int newIndex = ((int)jourDeSemaine + decalage) % joursDeSemaineDisponibles;

                if (newIndex < 0)
                {
                    newIndex += joursDeSemaineDisponibles;
                }

                var joursDeSemaine = (DayOfWeek)newIndex;

                // The sign of the shift alone chooses "after" or "before"; the weekday is computed
                // from the same signed value.
                var label = decalage > 0 ? Traduction.rs_Apres : Traduction.rs_Avant;
                return Traduction.rs_Le + JourSemaineHelper.GetLibelle(joursDeSemaine) + " " + label + ' ';
            }

            return string.Empty;
        }

        /// <summary>
        /// Used for managed descriptor creation
        /// </summary>
        /// <param name="decalage">Offset for the currently managed type</param>
        /// <returns>Description part</returns>
        private static string DescribeDayShift(int decalage)
        {
            // Produces a leading space, the signed number and the days label, e.g. -3 gives " -3 "
            // followed by the label and 2 gives " +2 " followed by the label; zero gives an empty
            // string.
            string msg = String.Empty;
            if (decalage < 0)
            {
                // Negative numbers already carry their minus sign, so they are formatted as they
                // are; positive ones get an explicit plus sign below.
                msg += " " + decalage.ToString(CultureInfo.InvariantCulture);
            }
            else if (decalage > 0)
            {
                msg += " " + $"+{decalage}";
            }
            if (decalage != 0)
                msg += " " + Traduction.rs_Jours;
            return msg;
        }

        /// <summary>
        /// Generates the description of the recurrence pattern's recurrence
        /// </summary>
        /// <param name="recurrenceHebdomadaire">List of DayOfWeek on which the pattern occurs</param>
        /// <param name="recurrence">The number of occurrences of the current pattern's PatternType per occurrence of the PatternRecurrenceType</param>
        /// <param name="enumFrequenceMAJ">The type of the pattern</param>
        /// <returns>Description of this recurrence</returns>
        private static string DescribeRecurrence(
            IReadOnlyCollection<DayOfWeek> recurrenceHebdomadaire,
            int? recurrence,
            EnumFrequenceMAJ enumFrequenceMAJ)
        {
            // A null interval yields an empty fragment; the public builder always passes a value,
            // so this only guards the nullable signature.
            if (recurrence == null)
            {
                return string.Empty;
            }

            string msg;

            switch (enumFrequenceMAJ)
            {
                case EnumFrequenceMAJ.Quotidienne:

                    // An interval of 1 uses the "every day" wording; any other value is inserted
                    // into the "every X days" format string.
                    msg = recurrence == 1
                        ? Traduction.rs_TousLesJours
                        : string.Format(Traduction.rs_TousLesXJours, recurrence);

                    break;
                case EnumFrequenceMAJ.Hebdomadaire:
                    msg = recurrence == 1
                        ? string.Format(Traduction.rs_ToutesLesSemaines)
                        : string.Format(Traduction.rs_ToutesLesXSemaines, recurrence);

                    // All seven weekdays selected collapse to the "every day" wording; otherwise
                    // each selected day label is appended followed by a comma, and an empty
                    // selection adds nothing.
                    if (recurrenceHebdomadaire.Count == 7)
                    {
                        msg += " - " + Traduction.rs_TousLesJours;
                    }
                    else if (recurrenceHebdomadaire.Count != 0)
                    {
                        msg += recurrenceHebdomadaire.Select(x => JourSemaineHelper.GetLibelle(x)).Aggregate(string.Empty, (current, day) => current + (day + ","));
                    }

                    break;
                case EnumFrequenceMAJ.Mensuelle:

                    // Multiples of 12 months are worded in years. Example: 24 passes 2 to the
                    // years format, while exactly 12 passes an empty string so the text reads as
                    // every year.
                    if (recurrence == 1)
                    {
                        msg = Traduction.rs_TousLesMois;
                    }
                    else if (recurrence % 12 == 0)
                    {
                        msg = string.Format(Traduction.rs_ToutLesXAns, recurrence != 12 ? (object)(recurrence / 12) : string.Empty);
                    }
                    else
                    {
                        msg = string.Format(Traduction.rs_TousLesXMois, recurrence);
                    }

                    break;

                default:
                    // Only daily, weekly and monthly intervals are described; callers handle
                    // Manuelle and Unique before reaching this method.
                    throw new ArgumentOutOfRangeException(nameof(enumFrequenceMAJ));
            }

            return msg;
        }

        private static string DescribeOccurrences(DateTime dateDebut, int espacementMinutes, int recurrenceMinutes)
        {
            // Materialises the generated times; the list is empty only when EspacementMinutes is
            // negative, because the generator's loop then never runs.
            List<DateTime> dates = GenerateOccurrences(dateDebut, espacementMinutes, recurrenceMinutes).ToList();
            if (dates.Any())
            {
                // The "/" in the custom pattern is replaced by the current culture's date
                // separator, so the output follows the user's locale.
                var dateTimes = dates.Select(x => x.ToString("d/M/yyyy HH:mm"));
                return string.Join(" - ", dateTimes);
            }
            return string.Empty;
        }

        /// <summary>
        /// Both bounds are inclusive: an execution exactly at DateDebut or exactly at DateFin is in
        /// range. A missing start puts every date out of range.
        /// </summary>
        private static bool IsWithinRange(Frequence frequence, DateTime dateExecution)
        {
            if (frequence.DateDebut == null)
            {
                return false;
            }

            if (frequence.DateDebut > dateExecution)
            {
                return false;
            }

            if (frequence.DateFin != null && frequence.DateFin < dateExecution)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Yields minDateTime plus each multiple of recurrenceMinutes up to and including
        /// espacementMinutes. Example: window 10, step 5 gives +0, +5 and +10; window 0 gives only
        /// the start itself.
        /// </summary>
        private static IEnumerable<DateTime> GenerateOccurrences(DateTime minDateTime, int espacementMinutes, int recurrenceMinutes)
        {
            for (int i = 0; i <= espacementMinutes; i += recurrenceMinutes)
            {
                yield return minDateTime.AddMinutes(i);
            }
        }

        /// <summary>
        /// Requires exact DateTime equality, so the execution time must fall exactly on a generated
        /// minute, seconds and ticks included.
        /// </summary>
        private static bool HasOccurrenceOn(DateTime minDateTime, int espacementMinutes, int recurrenceMinutes, DateTime dateOfExecution)
        {
            return GenerateOccurrences(minDateTime, espacementMinutes, recurrenceMinutes).Any(executionMin => executionMin == dateOfExecution);
        }

        /// <summary>
        /// Checks in order: the master switch, an exact match on the start, the range, the time of
        /// day, then the rules of the frequence type. Any step that fails returns false
        /// immediately.
        /// </summary>
        public static bool ValiderFrequence(Frequence frequence, DateTime dateOfExecution)
        {
            if (!frequence.IsRecurrenceActive)
            {
                return false;
            }

            // An execution exactly at DateDebut is accepted before the type is considered; this is
            // the only way a Unique schedule can match, since its case below returns false.
            if (frequence.DateDebut.Equals(dateOfExecution))
            {
                return true;
            }

            if (frequence.DateDebut is null || frequence.FrequenceType == EnumFrequenceMAJ.Manuelle)
            {
                return false;
            }

            if (!IsWithinRange(frequence, dateOfExecution))
            {
                return false;
            }

            // Builds the candidate times on the execution's own date at DateDebut's time of day,
            // so the start's clock time repeats on every day. Example: start 08:00, window 20,
            // step 10, execution at 14/3 08:10 matches 14/3 08:10.
            if (!HasOccurrenceOn(dateOfExecution.Date.Add(frequence.DateDebut.Value.TimeOfDay), frequence.EspacementMinutes, frequence.RecurrenceMinutes, dateOfExecution))
            {
                return false;
            }

            switch (frequence.FrequenceType)
            {
                case EnumFrequenceMAJ.Manuelle:
                case EnumFrequenceMAJ.Unique:
                    return false;
                case EnumFrequenceMAJ.Quotidienne:
                    return true;
                case EnumFrequenceMAJ.Hebdomadaire:
                    // The execution's weekday must be one of the selected days before the week
                    // interval is checked.
                    if (!frequence.RecurrenceHebdomadaire.Contains(dateOfExecution.DayOfWeek))
                    {
                        return false;
                    }
                    // Weeks start on Monday and are counted continuously across years; the modulo
                    // of the difference decides whether this week is one of every Recurrence
                    // weeks. Example: start in week 10, Recurrence 2, execution in week 14 gives
                    // (14 - 10) % 2 == 0, so it runs.
                    int dejaPasser = (dateOfExecution.Date.AddDays(-(((int)dateOfExecution.DayOfWeek + 6) % 7)) -
                        frequence.DateDebut.Value.Date.AddDays(-(((int)frequence.DateDebut.Value.DayOfWeek + 6) % 7))).Days / 7;

                    return dejaPasser % frequence.Recurrence == 0;
                case EnumFrequenceMAJ.Mensuelle:
                    // Counts months on one continuous scale (year*12 + month), so intervals cross
                    // year boundaries. Example: start March 2024 and execution July 2024 differ by
                    // -4, which passes for Recurrence 2 or 4 because a zero remainder has no sign.
                    int month = CultureInfo.InvariantCulture.Calendar.GetYear(dateOfExecution) * 12 +
                                CultureInfo.InvariantCulture.Calendar.GetMonth(dateOfExecution);

                    if ((CultureInfo.InvariantCulture.Calendar.GetYear(frequence.DateDebut.Value) * 12 +
                         CultureInfo.InvariantCulture.Calendar.GetMonth(frequence.DateDebut.Value) - month) % frequence.Recurrence != 0)
                    {
                        return false;
                    }

                    // In day-number mode, the last-day flag compares against the month's length,
                    // so 31 January, 29 February 2024 and 30 April all match.
                    if (frequence.RecurrenceMois == EnumRecurrenceMensuelle.JoursDuMois)
                    {
                        if (frequence.IsDernierJourDuMois)
                        {
                            return GetDernierJourDuMois(dateOfExecution.Date) == dateOfExecution.Day;
                        }
                        return frequence.RecurrenceMoisJourDuMois + frequence.Decalage == dateOfExecution.Day;
                    }

                    // Undoing the shift first means a Decalage of 2 with a Monday target matches
                    // the Wednesday two days after that Monday; the ordinal is then judged on the
                    // unshifted date.
                    var magicDate = dateOfExecution.AddDays(-frequence.Decalage);

                    if (magicDate.DayOfWeek != frequence.JourDelaSemaine)
                    {
                        return false;
                    }
                    // The weekday's position in its month: days 1-7 give the first, 8-14 the second, ...
                    var dateWeekOfTheMonth = (magicDate.Day - 1) / 7 + 1;

                    // Un quatrième jour de la semaine suivi d'aucun autre dans le mois est aussi le dernier.
                    if (dateWeekOfTheMonth == 4)
                    {
                        // Seven days later falling in another month means no fifth occurrence
                        // exists. After this, a fourth-and-last date matches both Last and
                        // Fourth.
                        if (magicDate.AddDays(7).Month != magicDate.Month)
                        {
                            dateWeekOfTheMonth = 5;
                        }
                    }
                    // Maps the computed week position to the configured ordinal; days 29-31 also
                    // give 5 through the division, so they match only Last.
                    switch (frequence.PositionOrdinale)
                    {
                        case EnumPositionOrdinale.First:
                            return dateWeekOfTheMonth == 1;
                        case EnumPositionOrdinale.Second:
                            return dateWeekOfTheMonth == 2;
                        case EnumPositionOrdinale.Third:
                            return dateWeekOfTheMonth == 3;
                        case EnumPositionOrdinale.Fourth:
                            // Accepts a date whose position was raised from 4 to 5 because it was
                            // also the last such weekday of its month.
                            return dateWeekOfTheMonth == 4 || (dateWeekOfTheMonth == 5 && magicDate.AddDays(-28).Month != magicDate.Month);
                        case EnumPositionOrdinale.Last:
                            return dateWeekOfTheMonth == 5;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                default:
                    // Types outside the handled set, such as the older bimonthly or quarterly
                    // values, are rejected with an error.
                    throw new InterneException("Pas de gestion pour le " + nameof(EnumFrequenceMAJ));
            }
        }

        /// <summary>
        /// Returns the number of days in the date's month, which is also its last day number, e.g.
        /// 29 for February 2024.
        /// </summary>
        public static int GetDernierJourDuMois(DateTime date)
        {
            return DateTime.DaysInMonth(date.Year, date.Month);
        }

        #endregion

        #region Methods private

        /// <summary>
        /// Converts older stored schedules into the current model. The flag is true when loading
        /// from the Gray source, and then the active switch is derived from the type: active unless
        /// Unique or Manuelle.
        /// </summary>
        private RetourAvecListErreur ApplyLegacyStartDate(GroupePersistantDico groupe, bool isObsolete)
        {
            if (isObsolete)
            {
                IsRecurrenceActive = !FrequenceType.IsIn(EnumFrequenceMAJ.Unique, EnumFrequenceMAJ.Manuelle);
            }

            // The old single "TaskTime" value is consumed here and turned into the start date or
            // the weekday or month-day setting, depending on the type.
            if (groupe.Contains("TaskTime"))
            {
                var time = groupe.GetProprieteDateTimeAndRemove("TaskTime");
                if (time != null)
                {
                    switch (FrequenceType)
                    {
                        case EnumFrequenceMAJ.Manuelle:
                        case EnumFrequenceMAJ.Quotidienne:
                            break;
                        case EnumFrequenceMAJ.Unique:
                            DateDebut = time.Value;
                            break;
                        case EnumFrequenceMAJ.Hebdomadaire:
                            // Adds the time's weekday to whatever list Charger already filled;
                            // List.Add does not skip a day that is already present.
                            RecurrenceHebdomadaire.Add(time.Value.DayOfWeek);
                            break;
                        case EnumFrequenceMAJ.Mensuelle:
                            DateDebut = time.Value;
                            // A monthly schedule anchors on the old date's own day number.
                            RecurrenceMois = EnumRecurrenceMensuelle.JoursDuMois;
                            RecurrenceMoisJourDuMois = time.Value.Day;
                            break;
                        // The older multi-month types become a monthly schedule with an interval
                        // of 2, 3, 4, 6 or 12 months, starting at the old time.
                        case EnumFrequenceMAJ.Bimestrielle:
                            FrequenceType = EnumFrequenceMAJ.Mensuelle;
                            DateDebut = time.Value;
                            Recurrence = 2;
                            break;
                        case EnumFrequenceMAJ.Trimestrielle:
                            FrequenceType = EnumFrequenceMAJ.Mensuelle;
                            DateDebut = time.Value;
                            Recurrence = 3;
                            break;
                        case EnumFrequenceMAJ.Quadrimestrielle:
                            FrequenceType = EnumFrequenceMAJ.Mensuelle;
                            DateDebut = time.Value;
                            Recurrence = 4;
                            break;
                        case EnumFrequenceMAJ.Semestrielle:
                            FrequenceType = EnumFrequenceMAJ.Mensuelle;
                            DateDebut = time.Value;
                            Recurrence = 6;
                            break;
                        case EnumFrequenceMAJ.Annuelle:
                            FrequenceType = EnumFrequenceMAJ.Mensuelle;
                            DateDebut = time.Value;
                            Recurrence = 12;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            // Returns an empty result in every path, so Charger's failure branch is not reached
            // from here.
            return new RetourAvecListErreur();
        }

        #endregion

        #region Implementation interfaces

        #region Methods public

        /// <summary>
        /// Créer une nouvelle instance afin qu'on puisse la charger après depuis un XML ou un GRAY
        /// </summary>
        /// <returns></returns>
        public ICopyable CreerInstance()
        {
            // Returns a fresh instance that already has its defaults, for the caller to load or
            // copy into.
            return new Frequence();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first makes missing keys fall back to defaults and empties the weekday
            // list before FillIListAndRemove adds to it, so loading twice does not accumulate
            // days.
            this.ResetDefaults();
            var ret = new RetourAvecListErreur();
            {
                IsRecurrenceActive = groupe.GetProprieteAndRemove("IsActive", null, false);
                // The type can also be read from an alternative key, and ParseFrequenceType
                // converts the stored text to the enum.
                FrequenceType = groupe.GetProprieteAndRemove("FrequenceMAJ", "FREQUENCE_MAJ_LEGACY_KEY", EnumFrequenceMAJ.Quotidienne, ParseFrequenceType);
                Recurrence = groupe.GetProprieteAndRemove("Recurrence", null, 1);
                groupe.FillIListAndRemove(RecurrenceHebdomadaire, "RecurrenceHebdomadaire");
                RecurrenceMois = groupe.GetProprieteAndRemove("RecurrenceMois", null, EnumRecurrenceMensuelle.JoursDuMois);
                RecurrenceMoisJourDuMois = groupe.GetProprieteAndRemove("JourDuMois", null, 1);
                PositionOrdinale = groupe.GetProprieteAndRemove("PositionOrdinale", null, EnumPositionOrdinale.First);
                JourDelaSemaine = groupe.GetProprieteAndRemove("JourDeLaSemaine", null, DayOfWeek.Monday);
                Decalage = groupe.GetProprieteAndRemove("Decalage", null, 0);
                DateDebut = groupe.GetProprieteDateTimeAndRemove("DateDebut");
                DateFin = groupe.GetProprieteDateTimeAndRemove("DateFin");
                EspacementMinutes = groupe.GetProprieteAndRemove("EspacementMinutes", null, 0);
                RecurrenceMinutes = groupe.GetProprieteAndRemove("RecurrenceMinutes", null, 1);
                IsDernierJourDuMois = groupe.GetProprieteAndRemove("DernierJourLeMois", null, false);
            }

            // Must run after the fields are read, because the conversion depends on the loaded
            // FrequenceType and appends to the loaded weekday list.
            var retourLegacy = ApplyLegacyStartDate(groupe, isChargerDepuisGray);
            if (!retourLegacy.IsOperationReussie)
            {
                // Only errors from the legacy conversion are added; the property reads above
                // return no error information here.
                ret.AddRange(retourLegacy);
            }

            return ret;
        }

        /// <summary>
        /// Writes the same keys Charger reads; the third argument of each call is the same default
        /// value Charger falls back to.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IsRecurrenceActive, "IsActive", false);
            groupe.AjouterValeur(FrequenceType, "FrequenceMAJ", EnumFrequenceMAJ.Quotidienne);
            groupe.AjouterValeur(Recurrence, "Recurrence", 1);
            // Mode-specific values are written only when the type and monthly mode make them
            // relevant, matching the ConditionEnregistrer expressions on the properties.
            if (this.FrequenceType == EnumFrequenceMAJ.Hebdomadaire)
            {
                groupe.AjouterFromIList(RecurrenceHebdomadaire, "RecurrenceHebdomadaire");
            }


            groupe.AjouterValeur(RecurrenceMois, "RecurrenceMois", EnumRecurrenceMensuelle.JoursDuMois);

            if (this.FrequenceType == EnumFrequenceMAJ.Mensuelle && this.RecurrenceMois == EnumRecurrenceMensuelle.JoursDuMois)
            {
                groupe.AjouterValeur(RecurrenceMoisJourDuMois, "JourDuMois", 1);
            }

            if (this.FrequenceType == EnumFrequenceMAJ.Mensuelle && this.RecurrenceMois == EnumRecurrenceMensuelle.JoursDeLaSemaine)
            {
                groupe.AjouterValeur(PositionOrdinale, "PositionOrdinale", EnumPositionOrdinale.First);
            }

            if (this.FrequenceType == EnumFrequenceMAJ.Mensuelle && this.RecurrenceMois == EnumRecurrenceMensuelle.JoursDeLaSemaine)
            {
                groupe.AjouterValeur(JourDelaSemaine, "JourDeLaSemaine", DayOfWeek.Monday);
            }

            groupe.AjouterValeur(Decalage, "Decalage", 0);

            // Dates are written only when set; a missing key reloads as null.
            if (DateDebut != null)
            {
                groupe.AjouterValeur(DateDebut.Value, "DateDebut");
            }

            if (DateFin != null)
            {
                groupe.AjouterValeur(DateFin.Value, "DateFin");
            }
            groupe.AjouterValeur(EspacementMinutes, "EspacementMinutes", 0);
            groupe.AjouterValeur(RecurrenceMinutes, "RecurrenceMinutes", 1);
            groupe.AjouterValeur(IsDernierJourDuMois, "DernierJourLeMois", false);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only another Frequence can be copied in; any other ICopyable raises an internal
            // error naming both types.
            if (!(elementACopier is Frequence CopieFrequence))
            {
                throw new InterneException("Impossible de copier la valeur de " + elementACopier.GetType() + " dans la KeysHooks de type " + this.GetType());
            }

            IsRecurrenceActive = CopieFrequence.IsRecurrenceActive;
            FrequenceType = CopieFrequence.FrequenceType;
            Recurrence = CopieFrequence.Recurrence;
            // A new list is built so that later edits to the weekday selection of either instance
            // do not show in the other.
            RecurrenceHebdomadaire = new List<DayOfWeek>(CopieFrequence.RecurrenceHebdomadaire);
            RecurrenceMois = CopieFrequence.RecurrenceMois;
            RecurrenceMoisJourDuMois = CopieFrequence.RecurrenceMoisJourDuMois;
            PositionOrdinale = CopieFrequence.PositionOrdinale;
            JourDelaSemaine = CopieFrequence.JourDelaSemaine;
            Decalage = CopieFrequence.Decalage;
            DateDebut = CopieFrequence.DateDebut;
            DateFin = CopieFrequence.DateFin;
            EspacementMinutes = CopieFrequence.EspacementMinutes;
            RecurrenceMinutes = CopieFrequence.RecurrenceMinutes;
            IsDernierJourDuMois = CopieFrequence.IsDernierJourDuMois;
        }

        public string Key
        {
            // Fixed identifier returned for every Frequence instance.
            get { return "FREQUENCE_KEY"; }
        }

        #endregion


        #endregion

        #region Version Food

        /// <summary>
        /// The values set here match the ValeurParDefaut settings on the properties and the
        /// defaults used in Charger and Enregistrer, so all three stay aligned when one of them is
        /// changed.
        /// </summary>
        private void ResetDefaults()
        {
            IsRecurrenceActive = false;
            FrequenceType = EnumFrequenceMAJ.Quotidienne;
            Recurrence = 1;
            RecurrenceHebdomadaire = new List<DayOfWeek>();
            RecurrenceMois = EnumRecurrenceMensuelle.JoursDuMois;
            RecurrenceMoisJourDuMois = 1;
            PositionOrdinale = EnumPositionOrdinale.First;
            JourDelaSemaine = DayOfWeek.Monday;
            Decalage = 0;
            DateDebut = default(DateTime?);
            DateFin = default(DateTime?);
            EspacementMinutes = 0;
            RecurrenceMinutes = 1;
            IsDernierJourDuMois = false;
        }

        #endregion
    }
}
