/*
 * Cuts a character stream into rows of fixed-width fields for an IMessageSink, sending each field
 * through SinkMessage and closing each row with ClearMessages. Process carries column and rowEnded
 * from one call to the next: widths[column] bounds the current field, a zero width yields a null
 * field, and a carriage return or newline ends the row. CloseText follows the last write; it
 * pushes what is still buffered and ends a row left open.
 */
using System;

namespace OAuthClient
{
    internal class FixedWidthParser : ITextWriter
    {

        private readonly IMessageSink handler;

        private readonly int[] widths;

        private int column;
        private bool rowEnded;
        private bool trim;

        private readonly TextBuilder2 buffer = new TextBuilder2();

        public FixedWidthParser(IMessageSink handler, int[] h, bool trim)
        {
            this.handler = handler;
            widths = h;
            this.trim = trim;
        }

        public void WriteCharBuffer(char[] a)
        {
            WriteCharRange(a, 0, a.Length);
        }

        public void WriteCharRange(char[] a, int b, int count)
        {
            for (int i = b; i < b + count; i++)
            {
                Process(a[i]);
            }
        }

        public void FlushText()
        {
            buffer.t(0);
            column = 0;
            rowEnded = false;
        }

        public void CloseText()
        {
            if (buffer.t() > 0)
            {
                PushValue();
            }
            if (!rowEnded)
            {
                EndRow();
            }
        }

        /// <summary>
        /// Trim removes whitespace at both ends, and column advances even when the pushed text is
        /// empty.
        /// </summary>
        private void PushValue()
        {
            string str = buffer.ToString();
            if (trim)
            {
                str = str.Trim();
            }
            handler.SinkMessage(str);
            buffer.t(0);
            column++;
        }

        private void PushNull()
        {
            handler.SinkMessage(null);
            column++;
        }

        private void EndRow()
        {
            handler.ClearMessages();
            column = 0;
            rowEnded = true;
        }

        private void Process(char c)
        {
            // Because rowEnded stays true after a row end, a carriage return followed by a
            // newline, or a run of blank lines, ends only one row; with a non-empty widths array,
            // a newline at the very start still pushes an empty value and ends a row, since
            // rowEnded starts out false.
            if (c == '\n' || c == '\r')
            {
                if (!rowEnded)
                {
                    if (column < widths.Length)
                    {
                        PushValue();
                    }
                    EndRow();
                }
            }
            else
            {
                if (column < widths.Length)
                {
                    rowEnded = false;
                    // With widths {0, 2} and input "x", column 0 receives a null field and 'x'
                    // goes into the buffer for column 1.
                    if (widths[column] == 0)
                    {
                        PushNull();
                        if (column < widths.Length)
                        {
                            buffer.nwd(c);
                        }
                    }
                    else
                    {
                        if (buffer.t() < widths[column])
                        {
                            buffer.nwd(c);
                        }
                        else
                        {
                            // The character that overflows a field starts the next one; once the
                            // last column is pushed, characters are dropped until a carriage
                            // return or newline.
                            PushValue();
                            if (column < widths.Length)
                            {
                                buffer.nwd(c);
                            }
                        }
                    }
                }
            }
        }
    }
}
