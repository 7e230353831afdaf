/*
 * Generates insert, update and delete RESTCommand objects for a RESTDataAdapter, reading the
 * source schema with a KeyInfo and SchemaOnly reader. Identifiers are wrapped in quote characters
 * taken from the global configuration, bracket by default, with backslash escaping. Parameters are
 * named @p0, @p1 and so on, and the conflict option is always OverwriteChanges.
 */
using System.Data.Common;
using System;
using System.Data;
namespace System.Data.CData.REST
{
    public class RESTCommandBuilder : System.Data.Common.DbCommandBuilder {
        public RESTCommandBuilder() : base() {
            this.QuotePrefix = OAuthClient.DataAccessFactory.GlobalConfig.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[");
            this.QuoteSuffix = OAuthClient.DataAccessFactory.GlobalConfig.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]");
        }

        public RESTCommandBuilder(RESTDataAdapter dataAdapter) : this() {
            DataAdapter = dataAdapter;
        }
        /// <summary>
        /// Delegates to FillDeriveParameters. On OutOfMemoryException or StackOverflowException an
        /// open connection is closed and the exception is not rethrown; any other exception
        /// propagates.
        /// </summary>
        public static void DeriveParameters(RESTCommand command) {
            if (command == null) {
                throw OAuthClient.RestErrorMessages.WrapException(new ArgumentNullException("command"));
            }

            try {
                command.FillDeriveParameters();
            } catch (OutOfMemoryException) {
                if ((command != null) & (command.Connection != null) & command.Connection.State.Equals(System.Data.ConnectionState.Open)) {
                    command.Connection.Close();
                }
            } catch (StackOverflowException) {
                if ((command != null) & (command.Connection != null) & command.Connection.State.Equals(System.Data.ConnectionState.Open)) {
                    command.Connection.Close();
                }
            }
        }
        protected override void ApplyParameterInfo(System.Data.Common.DbParameter parameter, System.Data.DataRow dataRow, System.Data.StatementType statementType, bool whereClause) {
        }
        /// <summary>
        /// Backslashes are escaped before brackets, so the added escapes are not doubled: a]b
        /// becomes [a\]b] with the default quotes. The escaping always uses brackets and backslash,
        /// whatever QuotePrefix and QuoteSuffix are.
        /// </summary>
        public override string QuoteIdentifier(string unquoted) {
            unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
            return QuotePrefix + unquoted + QuoteSuffix;
        }
        /// <summary>
        /// Only text that starts with '[' is unquoted. The first and last characters are dropped
        /// whatever the last one is, and the escapes are undone, so [a\]b] returns a]b; any other
        /// text is returned as is.
        /// </summary>
        public override string UnquoteIdentifier(string quoted) {
            if (string.IsNullOrEmpty(quoted)) {
                return quoted;
            }
            if (quoted[0] == '[') {
                quoted = quoted.Substring(1, quoted.Length - 2);
                quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
            }
            return quoted;
        }
        public new RESTDataAdapter DataAdapter {
            get {
                return (RESTDataAdapter)base.DataAdapter;
            }
            set {
                base.DataAdapter = value;
            }
        }
        public new RESTCommand GetDeleteCommand() {
            return (RESTCommand)base.GetDeleteCommand();
        }
        public new RESTCommand GetDeleteCommand(bool useColumnsForParameterNames) {
            return (RESTCommand)base.GetDeleteCommand(useColumnsForParameterNames);
        }
        public new RESTCommand GetInsertCommand() {
            return (RESTCommand)base.GetInsertCommand();
        }
        public new RESTCommand GetInsertCommand(bool useColumnsForParameterNames) {
            return (RESTCommand)base.GetInsertCommand(useColumnsForParameterNames);
        }
        protected override string GetParameterName(int ordinal) {
            return "@p" + ordinal;
        }
        protected override string GetParameterName(string name) {
            return "@" + name;
        }
        protected override string GetParameterPlaceholder(int ordinal) {
            return GetParameterName(ordinal);
        }
        /// <summary>
        /// The reader is closed in finally even when GetSchemaTable throws.
        /// </summary>
        protected override System.Data.DataTable GetSchemaTable(System.Data.Common.DbCommand srcCommand) {
            System.Data.IDataReader dr = srcCommand.ExecuteReader(System.Data.CommandBehavior.KeyInfo | System.Data.CommandBehavior.SchemaOnly);
            try {
                return dr.GetSchemaTable();
            } finally {
                dr.Close();
            }
        }
        public new RESTCommand GetUpdateCommand() {
            return (RESTCommand)base.GetUpdateCommand();
        }
        public new RESTCommand GetUpdateCommand(bool useColumnsForParameterNames) {
            return (RESTCommand)base.GetUpdateCommand(useColumnsForParameterNames);
        }
        /// <summary>
        /// Removes the handler when adapter is the one currently assigned, and adds it for any
        /// other adapter.
        /// </summary>
        protected override void SetRowUpdatingHandler(System.Data.Common.DbDataAdapter adapter) {
            if (adapter == base.DataAdapter) {
                ((RESTDataAdapter)adapter).RowUpdating -= this.OnRowUpdatingHandler;
            } else ((RESTDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
        }
        private void OnRowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e) {
            this.RowUpdatingHandler(e);
        }
        /// <summary>
        /// Only a getter is overridden, so the value stays OverwriteChanges.
        /// </summary>
        public override ConflictOption ConflictOption
        {
            get {
                return System.Data.ConflictOption.OverwriteChanges;
            }
        }
    }
}
