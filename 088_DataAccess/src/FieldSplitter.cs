using System;

namespace DataAccess
{
    /// <summary>
    /// Splits incoming characters into columns by their widths and hands the
    /// columns and rows to a row handler.
    /// </summary>
    internal class FieldSplitter : ICharSink
    {
        /// <summary>Our "parent" row processor.  Will get the fully cooked rows.</summary>
        private readonly IIdleHandler handler;

        /// <summary>max width of columns</summary>
        private readonly int[] columnWidths;

        /// <summary>current column index</summary>
        private int columnIndex;

        /// <summary>Current column data</summary>
        private readonly TextBuffer buffer;

        /// <summary>flag to indicate the last character was a line break</summary>
        private bool lastWasLineBreak;

        private bool trimValues;

        /// <summary>
        /// Takes characters and fills the columns in based on the column widths.
        /// </summary>
        public void WriteChars(char[] b)
        {
            WriteCharRange(b, 0, b.Length);
        }

        /// <summary>
        /// Takes characters and fills the columns in based on the column widths.
        /// </summary>
        public void WriteCharRange(char[] b, int d, int e)
        {
            // e is a count, not an end index: with d 2 and e 3, chars 2 to 4 are read.
            for (int i = d; i < (d + e); i++)
            {
                AddChar(b[i]);
            }
        }

        /// <summary>
        /// Reset the writer.
        /// </summary>
        public void FlushChars()
        {
            // Drops partial data without sending it to the handler.
            buffer.Truncate(0);
            columnIndex = 0;
            lastWasLineBreak = false;
        }

        /// <summary>
        /// Push the remaining text out to the handler.
        /// </summary>
        public void CloseChars()
        {
            if (buffer.GetLength() > 0)
            {
                AddColumn();
            }

            // Closes a last line that has no line break, but sends no empty row when the text
            // ended on a break.
            if (!lastWasLineBreak)
            {
                AddRow();
            }
        }

        /// <summary>Add the column to the row</summary>
        private void AddColumn()
        {
            String value = buffer.ToString();
            if (trimValues)
            {
                value = value.Trim();
            }

            handler.OnIdle(value);
            buffer.Truncate(0);
            // A column that overflows is split here, so later widths apply to the next columns.
            columnIndex++;
        }

        /// <summary>Add an empty column to the row</summary>
        private void AddEmptyColumn()
        {
            handler.OnIdle(null);
            columnIndex++;
        }

        /// <summary>Add the row to the handler</summary>
        private void AddRow()
        {
            handler.ResumeIdle();
            columnIndex = 0;
            lastWasLineBreak = true;
        }

        /// <summary>Add the char to the column</summary>
        private void AddChar(char b)
        {
            switch (b)
            {
                case '\n':
                case '\r':

                    // Line break
                    if (!lastWasLineBreak)
                    {
                        // Characters past the last column are dropped, so a line with too many
                        // columns still ends the row without an extra value.
                        if (columnIndex < columnWidths.Length)
                            AddColumn();
                        AddRow();
                    }

                    break;

                default:
                    if (columnIndex < columnWidths.Length)
                    {
                        lastWasLineBreak = false;

                        // A zero width sends a null column first, then moves to the next column
                        // and starts it with this character.
                        if (columnWidths[columnIndex] == 0)
                        {
                            // Unlimited
                            AddEmptyColumn();

                            if (columnIndex < columnWidths.Length)
                            {
                                buffer.Append(b);
                            }
                        }
                        else
                        {
                            if (buffer.GetLength() < columnWidths[columnIndex])
                            {
                                buffer.Append(b);
                            }
                            else
                            {
                                // Full column: send it and start the next with this character;
                                // with widths 2 and 3, "abcde" gives "ab" and "cde".
                                AddColumn();
                                if (columnIndex < columnWidths.Length)
                                    buffer.Append(b);
                            }
                        }
                    }

                    break;
            } // switch
        }
    }
}
