/*
 * Decodes a binary fixed-point decimal into base-10^9 words held in a DecimalState, and turns that
 * state into decimal text. ParseBinary reads a precision byte and a scale byte, checks the payload
 * size against them, and lets ReadBinaryInline fill Words, IntegerDigits, FractionDigits,
 * IsNegative and WordCount. FormatDecimal then calls RemoveLeadingZeroes, which sets
 * LeadingZeroWords, and walks Words from that index, integer words first. Both return 0 when
 * nothing was cut, 1 when fraction digits were dropped and 2 when integer digits were dropped.
 */
using System;

namespace OAuthClient
{
    internal sealed class DecimalCodec
    {
        /// <summary>
        /// 10^0 through 10^9, used both to bound digit groups and to scale partial words.
        /// </summary>
        private static int[] PowersOfTen = new int[10] { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000 };

        /// <summary>
        /// Bytes needed for 0 to 8 leftover digits; a full group of nine digits takes four bytes.
        /// </summary>
        private static int[] DigitBytes = new int[10] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 4 };


        protected internal static int ParseBinary(ByteCursor cursor, int length, DecimalState state)
        {
            // Two header bytes, precision then scale, must come before the digit bytes.
            if (length < 2)
            {
                throw new System.Exception("JSON wrapper: Binary data length is too short.");
            }
            int precision = cursor.ReadByte();
            int scale = cursor.ReadByte();
            if (GetBinarySize(precision, scale) != length - 2)
            {
                throw new System.Exception("JSON wrapper: Mismatch in binary data size and expected size.");
            }
            return ReadBinary(cursor, state, precision, scale, true);
        }


        /// <summary>
        /// Precision 0 means natural width, capped at maxLength - 1 characters; a nonzero precision
        /// means a fixed layout of precision - scale integer digits and scale fraction digits,
        /// zero-padded on both sides.
        /// </summary>
        protected internal static int FormatDecimal(DecimalState state, TextBuilder2 builder, int maxLength, int precision, int scale)
        {
            int intDigits = RemoveLeadingZeroes(state);
            int[] words = state.Words;
            int wordIndex = state.LeadingZeroWords;
            int fixedIntDigits = ((precision != 0) ? (precision - scale) : 0);
            int intLength = Math.Max(1, ((precision != 0) ? fixedIntDigits : intDigits));
            int fracDigits = state.FractionDigits;
            int fracLength = ((precision != 0) ? scale : fracDigits);
            int totalLength = ((state.IsNegative) ? 1 : 0) + intLength + ((fracDigits != 0) ? 1 : 0) + fracLength;
            int result = 0;
            if (precision != 0)
            {
                if (fracDigits > scale)
                {
                    result = 1;
                    fracDigits = scale;
                }
                if (intDigits > fixedIntDigits)
                {
                    result = 2;
                    intDigits = fixedIntDigits;
                }
            }
            else if (totalLength > --maxLength)
            {
                // Natural mode trims fraction digits first and cuts integer digits only when the
                // excess exceeds the fraction plus its point. Example: -12.345 with maxLength 6
                // has totalLength 7 and a limit of 5, so the excess is 2, one fraction digit is
                // kept, and the result is -12.3 with code 1.
                int excess = totalLength - maxLength;
                result = ((fracDigits != 0 && excess <= fracDigits + 1) ? 1 : 2);
                // Dropping the whole fraction also frees its decimal point, so the excess shrinks
                // by one.
                if (fracDigits != 0 && excess >= fracDigits + 1)
                {
                    excess--;
                }
                if (excess > fracDigits)
                {
                    intLength = (intDigits = intDigits - (excess - fracDigits));
                    fracDigits = 0;
                }
                else
                {
                    fracDigits -= excess;
                }
                fracLength = fracDigits;
            }
            if (state.IsNegative)
            {
                builder.nwd('-');
            }
            if (precision != 0)
            {
                // Pads the integer part to its fixed width, keeping one place free for the lone
                // '0' written below when there are no integer digits. Example: precision 5, scale
                // 2 and integer 7 gives 007.
                int padding = intLength - intDigits;
                if (intDigits == 0)
                {
                    padding--;
                }
                for (; padding > 0; padding--)
                {
                    builder.nwd('0');
                }
            }
            if (intDigits != 0)
            {
                // The most significant word may hold fewer than nine digits; reducing it modulo
                // 10^leading keeps only its lowest digits when the integer part was shortened.
                int leading = intDigits % 9;
                if (leading != 0)
                {
                    int word = words[wordIndex++];
                    if (word >= PowersOfTen[leading])
                    {
                        word %= PowersOfTen[leading];
                    }
                    DateTimeWriter.WriteDigits(word, leading, builder);
                    intDigits -= leading;
                }
                while (intDigits > 0)
                {
                    DateTimeWriter.WriteDigits(words[wordIndex++], 9, builder);
                    intDigits -= 9;
                }
                if (intDigits != 0)
                {
                    throw new System.Exception("JSON wrapper: Error occurred while converting integer part of decimal to string.");
                }
            }
            else
            {
                builder.nwd('0');
            }
            if (fracDigits != 0)
            {
                // In fixed mode trailing zeros pad the fraction out to scale; in natural mode
                // fracLength equals fracDigits, so none are added.
                int trailingZeroes = fracLength - fracDigits;
                builder.nwd('.');
                while (fracDigits >= 9)
                {
                    DateTimeWriter.WriteDigits(words[wordIndex++], 9, builder);
                    fracDigits -= 9;
                }
                if (fracDigits < 0 || fracDigits >= 9)
                {
                    throw new System.Exception("JSON wrapper: Error occurred while converting fractional part of decimal to string.");
                }
                if (fracDigits > 0)
                {
                    // The last partial fraction word is stored left-aligned, so its leading digits
                    // are taken by division: 500000000 with one digit gives 5.
                    DateTimeWriter.WriteDigits(DivideByPow10(words[wordIndex++], 9 - fracDigits), fracDigits, builder);
                }
                for (int i = 0; i < trailingZeroes; i++)
                {
                    builder.nwd('0');
                }
            }
            return result;
        }


        private static int GetBinarySize(int precision, int scale)
        {
            return GetBinarySizeInline(precision, scale);
        }


        /// <summary>
        /// Nine digits pack into four bytes and leftovers use DigitBytes. Example: precision 10,
        /// scale 2 gives eight integer digits in 4 bytes and two fraction digits in 1 byte, 5 in
        /// total.
        /// </summary>
        private static int GetBinarySizeInline(int precision, int scale)
        {
            if (scale < 0 || precision <= 0 || scale > precision)
            {
                throw new System.Exception("JSON wrapper: Invalid precision and scale values for decimalBinSizeInline.");
            }
            int intDigits = precision - scale;
            int intWords = intDigits / 9;
            int intExtra = intDigits - intWords * 9;
            int fracWords = scale / 9;
            int fracExtra = scale - fracWords * 9;
            return intWords * 4 + DigitBytes[intExtra] + fracWords * 4 + DigitBytes[fracExtra];
        }


        private static int ReadBinary(ByteCursor cursor, DecimalState state, int precision, int scale, bool keepLeadingZeroes)
        {
            return ReadBinaryInline(cursor, state, precision, scale, keepLeadingZeroes);
        }


        private static int ReadBinaryInline(ByteCursor cursor, DecimalState state, int precision, int scale, bool keepLeadingZeroes)
        {
            int result = 0;
            int intDigits = precision - scale;
            int intWords = intDigits / 9;
            int fracWords = scale / 9;
            int intExtra = intDigits - intWords * 9;
            int fracExtra = scale - fracWords * 9;
            int intWordsNeeded = intWords + ((intExtra > 0) ? 1 : 0);
            int fracWordsNeeded = fracWords + ((fracExtra > 0) ? 1 : 0);
            int[] words = state.Words;
            int wordIndex = 0;
            int start = cursor.GetPosition();
            // The sign is the top bit of the first byte: set means positive and mask 0, clear
            // means negative and mask -1; every group read below is XORed with mask.
            int mask = ((cursor.ReadByte() & 0x80) != 0) ? 0 : (-1);
            // The peeked byte is part of the copy, so the position is restored before reading it
            // again.
            cursor.Seek(start);
            int size = GetBinarySizeInline(precision, scale);
            byte[] bytes = cursor.ReadBytes(size);
            // The top bit of the copy is flipped so the first group reads without the sign flag;
            // the new array is separate from the caller's buffer, and from here cursor reads only
            // the copy.
            bytes[0] ^= 128;
            cursor = new ByteCursor(bytes, 0, size);
            // Words holds at most Capacity groups. If the integer groups alone exceed it, the most
            // significant integer groups and the whole fraction are dropped (result 2); otherwise
            // only trailing fraction groups are dropped (result 1).
            if (intWordsNeeded + fracWordsNeeded > state.Capacity)
            {
                if (intWordsNeeded > state.Capacity)
                {
                    intWordsNeeded = state.Capacity;
                    fracWordsNeeded = 0;
                    result = 2;
                }
                else
                {
                    fracWordsNeeded = state.Capacity - intWordsNeeded;
                    result = 1;
                }
            }
            else
            {
                result = 0;
            }
            if (result > 0)
            {
                if (intWordsNeeded < intWords + ((intExtra > 0) ? 1 : 0))
                {
                    cursor.Skip(DigitBytes[intExtra] + 4 * (intWords - intWordsNeeded));
                    intExtra = 0;
                    fracExtra = 0;
                    fracWords = 0;
                    intWords = intWordsNeeded;
                }
                else
                {
                    fracExtra = 0;
                    fracWords = fracWordsNeeded;
                }
            }
            state.IsNegative = mask != 0;
            state.IntegerDigits = intWords * 9 + intExtra;
            state.FractionDigits = fracWords * 9 + fracExtra;
            if (intExtra != 0)
            {
                int byteCount = DigitBytes[intExtra];
                int value = 0;
                switch (byteCount)
                {
                    case 1:
                        value = cursor.ReadByteAsInt();
                        break;
                    case 2:
                        value = cursor.ReadUInt16BE();
                        break;
                    case 3:
                        value = cursor.ReadUInt24BE();
                        break;
                    case 4:
                        value = cursor.ReadUInt32BE();
                        break;
                    default:
                        throw new System.Exception("JSON wrapper: Invalid digit length during conversion.");
                }
                // Leading partial integer group; its byte width comes from DigitBytes.
                words[wordIndex] = value ^ mask;
                if (words[wordIndex] >= PowersOfTen[intExtra + 1])
                {
                    throw new System.Exception("JSON wrapper: Digit value exceeds allowed range.");
                }
                // With keepLeadingZeroes false a zero group is not stored and its digits are taken
                // off IntegerDigits; ParseBinary always passes true.
                if (words[wordIndex] != 0 || keepLeadingZeroes)
                {
                    wordIndex++;
                }
                else
                {
                    state.IntegerDigits -= intExtra;
                }
            }
            int stop = cursor.GetPosition() + intWords * 4;
            while (cursor.GetPosition() < stop)
            {
                words[wordIndex] = cursor.ReadUInt32BE() ^ mask;
                if (words[wordIndex] > 999999999)
                {
                    throw new System.Exception("JSON wrapper: Digit value exceeds allowed range.");
                }
                if (words[wordIndex] != 0 || keepLeadingZeroes)
                {
                    wordIndex++;
                }
                else
                {
                    state.IntegerDigits -= 9;
                }
            }
            if (state.IntegerDigits < 0)
            {
                throw new System.Exception("JSON wrapper: Invalid integer part length.");
            }
            stop = cursor.GetPosition() + fracWords * 4;
            while (cursor.GetPosition() < stop)
            {
                words[wordIndex] = cursor.ReadUInt32BE() ^ mask;
                if (words[wordIndex] > 999999999)
                {
                    throw new System.Exception("JSON wrapper: Digit value exceeds allowed range.");
                }
                wordIndex++;
            }
            if (fracExtra != 0)
            {
                int byteCount = DigitBytes[fracExtra];
                int value = 0;
                switch (byteCount)
                {
                    case 1:
                        value = cursor.ReadByteAsInt();
                        break;
                    case 2:
                        value = cursor.ReadUInt16BE();
                        break;
                    case 3:
                        value = cursor.ReadUInt24BE();
                        break;
                    case 4:
                        value = cursor.ReadUInt32BE();
                        break;
                    default:
                        throw new System.Exception("JSON wrapper: Invalid digit length during conversion.");
                }
                // The trailing partial fraction group is scaled to nine digits so every fraction
                // word is left-aligned; two digits reading 05 become 050000000.
                words[wordIndex++] = (value ^ mask) * PowersOfTen[9 - fracExtra];
            }
            state.WordCount = wordIndex;
            // A value with no digits left becomes a single positive zero.
            if (state.IntegerDigits == 0 && state.FractionDigits == 0)
            {
                SetZero(state);
            }
            return result;
        }


        private static void SetZero(DecimalState state)
        {
            state.Words[0] = 0;
            state.IntegerDigits = 1;
            state.FractionDigits = 0;
            state.IsNegative = false;
        }


        private static int RemoveLeadingZeroes(DecimalState state)
        {
            // Counts integer digits as whole words, skips zero words, then subtracts the unused
            // leading places of the first nonzero word. Example: IntegerDigits 12 spans 2 words,
            // or 18 digits; if words[0] is nonzero and CountDigits gives 2 for it, 11 remain. An
            // all-zero integer part returns 0.
            int digits = RoundUpWords(state.IntegerDigits) * 9;
            int[] words = state.Words;
            int index = 0;
            while (digits > 0 && words[index] == 0)
            {
                index++;
                digits -= 9;
            }
            if (digits > 0)
            {
                int firstDigits = DateTimeWriter.CountDigits(words[index]);
                if (firstDigits > 9)
                {
                    throw new System.Exception("JSON wrapper: Invalid digit count while removing leading zeroes.");
                }
                digits -= 9 - firstDigits;
                if (digits <= 0)
                {
                    throw new System.Exception("JSON wrapper: Invalid digit count while removing leading zeroes.");
                }
            }
            state.LeadingZeroWords = index;
            return digits;
        }


        private static int RoundUpWords(int digits)
        {
            // Ceiling division by 9: 10 digits need 2 words.
            return (digits + 9 - 1) / 9;
        }


        private static int DivideByPow10(int value, int exponent)
        {
            if (value < 0)
            {
                throw new System.Exception("JSON wrapper: Negative input value for divByPow10.");
            }
            // Exponents 0 to 8 use constant divisors; larger ones index PowersOfTen, whose last
            // entry is 10^9.
            switch (exponent)
            {
                case 0:
                    return value / 1;
                case 1:
                    return value / 10;
                case 2:
                    return value / 100;
                case 3:
                    return value / 1000;
                case 4:
                    return value / 10000;
                case 5:
                    return value / 100000;
                case 6:
                    return value / 1000000;
                case 7:
                    return value / 10000000;
                case 8:
                    return value / 100000000;
                default:
                    return value / PowersOfTen[exponent];
            }
        }
    }
}
