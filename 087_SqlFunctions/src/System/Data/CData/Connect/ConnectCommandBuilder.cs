using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using SqlFunctions;

namespace System.Data.CData.Connect {
    public class ConnectCommandBuilder : DbCommandBuilder
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectCommandBuilder" /> class.
        /// </summary>
        public ConnectCommandBuilder()
            : base()
        {
            // The quote characters come from configuration and default to "[" and "]".
            this.QuotePrefix = ConfigHost.Instance.GetConfigAsString(DbOptions.IdentifierOpenQuote, "[");
            this.QuoteSuffix = ConfigHost.Instance.GetConfigAsString(DbOptions.IdentifierCloseQuote, "]");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectCommandBuilder" /> class.
        /// </summary>
        /// <param name="dataAdapter">The adapter.</param>
        public ConnectCommandBuilder(ConnectDataAdapter dataAdapter)
            : this()
        {
            this.DataAdapter = dataAdapter;
        }

        /// <summary>
        /// Gets the parameter name.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        protected override string GetParameterName(string name)
        {
            // Parameter names always use the "@" prefix, and ordinal names look like "@p3".
            return "@" + name;
        }

        /// <summary>
        /// Gets the parameter name.
        /// </summary>
        /// <param name="ordinal">The ordinal.</param>
        protected override string GetParameterName(int ordinal)
        {
            return "@p" + ordinal;
        }

        /// <summary>
        /// Gets the parameter placeholder.
        /// </summary>
        /// <param name="ordinal">The ordinal.</param>
        protected override string GetParameterPlaceholder(int ordinal)
        {
            return this.GetParameterName(ordinal);
        }

        /// <summary>
        /// Gets the schema table.
        /// </summary>
        /// <param name="srcCommand">The src command.</param>
        protected override DataTable GetSchemaTable(DbCommand srcCommand)
        {

            // The query is run with KeyInfo and SchemaOnly so that only key and column metadata is
            // read, not the data rows.
            using (IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly))
            {
                try
                {
                    return reader.GetSchemaTable();
                }
                finally
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Applies the parameter information.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="dataRow">The row.</param>
        /// <param name="statementType">Type of the statement.</param>
        /// <param name="whereClause">The where clause.</param>

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause)
        {
        }

        /// <summary>
        /// Returns the given identifier with quotation marks added, necessary if the identifier contains unusual characters.
        /// </summary>
        /// <param name="unquoted">The identifier that will have quotation marks added.</param>
        /// <returns>The quoted identifier.</returns>
        ///
        public override string QuoteIdentifier(string unquoted) {
            // Need to handle the escaping (which is "\" instead of quoting (as SQL Server does)
            unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
            return QuotePrefix + unquoted + QuoteSuffix;
        }

        /// <summary>
        /// Returns the unquoted version of the given quoted identifier.
        /// </summary>
        /// <param name="quoted">The identifier that will have any quotation marks removed.</param>
        /// <returns>The unquoted identifier.</returns>
        public override string UnquoteIdentifier(string quoted) {
            // Need to handle the escaping (which is "\" instead of quoting (as SQL Server does)
            if (String.IsNullOrEmpty(quoted)) {
                return quoted;
            }
            // Only a value that starts with "[" is unquoted. The first and last characters are
            // removed and the escapes are undone in the reverse order from QuoteIdentifier.
            if (quoted[0] == '[') {
                quoted = quoted.Substring(1, quoted.Length - 2);
                quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
            }
            return quoted;
        }

        /// <summary>
        /// Gets or sets the data adapter for which to automatically generate INSERT, UPDATE, or DELETE statements.
        /// </summary>
        /// <returns>A <see cref="ConnectDataAdapter"/> object.</returns>
        public new ConnectDataAdapter DataAdapter
        {
            get
            {
                return (ConnectDataAdapter)base.DataAdapter;
            }
            set
            {
                base.DataAdapter = value;
            }
        }

        /// <summary>
        /// Gets the automatically generated <see cref="ConnectCommand"/> object required to perform deletions.
        /// </summary>
        /// <returns>A <see cref="ConnectCommand"/> object that is generated by the <see cref="ConnectCommandBuilder"/> as needed to perform deletions.</returns>
        public new ConnectCommand GetDeleteCommand()
        {
            return (ConnectCommand)base.GetDeleteCommand();
        }

        /// <summary>
        /// Gets the automatically generated <see cref="ConnectCommand"/> object required to perform deletions, using the option to include
        /// the source column and current value as query parameters as specified.
        /// </summary>
        /// <param name="useColumnsForParameterNames"><para>If <code>true</code>, generate parameter
        /// names matching column names where possible, if <code>false</code>, generate parameter names
        /// of the form "@p1", "@p2" etc.</para>
        /// <para>This allows correlation of proper values to parameters in
        /// {<see cref="DataAdapter.RowUpdating"/>}</para></param>
        /// <returns>A <see cref="ConnectCommand"/> object that is generated by the
        /// <see cref="ConnectCommandBuilder"/> as needed to perform deletions.</returns>
        public new ConnectCommand GetDeleteCommand(bool useColumnsForParameterNames)
        {
            return (ConnectCommand)base.GetDeleteCommand(useColumnsForParameterNames);
        }

        /// <summary>
        /// Gets the automatically generated <see cref="ConnectCommand"/> object required to perform insertions.
        /// </summary>
        /// <returns>A <see cref="ConnectCommand"/> object that is generated by the <see cref="ConnectCommandBuilder"/> as needed to perform insertions.</returns>
        public new ConnectCommand GetInsertCommand()
        {
            return (ConnectCommand)base.GetInsertCommand();
        }

        /// <summary>
        /// Gets the automatically generated <see cref="ConnectCommand"/> object required to perform insertions using the option to include
        /// the source column and current value as query parameters as specified.
        /// </summary>
        /// <param name="useColumnsForParameterNames"><para>If <code>true</code>, generate parameter
        /// names matching column names where possible, if <code>false</code>, generate parameter names
        /// of the form "@p1", "@p2" etc.</para>
        /// <para>This allows correlation of proper values to parameters in
        /// {<see cref="DataAdapter.RowUpdating"/>}</para></param>
        /// <returns>A <see cref="ConnectCommand"/> object that is generated by the
        /// <see cref="ConnectCommandBuilder"/> as needed to perform insertions.</returns>
        public new ConnectCommand GetInsertCommand(bool useColumnsForParameterNames)
        {
            return (ConnectCommand)base.GetInsertCommand(useColumnsForParameterNames);
        }

        /// <summary>
        /// Gets the automatically generated <see cref="ConnectCommand"/> object required to perform updates.
        /// </summary>
        /// <returns>A <see cref="ConnectCommand"/> object that is generated by the <see cref="ConnectCommandBuilder"/> as needed to perform updates.</returns>
        public new ConnectCommand GetUpdateCommand()
        {
            return (ConnectCommand)base.GetUpdateCommand();
        }

        /// <summary>
        /// Gets the automatically generated <see cref="ConnectCommand"/> object required to perform updates using the option to include
        /// the source column and current value as query parameters as specified.
        /// </summary>
        /// <param name="useColumnsForParameterNames"><para>If <code>true</code>, generate parameter
        /// names matching column names where possible, if <code>false</code>, generate parameter names
        /// of the form "@p1", "@p2" etc.</para>
        /// <para>This allows correlation of proper values to parameters in
        /// {<see cref="DataAdapter.RowUpdating"/>}</para></param>
        /// <returns>A <see cref="ConnectCommand"/> object that is generated by the
        /// <see cref="ConnectCommandBuilder"/> as needed to perform updates.</returns>
        public new ConnectCommand GetUpdateCommand(bool useColumnsForParameterNames)
        {
            return (ConnectCommand)base.GetUpdateCommand(useColumnsForParameterNames);
        }

        /// <summary>
        /// Registers the <see cref="CommandBuilder"/> to handle the <see cref="DataAdapter.RowUpdating"/>
        /// event for a <see cref="DataAdapter"/>.
        /// </summary>
        /// <param name="adapter">The <see cref="DataAdapter"/> to be used for the update.</param>
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            // Note: This is to ensure that there is no double handler hookup when the same adapter
            //       is assigned to this builder again. This can happen when the adapter is assigned
            // hookup just before the actual usage (in GetXXXCommand)
            if (adapter == this.DataAdapter)
            {
                ((ConnectDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(RowUpdatingHandler);
            }
            else
            {
                ((ConnectDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(RowUpdatingHandler);
            }
        }

        private void RowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
            base.RowUpdatingHandler(e);
        }

        /// <summary>
        /// Gets an enumerated value that denotes how conflicts are to be detected and resolved.
        /// </summary>
        /// <returns>
        /// <para>One of the <see cref="ConflictOption"/> values.</para>
        /// </returns>
        public override ConflictOption ConflictOption
        {
            get
            {
                return ConflictOption.OverwriteChanges;
            }
        }


        /// <summary>
        /// Derives the parameters for SpecialColumns stored procedure
        /// </summary>
        /// <param name="command">The command.</param>
        public static void DeriveParameters(ConnectCommand command) {
            if (command == null) {
                throw ErrorFactory.Wrap(new ArgumentNullException("command"));
            }
            try {
                command.FillDeriveParameters();
            }

            catch (OutOfMemoryException) {
                if(command != null && command.Connection != null && command.Connection.State == ConnectionState.Open)
                    command.Connection.Close();
            }
            catch (StackOverflowException) {
                if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open)
                    command.Connection.Close();
            }
        }
    }
}
