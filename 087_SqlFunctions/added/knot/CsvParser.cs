// A port of 090's first-commit src/CsvParser.cs (its readable twin), with one-line name maps: IMessageSink's SinkMessage and
// ClearMessages are IStatementSink's Execute (a field) and Finish (a row's end), TextBuilder2 a StringBuilder, StringUtil2.Tk
// string.IsNullOrEmpty, MIRORELException the engine's ProviderException, StringHelper.g(builder, 0, n) its ToString(0, n);
// the callers' m, CJ and gB are WriteString, WriteCharRange and CloseText (at the end of the class).
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class CsvParser : ICharWriter
    {

        /// <summary>
        /// The value separator to use for csv rows.
        /// </summary>
        public readonly string FieldDelimiter;

        private readonly string rowDelimiter;

        private int state;
        private bool skippingComment;
        private bool keepWhitespace;
        private bool validated;
        private bool flushingField;
        private bool flushingRow;

        private IStatementSink sink;

        private int valueEnd;

        private int fieldDelimiterIndex;

        private int rowDelimiterIndex;

        private char previousChar = '\0';

        private bool quoted;

        private bool pastFirstRow;

        private char quoteChar;

        private char escapeChar;

        public CsvParser(IStatementSink handler, char valSep) : this(handler, valSep, true)
        {
        }

        public CsvParser(IStatementSink handler, char valSep, bool stripWhitespace) : this(handler, valSep.ToString() + "", stripWhitespace)
        {
        }

        public CsvParser(IStatementSink handler, string valSep, bool stripWhitespace) : this(handler, valSep, stripWhitespace, null)
        {
        }

        public int FieldLimit = -1;
        private bool allowComments = true;
        private System.Text.StringBuilder buffer = new System.Text.StringBuilder();

        public CsvParser(IStatementSink handler, string valSep, bool stripWhitespace, string rowSep)
        {
            if (string.IsNullOrEmpty(valSep))
            {
                valSep = ",";
            }
            FieldDelimiter = valSep;
            rowDelimiter = string.IsNullOrEmpty(rowSep) ? null : rowSep;
            sink = handler;
            keepWhitespace = !stripWhitespace;
            quoteChar = '\"';
            escapeChar = '\0';
            validated = false;
            FlushText();
        }

        /// <summary>
        /// Sets whether lines starting with '#' before the first row is
        /// completed are skipped as comments.  The default is true.
        /// </summary>
        /// <param name="val">true to skip such comment lines.</param>
        public void SetAllowComments(bool val)
        {
            allowComments = val;
        }

        /// <summary>
        /// Sets the value used to quote csv columns.  The default is '"'.  To completly
        /// disable quoting specify '\0'.
        /// </summary>
        /// <param name="c">value used to quote columns.</param>
        public void SetQuoteChar(char c)
        {
            quoteChar = c;
        }

        /// <summary>
        /// Sets the value used to escape the quote value inside a quoted csv
        /// column.  The default is '\0'.
        /// </summary>
        /// <param name="c">value used to esacpe the quote value.</param>
        public void SetEscapeChar(char c)
        {
            escapeChar = c;
        }

        /// <summary>
        /// Returns whether a quote escape character is being used.
        /// </summary>
        /// <returns>true if a quote escape character is being used, false otherwise.</returns>
        public bool HasEscapeChar()
        {
            return escapeChar != '\0';
        }

        /// <summary>
        /// Sets the maximum number of characters in a csv column.  Any additional
        /// characters will be ignored from the value.  By default the value is
        /// unrestricted (specified as -1).
        /// </summary>
        /// <param name="val">maximum number of characters per column.</param>
        public void SetFieldLimit(int val)
        {
            FieldLimit = val;
        }

        /// <summary>
        /// Add a character to the current value.
        /// </summary>
        /// <param name="c">character to add</param>
        public void AppendChar(char c)
        {
            if (FieldLimit == -1 || buffer.Length < FieldLimit)
            {
                buffer.Append(c);
            }
        }

        public void SetOutput(IStatementSink handler)
        {
            sink = handler;
        }

        public void WriteString(string s)
        {
            if (!validated)
            {
                Validate();        // validate config first
            }

            for (int i = 0; i < s.Length; i++)
            {
                Process(s[i]);
            }
        }

        public void WriteCharBuffer(char[] s)
        {
            if (!validated)
            {
                Validate();        // validate config first
            }

            WriteCharRange(s, 0, s.Length);
        }

        public void WriteCharRange(char[] s, int start, int len)
        {
            if (!validated)
            {
                Validate();        // validate config first
            }

            for (int i = 0; i < len; i++)
            {
                Process(s[start + i]);
            }
        }

        public void FlushText()
        {
            state = 0;
            pastFirstRow = false;
            ResetValue();
        }

        public void CloseText()
        {
            // if any state exists besides zero then finish the line.
            if (state != 0)
            {
                if (!string.IsNullOrEmpty(rowDelimiter))
                {
                    WriteString(rowDelimiter);
                }
                Process('\n');
            }

            if (state == 5)
            {
                // No closing match for open value.
                throw new System.Exception("The format for the csv file is not correct.");
            }

            FlushText();       // reset all the state info
        }

        private void Validate()
        {
            // make sure the row separator isn't a prefix of the
            // value separator to avoid ambiguity
            if (FieldDelimiter != null && rowDelimiter != null)
            {
                if (FieldDelimiter.StartsWith(rowDelimiter))
                {
                    throw new ProviderException("CSVParser", "Row delimiter '" + rowDelimiter + "' cannot be a prefix of field delimiter '" + FieldDelimiter + "'");
                }
                if (rowDelimiter.StartsWith(FieldDelimiter))
                {
                    throw new ProviderException("CSVParser", "Field delimiter '" + FieldDelimiter + "' cannot be a prefix of row delimiter '" + rowDelimiter + "'");
                }
            }
            validated = true;
        }

        private void SetState(int newState)
        {
            state = newState;
        }

        private void ResetValue()
        {
            buffer.Length = 0;
            valueEnd = 0;
            fieldDelimiterIndex = 0;
            rowDelimiterIndex = 0;
            quoted = false;
        }

        private void EndValue(bool quote, bool strip)
        {
            if (quote)
            {
                PushValue(false);
                return;
            }
            else
            {
                // strip if requested
                PushValue(!strip);
            }
        }

        private void PushValue(bool strip)
        {
            if (sink != null)
            {
                String value = "";
                if (strip)
                {
                    // strip out whitespace at end of value
                    int len = Math.Min(valueEnd, buffer.Length);
                    if (len > 0)
                    {
                        value = buffer.ToString(0, len);
                    }
                }
                else
                {
                    value = buffer.ToString();
                }
                sink.Execute(value);
            }
            ResetValue();
        }

        private void EndRow(char next)
        {
            pastFirstRow = true;
            if (sink != null)
            {
                sink.Finish();
            }

            previousChar = next;
            SetState(0);
        }

        private void Process(char c)
        {
            switch (state)
            {
                case 0:
                    if (previousChar == '\r' && c == '\n')
                    {
                        // skip this one now already behind on '\r'
                        break;
                    }
                    if (previousChar == '\r' && c == '\r')
                    {
                        EndRow(c);
                        break;
                    }
                    if (previousChar == '\n' && c == '\n')
                    {
                        EndRow(c);
                        break;
                    }
                    if ((allowComments && !pastFirstRow && c == '#'))
                    {
                        SetState(7);
                        break;
                    }
                    SetState(1);
                    // no break since this is a duplicate of state machine
                    Process(c);
                    break;
                case 1:
                     if (flushingField == false && c == FieldDelimiter[0])
                    {
                        SetState(4);
                        fieldDelimiterIndex = 1;
                        break;
                    }
                    if (flushingRow == false && IsRowDelimiterStart(c))
                    {
                        SetState(9);
                        Process(c);
                        break;
                    }
                    if (keepWhitespace && IsWhitespace(c))
                    {
                        quoted = false;
                        SetState(2);
                        Process(c);
                        break;
                    }
                    if (IsWhitespace(c) == true)
                    {
                        break;
                    }
                    if (HasQuoteChar() && c == quoteChar)
                    {
                        quoted = true;
                        SetState(5);
                        break;
                    }
                    SetState(2);
                    Process(c);

                    break;
                case 2:
                    if (flushingField == false && c == FieldDelimiter[0])
                    {
                        SetState(4);
                        fieldDelimiterIndex = 1;
                        break;
                    }
                    if (flushingRow == false && IsRowDelimiterStart(c))
                    {
                        SetState(9);
                        Process(c);
                        break;
                    }
                    AppendChar(c);
                    if (!(IsWhitespace(c)))
                    {
                        valueEnd = buffer.Length;
                    }
                    break;
                case 5:
                    if (HasEscapeChar())
                    {
                        if (c == escapeChar)
                        {
                            SetState(8);
                            break;
                        }
                        if (c == quoteChar)
                        {
                            quoted = true;
                            SetState(3);
                            break;
                        }
                        AppendChar(c);
                        break;
                    }

                    if (c == quoteChar)
                    {
                        SetState(6);
                        break;
                    }

                    AppendChar(c);
                    break;
                case 6:
                    if (c == quoteChar)
                    {
                        AppendChar(c);
                        SetState(5);
                        break;
                    }
                    quoted = true;
                    SetState(3);
                    Process(c);
                    break;
                case 8:
                    if (c != quoteChar)
                    {
                        AppendChar(escapeChar);
                    }
                    AppendChar(c);
                    SetState(5);
                    break;
                case 3:
                     if (c == FieldDelimiter[0])
                    {
                        SetState(4);
                        fieldDelimiterIndex = 1;
                        break;
                    }
                    if (IsRowDelimiterStart(c))
                    {
                        SetState(9);
                        Process(c);
                        break;
                    }
                    break;
                case 4:
                    {
                        if (fieldDelimiterIndex >= FieldDelimiter.Length)
                        {
                            // we completed the field delimiter
                            EndValue(quoted, keepWhitespace);
                            SetState(1);
                            Process(c);
                            flushingField = false;
                            break;
                        }
                        // if not completed then check char
                        // if fails then flush the saved field delimiter and continue
                        if (c != FieldDelimiter[fieldDelimiterIndex])
                        {
                            int lost = fieldDelimiterIndex;
                            fieldDelimiterIndex = 0;
                            flushingField = true;
                            SetState(2);

                            // flush out the missing part
                            for (int i = 0; i < lost; i++)
                            {
                                Process(FieldDelimiter[i]);
                                flushingField = false;
                            }
                            Process(c);      // call self recursively on failed
                            break;
                        }

                        // if we made to this point then we matched so far
                        fieldDelimiterIndex++;
                        break;
                    }
                case 7:
                    // dump all chars upto next carriage return or new line
                    skippingComment = true;
                    if (IsRowDelimiterStart(c) == true)
                    {
                        SetState(9);
                        Process(c);
                        break;
                    }
                    break;
                case 9:
                    // store the previous char
                    previousChar = c;
                    if (string.IsNullOrEmpty(rowDelimiter) || rowDelimiter.Length == 1)
                    {
                        // do behavior if not multi-row-delimiter
                        FinishRow(c);
                    }
                    else
                    {
                        // multi-char row delimiter state machine
                        if (rowDelimiterIndex > rowDelimiter.Length)
                        {
                            FinishRow(c);      // shouldn't happen since handled below
                            previousChar = '\0';
                            // use recursive call
                            Process(c);
                        }

                        if (rowDelimiter[rowDelimiterIndex] == c)
                        {
                            // we may have matched ultimatly
                            rowDelimiterIndex++;
                            if (rowDelimiterIndex == rowDelimiter.Length)
                            {
                                // we have our terminating case
                                FinishRow(c);
                                // this is our terminating char 
                                previousChar = '\0';
                            }
                        }
                        else
                        {
                            // we were wrong on being on the delimiter
                            int lost = rowDelimiterIndex;
                            rowDelimiterIndex = 0;
                            flushingRow = true;     // only runs once
                            flushingField = true;   // flushing delim should end quote
                            skippingComment = false;    // shouldn't be dumping yet
                            SetState(2);           // switch back to the value state

                            // we need to flush the part which was previously thought
                            // to be the row delimiter.  we need to use rowDelimiter since
                            // we cleared out the counter variable already
                            for (int i = 0; i < lost; i++)
                            {
                                Process(rowDelimiter[i]);
                                flushingRow = false;        // only run string once
                                flushingField = false;          // its not the opening quote anymore
                            }
                            Process(c);      // call self recursively on failed
                        }
                        break;
                    } // end else
                    break;
            } // end switch
        }

        private void FinishRow(char c)
        {
            // we are on the new line of the start of the next row
            // since when using carriage return instead of part of a row
            // break line, this makes sure to clear out the values
            if (!(skippingComment))
            {
                EndValue(quoted, keepWhitespace);
                EndRow(c);
            }
            else
            {
                // dump all the info since its a comment line
                ResetValue();
            }

            // reset to no state
            SetState(0);
            skippingComment = false;
            flushingField = false;
        }

        private bool HasQuoteChar()
        {
            return (quoteChar != '\0');
        }

        private bool IsRowDelimiterStart(char c)
        {
            if (rowDelimiter != null)
            {
                return c == rowDelimiter[0];
            }
            else
            {
                return (c == '\r' || c == '\n');
            }
        }

        private bool IsWhitespace(char c)
        {
            return char.IsWhiteSpace(c);
        }

        public void WriteChars(char[] a, int b, int d)
        {
            WriteCharRange(a, b, d);
        }

        public void m(string s) { WriteString(s); }

        public void CJ(char[] s, int start, int len) { WriteCharRange(s, start, len); }

        public void gB() { CloseText(); }
    }
}
