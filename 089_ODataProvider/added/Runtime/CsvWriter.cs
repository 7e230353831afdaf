// The driver's CSV reader (named CsvWriter by its callers: it is written to, text in, values out) is EvdeFen.Sql's
// CsvRecordParser (common/CsvRecordParser.cs, one copy with 087's CsvParser, like their readable twin, 090's CsvParser)
// under its callers' names (DelimitedStringReader: a delimited string of a CROSS APPLY, its first record the header;
// ODataProvider_sjccb's file body read in blocks, MD in src/ODataProvider/CsvWriter.Blocks.cs): the constructor takes the handler,
// the field delimiter and whether whitespace is stripped; each value is handed to the resolver (ResolveAlias) and each end
// of a record told (ClearAliases); S writes a text, Ds ends it.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class CsvWriter : CsvRecordParser {
        private readonly IAliasResolver sink;

        public CsvWriter(IAliasResolver handler, string delimiter, bool stripWhitespace) : base(delimiter, stripWhitespace, null) {
            sink = handler;
        }

        public void S(string text) { WriteString(text); }

        public void Ds() { CloseText(); }

        protected override void OnValue(string value) {
            if (sink != null) sink.ResolveAlias(value);
        }

        protected override void OnRowEnd() {
            if (sink != null) sink.ClearAliases();
        }
    }
}
