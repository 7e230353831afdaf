/*
 * Decodes a packed 64-bit temporal value, read little-endian from a ByteCursor, into a
 * DateTimeFields instance, and separately feeds those fields as digits and separators to a
 * TextBuilder2. WriteValue branches only on Kind, so a decode must fill the fields first. The
 * integer part sits above bit 24 and the microseconds in the low 24 bits; negative values are
 * stored negated and flagged with IsNegative. WriteDigits and CountDigits are shared with
 * DecimalCodec.
 */
using System;

namespace OAuthClient
{
    internal sealed class DateTimeWriter
    {
        protected internal static void ReadDateTime(ByteCursor cursor, int fieldType, DateTimeFields fields)
        {
            Decode(fields, fieldType, cursor.ReadUInt64LE());
        }


        /// <summary>
        /// Field type 11 decodes as a time, 10 as a date, 7 and 12 as a date-time; any other type
        /// throws.
        /// </summary>
        private static void Decode(DateTimeFields fields, int fieldType, long packed)
        {
            switch (fieldType)
            {
                case 11:
                    DecodeTime(fields, packed);
                    break;
                case 10:
                    DecodeDate(fields, packed);
                    break;
                case 7:
                case 12:
                    DecodeDateTime(fields, packed);
                    break;
                default:
                    throw new System.Exception("JSON wrapper: Unsupported MySQL datetime field type: " + fieldType);
            }
        }


        private static void DecodeTime(DateTimeFields fields, long packed)
        {
            // The assignment both records the sign and tests it; the value is negated so the
            // shifts below work on the magnitude.
            if (fields.IsNegative = packed < 0L)
            {
                packed = -packed;
            }
            long hms = GetIntegerPart(packed);
            fields.Year = 0;
            fields.Month = 0;
            fields.Day = 0;
            // Hours sit at bit 12 and up (kept below 1024), minutes in bits 6-11, seconds in bits
            // 0-5; 10:20:30 packs to 10*4096 + 20*64 + 30 = 42270.
            fields.Hour = (int)((hms >> 12) % 1024);
            fields.Minute = (int)((hms >> 6) % 64);
            fields.Second = (int)(hms % 64);
            fields.Microseconds = GetFraction(packed);
            fields.Kind = DateTimeTextKind.Time;
        }


        private static void DecodeDate(DateTimeFields fields, long packed)
        {
            // Dates share the date-time packing; only Kind differs, and WriteDate ignores the
            // decoded time and fraction.
            DecodeDateTime(fields, packed);
            fields.Kind = DateTimeTextKind.Date;
        }


        private static void DecodeDateTime(DateTimeFields fields, long packed)
        {
            if (fields.IsNegative = packed < 0L)
            {
                packed = -packed;
            }
            fields.Microseconds = GetFraction(packed);
            long ymdhms = GetIntegerPart(packed);
            // Above bit 17 lie the day (5 bits) and above it year*13+month; below bit 17 is the
            // same hour/minute/second layout as in DecodeTime. Example: ym 27 gives year 2, month
            // 1.
            long ymd = ymdhms >> 17;
            long ym = ymd >> 5;
            long hms = ymdhms % 131072;
            fields.Day = (int)(ymd % 32);
            fields.Month = (int)(ym % 13);
            fields.Year = (int)(ym / 13);
            fields.Second = (int)(hms % 64);
            fields.Minute = (int)((hms >> 6) % 64);
            fields.Hour = (int)(hms >> 12);
            fields.Kind = DateTimeTextKind.DateTime;
            // The packed form carries no offset, so any offset left from an earlier use of the
            // object is cleared.
            fields.TimeZoneOffset = 0;
        }


        private static long GetIntegerPart(long packed)
        {
            return packed >> 24;
        }


        private static long GetFraction(long packed)
        {
            return packed % 16777216;
        }


        protected internal static void WriteValue(DateTimeFields fields, TextBuilder2 builder, int fractionDigits)
        {
            switch (fields.Kind)
            {
                case DateTimeTextKind.DateTime:
                case DateTimeTextKind.DateTimeTz:
                    WriteDateTime(fields, builder, fractionDigits);
                    break;
                case DateTimeTextKind.Date:
                    WriteDate(fields, builder);
                    break;
                case DateTimeTextKind.Time:
                    WriteTime(fields, builder, fractionDigits);
                    break;
                case DateTimeTextKind.None:
                case DateTimeTextKind.Error:
                    builder.nwd('\0');
                    break;
            }
        }


        private static void WriteDateTime(DateTimeFields fields, TextBuilder2 builder, int fractionDigits)
        {
            WriteDateTimeFields(fields, builder);
            if (fractionDigits != 0)
            {
                WriteFraction(builder, fields.Microseconds, fractionDigits);
            }
            if (fields.Kind == DateTimeTextKind.DateTimeTz)
            {
                int offset = fields.TimeZoneOffset;
                // Hours come from the signed quotient with an explicit sign, minutes from the
                // absolute value; an offset of 19800 seconds gives " +05:30".
                string s = string.Format(" {0:+00}:{1:00}", offset / 3600, Math.Abs(offset) / 60 % 60);
                builder.nwd(s);
            }
        }


        private static void WriteDate(DateTimeFields fields, TextBuilder2 builder)
        {
            // The year is split into two pairs, so 1234 gives 12 then 34; a year of 10000 or more
            // turns its first pair into 00 through WriteTwoDigits.
            WriteTwoDigits(fields.Year / 100, builder);
            WriteTwoDigits(fields.Year % 100, builder);
            builder.nwd('-');
            WriteTwoDigits(fields.Month, builder);
            builder.nwd('-');
            WriteTwoDigits(fields.Day, builder);
        }


        private static void WriteTime(DateTimeFields fields, TextBuilder2 builder, int fractionDigits)
        {
            if (fields.IsNegative)
            {
                builder.nwd('-');
            }
            // A time's hour can exceed two digits, so the width grows with it: 125 is written as
            // 125, not clamped.
            WriteDigits(fields.Hour, Math.Max(2, CountDigits(fields.Hour)), builder);
            builder.nwd(':');
            WriteTwoDigits(fields.Minute, builder);
            builder.nwd(':');
            WriteTwoDigits(fields.Second, builder);
            if (fractionDigits != 0)
            {
                WriteFraction(builder, fields.Microseconds, fractionDigits);
            }
        }


        private static void WriteDateTimeFields(DateTimeFields fields, TextBuilder2 builder)
        {
            WriteTwoDigits(fields.Year / 100, builder);
            WriteTwoDigits(fields.Year % 100, builder);
            builder.nwd('-');
            WriteTwoDigits(fields.Month, builder);
            builder.nwd('-');
            WriteTwoDigits(fields.Day, builder);
            builder.nwd(' ');
            WriteTwoDigits(fields.Hour, builder);
            builder.nwd(':');
            WriteTwoDigits(fields.Minute, builder);
            builder.nwd(':');
            WriteTwoDigits(fields.Second, builder);
        }


        private static void WriteTwoDigits(int value, TextBuilder2 builder)
        {
            // Values outside 0-99 would index past the DigitPairs table, so they are written as
            // 00.
            if (value < 0 || value >= 100)
            {
                value = 0;
            }
            WriteDigitPair(value, builder);
        }


        private static void WriteFraction(TextBuilder2 builder, long microseconds, int fractionDigits)
        {
            builder.nwd('.');
            // Microseconds hold six digits; one division by 10 per digit not requested keeps the
            // leading ones, so 123456 with 3 digits gives 123. Above six digits no division
            // happens.
            for (int i = 6 - fractionDigits; i > 0; i--)
            {
                microseconds /= 10L;
            }
            WriteDigits(microseconds, fractionDigits, builder);
        }


        protected internal static int CountDigits(long value)
        {
            return StringUtil2.Tj(value).Length;
        }


        protected internal static void WriteDigits(long value, int digits, TextBuilder2 builder)
        {
            // Fills the buffer right to left: an odd width first places one digit, then pairs come
            // from DigitPairs. Example: 12345 at width 5 gives '5', then 34, then 12. A value with
            // fewer digits is zero-padded; one with more keeps only its lowest digits.
            char[] array = new char[digits];
            int position = digits;
            if (digits % 2 != 0)
            {
                array[--position] = (char)(48 + (int)value % 10);
                value /= 10L;
            }
            while (position > 0)
            {
                position -= 2;
                BufferCopy.a(GetDigitPair((int)value % 100), 0, array, position, 2);
                value /= 100L;
            }
            builder.Kb(array, 0, array.Length);
        }


        private static void WriteDigitPair(int value, TextBuilder2 builder)
        {
            DigitPairs.WriteDigitPair(value, builder);
        }


        private static char[] GetDigitPair(int value)
        {
            return DigitPairs.GetDigitPair(value);
        }
    }
}
