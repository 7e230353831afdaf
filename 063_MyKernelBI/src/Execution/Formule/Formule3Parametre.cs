/*
 * Evaluates and type-checks formula nodes that take three operand sub-formulas, with behaviour
 * chosen by the inherited Formule value: range tests, a conditional, text functions, a text search
 * and date building. The Expected*Type methods give the type each operand should have, the Check*
 * methods and AreTypesCompatible compare these with what the operands report, and GetChampType
 * gives the node's own result type. Evaluation methods read the operands through one
 * IChampResolver, largely in operand order, and return the first failed RetourAvecErreur converted
 * to their own result type. Type methods throw InterneException for formulas they do not list,
 * while evaluation methods mostly return an rs_CasNonPrevu error result instead.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using MyKernel.BI.Moteur.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>
    /// The three operands are readonly and set only by the constructor; evaluation methods read
    /// them and the resolver passed in, so the same node can be evaluated again with another
    /// resolver.
    /// </summary>
    public sealed class Formule3Parametre : FormuleBase
    {
        /// <summary>
        /// Operand roles depend on Formule: for Between and NotBetween the value, lower bound and
        /// upper bound; for If the condition, then-branch and else-branch. For the text functions
        /// see each case, since Insert and SearchFrom take the text being inserted into or searched
        /// as the second operand, not the first.
        /// </summary>
        private readonly FormuleBase firstOperand;
        private readonly FormuleBase secondOperand;
        private readonly FormuleBase thirdOperand;

        /// <summary>
        /// Operands are stored as given with no null check, and most methods dereference them, so
        /// callers must pass three non-null sub-formulas.
        /// </summary>
        internal Formule3Parametre(EnumFormule formule, FormuleBase parametre1, FormuleBase parametre2, FormuleBase parametre3) : base(formule)
        {
            firstOperand = parametre1;
            secondOperand = parametre2;
            thirdOperand = parametre3;
        }

        /// <summary>
        /// Read-only views of the operands; the type and evaluation methods go through these
        /// properties rather than the fields.
        /// </summary>
        public FormuleBase Parametre1
        {
            get { return firstOperand; }
        }

        public FormuleBase Parametre2
        {
            get { return secondOperand; }
        }

        public FormuleBase Parametre3
        {
            get { return thirdOperand; }
        }

        /// <summary>
        /// Tells whether the first operand's reported type fits the type ExpectedParametre1Type
        /// asks for. Text, DateHeure and boolean need an exact match; an integer or decimal
        /// expectation accepts any type EnumChampHelper.IsNumerique counts as numeric, leaving the
        /// integer/decimal distinction to that helper; a Date or Heure expectation also accepts
        /// DateHeure. Any other expected type fails.
        /// </summary>
        internal bool CheckParametre1Type()
        {
            // ExpectedParametre1Type throws InterneException for a formula it does not list, so
            // this check throws rather than returning false for such formulas. For Between and
            // NotBetween the expectation is the operand's own type, so the comparison is with
            // itself.
            switch (ExpectedParametre1Type())
            {
                case EnumChamp.Texte:
                case EnumChamp.DateHeure:
                case EnumChamp.Booleen:
                {
                    return Parametre1.GetChampType() == ExpectedParametre1Type();
                }
                case EnumChamp.Entier:
                case EnumChamp.Decimal:
                {
                    return EnumChampHelper.IsNumerique(Parametre1.GetChampType());
                }
                case EnumChamp.Date:
                case EnumChamp.Heure:
                {
                    return Parametre1.GetChampType() == ExpectedParametre1Type() ||
                           Parametre1.GetChampType() == EnumChamp.DateHeure;
                }
                // Reached for expected types outside the six listed, for example when the value
                // operand of Between reports such a type.
                default:
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same rules as CheckParametre1Type, applied to the second operand. For Between and
        /// NotBetween the expectation comes from the first operand, so this is where a lower bound
        /// of the wrong type is caught: a text bound against a Date value fails, while a DateHeure
        /// bound against a Date value passes.
        /// </summary>
        internal bool CheckParametre2Type()
        {
            switch (ExpectedParametre2Type())
            {
                case EnumChamp.Texte:
                case EnumChamp.DateHeure:
                case EnumChamp.Booleen:
                {
                    return Parametre2.GetChampType() == ExpectedParametre2Type();
                }
                case EnumChamp.Entier:
                case EnumChamp.Decimal:
                {
                    return EnumChampHelper.IsNumerique(Parametre2.GetChampType());
                }
                case EnumChamp.Date:
                case EnumChamp.Heure:
                {
                    return Parametre2.GetChampType() == ExpectedParametre2Type() ||
                           Parametre2.GetChampType() == EnumChamp.DateHeure;
                }
                default:
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same rules for the third operand. For If the expectation is the operand's own type, so
        /// the exact-match cases pass by construction and only the numeric case depends on
        /// EnumChampHelper; how the two branches relate is left to AreTypesCompatible.
        /// </summary>
        internal bool CheckParametre3Type()
        {
            switch (ExpectedParametre3Type())
            {
                case EnumChamp.Texte:
                case EnumChamp.DateHeure:
                case EnumChamp.Booleen:
                {
                    return Parametre3.GetChampType() == ExpectedParametre3Type();
                }
                case EnumChamp.Entier:
                case EnumChamp.Decimal:
                {
                    return EnumChampHelper.IsNumerique(Parametre3.GetChampType());
                }
                case EnumChamp.Date:
                case EnumChamp.Heure:
                {
                    return Parametre3.GetChampType() == ExpectedParametre3Type() ||
                           Parametre3.GetChampType() == EnumChamp.DateHeure;
                }
                default:
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks that the expected types of the second and third operands can stand together,
        /// using the expectations rather than the operands' reported types. For If these are the
        /// two branch types: If(c, text, text) passes, If(c, text, integer) fails and If(c,
        /// DateHeure, Date) passes. For Between and NotBetween both expectations are the first
        /// operand's type, so the result depends only on that type.
        /// </summary>
        internal bool AreTypesCompatible()
        {
            switch (ExpectedParametre2Type())
            {
                case EnumChamp.Texte:
                case EnumChamp.Booleen:
                {
                    return ExpectedParametre2Type() == ExpectedParametre3Type();
                }
                // Mixed integer and decimal operands pass here as long as
                // EnumChampHelper.IsNumerique accepts both types.
                case EnumChamp.Entier:
                case EnumChamp.Decimal:
                {
                    return EnumChampHelper.IsNumerique(ExpectedParametre2Type()) && EnumChampHelper.IsNumerique(ExpectedParametre3Type());
                }
                // DateHeure pairs with any of the three date and time kinds, while the next case
                // is narrower: Date or Heure pairs only with itself or DateHeure, so Date with
                // Heure fails in either order.
                case EnumChamp.DateHeure:
                {
                    return ExpectedParametre3Type() == EnumChamp.Date || ExpectedParametre3Type() == EnumChamp.DateHeure || ExpectedParametre3Type() == EnumChamp.Heure;
                }
                case EnumChamp.Date:
                case EnumChamp.Heure:
                {
                    return ExpectedParametre2Type() == ExpectedParametre3Type() || ExpectedParametre3Type() == EnumChamp.DateHeure;
                }
                default:
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Expected type of the first operand for each formula. Between and NotBetween take
        /// whatever type the value operand reports, which then also fixes the bound types in the
        /// other two Expected methods; If needs a boolean condition, EncodeDate an integer and the
        /// text functions text. Unlisted formulas throw InterneException, which also propagates out
        /// of CheckParametre1Type.
        /// </summary>
        internal EnumChamp ExpectedParametre1Type()
        {
            switch (Formule)
            {
                case EnumFormule.Between:
                case EnumFormule.NotBetween:
                {
                    return Parametre1.GetChampType();
                }
                case EnumFormule.Delete:
                case EnumFormule.Mid:
                {
                    return EnumChamp.Texte;
                }
                case EnumFormule.EncodeDate:
                {
                    return EnumChamp.Entier;
                }
                case EnumFormule.Extract:
                {
                    return EnumChamp.Texte;
                }
                case EnumFormule.If:
                {
                    return EnumChamp.Booleen;
                }
                case EnumFormule.Insert:
                case EnumFormule.RepeatLeft:
                case EnumFormule.RepeatRight:
                case EnumFormule.SearchFrom:
                case EnumFormule.StringReplace:
                {
                    return EnumChamp.Texte;
                }
                default:
                    throw new InterneException(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Second operand: the lower bound for Between and NotBetween, typed like the value; an
        /// integer for Delete, EncodeDate and Mid; the then-branch's own type for If; and text for
        /// Extract (the delimiter), Insert, RepeatLeft, RepeatRight, SearchFrom and StringReplace.
        /// </summary>
        internal EnumChamp ExpectedParametre2Type()
        {
            switch (Formule)
            {
                case EnumFormule.Between:
                case EnumFormule.NotBetween:
                {
                    return Parametre1.GetChampType();
                }
                case EnumFormule.Delete:
                case EnumFormule.EncodeDate:
                case EnumFormule.Mid:
                {
                    return EnumChamp.Entier;
                }
                case EnumFormule.Extract:
                {
                    return EnumChamp.Texte;
                }
                // The branch types are whatever the branches report, so any pair gets through here
                // and AreTypesCompatible decides whether they fit together.
                case EnumFormule.If:
                {
                    return Parametre2.GetChampType();
                }
                case EnumFormule.Insert:
                case EnumFormule.RepeatLeft:
                case EnumFormule.RepeatRight:
                case EnumFormule.SearchFrom:
                case EnumFormule.StringReplace:
                {
                    return EnumChamp.Texte;
                }
                default:
                    throw new InterneException(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Third operand: the upper bound for Between and NotBetween, the else-branch's own type
        /// for If, text for StringReplace, and an integer for each other listed formula (length,
        /// position, field index, or the day for EncodeDate).
        /// </summary>
        internal EnumChamp ExpectedParametre3Type()
        {
            switch (Formule)
            {
                case EnumFormule.Between:
                case EnumFormule.NotBetween:
                {
                    return Parametre1.GetChampType();
                }
                case EnumFormule.Delete:
                case EnumFormule.EncodeDate:
                case EnumFormule.Extract:
                case EnumFormule.Mid:
                {
                    return EnumChamp.Entier;
                }
                case EnumFormule.If:
                {
                    return Parametre3.GetChampType();
                }
                case EnumFormule.Insert:
                case EnumFormule.RepeatLeft:
                case EnumFormule.RepeatRight:
                case EnumFormule.SearchFrom:
                {
                    return EnumChamp.Entier;
                }
                case EnumFormule.StringReplace:
                {
                    return EnumChamp.Texte;
                }
                default:
                    throw new InterneException(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Result type of the node. It is fixed by the formula except for If, whose type comes from
        /// its branches; besides If, SearchFrom is the only formula here typed Entier, matching the
        /// two cases ParseInteger handles.
        /// </summary>
        internal override EnumChamp GetChampType()
        {
            switch (Formule)
            {
                case EnumFormule.Between:
                case EnumFormule.NotBetween:
                {
                    return EnumChamp.Booleen;
                }
                case EnumFormule.Delete:
                case EnumFormule.Mid:
                {
                    return EnumChamp.Texte;
                }
                // EncodeDate is typed Date, although its value comes out of ParseDateTime as a
                // DateTime.
                case EnumFormule.EncodeDate:
                {
                    return EnumChamp.Date;
                }
                case EnumFormule.Extract:
                {
                    return EnumChamp.Texte;
                }
                // If takes the then-branch type for text, decimal, Date, Heure and boolean, but
                // defers to the else-branch when the then-branch is Entier or DateHeure. Traced:
                // If(c, DateHeure, Date) is typed Date.
                case EnumFormule.If:
                {
                    switch (Parametre2.GetChampType())
                    {
                        case EnumChamp.Texte:
                        case EnumChamp.Decimal:
                        case EnumChamp.Date:
                        case EnumChamp.Heure:
                        case EnumChamp.Booleen:
                        {
                            return Parametre2.GetChampType();
                        }
                        // Then-branch Entier: If(c, integer, decimal) is typed Decimal, while
                        // If(c, integer, text) is typed Texte, since the else-branch decides.
                        case EnumChamp.Entier:
                        case EnumChamp.DateHeure:
                        {
                            return Parametre3.GetChampType();
                        }
                        // A then-branch of a type outside the seven listed throws
                        // InterneException.
                        default:
                            throw new InterneException(Traduction.rs_CasNonPrevu);
                    }
                }
                case EnumFormule.Insert:
                {
                    return EnumChamp.Texte;
                }
                case EnumFormule.SearchFrom:
                {
                    return EnumChamp.Entier;
                }
                case EnumFormule.RepeatLeft:
                case EnumFormule.RepeatRight:
                case EnumFormule.StringReplace:
                {
                    return EnumChamp.Texte;
                }
                default:
                    throw new InterneException(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Boolean evaluation for Between, NotBetween and If; any other formula gets an
        /// rs_CasNonPrevu error result.
        /// </summary>
        internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver parametre)
        {
            switch (Formule)
            {
                case EnumFormule.Between:
                {
                    // The value operand's type picks the parsing method used for all three
                    // operands, so the bounds are read as that type too; a bound that cannot be
                    // read that way surfaces as that operand's failed result.
                    switch (Parametre1.GetChampType())
                    {
                        case EnumChamp.Entier:
                        {
                            // Operands are evaluated in order and the first failure is returned,
                            // converted to the bool? result; later operands are not evaluated
                            // after a failure.
                            RetourAvecErreur<int?> resultat1 = Parametre1.ParseInteger(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<int?> resultat2 = Parametre2.ParseInteger(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<int?> resultat3 = Parametre3.ParseInteger(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            // Inclusive range test on nullable values. A lifted >= or <= is false
                            // when either side is null, but == is true when both are null, so a
                            // null value counts as equal to a null bound. Traced: 5 with bounds 1
                            // and 10 gives true, 10 with bounds 1 and 10 gives true, and null with
                            // bounds null and 10 gives false because both null <= 10 and null ==
                            // 10 are false.
                            return (resultat1.Retour == resultat2.Retour || resultat1.Retour >= resultat2.Retour) &&
                                   (resultat1.Retour == resultat3.Retour || resultat1.Retour <= resultat3.Retour);
                        }
                        case EnumChamp.Texte:
                        {
                            RetourAvecErreur<string> resultat1 = Parametre1.GetStringValue(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<string> resultat2 = Parametre2.GetStringValue(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<string> resultat3 = Parametre3.GetStringValue(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            // Ordinal comparison, so strings are ordered by character code: with
                            // bounds "a" and "c", "b" is inside while "B" is not, since uppercase
                            // letters sort before lowercase ones. String.Compare treats null as
                            // less than any string and two nulls as equal.
                            return string.Compare(resultat2.Retour, resultat1.Retour, StringComparison.Ordinal) <= 0 &&
                                   string.Compare(resultat3.Retour, resultat1.Retour, StringComparison.Ordinal) >= 0;
                        }
                        case EnumChamp.Decimal:
                        {
                            RetourAvecErreur<decimal?> resultat1 = Parametre1.ParseDecimal(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<decimal?> resultat2 = Parametre2.ParseDecimal(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<decimal?> resultat3 = Parametre3.ParseDecimal(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            return (resultat1.Retour == resultat2.Retour || resultat1.Retour >= resultat2.Retour) &&
                                   (resultat1.Retour == resultat3.Retour || resultat1.Retour <= resultat3.Retour);
                        }
                        // Date and DateHeure values are both read through ParseDateTime and
                        // compared as DateTime, time part included.
                        case EnumChamp.Date:
                        case EnumChamp.DateHeure:
                        {
                            RetourAvecErreur<DateTime?> resultat1 = Parametre1.ParseDateTime(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<DateTime?> resultat2 = Parametre2.ParseDateTime(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<DateTime?> resultat3 = Parametre3.ParseDateTime(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            return (resultat1.Retour == resultat2.Retour || resultat1.Retour >= resultat2.Retour) &&
                                   (resultat1.Retour == resultat3.Retour || resultat1.Retour <= resultat3.Retour);
                        }
                        // Heure values are read as TimeSpan through each operand's own
                        // ParseTimeSpan.
                        case EnumChamp.Heure:
                        {
                            RetourAvecErreur<TimeSpan?> resultat1 = Parametre1.ParseTimeSpan(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<TimeSpan?> resultat2 = Parametre2.ParseTimeSpan(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<TimeSpan?> resultat3 = Parametre3.ParseTimeSpan(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            return (resultat1.Retour == resultat2.Retour || resultat1.Retour >= resultat2.Retour) &&
                                   (resultat1.Retour == resultat3.Retour || resultat1.Retour <= resultat3.Retour);
                        }
                        // Boolean and other value types give false rather than an error, so
                        // Between on booleans is never true.
                        default:
                        {
                            return false;
                        }
                    }
                }
                // NotBetween mirrors Between case by case; each comparison is the negation of the
                // Between expression, so its null handling is mirrored too: a null value with a
                // non-null lower bound is reported as not between.
                case EnumFormule.NotBetween:
                {
                    switch (Parametre1.GetChampType())
                    {
                        case EnumChamp.Entier:
                        {
                            RetourAvecErreur<int?> resultat1 = Parametre1.ParseInteger(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<int?> resultat2 = Parametre2.ParseInteger(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<int?> resultat3 = Parametre3.ParseInteger(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            // De Morgan form of the Between test: true when the value is below the
                            // lower bound or above the upper bound. Traced with bounds 1 and 10: 0
                            // gives true, 10 gives false.
                            return !(resultat1.Retour == resultat2.Retour || resultat1.Retour >= resultat2.Retour) ||
                                   !(resultat1.Retour == resultat3.Retour || resultat1.Retour <= resultat3.Retour);
                        }
                        case EnumChamp.Texte:
                        {
                            RetourAvecErreur<string> resultat1 = Parametre1.GetStringValue(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<string> resultat2 = Parametre2.GetStringValue(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<string> resultat3 = Parametre3.GetStringValue(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            // Outside the range ordinally: the lower bound sorts after the value
                            // or the upper bound before it. With bounds "a" and "c", "d" gives
                            // true and "b" false.
                            return string.Compare(resultat2.Retour, resultat1.Retour, StringComparison.Ordinal) > 0 ||
                                   string.Compare(resultat3.Retour, resultat1.Retour, StringComparison.Ordinal) < 0;
                        }
                        case EnumChamp.Decimal:
                        {
                            RetourAvecErreur<decimal?> resultat1 = Parametre1.ParseDecimal(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<decimal?> resultat2 = Parametre2.ParseDecimal(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<decimal?> resultat3 = Parametre3.ParseDecimal(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            return !(resultat1.Retour == resultat2.Retour || resultat1.Retour >= resultat2.Retour) ||
                                   !(resultat1.Retour == resultat3.Retour || resultat1.Retour <= resultat3.Retour);
                        }
                        case EnumChamp.Date:
                        case EnumChamp.DateHeure:
                        {
                            RetourAvecErreur<DateTime?> resultat1 = Parametre1.ParseDateTime(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<DateTime?> resultat2 = Parametre2.ParseDateTime(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<DateTime?> resultat3 = Parametre3.ParseDateTime(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            return !(resultat1.Retour == resultat2.Retour || resultat1.Retour >= resultat2.Retour) ||
                                   !(resultat1.Retour == resultat3.Retour || resultat1.Retour <= resultat3.Retour);
                        }
                        case EnumChamp.Heure:
                        {
                            RetourAvecErreur<TimeSpan?> resultat1 = Parametre1.ParseTimeSpan(parametre);
                            if (!resultat1.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat1);
                            }
                            RetourAvecErreur<TimeSpan?> resultat2 = Parametre2.ParseTimeSpan(parametre);
                            if (!resultat2.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat2);
                            }
                            RetourAvecErreur<TimeSpan?> resultat3 = Parametre3.ParseTimeSpan(parametre);
                            if (!resultat3.IsOperationReussie)
                            {
                                return new RetourAvecErreur<bool?>(resultat3);
                            }
                            return !(resultat1.Retour == resultat2.Retour || resultat1.Retour >= resultat2.Retour) ||
                                   !(resultat1.Retour == resultat3.Retour || resultat1.Retour <= resultat3.Retour);
                        }
                        // As with Between, unlisted types give false, so NotBetween on booleans is
                        // false as well rather than the opposite of Between.
                        default:
                        {
                            return false;
                        }
                    }
                }
                // The condition is evaluated first and then only the chosen branch, so an error in
                // the branch not taken does not surface.
                case EnumFormule.If:
                {
                    RetourAvecErreur<bool?> parametreTest = Parametre1.ParseBoolean(parametre);
                    if (!parametreTest.IsOperationReussie)
                    {
                        return parametreTest;
                    }
                    // A null condition short-circuits: its null result is returned and neither
                    // branch is evaluated.
                    if (!parametreTest.Retour.HasValue)
                    {
                        return parametreTest;
                    }
                    // False picks the third operand and true the second; that branch's own
                    // ParseBoolean result is returned unchanged, errors included.
                    return !parametreTest.Retour.Value ? Parametre3.ParseBoolean(parametre) : Parametre2.ParseBoolean(parametre);
                }
                default:
                    return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Converts Mid's 1-based start and length into a 0-based Substring start (Item1) and
        /// length (Item2) that stay inside a string of chaineLength characters. A start before 1 is
        /// moved to offset 0 and the length shrinks by the positions that fell before the string; a
        /// start past the end gives offset chaineLength with length 0; a negative length becomes 0.
        /// </summary>
        public static Tuple<int, int> TrouverBorneMid(int chaineLength, int index, int taille)
        {
            // Traced with chaineLength 5: index 2 and taille 3 give min(3, 4) = 3 within 5 - 1 =
            // 4, so 3; index 0 and taille 3 give min(3, 2) = 2; index 4 and taille 10 give 10
            // capped at 5 - 3 = 2; index 8 gives 5 - 7 = -2, raised to 0.
            int ajustment = Math.Max(Math.Min(Math.Min(taille, taille + index - 1), chaineLength - Math.Max(index - 1, 0)), 0);
            // The start offset is index - 1 clamped between 0 and chaineLength; with chaineLength
            // 5 and index 2 it is 1, so Mid("hello", 2, 3) takes "ell".
            return System.Tuple.Create(Math.Min(Math.Max(index - 1, 0), chaineLength), ajustment);
        }
        
        /// <summary>
        /// Text evaluation for Mid, Delete, Extract, If, Insert, RepeatLeft, RepeatRight and
        /// StringReplace; other formulas get an error built from rs_CasNonPrevu and String.Empty.
        /// </summary>
        internal override RetourAvecErreur<string> GetStringValue(IChampResolver parametre)
        {
            switch (Formule)
            {
                case EnumFormule.Mid:
                {
                    RetourAvecErreur<string> resultat = Parametre1.GetStringValue(parametre);
                    if (!resultat.IsOperationReussie)
                    {
                        return resultat;
                    }
                    // Null and empty text are returned as they came, before the position and
                    // length operands are evaluated, so errors in those operands are not reported
                    // for an empty source.
                    if (string.IsNullOrEmpty(resultat.Retour))
                    {
                        return resultat;
                    }
                    RetourAvecErreur<int?> index = Parametre2.ParseInteger(parametre);
                    if (!index.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string>(index);
                    }
                    // A null start or length gives a null string rather than an error.
                    if (!index.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((string)null);
                    }
                    RetourAvecErreur<int?> taille = Parametre3.ParseInteger(parametre);
                    if (!taille.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string>(taille);
                    }
                    if (!taille.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((string)null);
                    }
                    
                    int indexStart = index.Retour.Value;
                    Tuple<int, int> tupleIndexTaille = TrouverBorneMid(resultat.Retour.Length, indexStart, taille.Retour.Value);
                    int indexMaxDepart = tupleIndexTaille.Item1;
                    int tailleSafeValue = tupleIndexTaille.Item2;
                    // TrouverBorneMid keeps the start and length inside the string, so starts of
                    // 0, negatives and values past the end reach Substring as in-range arguments.
                    return resultat.Retour.Substring(indexMaxDepart, tailleSafeValue);
                }
                // Delete removes characters from the source starting at a 1-based position. Unlike
                // Mid, only a null source is returned early; an empty source goes on to Remove.
                case EnumFormule.Delete:
                {
                    RetourAvecErreur<string> resultat = Parametre1.GetStringValue(parametre);
                    if (!resultat.IsOperationReussie)
                    {
                        return resultat;
                    }
                    if (resultat.Retour == null)
                    {
                        return resultat;
                    }
                    RetourAvecErreur<int?> index = Parametre2.ParseInteger(parametre);
                    if (!index.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string>(index);
                    }
                    if (!index.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((string)null);
                    }
                    RetourAvecErreur<int?> taille = Parametre3.ParseInteger(parametre);
                    if (!taille.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string>(taille);
                    }
                    if (!taille.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((string)null);
                    }
                    // The position is shifted to a 0-based offset by subtracting 1:
                    // Delete("hello", 2, 3) removes "ell" and gives "ho".
                    return resultat.Retour.Remove(index.Retour.Value - 1, taille.Retour.Value);
                }
                // Extract splits the first operand on a delimiter taken from the second and
                // returns the field picked by the third.
                case EnumFormule.Extract:
                {
                    RetourAvecErreur<string> resultat = Parametre1.GetStringValue(parametre);
                    if (!resultat.IsOperationReussie)
                    {
                        return resultat;
                    }
                    if (resultat.Retour == null)
                    {
                        return resultat;
                    }
                    RetourAvecErreur<string> delimiteur = Parametre2.GetStringValue(parametre);
                    if (!delimiteur.IsOperationReussie)
                    {
                        return delimiteur;
                    }
                    // A null delimiter ends evaluation with that null result, before the field
                    // index is evaluated.
                    if (delimiteur.Retour == null)
                    {
                        return delimiteur;
                    }
                    RetourAvecErreur<int?> index = Parametre3.ParseInteger(parametre);
                    if (!index.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string>(index);
                    }
                    if (!index.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((string)null);
                    }
                    // Only the first character of the delimiter text is used, so "a;b;c" with
                    // delimiter ";x" and index 2 gives "b". Adjacent delimiters yield empty
                    // fields, as String.Split does.
                    var liste = resultat.Retour.Split(Convert.ToChar(delimiteur.Retour.Substring(0, 1)));
                    // The index is 1-based. Past the last field the result is the empty string,
                    // not null. An index of 0 or less also gives the empty string.
                    if (index.Retour.Value >= 1 && liste.Length >= index.Retour.Value)
                    {
                        return liste[index.Retour.Value - 1];
                    }
                    return string.Empty;
                }
                // Conditional text: condition first, then only the chosen branch's GetStringValue;
                // a null condition gives a null string.
                case EnumFormule.If:
                {
                    RetourAvecErreur<bool?> resultat = Parametre1.ParseBoolean(parametre);
                    if (!resultat.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string>(resultat);
                    }
                    if (!resultat.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((string)null);
                    }
                    return !resultat.Retour.Value ? Parametre3.GetStringValue(parametre) : Parametre2.GetStringValue(parametre);
                }
                // Insert puts the first operand's text into the second operand's text at the
                // 1-based position from the third. Both texts are evaluated before the position,
                // so a failure in either is reported first.
                case EnumFormule.Insert:
                {
                    RetourAvecErreur<string> textePremier = Parametre1.GetStringValue(parametre);
                    if (!textePremier.IsOperationReussie)
                    {
                        return textePremier;
                    }
                    RetourAvecErreur<string> texteDeuxieme = Parametre2.GetStringValue(parametre);
                    if (!texteDeuxieme.IsOperationReussie)
                    {
                        return texteDeuxieme;
                    }
                    RetourAvecErreur<int?> index = Parametre3.ParseInteger(parametre);
                    if (!index.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string>(index);
                    }
                    if (!index.Retour.HasValue)
                    {
                        return new RetourAvecErreur<string>(index);
                    }
                    // Nothing to insert: a null or empty first text returns the second operand's
                    // result unchanged, which may itself be null.
                    if (!string.IsNullOrEmpty(textePremier.Retour))
                    {
                        var cible = texteDeuxieme.Retour ?? string.Empty;
                        // The position is clamped between 0 and the target length, and a null
                        // target counts as empty: Insert("XY", "abcd", 3) gives "abXYcd", a
                        // position of 0 or below prepends, and 99 appends.
                        return cible.Insert(Math.Min(Math.Max(index.Retour.Value - 1, 0), cible.Length), textePremier.Retour);
                    }
                    return texteDeuxieme;
                }
                // RepeatLeft pads the first text on the left with whole copies of the second until
                // it reaches the length given by the third.
                case EnumFormule.RepeatLeft:
                {
                    RetourAvecErreur<string> textePremier = Parametre1.GetStringValue(parametre);
                    if (!textePremier.IsOperationReussie)
                    {
                        return textePremier;
                    }
                    RetourAvecErreur<string> texteDeuxieme = Parametre2.GetStringValue(parametre);
                    if (!texteDeuxieme.IsOperationReussie)
                    {
                        return texteDeuxieme;
                    }
                    RetourAvecErreur<int?> longueurFinale = Parametre3.ParseInteger(parametre);
                    if (!longueurFinale.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string>(longueurFinale);
                    }
                    // With no starting text, a null comes back when there is nothing to pad with
                    // or no target length; otherwise the padding builds the result from nothing.
                    if (string.IsNullOrEmpty(textePremier.Retour))
                    {
                        if (string.IsNullOrEmpty(texteDeuxieme.Retour) || longueurFinale.Retour == null)
                        {
                            return RetourAvecErreurHelper.Create((string)null);
                        }
                    }
                    var retour = textePremier.Retour;
                    // The loop stops once the length is reached or when the padding is empty,
                    // which keeps it from repeating endlessly. A null target length makes the
                    // lifted < false, so the text is returned unpadded. Whole copies may
                    // overshoot: RepeatLeft("7", "ab", 4) gives "ab7" then "abab7", five
                    // characters. A null text counts as length 0, and "ab" + null is "ab".
                    while (!string.IsNullOrEmpty(texteDeuxieme.Retour) && (retour?.Length ?? 0) < longueurFinale.Retour)
                    {
                        retour = texteDeuxieme.Retour + retour;
                    }
                    return retour;
                }
                // RepeatRight follows RepeatLeft step for step but appends the padding, so
                // RepeatRight("7", "ab", 4) gives "7abab".
                case EnumFormule.RepeatRight:
                {
                    RetourAvecErreur<string> textePremier = Parametre1.GetStringValue(parametre);
                    if (!textePremier.IsOperationReussie)
                    {
                        return textePremier;
                    }
                    RetourAvecErreur<string> texteDeuxieme = Parametre2.GetStringValue(parametre);
                    if (!texteDeuxieme.IsOperationReussie)
                    {
                        return texteDeuxieme;
                    }
                    RetourAvecErreur<int?> longueurFinale = Parametre3.ParseInteger(parametre);
                    if (!longueurFinale.IsOperationReussie)
                    {
                        return new RetourAvecErreur<string>(longueurFinale);
                    }
                    if (string.IsNullOrEmpty(textePremier.Retour))
                    {
                        if (string.IsNullOrEmpty(texteDeuxieme.Retour) || longueurFinale.Retour == null)
                        {
                            return RetourAvecErreurHelper.Create((string)null);
                        }
                    }
                    var retour = textePremier.Retour;
                    while (!string.IsNullOrEmpty(texteDeuxieme.Retour) && (retour?.Length ?? 0) < longueurFinale.Retour)
                    {
                        retour += texteDeuxieme.Retour;
                    }
                    return retour;
                }
                // StringReplace hands the first, second and third operands' texts, in that order,
                // to StringHelper.Remplacer with ordinal comparison, stopping early when the first
                // or second text is null or empty.
                case EnumFormule.StringReplace:
                {
                    RetourAvecErreur<string> texteAChercher = Parametre1.GetStringValue(parametre);
                    if (!texteAChercher.IsOperationReussie)
                    {
                        return texteAChercher;
                    }
                    // A null or empty first text is returned as is, before the other operands are
                    // evaluated.
                    if (string.IsNullOrEmpty(texteAChercher.Retour))
                    {
                        return texteAChercher;
                    }
                    RetourAvecErreur<string> texteAChanger = Parametre2.GetStringValue(parametre);
                    if (!texteAChanger.IsOperationReussie)
                    {
                        return texteAChanger;
                    }
                    // A null or empty second text returns the first text unchanged, and the third
                    // operand is then not evaluated, so its errors are not seen.
                    if (string.IsNullOrEmpty(texteAChanger.Retour))
                    {
                        return texteAChercher;
                    }
                    RetourAvecErreur<string> parametreNouvelleValeur = Parametre3.GetStringValue(parametre);
                    if (!parametreNouvelleValeur.IsOperationReussie)
                    {
                        return parametreNouvelleValeur;
                    }
                    // The third text is passed through as evaluated, null included.
                    return MyCore.FW.Helper.StringHelper.Remplacer(texteAChercher.Retour, texteAChanger.Retour, parametreNouvelleValeur.Retour, StringComparison.Ordinal);
                }
                default:
                    return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu, String.Empty);
            }
        }

        /// <summary>
        /// Integer evaluation exists only for If and SearchFrom, both going through ParseDecimal;
        /// other formulas get an rs_CasNonPrevu error result.
        /// </summary>
        internal override RetourAvecErreur<int?> ParseInteger(IChampResolver parametre)
        {
            switch (Formule)
            {
                case EnumFormule.If:
                case EnumFormule.SearchFrom:
                {
                    RetourAvecErreur<decimal?> resultat = ParseDecimal(parametre);
                    if (!resultat.IsOperationReussie)
                    {
                        return new RetourAvecErreur<int?>(resultat);
                    }
                    if (!resultat.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((int?)null);
                    }
                    // Convert.ToInt32 on a decimal rounds to the nearest integer with ties to
                    // even, so 2.5 becomes 2 and 3.5 becomes 4, and a value outside the int range
                    // throws OverflowException.
                    return Convert.ToInt32(resultat.Retour);
                }
                default:
                    return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// Decimal evaluation: If picks a branch, SearchFrom computes a position, and the default
        /// path serves formulas whose result type is Entier through ParseInteger.
        /// </summary>
        internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver parametre)
        {
            switch (Formule)
            {
                // A failed condition is converted, a null condition gives a null decimal, and
                // otherwise only the chosen branch's ParseDecimal result is returned.
                case EnumFormule.If:
                {
                    RetourAvecErreur<bool?> parametreTest = Parametre1.ParseBoolean(parametre);
                    if (!parametreTest.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(parametreTest);
                    }
                    if (parametreTest.Retour == null)
                    {
                        return RetourAvecErreurHelper.Create((decimal?)null);
                    }
                    return !parametreTest.Retour.Value ? Parametre3.ParseDecimal(parametre) : Parametre2.ParseDecimal(parametre);
                }
                // SearchFrom looks for the first text inside the second, starting at the 1-based
                // position from the third, and answers with a 1-based position. A null text or
                // null start gives a null result.
                case EnumFormule.SearchFrom:
                {
                    RetourAvecErreur<string> premieretexte = Parametre1.GetStringValue(parametre);
                    if (!premieretexte.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(premieretexte);
                    }
                    if (premieretexte.Retour == null)
                    {
                        return RetourAvecErreurHelper.Create((decimal?)null);
                    }
                    RetourAvecErreur<string> deuxiemetexte = Parametre2.GetStringValue(parametre);
                    if (!deuxiemetexte.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(deuxiemetexte);
                    }
                    if (deuxiemetexte.Retour == null)
                    {
                        return RetourAvecErreurHelper.Create((decimal?)null);
                    }
                    RetourAvecErreur<int?> indexfin = Parametre3.ParseInteger(parametre);
                    if (!indexfin.IsOperationReussie)
                    {
                        return new RetourAvecErreur<decimal?>(indexfin);
                    }
                    if (!indexfin.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((decimal?)null);
                    }
                    // A start below 1 is an error result with a null value, carrying the
                    // rs_IndexFonctionChercheAPartirDoitEtreSupperieurA0 message.
                    if (indexfin.Retour < 1)
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur((decimal?)null, Traduction.rs_IndexFonctionChercheAPartirDoitEtreSupperieurA0);
                    }
                    // The search is ordinal, so "B" does not match "b". Traced: searching "b" in
                    // "abcab" from 3 starts at offset 2, finds offset 4 and answers 5.
                    var position = deuxiemetexte.Retour.IndexOf(premieretexte.Retour, indexfin.Retour.Value - 1, StringComparison.Ordinal);
                    // Not found stays -1; only a found offset is shifted to 1-based, so a match at
                    // the first character gives 1.
                    if (position == -1)
                    {
                        return position;
                    }
                    return position + 1;
                }
                // Other formulas fall back to ParseInteger when GetChampType reports Entier and
                // have that integer converted; GetChampType throws InterneException for unlisted
                // formulas, so those reach neither branch.
                default:
                {
                    if (GetChampType() == EnumChamp.Entier)
                    {
                        RetourAvecErreur<int?> entier = ParseInteger(parametre);
                        if (!entier.IsOperationReussie)
                        {
                            return new RetourAvecErreur<decimal?>(entier);
                        }
                        return Convert.ToDecimal(entier.Retour);
                    }
                    return new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu);
                }
            }
        }

        /// <summary>
        /// Date evaluation for EncodeDate and If; other formulas get an rs_CasNonPrevu error
        /// result.
        /// </summary>
        internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver parametre)
        {
            switch (Formule)
            {
                // EncodeDate builds a DateTime through the DateTime(year, month, day) constructor
                // from the three operands in that order; any null operand gives a null date.
                case EnumFormule.EncodeDate:
                {
                    RetourAvecErreur<int?> cinq = Parametre1.ParseInteger(parametre);
                    if (!cinq.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(cinq);
                    }
                    if (!cinq.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((DateTime?)null);
                    }
                    RetourAvecErreur<int?> quatre = Parametre2.ParseInteger(parametre);
                    if (!quatre.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(quatre);
                    }
                    if (!quatre.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((DateTime?)null);
                    }
                    RetourAvecErreur<int?> machin = Parametre3.ParseInteger(parametre);
                    if (!machin.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(machin);
                    }
                    if (!machin.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((DateTime?)null);
                    }
                    // The constructor throws for out-of-range combinations such as month 13 or day
                    // 31 in a 30-day month; the catch turns that into an error result instead of
                    // letting the exception escape.
                    try
                    {
                        return new DateTime(cinq.Retour.Value, quatre.Retour.Value, machin.Retour.Value);
                    }
                    catch (Exception)
                    {
                        // rs_DateInvalide is formatted with the three integers as arguments 0, 1
                        // and 2, in operand order.
                        return new RetourAvecErreur<DateTime?>(string.Format(Traduction.rs_DateInvalide, cinq.Retour.Value, quatre.Retour.Value, machin.Retour.Value));
                    }
                }
                // Same pattern as the other If cases: only the chosen branch is evaluated, and a
                // null condition gives a null date.
                case EnumFormule.If:
                {
                    RetourAvecErreur<bool?> resultat = Parametre1.ParseBoolean(parametre);
                    if (!resultat.IsOperationReussie)
                    {
                        return new RetourAvecErreur<DateTime?>(resultat);
                    }
                    if (!resultat.Retour.HasValue)
                    {
                        return RetourAvecErreurHelper.Create((DateTime?)null);
                    }
                    return !resultat.Retour.Value ? Parametre3.ParseDateTime(parametre) : Parametre2.ParseDateTime(parametre);
                }
                default:
                    return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu);
            }
        }

        /// <summary>
        /// No formula here produces a time value, so each call returns an rs_CasNonPrevu error;
        /// Between on Heure values reads its operands through their own ParseTimeSpan, not this
        /// one.
        /// </summary>
        internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver parametre)
        {
            return new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu);
        }

        /// <summary>
        /// EncodeDate whose three operands are all FormuleEntier instances reports SQL
        /// compatibility without consulting the base rule, whatever the execution kind and the
        /// isTraductionSQLPossible flag; any other case is left to FormuleBase.
        /// </summary>
        protected override bool IsCompatibleSQL(EnumTypeExecution execution, bool isTraductionSQLPossible)
        {
            if (Formule == EnumFormule.EncodeDate && Parametre1 is FormuleEntier && Parametre2 is FormuleEntier &&
                Parametre3 is FormuleEntier)
            {
                return true;
            }
            return base.IsCompatibleSQL(execution, isTraductionSQLPossible);
        }

        /// <summary>
        /// Lazily yields what each operand's own EnumerateFormulas reports, operand 1's before
        /// operand 2's before operand 3's, passing avant down unchanged; this node adds nothing of
        /// its own here.
        /// </summary>
        internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? avant)
        {
            foreach (var parametre in Parametre1.EnumerateFormulas(avant))
            {
                yield return parametre;
            }
            foreach (var parametre in Parametre2.EnumerateFormulas(avant))
            {
                yield return parametre;
            }
            foreach (var parametre in Parametre3.EnumerateFormulas(avant))
            {
                yield return parametre;
            }
        }
    }
}
