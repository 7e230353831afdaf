/*
 * Strips terminal escape sequences from byte chunks and passes on only the bytes outside them.
 * Filter scans each chunk, and when it meets byte 0x1b it copies the pending plain run to the
 * output and switches to escape mode. The bytes that follow collect in sequence until
 * IsSequenceComplete accepts a final byte, and plain copying then resumes. Escape state lives in
 * fields, so a sequence split across two chunks is finished by the next call. Bytes of a sequence
 * still unfinished at the end of a chunk are held back, not output. Each recognized sequence gets
 * a name that is passed to OnSequence, which does nothing with it.
 */
namespace DataAccess
{
	using System;

    sealed class EscapeSequenceFilter
    {
        /// <summary>
        /// Worked example: take the bytes A, 0x1b, [, 2, J, B. The A run is copied when 0x1b
        /// arrives, and the 0x1b byte itself never enters sequence. The bytes [ and 2 do not
        /// complete it, and J completes "[2J". segmentStart then moves to the B, and the final copy
        /// yields "AB".
        /// </summary>
        public byte[] Filter(byte[] data)
        {
            var output = new ByteBuilder();
            // segmentStart restarts at 0 on every call because its indexes refer to the current
            // chunk only. Escape mode from the previous call still carries over, so a chunk may
            // begin in the middle of a sequence.
            segmentStart = 0;
            for (int index = 0; index < data.Length; index++)
            {
                if (inEscape)
                {
                    // The byte is appended before the completeness check, so IsSequenceComplete
                    // sees the sequence including its final byte.
                    sequence.Append(data[index]);

                    if (IsSequenceComplete(data[index]))
                    {
                        // Plain copying resumes after the final byte, so no byte of the sequence
                        // reaches the output.
                        segmentStart = index + 1;
                        SetEscapeMode(false);
                    }
                }
                else
                {
                    if (data[index] == 0x1b)
                    {
                        output.AppendRange(data, segmentStart, index);
                        SetEscapeMode(true);
                    }
                }
            }
            // In escape mode the tail from the last 0x1b onward is held back, and the rest of that
            // sequence is handled by the next call.
            if (!inEscape)
            {
                output.AppendRange(data, segmentStart, data.Length);
            }
            return output.ToArray();
        }

        /// <summary>
        /// Decides, for the byte just appended, whether the collected sequence has ended. A double
        /// quote toggles a quoted state in which nothing ends, so a final-looking byte inside
        /// quotes stays part of the sequence. Each final byte listed below ends a sequence even
        /// when no exact form matches, and it is then reported as unknown. The bytes '7' and '8'
        /// end a sequence only when they are the whole sequence. Every other byte returns false, so
        /// collection goes on.
        /// </summary>
        bool IsSequenceComplete(byte value)
        {
            if (value == '\"')
            {
                inQuotes = !inQuotes;
            }
            if (inQuotes)
            {
                return false;
            }

            // Sequences starting "]0;" or "]2;" carry free text, so letters inside them must not
            // end them; only a 0x07 byte does.
            if (sequence.StartsWith(OscSetIconAndTitle) ||
                sequence.StartsWith(OscSetTitle))
            {
                return (value == 0x07);
            }

            // name stays empty when a final byte matches but none of its exact forms does, and the
            // unknown name built below then takes the sequence text.
            string name = "";
            // Example with 'c': the sequences "c" and "[c" are matched exactly, while "[1;2c"
            // falls through to the CSI test.
            if (value == 'c')
            {
                if (SequenceEquals("c"))
                {
                    name = "Reset Device";
                }
                else if (SequenceEquals("[c"))
                {
                    name = "Query Device Code";
                }
                else if (IsCsiSequence())
                {
                    name = "Report Device Code";
                }
            }
            else if (value == 'n')
            {
                // These are separate ifs rather than else-ifs, but the four exact strings exclude
                // one another, so at most one assigns a name.
                if (SequenceEquals("[5n"))
                {
                    name = "Query Device Status";
                }
                if (SequenceEquals("[0n"))
                {
                    name = "Report Device OK";
                }
                if (SequenceEquals("[3n"))
                {
                    name = "Report Device Failure";
                }
                if (SequenceEquals("[6n"))
                {
                    name = "Query Cursor Position";
                }
            }
            else if (value == 'R')
            {
                if (IsCsiSequence())
                {
                    name = "Report Cursor Position";
                }
            }
            else if (value == 'h')
            {
                if (SequenceEquals("[7h"))
                {
                    name = "Enable Line Wrap";
                }
                else if (SequenceEquals("[?12h"))
                {
                    name = "Text Cursor Enable Blinking";
                }
                else if (SequenceEquals("[?25h"))
                {
                    name = "Text Cursor Enable Mode Show";
                }
            }
            else if (value == 'l')
            {
                if (SequenceEquals("[7l"))
                {
                    name = "Disable Line Wrap";
                }
                else if (SequenceEquals("[?12l"))
                {
                    name = "Text Cursor Disable Blinking";
                }
                else if (SequenceEquals("[?25l"))
                {
                    name = "Text Cursor Enable Mode Hide";
                }
            }
            else if (value == '(')
            {
                if (SequenceEquals("("))
                {
                    name = "Font Set G0";
                }
            }
            else if (value == ')')
            {
                if (SequenceEquals(")"))
                {
                    name = "Font Set G1";
                }
            }
            else if (value == 'H')
            {
                if (SequenceEquals("H"))
                {
                    name = "Set Tab";
                }
                else if (IsCsiSequence())
                {
                    name = "Cursor Home";
                }
            }
            else if (value == 'A')
            {
                if (IsCsiSequence())
                {
                    name = "Cursor Up";
                }
            }
            else if (value == 'B')
            {
                if (IsCsiSequence())
                {
                    name = "Cursor Down";
                }
            }
            else if (value == 'C')
            {
                if (IsCsiSequence())
                {
                    name = "Cursor Forward";
                }
            }
            else if (value == 'D')
            {
                if (SequenceEquals("D"))
                {
                    name = "Scroll Down";
                }
                else if (IsCsiSequence())
                {
                    name = "Cursor Backward";
                }
            }
            else if (value == 'f')
            {
                if (IsCsiSequence())
                {
                    name = "Force Cursor Position";
                }
            }
            else if (value == 's')
            {
                if (SequenceEquals("[s"))
                {
                    name = "Save Cursor";
                }
            }
            else if (value == 'u')
            {
                if (SequenceEquals("[u"))
                {
                    name = "Unsave Cursor";
                }
            }
            else if (value == '7')
            {
                // Without this early false, the 7 in "[7h" would end the sequence at "[7".
                // Returning false lets collection continue until the 'h' or 'l' arrives.
                if (SequenceEquals("7"))
                {
                    name = "Save Cursor & Attrs";
                }
                else
                {
                    return false;
                }
            }
            else if (value == '8')
            {
                if (SequenceEquals("8"))
                {
                    name = "Restore Cursor & Attrs";
                }
                else
                {
                    return false;
                }
            }
            else if (value == 'r')
            {
                if (SequenceEquals("[r"))
                {
                    name = "Scroll Screen";
                }
                else if (IsCsiSequence())
                {
                    name = "Scroll Screen";
                }
            }
            else if (value == 'M')
            {
                if (SequenceEquals("M"))
                {
                    name = "Scroll Up";
                }
            }
            else if (value == 'g')
            {
                if (SequenceEquals("[g"))
                {
                    name = "Clear Tab";
                }
                else if (SequenceEquals("[3g"))
                {
                    name = "Clear All Tabs";
                }
            }
            else if (value == 'K')
            {
                if (SequenceEquals("[K"))
                {
                    name = "Erase End of Line";
                }
                else if (SequenceEquals("[1K"))
                {
                    name = "Erase Start of Line";
                }
                else if (SequenceEquals("[2K"))
                {
                    name = "Erase Line";
                }
            }
            else if (value == 'J')
            {
                if (SequenceEquals("[J"))
                {
                    name = "Erase Down";
                }
                else if (SequenceEquals("[1J"))
                {
                    name = "Erase Up";
                }
                else if (SequenceEquals("[2J"))
                {
                    name = "Erase Screen";
                }
            }
            else if (value == 'i')
            {
                if (SequenceEquals("[i"))
                {
                    name = "Print Screen";
                }
                else if (SequenceEquals("[1i"))
                {
                    name = "Print Line";
                }
                else if (SequenceEquals("[4i"))
                {
                    name = "Stop Print Log";
                }
                else if (SequenceEquals("[5i"))
                {
                    name = "Start Print Log";
                }
            }
            else if (value == 'p')
            {
                // ignore
            }
            else if (value == 'm')
            {
                if (IsCsiSequence())
                {
                    name = "Set Attribute Mode";
                }
            }
            else if (value == 'X')
            {
                if (IsCsiSequence())
                {
                    name = "Erase Character";
                }
            }
            else
            {
                // Digits, ';', '[', '?' and every other byte not listed above keep the sequence
                // open.
                return false;
            }

            if (name.Length == 0)
            {
                name = "Unknown Escape sequence '" + sequence.GetText() + "'";
            }
            OnSequence(name);
            return true;
        }

        /// <summary>
        /// Returns true when the sequence begins with '['. sequence is never empty here, because
        /// the current byte was appended before this call. The split of the rest on ';' is only
        /// checked for a zero count, and the parameters themselves are not used.
        /// </summary>
        bool IsCsiSequence()
        {
            byte[] bytes = sequence.ToArray();
            if (bytes[0] != '[')
            {
                return false;
            }
            string[] parameters = StringUtil2.SplitString((StringUtil2.BytesToString(bytes, 1, bytes.Length - 1)),
                                            ";");
            if (parameters.Length == 0)
            {
                return false;
            }
            return true;
        }

        void OnSequence(string name)
        {
            // ignore
        }

        /// <summary>
        /// Lengths are compared first, so the byte comparison runs only on arrays of equal size.
        /// text is converted as ASCII to match the single-byte characters in the patterns.
        /// </summary>
        bool SequenceEquals(string text)
        {
            if (sequence.GetLength() != text.Length)
            {
                return false;
            }
            byte[] current = sequence.ToArray();
            byte[] expected = StringUtil2.ToAsciiBytes(text);
            return StringUtil2.BytesEqual(current, expected);
        }

        /// <summary>
        /// Clears the collected bytes and the quoted state both when entering and when leaving
        /// escape mode, so each sequence starts from empty state.
        /// </summary>
        void SetEscapeMode(bool escape)
        {
            sequence.Clear();
            inEscape = escape;
            inQuotes = false;
        }

        /// <summary>
        /// Prefixes of the two title-setting forms, which IsSequenceComplete lets end only on a
        /// 0x07 byte.
        /// </summary>
        static byte[] OscSetIconAndTitle = new byte[] { (byte)']', (byte)'0', (byte)';' };
        static byte[] OscSetTitle = new byte[] { (byte)']', (byte)'2', (byte)';' };
        /// <summary>
        /// Holds the bytes after 0x1b of the current sequence; it persists across Filter calls
        /// together with inEscape and inQuotes.
        /// </summary>
        ByteBuilder sequence = new ByteBuilder();
        bool inEscape = false;
        int segmentStart = 0;
        bool inQuotes = false;
    }
}
