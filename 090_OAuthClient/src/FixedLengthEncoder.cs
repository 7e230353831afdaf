/*
 * Writes insert rows as fixed-width lines. Each value is cut or space-padded to its width from
 * fieldWidths and written one character at a time in the configured charset, with CR LF after
 * every row. Any other operation is refused, and full-row (header) mutations write nothing. The
 * value offset is not consulted, so every value counts against the widths.
 */
namespace OAuthClient
{
    /// <summary>
    /// Class that writes fixed-length rows
    /// </summary>
    internal class FixedLengthEncoder : IRecordSink2
    {
        private IDataStream outputStream;

        private byte[] rowDelimiter;

        private bool startWithNewLine;

        private EncodingConverter utf8;

        private int[] fieldWidths;

        private int insertedValueIndex;

        public FixedLengthEncoder(IDataStream output, MelmeTro.MIRORELItem p1, int[] fieldWidths)
        {
            var charset = StringUtil2.kq(p1.GetAttr("Encoding"), StringUtil2.kq(p1.GetAttr("Charset"), "UTF-8"));

            utf8 = new EncodingConverter(charset);
            startWithNewLine = StringUtil2.kd(p1.GetAttr("StartWithNewLine"), false);
            this.outputStream = output;
            this.fieldWidths = fieldWidths;
            rowDelimiter = utf8.u("\r\n");
        }

        /// <summary>
        /// insertedValueIndex is reset after each row, so widths are matched to values from the
        /// start of every row.
        /// </summary>
        public void Encode(WriteMutation mutation)
        {
            if (mutation.GetOperation() != WriteMutation.MutationType.Insert)
            {
                throw new MelmeTro.MIRORELException("300", "Only inserting into FixedLength files is supported.");
            }
            writeRow(mutation);
            insertedValueIndex = 0;
        }

        public void Finish()
        {
            // no op
        }

        /// <summary>
        /// The optional line-break prefix is written once, before the first row.
        /// </summary>
        private void writeRow(WriteMutation mutation)
        {
            if (startWithNewLine)
            {
                append(outputStream, rowDelimiter);
                startWithNewLine = false;
            }

            if (!mutation.IsFullRow())
            {
                encodeRow(outputStream, mutation);
            }
        }

        /// <summary>
        /// Values past the last width are dropped, and a row with fewer values than widths leaves
        /// the line short.
        /// </summary>
        private void encodeRow(IDataStream output, WriteMutation mutation)
        {
            using (ItemEnumerator<string> it = mutation.GetUpdateValues().a())
            {
                while (it.MoveNext())
                {
                    var value = it.Current;
                    if (insertedValueIndex < fieldWidths.Length)
                    {
                        delimitColumn(output, value);
                        insertedValueIndex++;
                    }
                }
            }

            append(output, rowDelimiter);
        }

        /// <summary>
        /// Widths count characters, not encoded bytes. With width 5, abcdefg becomes abcde and ab
        /// becomes ab plus three spaces. A null value writes nothing, not even padding, though its
        /// width is still used up.
        /// </summary>
        private void delimitColumn(IDataStream output, string value)
        {
            if (value != null)
            {
                int i = 0;
                var valueAsAr = value.ToCharArray();
                while (i < valueAsAr.Length && i < fieldWidths[insertedValueIndex])
                {
                    appendSingleCharacter(output, valueAsAr[i].ToString() ?? "");
                    i++;
                }
                while (i < fieldWidths[insertedValueIndex])
                {
                    appendSingleCharacter(output, " ");
                    i++;
                }
            }
        }

        /// <summary>
        /// Every character is encoded and written separately, each followed by a call to nye.
        /// </summary>
        private void appendSingleCharacter(IDataStream output, string character)
        {
            output.nwA(utf8.u(character));
            output.nye();
        }

        private void append(IDataStream output, byte[] data)
        {
            output.nwA(data);
            output.nye();
        }
    }
}
