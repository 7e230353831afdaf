/*
 * Performs typed arithmetic, comparison, conversion and bound lookups on values held as object,
 * dispatching on an EnumChamp that tells each method which runtime type to unbox. Entier values
 * are boxed int, Decimal boxed decimal, Texte string, Date and DateHeure DateTime, Heure TimeSpan
 * (with a DateTime fallback in Max and Min) and Booleen bool; a value of the wrong boxed type
 * makes the unboxing cast throw InvalidCastException. AggregateValues folds two values at a time
 * through Somme, Max or Min, and Convertir routes through IntToType, DecimalToType or StringToType
 * according to the source type. Types without a case throw InterneException.
 */
using System;
using MyCore.FW.Classe;
using MyKernel.BI.BI.MyEnum;
namespace MyKernel.BI.Execution.Helper
{
    public static class ChampTypeHelper
    {
        /// <summary>
        /// Combines two values in one aggregation step; Somme and Moyenne both add, so for Moyenne
        /// the result is a running total, not a mean. Example: Somme of Entier 3 and 4 gives 7,
        /// Maximum gives 4. Aucune or any other aggregation throws.
        /// </summary>
        internal static object AggregateValues (EnumAgregation aggregation, EnumChamp champType, object x, object y)
        {
            switch (aggregation)
            {
                case EnumAgregation.Somme:
                case EnumAgregation.Moyenne:
                    return champType.Somme(x, y);
                    case EnumAgregation.Maximum:
                    return champType.Max(x, y);
                    case EnumAgregation.Minimum:
                    return champType.Min(x, y);
                    default:
                    throw new InterneException($"EnumChamp.AgregerValeur:Le type d agregation {aggregation} n'est pas correct");

            }
        }

        /// <summary>
        /// Adds two values, letting an Entier field mix int and decimal: two ints give an int,
        /// while if either side is not an int the result is decimal. Example: Entier 2 and 1.5m
        /// gives 3.5m; 2 and 3 gives 5.
        /// </summary>
        public static object Somme (this EnumChamp champtype, object x, object y)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                if (x is int v){
                if (y is int num){
                return v + num;
                }
                return v + (decimal)y;
                }
                if (y is int num2){
                return (decimal)x + num2;
                }
                // Neither side is an int here, so both must be boxed decimals or the casts throw.
                return (decimal)x + (decimal)y;
                // For a Decimal field, two decimals or one decimal and one int give a decimal, and
                // two ints give an int: 2m and 3 gives 5m, but 2 and 3 gives 5.
                case EnumChamp.Decimal:
                if (x is decimal num3 && y is decimal num4){
                return num3 + num4;
                }
                if (x is decimal num5){
                return num5 + (int)y;
                }
                if (y is decimal num6){
                return (int)x + num6;
                }
                return (int)x + (int)y;
                default:
                    throw new InterneException("ChampTypeHelper_Somme_SommeError", new object[]{champtype, x, y});
            }
        }

        /// <summary>
        /// Entier operands are unboxed as int and converted before dividing, so the quotient is
        /// decimal: 7 / 2 gives 3.5m, not 3. A zero divisor throws DivideByZeroException from
        /// decimal division.
        /// </summary>
        public static object Division(this EnumChamp champtype, object x, object y)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return (decimal)(int)x / (decimal)(int)y;
                case EnumChamp.Decimal:
                    return (decimal)x / (decimal)y;
                default:
                    throw new InterneException("ChampTypeHelper_Division_DivisionError", new object[]{champtype, x, y});
            }
        }

        /// <summary>
        /// Same as Division but the divisor is already an int; for Entier, 10 and 4 gives 2.5m.
        /// </summary>
        public static object DivisionInt(this EnumChamp champtype, object x, int y)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return (decimal)(int)x / (decimal)y;
                case EnumChamp.Decimal:
                    return (decimal)x / (decimal)y;
                default:
                    throw new InterneException("ChampTypeHelper_Division_DivisionError", new object[]{champtype, x, y});
            }
        }

        /// <summary>
        /// Unlike Somme, there is no int/decimal mixing: both operands must be of the field's own
        /// boxed type.
        /// </summary>
        public static object Soustraction(this EnumChamp champtype, object x, object y)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return (int)x - (int)y;
                case EnumChamp.Decimal:
                    return (decimal)x - (decimal)y;
                default:
                    throw new InterneException("ChampTypeHelper_Soustraction_SousractionError", new object[]{champtype, x, y});
            }
        }

        /// <summary>
        /// Returns the larger argument itself; on a tie y is returned, since x wins only when
        /// strictly greater. Texte compares ordinally, so "a" is larger than "Z".
        /// </summary>
        public static object Max(this EnumChamp champtype, object x, object y)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return Math.Max((int)x, (int)y);
                case EnumChamp.Decimal:
                    return Math.Max((decimal)x, (decimal)y);
                case EnumChamp.Texte:
                    if (string.CompareOrdinal((string)x, (string)y) > 0)
                    {
                        return x;
                    }

                    return y;
                // This guarded case must stay before the plain Heure case: a pair of TimeSpans is
                // compared here, and any other Heure pair falls through to the DateTime comparison
                // below.
                case EnumChamp.Heure when x is TimeSpan tx && y is TimeSpan ty:
                    if (TimeSpan.Compare(tx, ty) > 0)
                    {
                        return x;
                    }

                    return y;
                case EnumChamp.Date:
                case EnumChamp.Heure:
                case EnumChamp.DateHeure:
                    if (DateTime.Compare((DateTime)x, (DateTime)y) > 0)
                    {
                        return x;
                    }

                    return y;
                default:
                    throw new InterneException("ChampTypeHelper_Max_MaxError", new object[]{champtype, x, y});
            }
        }

        /// <summary>
        /// Mirror of Max: returns the smaller argument, and on a tie returns x.
        /// </summary>
        public static object Min(this EnumChamp champtype, object x, object y)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return Math.Min((int)x, (int)y);
                case EnumChamp.Decimal:
                    return Math.Min((decimal)x, (decimal)y);
                case EnumChamp.Texte:
                    if (string.CompareOrdinal((string)x, (string)y) > 0)
                    {
                        return y;
                    }

                    return x;
                // As in Max, only a pair of TimeSpans takes this case; other Heure pairs are
                // compared as DateTime.
                case EnumChamp.Heure when x is TimeSpan tx && y is TimeSpan ty:
                    if (TimeSpan.Compare(tx, ty) > 0)
                    {
                        return y;
                    }

                    return x;
                case EnumChamp.Date:
                case EnumChamp.Heure:
                case EnumChamp.DateHeure:
                    if (DateTime.Compare((DateTime)x, (DateTime)y) > 0)
                    {
                        return y;
                    }

                    return x;
                default:
                    throw new InterneException("ChampTypeHelper_Min_MinError", new object[]{champtype, x, y});
            }
        }

        /// <summary>
        /// Neutral starting value per type: zero for numbers, the empty string for text, and null
        /// for the date and time types, which have no zero. Booleen has no case and throws.
        /// </summary>
        public static object DefaultValue(this EnumChamp champtype)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return 0;
                case EnumChamp.Decimal:
                    return 0m;
                case EnumChamp.Texte:
                    return string.Empty;
                case EnumChamp.Date:
                case EnumChamp.Heure:
                case EnumChamp.DateHeure:
                    return null;
                default:
                     throw new InterneException("ChampTypeHelper_DefaultValue_DefaultValueError", new object[]{champtype});
            }
        }

        /// <summary>
        /// Largest value of each type; Texte has no bound and gives the empty string, as it does in
        /// MinValue. Date and DateHeure share DateTime.MaxValue.
        /// </summary>
        public static object MaxValue(this EnumChamp champtype)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return int.MaxValue;
                case EnumChamp.Decimal:
                    return decimal.MaxValue;
                case EnumChamp.Texte:
                    return string.Empty;
                // Heure values are TimeSpan, so their bound is a TimeSpan as well.
                case EnumChamp.Heure:
                    return TimeSpan.MaxValue;
                case EnumChamp.Date:
                case EnumChamp.DateHeure:
                    return DateTime.MaxValue;
                default:
                    throw new InterneException("ChampTypeHelper_MaxValue_MaxValueError");
            }
        }

        /// <summary>
        /// Counterpart of MaxValue with the same type mapping.
        /// </summary>
        public static object MinValue(this EnumChamp champtype)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return int.MinValue;
                case EnumChamp.Decimal:
                    return decimal.MinValue;
                case EnumChamp.Texte:
                    return string.Empty;
                case EnumChamp.Heure:
                    return TimeSpan.MinValue;
                case EnumChamp.Date:
                case EnumChamp.DateHeure:
                    return DateTime.MinValue;
                default:
                    throw new InterneException("ChampTypeHelper_MaxValue_MaxValueError");
            }
        }

        /// <summary>
        /// Converting to Entier truncates toward zero: 2.7m gives 2 and -2.7m gives -2; a value
        /// outside the int range throws OverflowException.
        /// </summary>
        private static object DecimalToType (this EnumChamp champtype, decimal value)
        {
            switch (champtype)
            {
                case EnumChamp.Decimal:
                    return value;
                    case EnumChamp.Entier:
                    return (int)value;
                    default:
                    throw new InterneException("ChampTypeHelper_DecimalToType_DecimalToTypeError", new object[]{champtype, value});

            }
        }
        
        /// <summary>
        /// Widens an int to the destination type, so 5 becomes 5m for Decimal. Texte and the date
        /// types throw, so Convertir cannot turn an Entier into text.
        /// </summary>
        public static object IntToType(this EnumChamp champtype, int value)
        {
            switch (champtype)
            {
                case EnumChamp.Decimal:
                    return (decimal)value;
                case EnumChamp.Entier:
                    return value;
                default:
                    throw new InterneException("ChampTypeHelper_IntToType_IntToTypeError", new object[]{champtype, value});
            }
        }

        /// <summary>
        /// Parses text into the type's value, returning null both for a null input and for any text
        /// that fails to parse, so callers cannot tell the two apart. Numbers, dates and times are
        /// parsed with the current culture's formats.
        /// </summary>
        public static object? StringToType(this EnumChamp champtype, string? value)
        {
            if (value == null)
            {
                return null;
            }

            switch (champtype)
            {
                case EnumChamp.Entier:
                    if (int.TryParse(value, out var i))
                    {
                        return i;
                    }

                    return null;
                case EnumChamp.Decimal:
                    if (decimal.TryParse(value, out var d))
                    {
                        return d;
                    }

                    return null;
                case EnumChamp.Date:
                    if (DateTime.TryParse(value, out var da))
                    {
                        return da;
                    }

                    return null;
                case EnumChamp.Heure:
                    // Heure values come back as TimeSpan, which Max, Min, MaxValue and MinValue
                    // treat as TimeSpan.
                    if (TimeSpan.TryParse(value, out var t))
                    {
                        return t;
                    }

                    return null;
                case EnumChamp.DateHeure:
                    if (DateTime.TryParse(value, out var h))
                    {
                        return h;
                    }

                    return null;
                // Texte returns the input unchanged, including the empty string.
                case EnumChamp.Texte:
                    return value;
                case EnumChamp.Booleen:
                    if (bool.TryParse(value, out var b))
                    {
                        return b;
                    }

                    return null;
                default:
                    throw new InterneException("ChampTypeHelper_StringToType_StringToTypeError", new object[]{champtype, value});
            }
        }

        /// <summary>
        /// Null sorts before any value and two nulls are equal, so CompareTo(null, 5) gives -1;
        /// non-null values are unboxed and compared with their type's own comparison, Texte
        /// ordinally.
        /// </summary>
        public static int CompareTo(this EnumChamp champtype, object x, object y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            switch (champtype)
            {
                case EnumChamp.Texte:
                    return string.Compare((string)x, (string)y, StringComparison.Ordinal);
                case EnumChamp.Booleen:
                    return ((bool)x).CompareTo((bool)y);
                case EnumChamp.Entier:
                    return ((int)x).CompareTo((int)y);
                case EnumChamp.Decimal:
                    return ((decimal)x).CompareTo((decimal)y);
                case EnumChamp.Date:
                case EnumChamp.DateHeure:
                    return ((DateTime)x).CompareTo((DateTime)y);
                case EnumChamp.Heure:
                    return ((TimeSpan)x).CompareTo((TimeSpan)y);
                default:
                    throw new InterneException("ChampTypeHelper_CompareTo_CompareToError", new object[]{champtype, x, y});
            }
        }

        /// <summary>
        /// Converts according to the source type: Entier and Decimal go through IntToType and
        /// DecimalToType, and Texte through StringToType. Any other source type returns x unchanged
        /// whatever the destination. Example: Decimal 2.7m to Entier gives 2.
        /// </summary>
        public static object Convertir(this EnumChamp champtype, object x, EnumChamp typeDestination)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return typeDestination.IntToType((int)x);
                case EnumChamp.Decimal:
                    return typeDestination.DecimalToType((decimal)x);
                case EnumChamp.Texte:
                    // The as cast turns a non-string value into null, which StringToType then
                    // returns as null.
                    return typeDestination.StringToType(x as string);
                default:
                    return x;
            }
        }

        /// <summary>
        /// Absolute value for numeric types only; Math.Abs throws OverflowException for
        /// int.MinValue, which has no positive int counterpart.
        /// </summary>
        public static object Abs(this EnumChamp champtype, object value)
        {
            switch (champtype)
            {
                case EnumChamp.Entier:
                    return Math.Abs((int)value);
                case EnumChamp.Decimal:
                    return Math.Abs((decimal)value);
                default:
                    throw new InterneException("ChampTypeHelper_IntToType_IntToTypeError", new object[]{champtype, value});
            }
        }
    }
}
