// The OData driver's command builder (043's ODataConnector makes the insert, update and delete
// commands of its adapter with it), as the other drivers hold it: identifiers between [ and ], a
// backslash escaping ], [ and itself, parameters named @p1, @p2, ...
using System.Data.Common;

namespace System.Data.CData.OData {
    public sealed class ODataCommandBuilder : DbCommandBuilder {
        public ODataCommandBuilder() {
            QuotePrefix = "[";
            QuoteSuffix = "]";
        }

        public ODataCommandBuilder(ODataDataAdapter dataAdapter) : this() {
            DataAdapter = dataAdapter;
        }

        public new ODataDataAdapter DataAdapter {
            get { return (ODataDataAdapter)base.DataAdapter; }
            set { base.DataAdapter = value; }
        }

        public new ODataCommand GetInsertCommand() {
            return (ODataCommand)base.GetInsertCommand();
        }

        public new ODataCommand GetUpdateCommand() {
            return (ODataCommand)base.GetUpdateCommand();
        }

        public new ODataCommand GetDeleteCommand() {
            return (ODataCommand)base.GetDeleteCommand();
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) {
        }

        protected override string GetParameterName(int parameterOrdinal) {
            return "@p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName) {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal) {
            return "@p" + parameterOrdinal;
        }

        public override string QuoteIdentifier(string unquoted) {
            unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
            return QuotePrefix + unquoted + QuoteSuffix;
        }

        public override string UnquoteIdentifier(string quoted) {
            if (string.IsNullOrEmpty(quoted) || quoted[0] != '[')
                return quoted;
            quoted = quoted.Substring(1, quoted.Length - 2);
            return quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
        }

        /// <summary>The adapter's RowUpdating event builds the command of each changed row.</summary>
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
            ODataDataAdapter odataAdapter = (ODataDataAdapter)adapter;
            if (adapter == base.DataAdapter)
                odataAdapter.RowUpdating -= RowUpdatingHandler;
            else
                odataAdapter.RowUpdating += RowUpdatingHandler;
        }

        private void RowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
            base.RowUpdatingHandler(e);
        }
    }
}
