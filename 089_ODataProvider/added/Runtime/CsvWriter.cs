// The driver's CSV reader (named CsvWriter by its callers: it is written to, text in, values out), written from its callers
// (DelimitedStringReader: a delimited string of a CROSS APPLY, its first record the header; ODataProvider_sjccb's file
// body read in blocks) after its readable twin, 090's CsvParser (the same constructor: handler, field delimiter, strip
// whitespace): each value is handed to the resolver (ResolveAlias, 090's SinkMessage) and each end of a record told
// (ClearAliases, 090's ClearMessages). S writes a text (MD, a block of characters, is in added/Knot/CsvWriter.Blocks.cs), Ds
// ends the text (a record without its line end is finished; a quote left open is an error). Values are separated by the
// delimiter (any length, "," when none is given), records by CR, LF or CRLF; a value may be quoted with '"' (a doubled
// quote inside stands for one); unquoted values lose their surrounding whitespace when strip is set; lines beginning with
// '#' before the first record are comments. Only what the callers reach of the twin is kept: no row delimiter of its
// own, no escape character, no limit on a value's length.
using System;
using System.Text;

namespace ODataProvider {
    internal sealed partial class CsvWriter {
        private readonly string fieldDelimiter;
        private readonly bool keepWhitespace;
        private readonly IAliasResolver sink;
        private readonly StringBuilder buffer = new StringBuilder();
        private const char QuoteChar = '"';
        private int state;
        private bool skippingComment;
        private bool flushingField;
        private int valueEnd;
        private int fieldDelimiterIndex;
        private char previousChar = '\0';
        private bool quoted;
        private bool pastFirstRow;

        public CsvWriter(IAliasResolver handler, string delimiter, bool stripWhitespace) {
            fieldDelimiter = StringUtil.Nm(delimiter) ? "," : delimiter;
            sink = handler;
            keepWhitespace = !stripWhitespace;
            Reset();
        }

        /// <summary>Reads a text.</summary>
        public void S(string text) {
            for (int i = 0; i < text.Length; i++) Process(text[i]);
        }

        /// <summary>Ends the text: a record under way is finished; an open quote is an error.</summary>
        public void Ds() {
            if (state != 0) Process('\n');
            if (state == 5) throw new Exception("The format for the csv file is not correct.");
            Reset();
        }

        private void Reset() {
            state = 0;
            pastFirstRow = false;
            ResetValue();
        }

        private void ResetValue() {
            buffer.Length = 0;
            valueEnd = 0;
            fieldDelimiterIndex = 0;
            quoted = false;
        }

        private void EndValue(bool quote, bool keep) {
            PushValue(!quote && !keep);
        }

        private void PushValue(bool strip) {
            if (sink != null) {
                string value = buffer.ToString();
                if (strip) value = value.Substring(0, Math.Min(valueEnd, buffer.Length));
                sink.ResolveAlias(value);
            }
            ResetValue();
        }

        private void EndRow(char next) {
            pastFirstRow = true;
            if (sink != null) sink.ClearAliases();
            previousChar = next;
            state = 0;
        }

        private void Process(char c) {
            switch (state) {
                case 0:
                    if (previousChar == '\r' && c == '\n') break;
                    if ((previousChar == '\r' && c == '\r') || (previousChar == '\n' && c == '\n')) {
                        EndRow(c);
                        break;
                    }
                    if (!pastFirstRow && c == '#') {
                        state = 7;
                        break;
                    }
                    state = 1;
                    Process(c);
                    break;
                case 1:
                    if (!flushingField && c == fieldDelimiter[0]) {
                        state = 4;
                        fieldDelimiterIndex = 1;
                        break;
                    }
                    if (IsRowEnd(c)) {
                        state = 9;
                        Process(c);
                        break;
                    }
                    if (keepWhitespace && char.IsWhiteSpace(c)) {
                        quoted = false;
                        state = 2;
                        Process(c);
                        break;
                    }
                    if (char.IsWhiteSpace(c)) break;
                    if (c == QuoteChar) {
                        quoted = true;
                        state = 5;
                        break;
                    }
                    state = 2;
                    Process(c);
                    break;
                case 2:
                    if (!flushingField && c == fieldDelimiter[0]) {
                        state = 4;
                        fieldDelimiterIndex = 1;
                        break;
                    }
                    if (IsRowEnd(c)) {
                        state = 9;
                        Process(c);
                        break;
                    }
                    buffer.Append(c);
                    if (!char.IsWhiteSpace(c)) valueEnd = buffer.Length;
                    break;
                case 5:
                    if (c == QuoteChar) {
                        state = 6;
                        break;
                    }
                    buffer.Append(c);
                    break;
                case 6:
                    if (c == QuoteChar) {
                        buffer.Append(c);
                        state = 5;
                        break;
                    }
                    quoted = true;
                    state = 3;
                    Process(c);
                    break;
                case 3:
                    if (c == fieldDelimiter[0]) {
                        state = 4;
                        fieldDelimiterIndex = 1;
                        break;
                    }
                    if (IsRowEnd(c)) {
                        state = 9;
                        Process(c);
                    }
                    break;
                case 4:
                    if (fieldDelimiterIndex >= fieldDelimiter.Length) {
                        EndValue(quoted, keepWhitespace);
                        state = 1;
                        Process(c);
                        flushingField = false;
                        break;
                    }
                    if (c != fieldDelimiter[fieldDelimiterIndex]) {
                        // Not the whole delimiter: what was taken for its start is part of the value.
                        int lost = fieldDelimiterIndex;
                        fieldDelimiterIndex = 0;
                        flushingField = true;
                        state = 2;
                        for (int i = 0; i < lost; i++) {
                            Process(fieldDelimiter[i]);
                            flushingField = false;
                        }
                        Process(c);
                        break;
                    }
                    fieldDelimiterIndex++;
                    break;
                case 7:
                    skippingComment = true;
                    if (IsRowEnd(c)) {
                        state = 9;
                        Process(c);
                    }
                    break;
                case 9:
                    previousChar = c;
                    FinishRow(c);
                    break;
            }
        }

        private void FinishRow(char c) {
            if (!skippingComment) {
                EndValue(quoted, keepWhitespace);
                EndRow(c);
            } else {
                ResetValue();
            }
            state = 0;
            skippingComment = false;
            flushingField = false;
        }

        private static bool IsRowEnd(char c) {
            return c == '\r' || c == '\n';
        }
    }
}
