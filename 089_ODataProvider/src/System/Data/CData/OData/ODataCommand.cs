// The OData driver's command (ODataConnection.CreateCommand makes it
// with the text and the connection; 043's ODataConnector and the data adapter run it) over the
// connection's statements (AdoConnection.CreateCommandContext); the other drivers hold the same
// class.
using System.ComponentModel;
using System.Data.Common;
using EvdeFen.Sql;
using ODataProvider;

namespace System.Data.CData.OData {
    public sealed class ODataCommand : DbCommand, ICloneable {
        private string commandText;
        private int commandTimeout = 30;
        private CommandType commandType = CommandType.Text;
        private ODataConnection connection;
        private ODataTransaction transaction;
        private readonly ODataParameterCollection parameters = new ODataParameterCollection();
        private StatementBase statement;
        private UpdateRowSource updatedRowSource = UpdateRowSource.None;

        public ODataCommand() : this("", null) {
        }

        public ODataCommand(string commandText) : this(commandText, null) {
        }

        public ODataCommand(string commandText, ODataConnection connection) {
            this.commandText = commandText;
            this.connection = connection;
        }

        public ODataCommand(string commandText, ODataConnection connection, ODataTransaction transaction) : this(commandText, connection) {
            this.transaction = transaction;
        }

        public override string CommandText {
            get { return commandText; }
            set { commandText = value; statement = null; }
        }

        public override int CommandTimeout {
            get { return commandTimeout; }
            set {
                if (value < 0) throw new ArgumentException("The command timeout cannot be negative.");
                commandTimeout = value;
            }
        }

        /// <summary>The driver runs SQL text; a stored procedure is called through its EXEC statement.</summary>
        public override CommandType CommandType {
            get { return commandType; }
            set {
                if (value != CommandType.Text) throw new NotSupportedException("Only text commands are supported.");
                commandType = value;
            }
        }

        public new ODataConnection Connection {
            get { return connection; }
            set { connection = value; statement = null; }
        }

        protected override DbConnection DbConnection {
            get { return connection; }
            set { Connection = (ODataConnection)value; }
        }

        public new ODataParameterCollection Parameters {
            get { return parameters; }
        }

        protected override DbParameterCollection DbParameterCollection {
            get { return parameters; }
        }

        public new ODataTransaction Transaction {
            get { return transaction; }
            set { transaction = value; }
        }

        protected override DbTransaction DbTransaction {
            get { return transaction; }
            set { transaction = (ODataTransaction)value; }
        }

        [Browsable(false)]
        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource {
            get { return updatedRowSource; }
            set { updatedRowSource = value; }
        }

        public new ODataParameter CreateParameter() {
            return new ODataParameter();
        }

        protected override DbParameter CreateDbParameter() {
            return CreateParameter();
        }

        /// <summary>Stops the running statement.</summary>
        public override void Cancel() {
            StatementBase running = statement;
            if (running != null)
                running.CancelQuery2();
        }

        /// <summary>Parses the text once; the later executions reuse the statement.</summary>
        public override void Prepare() {
            GetStatement();
        }

        public new ODataDataReader ExecuteReader() {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new ODataDataReader ExecuteReader(CommandBehavior behavior) {
            return new ODataDataReader(Execute());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
            return ExecuteReader(behavior);
        }

        /// <summary>The number of rows that the statement changed.</summary>
        public override int ExecuteNonQuery() {
            IResultSet resultSet = Execute();
            try {
                return resultSet.GetRowsAffected();
            }
            finally {
                resultSet.Close();
            }
        }

        /// <summary>The first column of the first row, or null when there is none.</summary>
        public override object ExecuteScalar() {
            using (ODataDataReader reader = ExecuteReader()) {
                if (reader.Read() && reader.FieldCount > 0)
                    return reader.GetValue(0);
                return null;
            }
        }

        public object Clone() {
            ODataCommand copy = new ODataCommand(commandText, connection, transaction);
            copy.commandTimeout = commandTimeout;
            copy.updatedRowSource = updatedRowSource;
            foreach (ODataParameter parameter in parameters)
                copy.parameters.Add((ODataParameter)parameter.Clone());
            return copy;
        }

        private IResultSet Execute() {
            StatementBase current = GetStatement();
            current.SetTimeout(commandTimeout);
            try {
                // Bit 4 of the statement's flags asks for the licence check before it runs (as the twins' commands).
                if ((current.GetFetchCount() & 4) > 0)
                    connection.ValidateLicense();
                return current.ExecuteQuery2(GetQueryParameters());
            }
            catch (Exception e) {
                throw ExceptionMapper.l(e);
            }
        }

        private StatementBase GetStatement() {
            if (connection == null)
                throw new InvalidOperationException("The command has no connection.");
            if (connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The connection must be open to execute a command.");
            if (string.IsNullOrEmpty(commandText))
                throw new InvalidOperationException("The command text is empty.");
            if (statement == null) {
                try {
                    statement = connection.CreateCommandContext((int)commandType, commandText);
                }
                catch (Exception e) {
                    throw ExceptionMapper.l(e);
                }
            }
            return statement;
        }

        /// <summary>The command's parameters as the engine takes them: by name (without the @), with their values.</summary>
        private QueryParameterCollection GetQueryParameters() {
            QueryParameterCollection result = new QueryParameterCollection();
            foreach (ODataParameter parameter in parameters) {
                string name = parameter.ParameterName;
                if (name != null && name.StartsWith("@"))
                    name = name.Substring(1);
                object value = parameter.Value is DBNull ? null : parameter.Value;
                result.Add(new QueryParameter(name, value));
            }
            return result;
        }
    }
}
