/*
 * Holds the single-character delimiters used to split and write EDI text, answers which role a
 * given character plays, and escapes values by putting the release character in front of
 * delimiters. A '\0' field means the delimiter is unset. An unset segment terminator makes CR and
 * LF count as terminators, and an unset sub-element separator falls back to the element separator.
 * Standards fill an instance through the setters, as ConfigureDelimiters does. CopyFrom clones an
 * instance so a parser can work on a changed copy without touching the original.
 */
namespace DataAccess
{
    internal sealed class Delimiters : BaseCommand
    {
        private char segmentTerminator;

        private char elementSeparator;

        private char componentSeparator;

        private char decimalMark;

        private char repetitionSeparator;

        private char releaseCharacter;

        private char subElementSeparator;

        /// <summary>
        /// Every field starts as '\0', so IsEmpty is true until a setter stores a non-zero
        /// character.
        /// </summary>
        public Delimiters()
        {
            segmentTerminator = '\0';
            elementSeparator = '\0';
            componentSeparator = '\0';
            decimalMark = '\0';
            repetitionSeparator = '\0';
            releaseCharacter = '\0';
            subElementSeparator = '\0';
        }

        public char GetReleaseCharacter()
        {
            return releaseCharacter;
        }

        public void SetReleaseCharacter(char character)
        {
            releaseCharacter = character;
        }

        public char GetRepetitionSeparator()
        {
            return repetitionSeparator;
        }

        public void SetRepetitionSeparator(char character)
        {
            repetitionSeparator = character;
        }

        public char GetComponentSeparator()
        {
            return componentSeparator;
        }

        public void SetComponentSeparator(char character)
        {
            componentSeparator = character;
        }

        public char GetDecimalMark()
        {
            return decimalMark;
        }

        public void SetDecimalMark(char character)
        {
            decimalMark = character;
        }

        public char GetElementSeparator()
        {
            return elementSeparator;
        }

        public void SetElementSeparator(char character)
        {
            elementSeparator = character;
        }

        public char GetSegmentTerminator()
        {
            return segmentTerminator;
        }

        public void SetSegmentTerminator(char character)
        {
            segmentTerminator = character;
        }

        /// <summary>
        /// Falls back to the element separator when unset. With '*' as element separator and no
        /// sub-element separator, '*' then matches both roles in IsFieldDelimiter and
        /// IsAnySeparator.
        /// </summary>
        public char GetSubElementSeparator()
        {
            if (subElementSeparator != '\0')
            {
                return subElementSeparator;
            }
            return this.GetElementSeparator();
        }

        public void SetSubElementSeparator(char character)
        {
            subElementSeparator = character;
        }

        /// <summary>
        /// The component separator and the decimal mark are left out here. IsSpecialCharacter adds
        /// the component separator, and IsAnySpecialCharacter adds the decimal mark on top of that.
        /// </summary>
        public bool IsFieldDelimiter(char character)
        {
            return IsSegmentTerminator(character) || character == this.GetElementSeparator() || character == GetRepetitionSeparator() || character == GetSubElementSeparator();
        }

        public bool IsEmpty()
        {
            return segmentTerminator == '\0' && elementSeparator == '\0' && componentSeparator == '\0' && decimalMark == '\0' && repetitionSeparator == '\0' && releaseCharacter == '\0' && subElementSeparator == '\0';
        }

        public bool IsSpecialCharacter(char character)
        {
            return this.IsComponentSeparator(character) || IsFieldDelimiter(character);
        }

        public bool IsAnySpecialCharacter(char character)
        {
            return IsDecimalMark(character) || IsSpecialCharacter(character);
        }

        public bool IsSegmentTerminator(char character)
        {
            // With '~' set, only '~' matches. When the terminator is unset, '\r' and '\n' both
            // match, and so does '\0' itself through the first comparison.
            return character == GetSegmentTerminator() || GetSegmentTerminator() == '\0' && (character == '\r' || character == '\n');
        }

        public bool IsReleaseCharacter(char character)
        {
            return character == this.GetReleaseCharacter();
        }

        public bool IsComponentSeparator(char character)
        {
            return character == this.GetComponentSeparator();
        }

        public bool IsDecimalMark(char character)
        {
            return character == this.GetDecimalMark();
        }

        public bool IsAnySeparator(char character)
        {
            // Unlike IsFieldDelimiter, this also matches the release character. The decimal mark
            // is not matched, as it is written as is inside numeric values. With a field unset,
            // '\0' in the text matches too.
            return character == GetSegmentTerminator() || character == this.GetElementSeparator() || character == GetRepetitionSeparator() || character == this.GetReleaseCharacter() || character == this.GetComponentSeparator() || character == GetSubElementSeparator();
        }

        /// <summary>
        /// Appends text to builder and puts the release character before each character that
        /// IsAnySeparator matches. For example, with '?' as release character and '+' as element
        /// separator, "a+b" becomes "a?+b". A null text appends nothing. If a separator turns up
        /// while no release character is set, EdiException 1099 is thrown, and any characters
        /// appended before that point stay in builder.
        /// </summary>
        public void EscapeInto(string text, System.Text.StringBuilder builder)
        {
            if (text == null)
            {
                return;
            }
            int length = text.Length;
            for (int i = 0; i < length; i++)
            {
                char current = text[i];
                if (IsAnySeparator(current))
                {
                    if (this.GetReleaseCharacter() == '\0')
                    {
                        string message = "A delimiter is present in the document (" + current + "), but no release character has been set, or this standard does not support it. If the standard allows for a release character, define it, or remove the delimiter (" + current + ") from the values to translate this document.";
                        throw new EdiException(1099, message);
                    }
                    builder.Append(this.GetReleaseCharacter());
                }
                builder.Append(current);
            }
        }

        /// <summary>
        /// Calls the base CopyFrom first and then copies all seven characters, including unset '\0'
        /// values, so the copy matches other exactly. other is dereferenced, so it must not be
        /// null.
        /// </summary>
        public void CopyFrom(Delimiters other)
        {
            base.CopyFrom(other);
            segmentTerminator = other.segmentTerminator;
            elementSeparator = other.elementSeparator;
            componentSeparator = other.componentSeparator;
            decimalMark = other.decimalMark;
            repetitionSeparator = other.repetitionSeparator;
            releaseCharacter = other.releaseCharacter;
            subElementSeparator = other.subElementSeparator;
        }
    }
}
