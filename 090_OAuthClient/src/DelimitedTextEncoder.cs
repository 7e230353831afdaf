/*
 * Writes rows as delimited text. Each WriteMutation becomes a header line, a data line or nothing;
 * it is built in a StringBuilder and flushed to a StreamEncoder that was given this object as its
 * IRangeWriter. WriteRange passes bytes straight to the output stream. Inserts always write their
 * new values. For updates and deletes, ShouldProcess decides: a matched update writes its new
 * values, an unmatched update or delete writes the row as read, and a matched delete writes
 * nothing, which removes the row.
 */
namespace OAuthClient
{
    using System;
    using System.Text;


    /// <summary>
    /// Class that writes text rows
    /// </summary>
    internal class DelimitedTextEncoder : IRecordSink2, IRangeWriter
    {
        private readonly IDataStream outputStream;

        private readonly char[] columnDelimiter;

        private readonly char[] newLine;

        private readonly char[] rowDelimiter;

        private bool initializeHeaders;

        private bool startWithNewLine;

        private readonly StreamEncoder encoder;

        private int columnIndex;

        private int columnCount;

        private readonly char quoteChar;

        private readonly char quoteEscapeChar;

        private readonly StringBuilder sb;

        public DelimitedTextEncoder(IDataStream output, MelmeTro.MIRORELItem p1)
        {
            sb = new StringBuilder();

            var inputEncoding = StringUtil2.kq(p1.GetAttr("Encoding"), StringUtil2.kq(p1.GetAttr("Charset"), "UTF-8"));
            encoder = new StreamEncoder(4096, EncodingConverter.k(inputEncoding), this);
            // HDR here only decides whether the first written row is preceded by a header line.
            // Full-row mutations write a header regardless.
            initializeHeaders = StringUtil2.kd(p1.GetAttr("HDR"), false);
            startWithNewLine = StringUtil2.kd(p1.GetAttr("StartWithNewLine"), false);

            // The text NONE turns quoting off by setting both characters to (char)0. Otherwise
            // only the first character of each setting is used.
            if (!StringUtil2.Tk(p1.GetAttr("QuoteCharacter")) && StringUtil2.kC(p1.GetAttr("QuoteCharacter"), "NONE"))
            {
                quoteChar = (char)0;
                quoteEscapeChar = (char)0;
            }
            else
            {
                quoteChar = StringUtil2.kq(p1.GetAttr("QuoteCharacter"), "\"")[0];
                quoteEscapeChar = StringUtil2.kq(p1.GetAttr("QuoteEscapeCharacter"), "\"")[0];
            }

            outputStream = output;
            columnDelimiter = StringUtil2.kq(p1.GetAttr("Delimiter"), ",").ToCharArray();
            // newLine is always CR LF and is used only for the StartWithNewLine prefix; rows end
            // with rowDelimiter.
            newLine = "\r\n".ToCharArray();
            rowDelimiter = StringUtil2.kq(p1.GetAttr("RowDelimiter"), "\r\n").ToCharArray();
        }

        public void Encode(WriteMutation mutation)
        {
            if (mutation.GetOperation() == WriteMutation.MutationType.Insert || (mutation.ShouldProcess() && mutation.GetOperation() == WriteMutation.MutationType.Update))
            {
                writeRow(mutation, false);
            }
            if (!mutation.ShouldProcess() && mutation.GetOperation() == WriteMutation.MutationType.Delete || (!mutation.ShouldProcess() && mutation.GetOperation() == WriteMutation.MutationType.Update))
            {
                writeRow(mutation, true);
            }
        }

        /// <summary>
        /// Flushes what is left in the buffer, then calls ResetEncoder; any failure is rethrown as
        /// a TextEncoder error.
        /// </summary>
        public void Finish()
        {
            try
            {
                flushBuffer();
                encoder.ResetEncoder();
            }
            catch (Exception e)
            {
                throw new MelmeTro.MIRORELException("TextEncoder", "Error encoding data: " + StringUtil2.wZ(e), e);
            }
        }

        private void resetBuffer()
        {
            sb.Length = 0;
        }

        private void flushBuffer()
        {
            /* FLUSH OLD CONTENTS (CHECKING ANY appended values) */
            writeSBToOutput(outputStream, sb);

            /* RESET BUFFER */
            resetBuffer();
        }

        /// <summary>
        /// columnCount starts at the number of column names, and encodeHeaders lowers it for
        /// skipped columns. The line-break prefix is written once, only before an insert. A header
        /// is written for the first row when HDR was set and for every full-row mutation; full-row
        /// mutations write nothing else.
        /// </summary>
        private void writeRow(WriteMutation mutation, bool isUpdate)
        {
            columnCount = mutation.GetColumnValues().yC();
            if (startWithNewLine && mutation.GetOperation() == WriteMutation.MutationType.Insert)
            {
                /* PREPEND ROW DELIMITER */
                sb.Append(newLine);
                startWithNewLine = false;
            }

            if (initializeHeaders || mutation.IsFullRow())
            {
                encodeHeaders(mutation);
                initializeHeaders = false;
            }
            if (!mutation.IsFullRow())
            {
                encodeRow(mutation, isUpdate);
            }
        }

        /// <summary>
        /// Skips the first valueOffset names and lowers columnCount for each, so nextColumn ends
        /// the line after the last name written. Example: names RowNumber, A, B with offset 1 give
        /// columnCount 2 and the line A,B followed by the row delimiter.
        /// </summary>
        private void encodeHeaders(WriteMutation mutation)
        {
            int i = 0; // for use below

            using (ItemEnumerator<string> it = mutation.GetColumnValues().a())
            {
                while (it.MoveNext())
                {
                    var columnName = it.Current;
                    if (i++ < mutation.GetValueOffset())
                    {
                        columnCount--;
                    }
                    else
                    {
                        appendToBuffer(columnName);
                    }
                }
            }

            flushBuffer();
        }

        /// <summary>
        /// isUpdate selects the values as read rather than the mutation's new values. Leading
        /// offset values are skipped, the rest are delimited and quoted, and the row delimiter ends
        /// the line before the flush.
        /// </summary>
        private void encodeRow(WriteMutation mutation, bool isUpdate)
        {
            int i = 0; // used below
            bool firstOutput = true;

            ItemList<string> values;

            if (isUpdate)
            {
                values = mutation.GetKeyValues();
            }
            else
            {
                values = mutation.GetUpdateValues();
            }

            using (ItemEnumerator<string> it = values.a())
            {
                while (it.MoveNext())
                {
                    var value = it.Current;
                    if (i >= mutation.GetValueOffset())
                    {
                        delimitColumn(value, firstOutput);
                        firstOutput = false;
                    }
                    i++;
                }
            }

            sb.Append(rowDelimiter);

            flushBuffer();
        }

        /// <summary>
        /// A null value leaves an empty, unquoted field. Otherwise the value is wrapped in the
        /// quote character when quoting is on, and each quote character inside gets the escape
        /// character in front. With both set to the double quote, 5"5 becomes "5""5".
        /// </summary>
        private void delimitColumn(string value, bool first)
        {
            if (!first)
                sb.Append(columnDelimiter);
            if (value != null)
            {
                if (quoteChar != (char)0)
                    sb.Append(quoteChar);
                int length = value.Length;
                for (int i = 0; i < length; i++)
                {
                    var ch = value[i];
                    if (ch == quoteChar)
                    {
                        sb.Append(quoteEscapeChar).Append(ch);
                    }
                    else
                    {
                        sb.Append(ch);
                    }
                }
                if (quoteChar != (char)0)
                    sb.Append(quoteChar);
            }
        }

        private void appendToBuffer(string value)
        {
            sb.Append(value);
            nextColumn();
        }

        /// <summary>
        /// columnIndex carries over between calls and wraps to 0 when it reaches columnCount; at
        /// that point the row delimiter is written instead of the column delimiter.
        /// </summary>
        private void nextColumn()
        {
            if (++columnIndex >= columnCount)
            {
                columnIndex = 0;
                sb.Append(rowDelimiter);
            }
            else
            {
                sb.Append(columnDelimiter);
            }
        }

        /// <summary>
        /// An empty buffer is not handed to the encoder. MIRORELException passes through unchanged,
        /// and other errors are wrapped with the TextEncoder code.
        /// </summary>
        private void writeSBToOutput(IDataStream output, StringBuilder sb)
        {
            try
            {
                if (sb.Length > 0)
                {
                    encoder.EncodeBuilder(sb);
                }
            }
            catch (MelmeTro.MIRORELException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new MelmeTro.MIRORELException("TextEncoder", "Error encoding data: " + StringUtil2.wZ(e), e);
            }
        }

        public void WriteRange(byte[] data, int offset, int length)
        {
            outputStream.Km(data, offset, length);
        }
    }
}
