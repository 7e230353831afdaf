/*
 * Evaluates formulas with exactly two operand sub-formulas: string tests (begins with, contains,
 * ends with), ordered comparisons, spans between dates or times, date and time increments, Left,
 * Right and Search on text, DaysInAMonth, Mod, Power, RoundTo and TruncTo. GetFirstOperandType and
 * GetSecondOperandType give the kind each operand should have for the current Formule, and
 * IsFirstOperandValid and IsSecondOperandValid compare that with each operand's own GetChampType.
 * Evaluation happens in the typed accessors, each switching on Formule and reading both operands
 * through their own accessors with the same IChampResolver. The first failure is passed on
 * unchanged, a missing operand value usually gives an empty result rather than an error, and a
 * Formule an accessor does not handle yields rs_CasNonPrevu.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System;
using System.Linq;

namespace MyKernel.BI.Execution.Formule
{
    public partial class Formule2Parametre : FormuleBase
    {
        #region Attribut

        /// <summary>
        /// Left operand, set once by the constructor and exposed as Parametre1. Evaluation paths
        /// read and check it before secondOperand, so when both would fail, the first operand's
        /// error is the one reported.
        /// </summary>
        private readonly FormuleBase firstOperand;
        /// <summary>
        /// Right operand, exposed as Parametre2. Depending on Formule it is the fragment searched
        /// for, the value compared against, the text searched in for Search, the month for
        /// DaysInAMonth, the amount added for the Inc formulas, or the number of decimal places for
        /// RoundTo and TruncTo.
        /// </summary>
        private readonly FormuleBase secondOperand;

        #endregion Attribut

        #region Constructeur

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="MyKernel.BI.Execution.Formule.Formule2Parametre"/>.
        /// </summary>
        /// <param name="typeFormule">Le type de la formule.</param>
        /// <param name="element1">Le premier paramètre.</param>
        /// <param name="element2">Le deuxième paramètre.</param>
        public Formule2Parametre(EnumFormule typeFormule, FormuleBase element1, FormuleBase element2)
            : base(typeFormule)
        {
            // Operands are stored as given, with no null check. Every method below calls members
            // on them without guarding, so both must be non-null before any validation or
            // evaluation runs.
            firstOperand = element1;
            secondOperand = element2;
        }

        #endregion Constructeur

        #region Propriétés

        /// <summary>
        /// Gèt le premier paramètre.
        /// </summary>
        public FormuleBase Parametre1
        {
            get { return firstOperand; }
        }

        /// <summary>
        /// Gèt le deuxième paramètre.
        /// </summary>
        public FormuleBase Parametre2
        {
            get { return secondOperand; }
        }

        #endregion Propriétés

        #region Méthodes

        /// <summary>
        /// Vérifie si le type du premier paramètre est cohérent avec le type attendu par la formule.
        /// </summary>
        /// <returns>true s'ils sont cohérent sinon false.</returns>
        internal Boolean IsFirstOperandValid()
        {
            // The expected kind comes from GetFirstOperandType, which throws InterneException for
            // a Formule it does not list, so this check is only meaningful for the formulas listed
            // there. Text, date-time and boolean must match exactly. An expected integer or
            // decimal accepts whatever IsNumerique accepts. An expected Date or Heure also accepts
            // DateHeure. Example: DaySpan expects Date, so a DateHeure first operand passes, while
            // a Texte one is rejected.
            switch (GetFirstOperandType()) //Le type attendu du premier paramètre
            {
                case EnumChamp.Texte:
                case EnumChamp.DateHeure:
                case EnumChamp.Booleen:
                    // For the string tests and the comparisons, GetFirstOperandType returns
                    // Parametre1's own kind, so a Texte, DateHeure or Booleen first operand
                    // compares equal to itself and always passes here.
                    return (Parametre1.GetChampType() == GetFirstOperandType());

                case EnumChamp.Entier:
                case EnumChamp.Decimal:
                    // Integer and decimal are interchangeable at this stage. For example, Mod
                    // expects Entier, yet a Decimal first operand passes; ParseDecimal then rounds
                    // both values to whole numbers before taking the remainder.
                    return Parametre1.GetChampType().IsNumerique();

                case EnumChamp.Date:
                case EnumChamp.Heure:
                    // A DateHeure is accepted where only a date or only a time is expected. The
                    // day, week, month and year spans always read operands through ParseDateTime,
                    // and the hour, minute and second spans switch to ParseDateTime when the first
                    // operand is not Heure, so a full date-time works in both places.
                    return Parametre1.GetChampType() == GetFirstOperandType() || Parametre1.GetChampType() == EnumChamp.DateHeure;

                default:
                    // Any expected kind outside the listed ones is reported as invalid rather than
                    // thrown, so a caller gets false and can decide how to report it.
                    return false;
            }
        }

        /// <summary>
        /// Vérifie si le type du deuxième paramètre est cohérent avec le type attendu par la formule.
        /// </summary>
        /// <returns>true s'ils sont cohérent sinon false.</returns>
        internal Boolean IsSecondOperandValid()
        {
            // The formula-specific rules are tested before the generic expected-type switch. These
            // three span formulas and RegExp return here and never consult GetSecondOperandType.
            switch (Formule)
            {
                case EnumFormule.HourSpan:
                case EnumFormule.MinuteSpan:
                case EnumFormule.SecondSpan:
                    // Hour, minute and second spans require both operands to have exactly the same
                    // kind. ParseDecimal chooses TimeSpan or DateTime arithmetic from the first
                    // operand's kind alone and reads the second operand with the same accessor.
                    // Example: Heure with Heure passes, DateHeure with DateHeure passes, but Heure
                    // with DateHeure is rejected.
                    return Parametre2.GetChampType() == Parametre1.GetChampType();
                case EnumFormule.RegExp:
                    // RegExp accepts only a FormuleString instance as its second operand. The test
                    // is on the runtime type of Parametre2, not on its GetChampType, so another
                    // formula that happens to return text is still rejected.
                    return Parametre2 is FormuleString;
                default:
                    // For all other formulas the same rules as in IsFirstOperandValid apply, using
                    // GetSecondOperandType as the expected kind and Parametre2 as the operand
                    // being checked. Formulas missing from GetSecondOperandType throw
                    // InterneException from there.
                    switch (GetSecondOperandType()) //Le type attendu du deuxième paramètre
                    {
                        case EnumChamp.Texte:
                        case EnumChamp.DateHeure:
                        case EnumChamp.Booleen:
                            // For BeginsWith, EndsWith and the comparisons, the expected kind is
                            // Parametre1's kind. A Texte, DateHeure or Booleen second operand must
                            // therefore match the first operand's kind exactly. Example:
                            // GreaterThan of Texte with DateHeure is rejected.
                            return Parametre2.GetChampType() == GetSecondOperandType();

                        case EnumChamp.Entier:
                        case EnumChamp.Decimal:
                            // A numeric expected kind lets any numeric second operand through.
                            // Example: GreaterThan with an Entier first operand and a Decimal
                            // second one passes. ParseBoolean then compares the two values as
                            // decimals instead of integers.
                            return Parametre2.GetChampType().IsNumerique();

                        case EnumChamp.Date:
                        case EnumChamp.Heure:
                            // As for the first operand, a DateHeure stands in where a Date or
                            // Heure is expected. Example: DaySpan of Date with DateHeure passes
                            // and is read through ParseDateTime on both sides.
                            return Parametre2.GetChampType() == GetSecondOperandType() || Parametre2.GetChampType() == EnumChamp.DateHeure;

                        default:
                            // Other expected kinds fail the check instead of throwing.
                            return false;
                    }
            }
        }

        /// <summary>
        /// Obtient le type attendu du paramètre 1.
        /// </summary>
        /// <returns>Le type attendu du paramètre 1.</returns>
        internal virtual EnumChamp GetFirstOperandType()
        {
            // Maps Formule to the kind its first operand should have. Where several kinds are
            // allowed, it returns Parametre1's own kind, so IsFirstOperandValid can only reject
            // kinds its switch does not list. Formulas not listed here throw InterneException with
            // rs_CasNonPrevu, and this method is called before any evaluation reads values.
            switch (Formule)
            {
                case EnumFormule.BeginsWith:
                case EnumFormule.NotBeginsWith:
                case EnumFormule.Contains:
                case EnumFormule.NotContains:
                case EnumFormule.EndsWith:
                case EnumFormule.NotEndsWith:
                    // The string tests accept any first operand kind. ReadOperandsAsText later
                    // turns both operands into text before the case-insensitive test.
                    return Parametre1.GetChampType();

                case EnumFormule.DaysInAMonth:
                    // DaysInAMonth reads the year from the first operand. ParseInteger builds new
                    // DateTime(year, month, 1) from Parametre1 and then Parametre2, in that order.
                    return EnumChamp.Entier;

                case EnumFormule.DaySpan:
                case EnumFormule.MonthSpan:
                case EnumFormule.WeekSpan:
                case EnumFormule.YearSpan:
                    // Day, week, month and year spans expect dates. IsFirstOperandValid also
                    // accepts DateHeure, and ParseDecimal reads both operands through
                    // ParseDateTime for these spans.
                    return EnumChamp.Date;

                case EnumFormule.HourSpan:
                case EnumFormule.MinuteSpan:
                case EnumFormule.SecondSpan:
                    // Hour, minute and second spans expect Heure, with DateHeure also accepted.
                    // ParseDecimal uses TimeSpan arithmetic for an Heure first operand and
                    // DateTime arithmetic otherwise.
                    return EnumChamp.Heure;

                case EnumFormule.GreaterThan:
                case EnumFormule.GreaterOrEqualsThan:
                    // Comparisons accept any first operand kind during validation. ParseBoolean
                    // picks the comparison from that kind, and a Booleen first operand yields
                    // rs_CasNonPrevu there.
                    return Parametre1.GetChampType();

                // IncDay, IncMonth, IncWeek and IncYear expect a date, while IncHour, IncMinute
                // and IncSecond expect a time. DateHeure passes both checks, and GetChampType
                // reports the first operand's kind as the result kind.
                case EnumFormule.IncDay:
                    return EnumChamp.Date;

                case EnumFormule.IncHour:
                case EnumFormule.IncMinute:
                    return EnumChamp.Heure;

                case EnumFormule.IncMonth:
                    return EnumChamp.Date;

                case EnumFormule.IncSecond:
                    return EnumChamp.Heure;

                case EnumFormule.IncWeek:
                case EnumFormule.IncYear:
                    return EnumChamp.Date;

                // Left, Search, Right and RegExpExtract work on a text first operand. For Search
                // this is the fragment looked for, not the text searched in.
                case EnumFormule.Left:
                    return EnumChamp.Texte;

                case EnumFormule.LessThan:
                case EnumFormule.LessOrEqualsThan:
                    return Parametre1.GetChampType();

                case EnumFormule.Mod:
                    // Mod expects an integer, though IsFirstOperandValid lets any numeric kind
                    // through. ParseDecimal rounds the value before taking the remainder.
                    return EnumChamp.Entier;

                case EnumFormule.Search:
                    return EnumChamp.Texte;

                case EnumFormule.Power:
                    // Power takes a decimal base. Any numeric kind passes the check, and
                    // ParseDecimal reads the value as decimal.
                    return EnumChamp.Decimal;

                case EnumFormule.Right:
                    return EnumChamp.Texte;

                case EnumFormule.RoundTo:
                    // RoundTo and TruncTo take the decimal value to be shortened as the first
                    // operand. The number of places comes from the second operand.
                    return EnumChamp.Decimal;

                case EnumFormule.TruncTo:
                    return EnumChamp.Decimal;

                case EnumFormule.RegExpExtract:
                    return EnumChamp.Texte;

                default:
                    // Any other Formule has no first-operand rule in this type. It is treated as
                    // an internal error rather than a validation failure.
                    throw new InterneException(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Obtient le type du paramètre 2.
        /// </summary>
        /// <returns>Le type du paramètre 2.</returns>
        internal virtual EnumChamp GetSecondOperandType()
        {
            // Mirrors GetFirstOperandType for the second operand. For BeginsWith, EndsWith and the
            // comparisons, it returns Parametre1's kind, which ties the second operand to the
            // first in IsSecondOperandValid. The hour, minute and second spans and RegExp are
            // decided in IsSecondOperandValid before this method is reached.
            switch (Formule)
            {
                case EnumFormule.BeginsWith:
                case EnumFormule.NotBeginsWith:
                case EnumFormule.EndsWith:
                case EnumFormule.NotEndsWith:
                    // Begins and ends tests require the second operand to have the first operand's
                    // kind, with numeric kinds interchangeable and DateHeure accepted for Date or
                    // Heure.
                    return Parametre1.GetChampType();

                case EnumFormule.Contains:
                case EnumFormule.NotContains:
                    // Contains and NotContains return Parametre2's own kind, so any listed kind of
                    // second operand passes validation. ReadOperandsAsText reconciles mismatched
                    // kinds at evaluation time instead.
                    return Parametre2.GetChampType();

                case EnumFormule.DaysInAMonth:
                    // The DaysInAMonth second operand is the month number. The DateTime
                    // constructor in ParseInteger accepts only values from 1 to 12.
                    return EnumChamp.Entier;

                case EnumFormule.DaySpan:
                case EnumFormule.MonthSpan:
                case EnumFormule.WeekSpan:
                case EnumFormule.YearSpan:
                    // Date spans need a date on both sides; a DateHeure is also accepted by the
                    // validity check.
                    return EnumChamp.Date;

                case EnumFormule.HourSpan:
                case EnumFormule.MinuteSpan:
                case EnumFormule.SecondSpan:
                    return EnumChamp.Heure;

                case EnumFormule.GreaterThan:
                case EnumFormule.GreaterOrEqualsThan:
                    return Parametre1.GetChampType();

                // Every Inc formula and Left take an integer count as second operand. The count is
                // the hours, days, months, weeks, years, minutes or seconds to add, or the
                // characters to keep. Negative counts are not rejected by validation.
                case EnumFormule.IncDay:
                case EnumFormule.IncHour:
                case EnumFormule.IncMinute:
                case EnumFormule.IncMonth:
                case EnumFormule.IncSecond:
                case EnumFormule.IncWeek:
                case EnumFormule.IncYear:
                case EnumFormule.Left:
                    // Any numeric kind passes as the count, because the expected kind is Entier.
                    // ParseInteger on a decimal formula operand is left to that operand's own
                    // implementation.
                    return EnumChamp.Entier;

                case EnumFormule.LessThan:
                case EnumFormule.LessOrEqualsThan:
                    return Parametre1.GetChampType();

                case EnumFormule.Mod:
                    // The Mod divisor is expected to be an integer. ParseDecimal reads it as
                    // decimal and rounds it before use.
                    return EnumChamp.Entier;

                case EnumFormule.Search:
                    // The Search second operand is the text searched in.
                    return EnumChamp.Texte;

                case EnumFormule.Power:
                    // The Power exponent is decimal, so fractional exponents such as 0.5 are
                    // allowed.
                    return EnumChamp.Decimal;

                case EnumFormule.Right:
                    // The Right count is the number of trailing characters to keep.
                    return EnumChamp.Entier;

                case EnumFormule.RoundTo:
                    // RoundTo and TruncTo read the number of decimal places as an integer through
                    // ParseInteger.
                    return EnumChamp.Entier;

                case EnumFormule.TruncTo:
                    return EnumChamp.Entier;

                case EnumFormule.RegExpExtract:
                    // The RegExpExtract second operand is text.
                    return EnumChamp.Texte;

                default:
                    // Formulas without a second-operand rule are internal errors.
                    throw new InterneException(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Obtient le type retourné par la formule.
        /// </summary>
        /// <returns>Le type retourné par la formule.</returns>
        internal override EnumChamp GetChampType()
        {
            // Gives the kind this formula produces. A formula holding this one as an operand uses
            // it to choose the accessor to call. String tests and comparisons give Booleen, spans
            // give Decimal, Inc formulas keep Parametre1's kind, and DaysInAMonth, Mod and Search
            // give Entier. Formulas not listed throw InterneException.
            switch (Formule)
            {
                case EnumFormule.BeginsWith:
                case EnumFormule.NotBeginsWith:
                case EnumFormule.Contains:
                case EnumFormule.NotContains:
                case EnumFormule.EndsWith:
                case EnumFormule.NotEndsWith:
                    return EnumChamp.Booleen;

                case EnumFormule.DaysInAMonth:
                    return EnumChamp.Entier;

                case EnumFormule.GreaterThan:
                case EnumFormule.GreaterOrEqualsThan:
                    return EnumChamp.Booleen;

                case EnumFormule.DaySpan:
                case EnumFormule.HourSpan:
                case EnumFormule.MinuteSpan:
                case EnumFormule.MonthSpan:
                case EnumFormule.SecondSpan:
                case EnumFormule.WeekSpan:
                case EnumFormule.YearSpan:
                    // Spans are Decimal because ParseDecimal computes fractional totals. Example:
                    // two date-times 36 hours apart give a DaySpan of 1.5 and an HourSpan of 36.
                    return EnumChamp.Decimal;

                case EnumFormule.IncDay:
                case EnumFormule.IncHour:
                case EnumFormule.IncMinute:
                case EnumFormule.IncMonth:
                case EnumFormule.IncSecond:
                case EnumFormule.IncWeek:
                case EnumFormule.IncYear:
                    // Inc formulas return the first operand's kind. IncDay on a DateHeure stays
                    // DateHeure, and IncHour on an Heure stays Heure. ParseDateTime and
                    // ParseTimeSpan each implement the matching arithmetic.
                    return Parametre1.GetChampType();

                case EnumFormule.Left:
                    return EnumChamp.Texte;

                case EnumFormule.LessThan:
                case EnumFormule.LessOrEqualsThan:
                    return EnumChamp.Booleen;

                case EnumFormule.Mod:
                    // Mod is Entier even though it is computed in ParseDecimal. ParseInteger
                    // converts that decimal to an integer.
                    return EnumChamp.Entier;

                case EnumFormule.Search:
                    // Search gives a 1-based position, or 0 when the fragment is absent.
                    return EnumChamp.Entier;

                case EnumFormule.Power:
                    return EnumChamp.Decimal;

                case EnumFormule.Right:
                    return EnumChamp.Texte;

                case EnumFormule.RoundTo:
                    // RoundTo and TruncTo keep the Decimal kind of their first operand.
                    return EnumChamp.Decimal;

                case EnumFormule.TruncTo:
                    return EnumChamp.Decimal;
                default:
                    throw new InterneException(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Obtient les paramètres.
        /// </summary>
        /// <param name="fp">Le fournisseur de paramètre.</param>
        /// <returns>Le paramètre 1 et 2.</returns>
        private Tuple<RetourAvecErreur<String>, RetourAvecErreur<String>> ReadOperandsAsText(IChampResolver fp)
        {
            // Turns both operands into strings for the string-test formulas. Both operands are
            // read before any failure is checked, so the second is evaluated even when the first
            // failed. Each element of the returned pair may hold a failure, and ParseBoolean
            // checks the first element before the second.
            RetourAvecErreur<String> retourValeur1 = null;
            RetourAvecErreur<String> retourValeur2 = null;
            EnumChamp typeParametre1 = Parametre1.GetChampType();
            // Contains and NotContains with operands of different kinds take a separate path when
            // the first kind is Entier, Decimal, Booleen or Heure. Each operand is then rendered
            // through its own kind instead of forcing the second into the first's kind. Example:
            // Contains of an Entier with a Texte reads the first with ParseInteger and the second
            // with GetStringValue, then compares their string forms.
            if (Formule.IsIn(new[] { EnumFormule.Contains, EnumFormule.NotContains }) && Parametre2.GetChampType() != typeParametre1
                && (typeParametre1 == EnumChamp.Entier || typeParametre1 == EnumChamp.Decimal || typeParametre1 == EnumChamp.Booleen || typeParametre1 == EnumChamp.Heure))
            {
                RetourAvecErreur<String> texte1 = ReadOperandAsOwnText(Parametre1, fp);
                return Tuple.Create(texte1, ReadOperandAsOwnText(Parametre2, fp));
            }
            // Otherwise the first operand's kind decides how both operands are read. A Texte first
            // operand reads both with GetStringValue, whatever the second operand's kind.
            switch (Parametre1.GetChampType())
            {
                case EnumChamp.Texte:
                    retourValeur1 = Parametre1.GetStringValue(fp);
                    retourValeur2 = Parametre2.GetStringValue(fp);
                    break;

                case EnumChamp.Entier:
                    // On success, each numeric value is passed to ToSecureString with String.Empty
                    // and wrapped as a string result. On failure, the failed result is wrapped
                    // into a string result so that its error travels on unchanged.
                    RetourAvecErreur<int?> retourVE1 = Parametre1.ParseInteger(fp);
                    if (!retourVE1.IsOperationReussie)
                    {
                        retourValeur1 = new RetourAvecErreur<string>(retourVE1);
                    }
                    else
                    {
                        retourValeur1 = RetourAvecErreurHelper.Create<string>(retourVE1.Retour.ToSecureString(String.Empty));
                    }

                    // The second operand goes through the same integer accessor as the first. For
                    // BeginsWith with an Entier first operand, the second must also yield an
                    // integer.
                    RetourAvecErreur<int?> retourVE2 = Parametre2.ParseInteger(fp);
                    if (!retourVE2.IsOperationReussie)
                    {
                        retourValeur2 = new RetourAvecErreur<string>(retourVE2);
                    }
                    else
                    {
                        retourValeur2 = RetourAvecErreurHelper.Create<string>(retourVE2.Retour.ToSecureString(String.Empty));
                    }
                    break;

                case EnumChamp.Decimal:
                    // Decimal first operands read both sides with ParseDecimal, converting each
                    // success to text in the same way as the integer case.
                    RetourAvecErreur<decimal?> retourVD1 = Parametre1.ParseDecimal(fp);
                    if (!retourVD1.IsOperationReussie)
                    {
                        retourValeur1 = new RetourAvecErreur<string>(retourVD1);
                    }
                    else
                    {
                        retourValeur1 = RetourAvecErreurHelper.Create<string>(retourVD1.Retour.ToSecureString(String.Empty));
                    }
                    RetourAvecErreur<decimal?> retourVD2 = Parametre2.ParseDecimal(fp);
                    if (!retourVD2.IsOperationReussie)
                    {
                        retourValeur2 = new RetourAvecErreur<string>(retourVD2);
                    }
                    else
                    {
                        retourValeur2 = RetourAvecErreurHelper.Create<string>(retourVD2.Retour.ToSecureString(String.Empty));
                    }
                    break;

                case EnumChamp.Booleen:
                    // Boolean first operands read both sides with ParseBoolean before conversion
                    // to text.
                    RetourAvecErreur<Boolean?> retourVB1 = Parametre1.ParseBoolean(fp);
                    if (!retourVB1.IsOperationReussie)
                    {
                        retourValeur1 = new RetourAvecErreur<string>(retourVB1);
                    }
                    else
                    {
                        retourValeur1 = RetourAvecErreurHelper.Create<string>(retourVB1.Retour.ToSecureString(String.Empty));
                    }
                    RetourAvecErreur<Boolean?> retourVB2 = Parametre2.ParseBoolean(fp);
                    if (!retourVB2.IsOperationReussie)
                    {
                        retourValeur2 = new RetourAvecErreur<string>(retourVB2);
                    }
                    else
                    {
                        retourValeur2 = RetourAvecErreurHelper.Create<string>(retourVB2.Retour.ToSecureString(String.Empty));
                    }
                    break;

                case EnumChamp.Date:
                case EnumChamp.DateHeure:
                    // Date and DateHeure first operands are read as DateTime. How the second
                    // operand is read depends on the formula.
                    RetourAvecErreur<DateTime?> retourVDH1 = Parametre1.ParseDateTime(fp);
                    if (!retourVDH1.IsOperationReussie)
                    {
                        retourValeur1 = new RetourAvecErreur<string>(retourVDH1);
                    }
                    else
                    {
                        retourValeur1 = RetourAvecErreurHelper.Create<string>(retourVDH1.Retour.ToSecureString(String.Empty));
                    }

                    // For Contains and NotContains, the second operand is read through the
                    // accessor matching its own kind, so a date can be tested against a text or
                    // numeric fragment. The early branch above never applies here, because a Date
                    // or DateHeure first operand is not in its list.
                    if (Formule.IsIn(new[] { EnumFormule.Contains, EnumFormule.NotContains }))
                    {
                        switch (Parametre2.GetChampType())
                        {
                            case EnumChamp.Texte:
                                RetourAvecErreur<string?> retourVT2 = Parametre2.GetStringValue(fp);
                                if (!retourVT2.IsOperationReussie)
                                {
                                    retourValeur2 = new RetourAvecErreur<string>(retourVT2);
                                }
                                else
                                {
                                    retourValeur2 = RetourAvecErreurHelper.Create<string>(retourVT2.Retour.ToSecureString(String.Empty));
                                }

                                break;

                            case EnumChamp.Entier:
                                RetourAvecErreur<int?> retourVEC2 = Parametre2.ParseInteger(fp);
                                if (!retourVEC2.IsOperationReussie)
                                {
                                    retourValeur2 = new RetourAvecErreur<string>(retourVEC2);
                                }
                                else
                                {
                                    retourValeur2 = RetourAvecErreurHelper.Create<string>(retourVEC2.Retour.ToSecureString(String.Empty));
                                }

                                break;

                            case EnumChamp.Decimal:
                                RetourAvecErreur<decimal?> retourVDC2 = Parametre2.ParseDecimal(fp);
                                if (!retourVDC2.IsOperationReussie)
                                {
                                    retourValeur2 = new RetourAvecErreur<string>(retourVDC2);
                                }
                                else
                                {
                                    retourValeur2 = RetourAvecErreurHelper.Create<string>(retourVDC2.Retour.ToSecureString(String.Empty));
                                }

                                break;

                            // In this branch, date, time, date-time and boolean second operands
                            // are all read through ParseDateTime.
                            case EnumChamp.Date:
                            case EnumChamp.Heure:
                            case EnumChamp.DateHeure:
                            case EnumChamp.Booleen:

                                RetourAvecErreur<DateTime?> retourVDH2 = Parametre2.ParseDateTime(fp);
                                if (!retourVDH2.IsOperationReussie)
                                {
                                    retourValeur2 = new RetourAvecErreur<string>(retourVDH2);
                                }
                                else
                                {
                                    retourValeur2 = RetourAvecErreurHelper.Create<string>(retourVDH2.Retour.ToSecureString(String.Empty));
                                }

                                break;
                        }
                    }
                    else
                    {
                        // BeginsWith, EndsWith and their negations read the second operand as a
                        // DateTime too, so both sides are rendered the same way. Validation has
                        // already required the kinds to match.
                        RetourAvecErreur<DateTime?> retourVDH2 = Parametre2.ParseDateTime(fp);
                        if (!retourVDH2.IsOperationReussie)
                        {
                            retourValeur2 = new RetourAvecErreur<string>(retourVDH2);
                        }
                        else
                        {
                            retourValeur2 = RetourAvecErreurHelper.Create<string>(retourVDH2.Retour.ToSecureString(String.Empty));
                        }
                    }
                    break;

                case EnumChamp.Heure:
                    // Heure first operands read both sides with ParseTimeSpan.
                    RetourAvecErreur<TimeSpan?> retourVH1 = Parametre1.ParseTimeSpan(fp);
                    if (!retourVH1.IsOperationReussie)
                    {
                        retourValeur1 = new RetourAvecErreur<string>(retourVH1);
                    }
                    else
                    {
                        retourValeur1 = RetourAvecErreurHelper.Create<string>(retourVH1.Retour.ToSecureString(String.Empty));
                    }
                    RetourAvecErreur<TimeSpan?> retourVH2 = Parametre2.ParseTimeSpan(fp);
                    if (!retourVH2.IsOperationReussie)
                    {
                        retourValeur2 = new RetourAvecErreur<string>(retourVH2);
                    }
                    else
                    {
                        retourValeur2 = RetourAvecErreurHelper.Create<string>(retourVH2.Retour.ToSecureString(String.Empty));
                    }
                    break;
            }

            // Both results are returned together. Either element may carry a failure for
            // ParseBoolean to report.
            return Tuple.Create(retourValeur1, retourValeur2);
        }

        /// <summary>
        /// Renders one operand as text through the accessor matching its own GetChampType, wrapping
        /// a failed read into a string result. An unknown kind gives an rs_CasNonPrevu error result
        /// rather than an exception. ReadOperandsAsText uses it for the mismatched-kind Contains
        /// and NotContains case.
        /// </summary>
        private static RetourAvecErreur<String> ReadOperandAsOwnText(FormuleBase operande, IChampResolver fp)
        {
            switch (operande.GetChampType())
            {
                case EnumChamp.Texte:
                    return operande.GetStringValue(fp);
                case EnumChamp.Entier:
                    RetourAvecErreur<int?> retourE = operande.ParseInteger(fp);
                    return retourE.IsOperationReussie ? RetourAvecErreurHelper.Create<string>(retourE.Retour.ToSecureString(String.Empty)) : new RetourAvecErreur<string>(retourE);
                case EnumChamp.Decimal:
                    RetourAvecErreur<decimal?> retourD = operande.ParseDecimal(fp);
                    return retourD.IsOperationReussie ? RetourAvecErreurHelper.Create<string>(retourD.Retour.ToSecureString(String.Empty)) : new RetourAvecErreur<string>(retourD);
                case EnumChamp.Booleen:
                    RetourAvecErreur<Boolean?> retourB = operande.ParseBoolean(fp);
                    return retourB.IsOperationReussie ? RetourAvecErreurHelper.Create<string>(retourB.Retour.ToSecureString(String.Empty)) : new RetourAvecErreur<string>(retourB);
                case EnumChamp.Date:
                case EnumChamp.DateHeure:
                    RetourAvecErreur<DateTime?> retourDH = operande.ParseDateTime(fp);
                    return retourDH.IsOperationReussie ? RetourAvecErreurHelper.Create<string>(retourDH.Retour.ToSecureString(String.Empty)) : new RetourAvecErreur<string>(retourDH);
                case EnumChamp.Heure:
                    RetourAvecErreur<TimeSpan?> retourH = operande.ParseTimeSpan(fp);
                    return retourH.IsOperationReussie ? RetourAvecErreurHelper.Create<string>(retourH.Retour.ToSecureString(String.Empty)) : new RetourAvecErreur<string>(retourH);
                default:
                    return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Obtient une valeur booléenne.
        /// </summary>
        /// <param name="fp">Le fournisseur de paramètre.</param>
        /// <returns>Un booléen.</returns>
        internal override RetourAvecErreur<Boolean?> ParseBoolean(IChampResolver fp)
        {
            // For string tests, both operands become text through ReadOperandsAsText. A failure of
            // the first operand is reported before one of the second, and a null text counts as
            // empty.
            if (Formule.IsIn(new[] { EnumFormule.BeginsWith, EnumFormule.NotBeginsWith, EnumFormule.Contains, EnumFormule.NotContains, EnumFormule.EndsWith, EnumFormule.NotEndsWith }))
            {
                Tuple<RetourAvecErreur<String>, RetourAvecErreur<String>> varValeur = ReadOperandsAsText(fp);
                RetourAvecErreur<String> tmpValeur1 = varValeur.Item1;
                RetourAvecErreur<String> tmpValeur2 = varValeur.Item2;
                if (!tmpValeur1.IsOperationReussie)
                {
                    return new RetourAvecErreur<Boolean?>(tmpValeur1);
                }
                if (!tmpValeur2.IsOperationReussie)
                {
                    return new RetourAvecErreur<Boolean?>(tmpValeur2);
                }

                // Null renderings are treated as empty strings. With an empty second string,
                // BeginsWith, Contains and EndsWith are true and their negations false. Example:
                // Contains of "abc" and "" gives true.
                String strValeur1 = tmpValeur1.Retour ?? String.Empty;
                String strValeur2 = tmpValeur2.Retour ?? String.Empty;

                switch (Formule)
                {
                    case EnumFormule.BeginsWith:
                        // All string tests use ordinal comparison that ignores case, and the Not
                        // forms are their exact negations. Example: BeginsWith of "Bonjour" and
                        // "bon" is true, and NotBeginsWith of the same pair is false.
                        return RetourAvecErreurHelper.Create<Boolean?>(strValeur1.StartsWith(strValeur2, StringComparison.OrdinalIgnoreCase));

                    case EnumFormule.NotBeginsWith:
                        return RetourAvecErreurHelper.Create<Boolean?>(!strValeur1.StartsWith(strValeur2, StringComparison.OrdinalIgnoreCase));

                    case EnumFormule.Contains:
                        // IndexOf with OrdinalIgnoreCase returns -1 only when the fragment is
                        // absent. Example: "Hello" with "LL" finds index 2, so Contains is true.
                        return RetourAvecErreurHelper.Create<Boolean?>(strValeur1.IndexOf(strValeur2, StringComparison.OrdinalIgnoreCase) != -1);

                    case EnumFormule.NotContains:
                        return RetourAvecErreurHelper.Create<Boolean?>(strValeur1.IndexOf(strValeur2, StringComparison.OrdinalIgnoreCase) == -1);

                    case EnumFormule.EndsWith:
                        return RetourAvecErreurHelper.Create<Boolean?>(strValeur1.EndsWith(strValeur2, StringComparison.OrdinalIgnoreCase));

                    case EnumFormule.NotEndsWith:
                        return RetourAvecErreurHelper.Create<Boolean?>(!strValeur1.EndsWith(strValeur2, StringComparison.OrdinalIgnoreCase));

                    default:
                        return RetourAvecErreurHelper.Create<Boolean?>();
                }
            }
            else if (Formule.IsIn(new[] { EnumFormule.GreaterThan, EnumFormule.GreaterOrEqualsThan, EnumFormule.LessThan, EnumFormule.LessOrEqualsThan }))
            {
                // The first operand's type decides how both operands are parsed, except that an
                // integer compared with a decimal is read as a decimal. The second
                // operand is read with the same accessor, which the validity check allows for
                // numeric and date kinds.
                switch (Parametre1.GetChampType())
                {
                    // Both operands are read as integers only when the second is not Decimal. This
                    // guarded case must stay ahead of the plain Entier case below, which receives
                    // the Entier-with-Decimal pairs and compares them as decimals. Example: 3
                    // LessThan 3.5 goes to the decimal branch and gives true.
                    case EnumChamp.Entier when Parametre2.GetChampType() != EnumChamp.Decimal:
                        RetourAvecErreur<int?> retourValeur1 = Parametre1.ParseInteger(fp);
                        if (!retourValeur1.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur1);
                        }
                        // A missing value on either side gives an empty result rather than false.
                        // A comparison with an unset operand is therefore neither true nor false,
                        // and LessThan and GreaterOrEqualsThan of the same pair are not
                        // complements.
                        if (!retourValeur1.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        // The second operand is read only once the first operand has produced a
                        // value, so its errors are not reported when the first is empty.
                        RetourAvecErreur<int?> retourValeur2 = Parametre2.ParseInteger(fp);
                        if (!retourValeur2.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur2);
                        }
                        if (!retourValeur2.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        switch (Formule)
                        {
                            case EnumFormule.GreaterThan:
                                // Nullable comparison is used on values already known to be
                                // present, so the result is a plain true or false.
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1.Retour > retourValeur2.Retour);

                            case EnumFormule.GreaterOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1.Retour >= retourValeur2.Retour);

                            case EnumFormule.LessThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1.Retour < retourValeur2.Retour);

                            case EnumFormule.LessOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1.Retour <= retourValeur2.Retour);

                            default:
                                return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                    case EnumChamp.Entier:
                    case EnumChamp.Decimal:
                        // Decimal first operands, and Entier first operands paired with a Decimal
                        // second, are compared as decimals. An Entier operand on either side is
                        // read through ParseDecimal as well.
                        RetourAvecErreur<decimal?> retourValeur1Decimal = Parametre1.ParseDecimal(fp);
                        if (!retourValeur1Decimal.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur1Decimal);
                        }
                        if (!retourValeur1Decimal.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        RetourAvecErreur<decimal?> retourValeur2Decimal = Parametre2.ParseDecimal(fp);
                        if (!retourValeur2Decimal.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur2Decimal);
                        }
                        if (!retourValeur2Decimal.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        switch (Formule)
                        {
                            case EnumFormule.GreaterThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Decimal.Retour > retourValeur2Decimal.Retour);
                            case EnumFormule.GreaterOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Decimal.Retour >= retourValeur2Decimal.Retour);
                            case EnumFormule.LessThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Decimal.Retour < retourValeur2Decimal.Retour);
                            case EnumFormule.LessOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Decimal.Retour <= retourValeur2Decimal.Retour);
                            default:
                                return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                    case EnumChamp.Texte:
                        RetourAvecErreur<String> retourValeur1String = Parametre1.GetStringValue(fp);
                        if (!retourValeur1String.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur1String);
                        }
                        // Empty text counts as missing, like a null value in the other branches.
                        // Example: "" GreaterThan "a" gives an empty result rather than false.
                        if (String.IsNullOrEmpty(retourValeur1String.Retour))
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        RetourAvecErreur<String> retourValeur2String = Parametre2.GetStringValue(fp);
                        if (!retourValeur2String.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur2String);
                        }
                        if (String.IsNullOrEmpty(retourValeur2String.Retour))
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        // This ordinal comparison is case-sensitive and compares UTF-16 code
                        // units, unlike the case-insensitive string tests above. Example: "B"
                        // LessThan "a" is true, because 'B' is 66 and 'a' is 97.
                        int comparaisonStringOrdinaux = StringComparer.Ordinal.Compare(retourValeur1String.Retour, retourValeur2String.Retour);

                        switch (Formule)
                        {
                            case EnumFormule.GreaterThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(comparaisonStringOrdinaux > 0);

                            case EnumFormule.GreaterOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(comparaisonStringOrdinaux >= 0);

                            case EnumFormule.LessThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(comparaisonStringOrdinaux < 0);

                            case EnumFormule.LessOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(comparaisonStringOrdinaux <= 0);

                            default:
                                return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                    case EnumChamp.Date:
                    case EnumChamp.DateHeure:

                        // Date and DateHeure operands are compared as DateTime values, that is, by
                        // their ticks, with the time part included.
                        RetourAvecErreur<DateTime?> retourValeur1Date = Parametre1.ParseDateTime(fp);
                        if (!retourValeur1Date.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur1Date);
                        }
                        if (!retourValeur1Date.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        RetourAvecErreur<DateTime?> retourValeur2Date = Parametre2.ParseDateTime(fp);
                        if (!retourValeur2Date.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur2Date);
                        }
                        if (!retourValeur2Date.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        switch (Formule)
                        {
                            case EnumFormule.GreaterThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Date.Retour > retourValeur2Date.Retour);

                            case EnumFormule.GreaterOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Date.Retour >= retourValeur2Date.Retour);

                            case EnumFormule.LessThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Date.Retour < retourValeur2Date.Retour);

                            case EnumFormule.LessOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Date.Retour <= retourValeur2Date.Retour);

                            default:
                                return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                    case EnumChamp.Heure:
                        // Heure operands are compared as TimeSpan durations.
                        RetourAvecErreur<TimeSpan?> retourValeur1Heure = Parametre1.ParseTimeSpan(fp);
                        if (!retourValeur1Heure.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur1Heure);
                        }
                        if (!retourValeur1Heure.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        RetourAvecErreur<TimeSpan?> retourValeur2Heure = Parametre2.ParseTimeSpan(fp);
                        if (!retourValeur2Heure.IsOperationReussie)
                        {
                            return new RetourAvecErreur<Boolean?>(retourValeur2Heure);
                        }
                        if (!retourValeur2Heure.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                        switch (Formule)
                        {
                            case EnumFormule.GreaterThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Heure.Retour > retourValeur2Heure.Retour);

                            case EnumFormule.GreaterOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Heure.Retour >= retourValeur2Heure.Retour);

                            case EnumFormule.LessThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Heure.Retour < retourValeur2Heure.Retour);

                            case EnumFormule.LessOrEqualsThan:
                                return RetourAvecErreurHelper.Create<Boolean?>(retourValeur1Heure.Retour <= retourValeur2Heure.Retour);

                            default:
                                return RetourAvecErreurHelper.Create<Boolean?>();
                        }

                    case EnumChamp.Booleen:
                        // A Booleen first operand has no ordering here and is reported as
                        // rs_CasNonPrevu at evaluation.
                        return new RetourAvecErreur<Boolean?>(Traduction.rs_CasNonPrevu);

                    default:
                        return new RetourAvecErreur<Boolean?>(Traduction.rs_CasNonPrevu);
                }
            }

            // Formulas outside the string-test and comparison families have no boolean form.
            return new RetourAvecErreur<Boolean?>(Traduction.rs_CasNonPrevu);
        }

        /// <summary>
        /// Obtient une valeur en String.
        /// </summary>
        /// <param name="fp">Le fournisseur de paramètre.</param>
        /// <returns>Un String.</returns>
        internal override RetourAvecErreur<string?> GetStringValue(IChampResolver fp)
        {
            // Only Left and Right produce text here. Each reads the text first and returns its
            // failure before reading the count.
            switch (Formule)
            {
                case EnumFormule.Left:
                    RetourAvecErreur<String?> retourValeur1 = Parametre1.GetStringValue(fp);
                    if (!retourValeur1.IsOperationReussie)
                    {
                        return retourValeur1;
                    }

                    RetourAvecErreur<int?> retourValeur2 = Parametre2.ParseInteger(fp);
                    if (!retourValeur2.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string?>(retourValeur2);
                    }

                    // An empty text or a missing count gives an empty string rather than an empty
                    // result.
                    if (String.IsNullOrEmpty(retourValeur1.Retour) || !retourValeur2.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<string?>(String.Empty);
                    }
                    else
                    {
                        // The count is clamped between 0 and the text length. Example: for
                        // "abcdef", 3 gives "abc", 10 gives "abcdef" and -2 gives "". The plain
                        // string is returned through an implicit conversion to the result type.
                        return retourValeur1.Retour.Substring(0, Math.Max(0, Math.Min(retourValeur2.Retour.Value, retourValeur1.Retour.Length)));
                    }

                case EnumFormule.Right:
                    RetourAvecErreur<String?> retourValeur1R = Parametre1.GetStringValue(fp);
                    if (!retourValeur1R.IsOperationReussie)
                    {
                        return retourValeur1R;
                    }

                    RetourAvecErreur<int?> retourValeur2R = Parametre2.ParseInteger(fp);
                    if (!retourValeur2R.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string?>(retourValeur2R);
                    }
                    if (String.IsNullOrEmpty(retourValeur1R.Retour) || !retourValeur2R.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<string?>(String.Empty);
                    }
                    else
                    {
                        // The start index is the length minus the count, clamped between 0 and the
                        // length. Example: for "abcdef", 2 gives start 4 and "ef"; 10 gives start
                        // -4, clamped to 0, and the whole text; -1 gives start 7, clamped to 6,
                        // and "".
                        int depart = retourValeur1R.Retour.Length - retourValeur2R.Retour.Value;
                        return retourValeur1R.Retour.Substring(Math.Min(Math.Max(depart, 0), retourValeur1R.Retour.Length));
                    }

                default:
                    // Other formulas have no text form. They report rs_CasNonPrevu through
                    // CreateAvecErreur with an empty string.
                    return RetourAvecErreurHelper.CreateAvecErreur<string?>(String.Empty, Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Obtient une valeur en Entier.
        /// </summary>
        /// <param name="fp">Le fournisseur de paramètre.</param>
        /// <returns>Un Entier.</returns>
        internal override RetourAvecErreur<int?> ParseInteger(IChampResolver fp)
        {
            switch (Formule)
            {
                case EnumFormule.DaysInAMonth:
                    // DaysInAMonth reads the year first and the month second. A failed or missing
                    // year is returned as it is, before the month operand is read.
                    RetourAvecErreur<int?> retourValeur1 = Parametre1.ParseInteger(fp);
                    if (!retourValeur1.IsOperationReussie)
                    {
                        return retourValeur1;
                    }
                    if (!retourValeur1.Retour.HasValue)
                    {
                        return retourValeur1;
                    }

                    RetourAvecErreur<int?> retourValeur2 = Parametre2.ParseInteger(fp);
                    if (!retourValeur2.IsOperationReussie)
                    {
                        return retourValeur2;
                    }

                    if (!retourValeur2.Retour.HasValue)
                    {
                        return retourValeur2;
                    }

                    try
                    {
                        // Building the first day of that month checks both numbers at once. A
                        // month outside 1 to 12, or a year outside the DateTime range, makes the
                        // constructor throw, and the exception is caught below.
                        DateTime dt = new DateTime(retourValeur1.Retour.Value, retourValeur2.Retour.Value, 1);
                        // Months 4, 6, 9 and 11 have 30 days, February has 29 in a leap year and
                        // 28 otherwise, and every other month has 31. Example: month 2 of a leap
                        // year gives 29, and month 7 gives 31.
                        switch (dt.Month)
                        {
                            case 4:
                            case 6:
                            case 9:
                            case 11:
                                return RetourAvecErreurHelper.Create<int?>(30);

                            case 2:
                                return RetourAvecErreurHelper.Create<int?>(DateTime.IsLeapYear(dt.Year) ? 29 : 28);

                            default:
                                return RetourAvecErreurHelper.Create<int?>(31);
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from the date construction becomes an rs_DateInvalide
                        // error. The message is formatted with the year, the month and day 1.
                        return new RetourAvecErreur<int?>(String.Format(Traduction.rs_DateInvalide, retourValeur1.Retour.Value, retourValeur2.Retour.Value, 1));
                    }

                case EnumFormule.Search:
                    // Search returns the 1-based position of the first operand inside the second,
                    // or 0 when it is absent, using case-sensitive ordinal matching. Example:
                    // Search of "lo" in "hello" finds index 3 and returns 4; Search of "x" in
                    // "hello" returns 0.
                    RetourAvecErreur<String?> retourValeur1String = Parametre1.GetStringValue(fp);
                    if (!retourValeur1String.IsOperationReussie)
                    {
                        return new RetourAvecErreur<int?>(retourValeur1String);
                    }
                    // An empty fragment or an empty text gives an empty result rather than a
                    // position, so an empty fragment never matches at position 1.
                    if (String.IsNullOrEmpty(retourValeur1String.Retour))
                    {
                        return RetourAvecErreurHelper.Create<int?>();
                    }

                    RetourAvecErreur<String?> retourValeur2String = Parametre2.GetStringValue(fp);
                    if (!retourValeur2String.IsOperationReussie)
                    {
                        return new RetourAvecErreur<int?>(retourValeur2String);
                    }
                    if (String.IsNullOrEmpty(retourValeur2String.Retour))
                    {
                        return RetourAvecErreurHelper.Create<int?>();
                    }

                    return RetourAvecErreurHelper.Create<int?>(retourValeur2String.Retour.IndexOf(retourValeur1String.Retour, StringComparison.Ordinal) + 1);

                case EnumFormule.DaySpan:
                case EnumFormule.HourSpan:
                case EnumFormule.MinuteSpan:
                case EnumFormule.Mod:
                case EnumFormule.MonthSpan:
                case EnumFormule.Power:
                case EnumFormule.RoundTo:
                case EnumFormule.SecondSpan:
                case EnumFormule.TruncTo:
                case EnumFormule.WeekSpan:
                case EnumFormule.YearSpan:
                    // These formulas compute a decimal in this class's own ParseDecimal and
                    // convert it to an integer. Convert.ToInt32 on a decimal rounds to the nearest
                    // integer, with halves going to the even value. Example: a DaySpan of 1.5
                    // gives 2, and 2.5 also gives 2. ParseDecimal calls back into ParseInteger
                    // only for DaysInAMonth and Search, so the mutual calls do not loop.
                    RetourAvecErreur<decimal?> retourValeurD1 = ParseDecimal(fp);
                    if (!retourValeurD1.IsOperationReussie)
                    {
                        return new RetourAvecErreur<int?>(retourValeurD1);
                    }
                    if (!retourValeurD1.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<int?>();
                    }
                    else
                    {
                        return RetourAvecErreurHelper.Create<int?>(Convert.ToInt32(retourValeurD1.Retour));
                    }

                default:
                    // Comparisons, string tests, Left, Right and the Inc formulas have no integer
                    // form here.
                    return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Obtient une valeur en Décimal.
        /// </summary>
        /// <param name="fp">Le fournisseur de paramètre.</param>
        /// <returns>Un Décimal.</returns>
        internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver fp)
        {
            // Computes decimal results for Mod, Power, RoundTo and TruncTo, absolute spans between
            // dates or times, and a decimal view of the integer formulas. Each case reads the
            // first operand, stops on its failure or missing value, then does the same with the
            // second.
            switch (Formule)
            {
                case EnumFormule.Mod:
                    RetourAvecErreur<decimal?> retourValeur1 = Parametre1.ParseDecimal(fp);
                    if (!retourValeur1.IsOperationReussie)
                    {
                        return retourValeur1;
                    }

                    if (!retourValeur1.Retour.HasValue)
                    {
                        return retourValeur1;
                    }

                    RetourAvecErreur<decimal?> retourValeur2 = Parametre2.ParseDecimal(fp);
                    if (!retourValeur2.IsOperationReussie)
                    {
                        return retourValeur2;
                    }

                    if (!retourValeur2.Retour.HasValue)
                    {
                        return retourValeur2;
                    }

                    // Both values are rounded to whole numbers before the remainder; Math.Round on
                    // a decimal sends halves to the even value. The remainder takes the sign of
                    // the dividend. Example: 7.6 Mod 3.2 becomes 8 % 3, which is 2; -7 Mod 3 gives
                    // -1; 2.5 Mod 3 becomes 2 % 3, which is 2.
                    return RetourAvecErreurHelper.Create<decimal?>(Math.Round(retourValeur1.Retour.Value) % Math.Round(retourValeur2.Retour.Value));

                case EnumFormule.Power:
                    RetourAvecErreur<decimal?> retourValeurP1 = Parametre1.ParseDecimal(fp);
                    if (!retourValeurP1.IsOperationReussie)
                    {
                        return retourValeurP1;
                    }

                    if (!retourValeurP1.Retour.HasValue)
                    {
                        return retourValeurP1;
                    }

                    RetourAvecErreur<decimal?> retourValeurP2 = Parametre2.ParseDecimal(fp);
                    if (!retourValeurP2.IsOperationReussie)
                    {
                        return retourValeurP2;
                    }

                    if (!retourValeurP2.Retour.HasValue)
                    {
                        return retourValeurP2;
                    }

                    // The power is computed in double and converted back to decimal, so the result
                    // carries double precision. Example: 2 Power 10 gives 1024, and 9 Power 0.5
                    // gives 3.
                    return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(Math.Pow((Double)retourValeurP1.Retour, (Double)retourValeurP2.Retour)));

                case EnumFormule.RoundTo:
                    RetourAvecErreur<decimal?> retourValeurR1 = Parametre1.ParseDecimal(fp);
                    if (!retourValeurR1.IsOperationReussie)
                    {
                        return retourValeurR1;
                    }
                    if (!retourValeurR1.Retour.HasValue)
                    {
                        return retourValeurR1;
                    }

                    // The number of decimal places is read as an integer. Math.Round on a decimal
                    // accepts 0 to 28 places.
                    RetourAvecErreur<int?> retourValeurR2 = Parametre2.ParseInteger(fp);
                    if (!retourValeurR2.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurR2);
                    }
                    if (!retourValeurR2.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }

                    // Math.Round on a decimal sends halves to the even digit. Example: 2.345 to 2
                    // places gives 2.34, and 2.355 gives 2.36.
                    return RetourAvecErreurHelper.Create<decimal?>(Math.Round(retourValeurR1.Retour.Value, retourValeurR2.Retour.Value));

                case EnumFormule.TruncTo:
                    RetourAvecErreur<decimal?> retourValeurT1 = Parametre1.ParseDecimal(fp);
                    if (!retourValeurT1.IsOperationReussie)
                    {
                        return retourValeurT1;
                    }
                    if (!retourValeurT1.Retour.HasValue)
                    {
                        return retourValeurT1;
                    }

                    RetourAvecErreur<int?> retourValeurT2 = Parametre2.ParseInteger(fp);
                    if (!retourValeurT2.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurT2);
                    }
                    if (!retourValeurT2.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }

                    // MidpointRounding.ToZero drops the extra digits toward zero. Example: 2.349
                    // to 2 places gives 2.34, and -2.349 gives -2.34.
                    return RetourAvecErreurHelper.Create<decimal?>(Math.Round(retourValeurT1.Retour.Value, retourValeurT2.Retour.Value, MidpointRounding.ToZero));

                case EnumFormule.YearSpan:
                    RetourAvecErreur<DateTime?> retourValeurY1 = Parametre1.ParseDateTime(fp);
                    if (!retourValeurY1.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurY1);
                    }
                    if (!retourValeurY1.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }

                    RetourAvecErreur<DateTime?> retourValeurY2 = Parametre2.ParseDateTime(fp);
                    if (!retourValeurY2.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurY2);
                    }
                    if (!retourValeurY2.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }

                    // Spans are absolute: the earlier date is subtracted from the later one, and
                    // equal dates give 0, so operand order does not matter. Years count as 365.25
                    // days. Example: two dates 366 days apart give 366 / 365.25, about 1.002.
                    if (retourValeurY1.Retour > retourValeurY2.Retour)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal((retourValeurY1.Retour.Value - retourValeurY2.Retour.Value).TotalDays / 365.25));
                    }
                    else if (retourValeurY2.Retour > retourValeurY1.Retour)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal((retourValeurY2.Retour.Value - retourValeurY1.Retour.Value).TotalDays / 365.25));
                    }
                    return RetourAvecErreurHelper.Create<decimal?>(0M);

                case EnumFormule.MonthSpan:
                    RetourAvecErreur<DateTime?> retourValeurMo1 = Parametre1.ParseDateTime(fp);
                    if (!retourValeurMo1.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurMo1);
                    }
                    if (!retourValeurMo1.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }
                    RetourAvecErreur<DateTime?> retourValeurMo2 = Parametre2.ParseDateTime(fp);
                    if (!retourValeurMo2.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurMo2);
                    }
                    if (!retourValeurMo2.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }

                    if (retourValeurMo1.Retour > retourValeurMo2.Retour)
                    {
                        TimeSpan difference = retourValeurMo1.Retour.Value - retourValeurMo2.Retour.Value;
                        // Months count as 30.4375 days, which is 365.25 / 12. Example: 61 days
                        // apart give about 2.004 months.
                        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalDays / 30.4375));
                    }
                    else if (retourValeurMo2.Retour > retourValeurMo1.Retour)
                    {
                        TimeSpan difference = retourValeurMo2.Retour.Value - retourValeurMo1.Retour.Value;
                        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalDays / 30.4375));
                    }
                    return RetourAvecErreurHelper.Create<decimal?>(0M);

                case EnumFormule.WeekSpan:
                    RetourAvecErreur<DateTime?> retourValeurW1 = Parametre1.ParseDateTime(fp);
                    if (!retourValeurW1.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurW1);
                    }
                    if (!retourValeurW1.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }
                    RetourAvecErreur<DateTime?> retourValeurW2 = Parametre2.ParseDateTime(fp);
                    if (!retourValeurW2.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurW2);
                    }
                    if (!retourValeurW2.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }

                    if (retourValeurW1.Retour > retourValeurW2.Retour)
                    {
                        TimeSpan difference = retourValeurW1.Retour.Value - retourValeurW2.Retour.Value;
                        // Weeks count as 7 days, with the fraction kept. Example: 10 days apart
                        // give 10 / 7, about 1.4286.
                        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalDays / 7.0));
                    }
                    else if (retourValeurW2.Retour > retourValeurW1.Retour)
                    {
                        TimeSpan difference = retourValeurW2.Retour.Value - retourValeurW1.Retour.Value;
                        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalDays / 7.0));
                    }
                    return RetourAvecErreurHelper.Create<decimal?>(0M);

                case EnumFormule.DaySpan:
                    RetourAvecErreur<DateTime?> retourValeurD1 = Parametre1.ParseDateTime(fp);
                    if (!retourValeurD1.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurD1);
                    }
                    if (!retourValeurD1.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }
                    RetourAvecErreur<DateTime?> retourValeurD2 = Parametre2.ParseDateTime(fp);
                    if (!retourValeurD2.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurD2);
                    }
                    if (!retourValeurD2.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<decimal?>();
                    }

                    if (retourValeurD1.Retour > retourValeurD2.Retour)
                    {
                        TimeSpan difference = retourValeurD1.Retour.Value - retourValeurD2.Retour.Value;
                        // TotalDays keeps the time part. Example: two date-times 36 hours apart
                        // give 1.5 days.
                        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalDays));
                    }
                    else if (retourValeurD2.Retour > retourValeurD1.Retour)
                    {
                        TimeSpan difference = retourValeurD2.Retour.Value - retourValeurD1.Retour.Value;
                        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalDays));
                    }
                    return RetourAvecErreurHelper.Create<decimal?>(0M);

                case EnumFormule.HourSpan:
                    // Hour, minute and second spans use TimeSpan arithmetic when the first operand
                    // is Heure and DateTime arithmetic otherwise. IsSecondOperandValid requires
                    // both operands to share a kind, so the second is read the same way as the
                    // first. Example: 08:30 and 10:00 give 1.5 hours in either order.
                    if (EnumChamp.Heure == Parametre1.GetChampType())
                    {
                        RetourAvecErreur<TimeSpan?> retourValeurH1 = Parametre1.ParseTimeSpan(fp);
                        if (!retourValeurH1.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurH1);
                        }
                        if (!retourValeurH1.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }
                        RetourAvecErreur<TimeSpan?> retourValeurH2 = Parametre2.ParseTimeSpan(fp);
                        if (!retourValeurH2.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurH2);
                        }
                        if (!retourValeurH2.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }

                        if (retourValeurH1.Retour > retourValeurH2.Retour)
                        {
                            TimeSpan difference = retourValeurH1.Retour.Value - retourValeurH2.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalHours));
                        }
                        else if (retourValeurH2.Retour > retourValeurH1.Retour)
                        {
                            TimeSpan difference = retourValeurH2.Retour.Value - retourValeurH1.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalHours));
                        }
                        return RetourAvecErreurHelper.Create<decimal?>(0M);
                    }
                    else
                    {
                        // A DateHeure pair goes through ParseDateTime, so the span can exceed one
                        // day. Example: two date-times 2 days apart give 48 hours.
                        RetourAvecErreur<DateTime?> retourValeurDH1 = Parametre1.ParseDateTime(fp);
                        if (!retourValeurDH1.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurDH1);
                        }
                        if (!retourValeurDH1.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }
                        RetourAvecErreur<DateTime?> retourValeurDH2 = Parametre2.ParseDateTime(fp);
                        if (!retourValeurDH2.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurDH2);
                        }
                        if (!retourValeurDH2.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }

                        if (retourValeurDH1.Retour > retourValeurDH2.Retour)
                        {
                            TimeSpan difference = retourValeurDH1.Retour.Value - retourValeurDH2.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalHours));
                        }
                        else if (retourValeurDH2.Retour > retourValeurDH1.Retour)
                        {
                            TimeSpan difference = retourValeurDH2.Retour.Value - retourValeurDH1.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalHours));
                        }
                        return RetourAvecErreurHelper.Create<decimal?>(0M);
                    }

                case EnumFormule.MinuteSpan:

                    // MinuteSpan has the same structure but measures TotalMinutes. Example: 08:30
                    // and 10:00 give 90.
                    if (EnumChamp.Heure == Parametre1.GetChampType())
                    {
                        RetourAvecErreur<TimeSpan?> retourValeurH1 = Parametre1.ParseTimeSpan(fp);
                        if (!retourValeurH1.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurH1);
                        }
                        if (!retourValeurH1.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }

                        RetourAvecErreur<TimeSpan?> retourValeurH2 = Parametre2.ParseTimeSpan(fp);
                        if (!retourValeurH2.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurH2);
                        }
                        if (!retourValeurH2.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }

                        if (retourValeurH1.Retour > retourValeurH2.Retour)
                        {
                            TimeSpan difference = retourValeurH1.Retour.Value - retourValeurH2.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalMinutes));
                        }
                        else if (retourValeurH2.Retour > retourValeurH1.Retour)
                        {
                            TimeSpan difference = retourValeurH2.Retour.Value - retourValeurH1.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalMinutes));
                        }
                        return RetourAvecErreurHelper.Create<decimal?>(0M);
                    }
                    else
                    {
                        RetourAvecErreur<DateTime?> retourValeurDM1 = Parametre1.ParseDateTime(fp);
                        if (!retourValeurDM1.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurDM1);
                        }
                        if (!retourValeurDM1.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }

                        RetourAvecErreur<DateTime?> retourValeurDM2 = Parametre2.ParseDateTime(fp);
                        if (!retourValeurDM2.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurDM2);
                        }
                        if (!retourValeurDM2.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }

                        if (retourValeurDM1.Retour > retourValeurDM2.Retour)
                        {
                            TimeSpan difference = retourValeurDM1.Retour.Value - retourValeurDM2.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalMinutes));
                        }
                        else if (retourValeurDM2.Retour > retourValeurDM1.Retour)
                        {
                            TimeSpan difference = retourValeurDM2.Retour.Value - retourValeurDM1.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalMinutes));
                        }
                        return RetourAvecErreurHelper.Create<decimal?>(0M);
                    }
                case EnumFormule.SecondSpan:

                    // SecondSpan measures TotalSeconds, keeping any fractional seconds. Example:
                    // 10:00:00 and 10:01:30 give 90.
                    if (EnumChamp.Heure == Parametre1.GetChampType())
                    {
                        RetourAvecErreur<TimeSpan?> retourValeurH1 = Parametre1.ParseTimeSpan(fp);
                        if (!retourValeurH1.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurH1);
                        }
                        if (!retourValeurH1.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }
                        RetourAvecErreur<TimeSpan?> retourValeurH2 = Parametre2.ParseTimeSpan(fp);
                        if (!retourValeurH2.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurH2);
                        }
                        if (!retourValeurH2.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }

                        if (retourValeurH1.Retour > retourValeurH2.Retour)
                        {
                            TimeSpan difference = retourValeurH1.Retour.Value - retourValeurH2.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalSeconds));
                        }
                        else if (retourValeurH2.Retour > retourValeurH1.Retour)
                        {
                            TimeSpan difference = retourValeurH2.Retour.Value - retourValeurH1.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalSeconds));
                        }
                        return RetourAvecErreurHelper.Create<decimal?>(0M);
                    }
                    else
                    {
                        RetourAvecErreur<DateTime?> retourValeurDS1 = Parametre1.ParseDateTime(fp);
                        if (!retourValeurDS1.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurDS1);
                        }
                        if (!retourValeurDS1.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }

                        RetourAvecErreur<DateTime?> retourValeurDS2 = Parametre2.ParseDateTime(fp);
                        if (!retourValeurDS2.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurDS2);
                        }
                        if (!retourValeurDS2.Retour.HasValue)
                        {
                            return RetourAvecErreurHelper.Create<decimal?>();
                        }

                        if (retourValeurDS1.Retour > retourValeurDS2.Retour)
                        {
                            TimeSpan difference = retourValeurDS1.Retour.Value - retourValeurDS2.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalSeconds));
                        }
                        else if (retourValeurDS2.Retour > retourValeurDS1.Retour)
                        {
                            TimeSpan difference = retourValeurDS2.Retour.Value - retourValeurDS1.Retour.Value;
                            return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(difference.TotalSeconds));
                        }
                        return RetourAvecErreurHelper.Create<decimal?>(0M);
                    }
                case EnumFormule.DaysInAMonth:
                case EnumFormule.Search:
                    // DaysInAMonth and Search are computed as integers and widened to decimal. A
                    // missing integer is boxed as null, and Convert.ToDecimal of a null object
                    // returns 0, so an empty integer result becomes 0 here.
                    RetourAvecErreur<int?> retourValeurI1 = ParseInteger(fp);
                    if (!retourValeurI1.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(retourValeurI1);
                    }

                    return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(retourValeurI1.Retour));
                default:
                    // Any other formula whose own GetChampType is Entier is evaluated through
                    // ParseInteger. GetChampType throws InterneException for formulas it does not
                    // list.
                    if (GetChampType() == EnumChamp.Entier)
                    {
                        RetourAvecErreur<int?> retourValeurI1Default = ParseInteger(fp);
                        if (!retourValeurI1Default.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(retourValeurI1Default);
                        }

                        return RetourAvecErreurHelper.Create<decimal?>(Convert.ToDecimal(retourValeurI1Default.Retour));
                    }

                    // Remaining formulas, such as the string tests, comparisons, Left, Right and
                    // the Inc formulas, have no decimal form.
                    return new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Obtient une valeur en Date/Heure.
        /// </summary>
        /// <param name="fp">Le fournisseur de paramètre.</param>
        /// <returns>Un Date/Heure.</returns>
        internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver fp)
        {
            // Applies the Inc formulas to a date or date-time first operand. The first operand is
            // read as a DateTime and the second as an integer amount; negative amounts move
            // backwards. A failed or missing date is returned as it is, and a missing amount gives
            // an empty result.
            switch (Formule)
            {
                case EnumFormule.IncHour:
                    RetourAvecErreur<DateTime?> retourValeur1 = Parametre1.ParseDateTime(fp);
                    if (!retourValeur1.IsOperationReussie)
                    {
                        return retourValeur1;
                    }
                    if (!retourValeur1.Retour.HasValue)
                    {
                        return retourValeur1;
                    }

                    RetourAvecErreur<int?> retourValeur2 = Parametre2.ParseInteger(fp);
                    if (!retourValeur2.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(retourValeur2);
                    }
                    if (!retourValeur2.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<DateTime?>();
                    }

                    // AddHours accepts any integer, so crossing midnight changes the date.
                    // Example: 23:00 on some day plus 2 hours gives 01:00 on the next day, and -3
                    // moves three hours back.
                    return RetourAvecErreurHelper.Create<DateTime?>(retourValeur1.Retour.Value.AddHours(retourValeur2.Retour.Value));

                case EnumFormule.IncMinute:
                    RetourAvecErreur<DateTime?> retourValeur1M = Parametre1.ParseDateTime(fp);
                    if (!retourValeur1M.IsOperationReussie)
                    {
                        return retourValeur1M;
                    }
                    if (!retourValeur1M.Retour.HasValue)
                    {
                        return retourValeur1M;
                    }

                    RetourAvecErreur<int?> retourValeur2M = Parametre2.ParseInteger(fp);
                    if (!retourValeur2M.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(retourValeur2M);
                    }
                    if (!retourValeur2M.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<DateTime?>();
                    }

                    // AddMinutes works the same way. Example: 10:45 plus 30 gives 11:15 on the
                    // same day.
                    return RetourAvecErreurHelper.Create<DateTime?>(retourValeur1M.Retour.Value.AddMinutes(retourValeur2M.Retour.Value));

                case EnumFormule.IncSecond:
                    RetourAvecErreur<DateTime?> retourValeur1S = Parametre1.ParseDateTime(fp);
                    if (!retourValeur1S.IsOperationReussie)
                    {
                        return retourValeur1S;
                    }
                    if (!retourValeur1S.Retour.HasValue)
                    {
                        return retourValeur1S;
                    }

                    RetourAvecErreur<int?> retourValeur2S = Parametre2.ParseInteger(fp);
                    if (!retourValeur2S.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(retourValeur2S);
                    }
                    if (!retourValeur2S.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<DateTime?>();
                    }

                    // AddSeconds works the same way. Example: 90 seconds adds one minute and
                    // thirty seconds.
                    return RetourAvecErreurHelper.Create<DateTime?>(retourValeur1S.Retour.Value.AddSeconds(retourValeur2S.Retour.Value));

                case EnumFormule.IncDay:
                    RetourAvecErreur<DateTime?> retourValeur1D = Parametre1.ParseDateTime(fp);
                    if (!retourValeur1D.IsOperationReussie)
                    {
                        return retourValeur1D;
                    }
                    if (!retourValeur1D.Retour.HasValue)
                    {
                        return retourValeur1D;
                    }

                    RetourAvecErreur<int?> retourValeur2D = Parametre2.ParseInteger(fp);
                    if (!retourValeur2D.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(retourValeur2D);
                    }
                    if (!retourValeur2D.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<DateTime?>();
                    }

                    // AddDays keeps the time of day. Example: a date-time at 14:00 plus 3 days is
                    // still at 14:00.
                    return RetourAvecErreurHelper.Create<DateTime?>(retourValeur1D.Retour.Value.AddDays(retourValeur2D.Retour.Value));

                case EnumFormule.IncMonth:
                    RetourAvecErreur<DateTime?> retourValeur1Mo = Parametre1.ParseDateTime(fp);
                    if (!retourValeur1Mo.IsOperationReussie)
                    {
                        return retourValeur1Mo;
                    }
                    if (!retourValeur1Mo.Retour.HasValue)
                    {
                        return retourValeur1Mo;
                    }

                    RetourAvecErreur<int?> retourValeur2Mo = Parametre2.ParseInteger(fp);
                    if (!retourValeur2Mo.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(retourValeur2Mo);
                    }
                    if (!retourValeur2Mo.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<DateTime?>();
                    }

                    // AddMonths keeps the day of month when it exists and otherwise clamps to the
                    // last day of the target month. Example: the 31st plus one month lands on the
                    // 30th of a 30-day month.
                    return RetourAvecErreurHelper.Create<DateTime?>(retourValeur1Mo.Retour.Value.AddMonths(retourValeur2Mo.Retour.Value));

                case EnumFormule.IncWeek:
                    RetourAvecErreur<DateTime?> retourValeur1W = Parametre1.ParseDateTime(fp);
                    if (!retourValeur1W.IsOperationReussie)
                    {
                        return retourValeur1W;
                    }
                    if (!retourValeur1W.Retour.HasValue)
                    {
                        return retourValeur1W;
                    }

                    RetourAvecErreur<int?> retourValeur2W = Parametre2.ParseInteger(fp);
                    if (!retourValeur2W.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(retourValeur2W);
                    }
                    if (!retourValeur2W.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<DateTime?>();
                    }

                    // Weeks are added as days times 7. Example: IncWeek with 2 adds 14 days.
                    return RetourAvecErreurHelper.Create<DateTime?>(retourValeur1W.Retour.Value.AddDays(retourValeur2W.Retour.Value * 7));

                case EnumFormule.IncYear:
                    RetourAvecErreur<DateTime?> retourValeur1Y = Parametre1.ParseDateTime(fp);
                    if (!retourValeur1Y.IsOperationReussie)
                    {
                        return retourValeur1Y;
                    }
                    if (!retourValeur1Y.Retour.HasValue)
                    {
                        return retourValeur1Y;
                    }

                    RetourAvecErreur<int?> retourValeur2Y = Parametre2.ParseInteger(fp);
                    if (!retourValeur2Y.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(retourValeur2Y);
                    }
                    if (!retourValeur2Y.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<DateTime?>();
                    }

                    // AddYears moves 29 February to 28 February when the target year is not a leap
                    // year.
                    return RetourAvecErreurHelper.Create<DateTime?>(retourValeur1Y.Retour.Value.AddYears(retourValeur2Y.Retour.Value));

                default:
                    // Other formulas have no date form here.
                    return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Obtient une valeur en Heure.
        /// </summary>
        /// <param name="fp">Le fournisseur de paramètre.</param>
        /// <returns>Un Heure.</returns>
        internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver fp)
        {
            // Applies IncHour, IncMinute and IncSecond to a time value held as a TimeSpan. The
            // result is not wrapped to a single day, and a negative count can take it below zero.
            switch (Formule)
            {
                case EnumFormule.IncHour:
                    RetourAvecErreur<TimeSpan?> retourValeur1 = Parametre1.ParseTimeSpan(fp);
                    if (!retourValeur1.IsOperationReussie)
                    {
                        return retourValeur1;
                    }
                    if (!retourValeur1.Retour.HasValue)
                    {
                        return retourValeur1;
                    }

                    RetourAvecErreur<int?> retourValeur2 = Parametre2.ParseInteger(fp);
                    if (!retourValeur2.IsOperationReussie)
                    {
                        return new RetourAvecErreur<TimeSpan?>(retourValeur2);
                    }
                    if (!retourValeur2.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<TimeSpan?>();
                    }

                    // Example: 23:00 with IncHour 2 gives a TimeSpan of 25 hours (1.01:00:00), not
                    // 01:00.
                    return RetourAvecErreurHelper.Create<TimeSpan?>(retourValeur1.Retour.Value.Add(new TimeSpan(retourValeur2.Retour.Value, 0, 0)));

                case EnumFormule.IncMinute:
                    RetourAvecErreur<TimeSpan?> retourValeur1M = Parametre1.ParseTimeSpan(fp);
                    if (!retourValeur1M.IsOperationReussie)
                    {
                        return retourValeur1M;
                    }
                    if (!retourValeur1M.Retour.HasValue)
                    {
                        return retourValeur1M;
                    }

                    RetourAvecErreur<int?> retourValeur2M = Parametre2.ParseInteger(fp);
                    if (!retourValeur2M.IsOperationReussie)
                    {
                        return new RetourAvecErreur<TimeSpan?>(retourValeur2M);
                    }
                    if (!retourValeur2M.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<TimeSpan?>();
                    }

                    // Example: 10:45 with IncMinute 30 gives 11:15; 70 minutes are normalised into
                    // 1 hour and 10 minutes.
                    return RetourAvecErreurHelper.Create<TimeSpan?>(retourValeur1M.Retour.Value.Add(new TimeSpan(0, retourValeur2M.Retour.Value, 0)));

                case EnumFormule.IncSecond:
                    RetourAvecErreur<TimeSpan?> retourValeur1S = Parametre1.ParseTimeSpan(fp);
                    if (!retourValeur1S.IsOperationReussie)
                    {
                        return retourValeur1S;
                    }
                    if (!retourValeur1S.Retour.HasValue)
                    {
                        return retourValeur1S;
                    }

                    RetourAvecErreur<int?> retourValeur2S = Parametre2.ParseInteger(fp);
                    if (!retourValeur2S.IsOperationReussie)
                    {
                        return new RetourAvecErreur<TimeSpan?>(retourValeur2S);
                    }
                    if (!retourValeur2S.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create<TimeSpan?>();
                    }

                    // new TimeSpan(0, 0, n) normalises the seconds. Example: 90 seconds adds 1
                    // minute 30.
                    return RetourAvecErreurHelper.Create<TimeSpan?>(retourValeur1S.Retour.Value.Add(new TimeSpan(0, 0, retourValeur2S.Retour.Value)));

                default:
                    // IncDay, IncMonth, IncWeek and IncYear have no time-only form and report
                    // rs_CasNonPrevu, as does every non-Inc formula.
                    return new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu);
            }
        }

        #endregion Méthodes
    }
}
