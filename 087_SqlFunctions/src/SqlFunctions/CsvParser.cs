// The driver's CSV reader (SqlOrz, CsvValueCursor, CsvDataAccess) is EvdeFen.Sql's CsvRecordParser
// (common/CsvRecordParser.cs, one copy with 089's CsvWriter, as their readable twin, 090's src/CsvParser.cs)
// under its callers' names: the constructor takes the IStatementSink (Execute a value, Finish a record's end), the field
// delimiter, whether whitespace is stripped and the row delimiter (none: CR, LF or CRLF); m writes a text, CJ a range of
// characters, gB ends the text.
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class CsvParser : CsvRecordParser
    {
        private readonly IStatementSink sink;

        public CsvParser(IStatementSink handler, string valSep, bool stripWhitespace) : this(handler, valSep, stripWhitespace, null)
        {
        }

        public CsvParser(IStatementSink handler, string valSep, bool stripWhitespace, string rowSep) : base(valSep, stripWhitespace, rowSep)
        {
            sink = handler;
        }

        protected override void OnValue(string value)
        {
            if (sink != null) sink.Execute(value);
        }

        protected override void OnRowEnd()
        {
            if (sink != null) sink.Finish();
        }

        public void m(string s) { WriteString(s); }

        public void CJ(char[] s, int start, int len) { WriteCharRange(s, start, len); }

        public void gB() { CloseText(); }
    }
}
