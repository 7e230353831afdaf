/*
 * Supplies the MySQL parts that ConnecteurDWBase asks for, using MySqlConnector. The constructor
 * turns a settings map into a MySqlConnectionStringBuilder stored in _ConnectionStringBuilder, and
 * the Creer* overrides return MySqlConnector provider objects. The schema overrides keep the
 * tables of one database, leave out the server's own schemas, and rebuild index metadata from
 * INFORMATION_SCHEMA.STATISTICS. Values read back are converted so that MySQL dates and byte
 * arrays become DateTime values and strings, and BulkCopy streams a data reader into a table.
 */
using System.Text;
using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface.MyEnum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Events;
using MySqlConnector;

internal sealed class MySqlDatabaseConnector : ConnecteurDWBase
{
    /// <summary>
    /// Schema names the server keeps for itself; IsTableSysteme compares each row's TABLE_SCHEMA
    /// against them, ignoring case.
    /// </summary>
    private readonly IReadOnlyList<string> _TablesSysteme = ["information_schema", "mysql", "performance_schema", "sys"];

    internal MySqlDatabaseConnector(IReadOnlyDictionary<string, string> informations, string designCrypt) : base(EnumConnexion.MySQL)
    {
        // Server, Database, UserID and Password are required keys, and a missing one throws
        // KeyNotFoundException. The stored password goes through MyDES.DeCrypter with designCrypt.
        // Zero dates are allowed, which is why ConvertirEnTypeCompatibleTelbeZa has to handle
        // invalid MySqlDateTime values.
        var csb = new MySqlConnectionStringBuilder { Server = informations["Server"], Database = informations["Database"], UserID = informations["UserID"], Password = MyDES.DeCrypter(informations["Password"], designCrypt), AllowZeroDateTime = true, Pooling = false, SslMode = MySqlSslMode.Disabled, AllowLoadLocalInfile = true };
        // Port is optional: an absent or empty value keeps the builder's default, and a
        // non-numeric value makes uint.Parse throw.
        if (informations.TryGetValue(nameof(MySqlConnectionStringBuilder.Port), out string? port) && string.IsNullOrEmpty(port) is false)
            csb.Port = uint.Parse(port);
        // The CharacterSet key must exist even when its value is empty, because it is read through
        // the indexer and not through TryGetValue.
        if (string.IsNullOrEmpty(informations[nameof(MySqlConnectionStringBuilder.CharacterSet)]) is false)
            csb.CharacterSet = informations[nameof(MySqlConnectionStringBuilder.CharacterSet)];
        // The SslMode text must match a MySqlSslMode member name exactly, including case, or
        // Enum.Parse throws.
        if (informations.TryGetValue(nameof(MySqlConnectionStringBuilder.SslMode), out string? sslMode))
            csb.SslMode = (MySqlSslMode)Enum.Parse(typeof(MySqlSslMode), sslMode);
        else
            csb.SslMode = MySqlSslMode.Disabled;

		// Each mode reads only the certificate keys it needs, and those keys then become required;
		// the other modes read none.
		switch (csb.SslMode)
		{
			case MySqlSslMode.VerifyCA:
				csb.SslCa = informations[nameof(MySqlConnectionStringBuilder.SslCa)];
				break;
			case MySqlSslMode.VerifyFull:
				csb.SslCa = informations[nameof(MySqlConnectionStringBuilder.SslCa)];
				csb.SslCert = informations[nameof(MySqlConnectionStringBuilder.SslCert)];
				csb.SslKey = informations[nameof(MySqlConnectionStringBuilder.SslKey)];
				break;
			case MySqlSslMode.Required:
				csb.CertificateFile = informations[nameof(MySqlConnectionStringBuilder.CertificateFile)];
				csb.CertificatePassword = informations[nameof(MySqlConnectionStringBuilder.CertificatePassword)];
				break;
		}

		_ConnectionStringBuilder = csb;
	}

	protected override DbConnection CreerDbConnection() => new MySqlConnection();

	protected override DbCommand CreerDbCommand() => new MySqlCommand();

	protected override DbDataAdapter CreerDbDataAdapter() => new MySqlDataAdapter();

	protected override object ConvertirEnTypeCompatibleTelbeZa(object donnee)
	{
		// Invalid MySqlDateTime values, such as the zero dates that AllowZeroDateTime lets
		// through, come back as null. Byte arrays are read as UTF-8 text, and anything else goes
		// to the base conversion.
		switch (donnee)
		{
			case MySqlDateTime mySqlDateTime:
				return mySqlDateTime.IsValidDateTime ? mySqlDateTime.GetDateTime() : null!;
			case byte[] bytes:
				return Encoding.UTF8.GetString(bytes);
			default:
				return base.ConvertirEnTypeCompatibleTelbeZa(donnee);
		}
	}

	protected override bool IsTableAppartientADatabase(DataTable schemaTable, DataRow row, string database)
	{
		var table = (string)row[schemaTable.Columns["TABLE_SCHEMA"]!];
		// An empty database matches every row. Otherwise TABLE_SCHEMA must equal it, ignoring
		// case, so "Sales" matches a row holding "sales".
		return string.IsNullOrEmpty(database) || string.Equals(table, database, StringComparison.OrdinalIgnoreCase);
	}

	protected override bool IsTableSysteme(DataTable schemaTable, DataRow row) => _TablesSysteme.Any(table => string.Equals((string)row[schemaTable.Columns["TABLE_SCHEMA"]!], table, StringComparison.OrdinalIgnoreCase));

	protected override DataTable GetSchemaIndexes(DbConnection connection, string collectionName, string database)
	{
		// Without a database the base implementation is used, because the query below needs one to
		// bind @database.
		if (string.IsNullOrEmpty(database))
			return base.GetSchemaIndexes(connection, collectionName, database);

		var dtIndexes = new DataTable();
		var command = connection.CreateCommand();
		command.CommandText = "SELECT DISTINCT INDEX_NAME, TABLE_NAME, INDEX_TYPE, NON_UNIQUE, COLUMN_NAME, SEQ_IN_INDEX FROM INFORMATION_SCHEMA.STATISTICS WHERE TABLE_SCHEMA = @database ORDER BY TABLE_NAME, INDEX_NAME, SEQ_IN_INDEX;";
		var parameter = command.CreateParameter();
		parameter.ParameterName = "@database";
		parameter.Value = database;
		command.Parameters.Add(parameter);
		using var reader = command.ExecuteReader();
		dtIndexes.TableName = "Indexes";
		// The result follows the shape of an Indexes collection: catalog and schema are left null,
		// and SEQ_IN_INDEX is renamed INDEX_ORDINAL_POSITION.
		dtIndexes.Columns.Add("INDEX_CATALOG", typeof(string));
		dtIndexes.Columns.Add("INDEX_SCHEMA", typeof(string));
		dtIndexes.Columns.Add("INDEX_NAME", typeof(string));
		dtIndexes.Columns.Add("TABLE_NAME", typeof(string));
		dtIndexes.Columns.Add("INDEX_TYPE", typeof(string));
		dtIndexes.Columns.Add("INDEX_ORDINAL_POSITION", typeof(int));
		dtIndexes.Columns.Add("COLUMN_NAME", typeof(string));
		// Each indexed column gets one row. A composite index on (a, b) gives two rows with the
		// same INDEX_NAME and positions 1 and 2, in the query's order.
		while (reader.Read())
		{
			var row = dtIndexes.NewRow();
			row["INDEX_CATALOG"] = null;
			row["INDEX_SCHEMA"] = null;
			row["INDEX_NAME"] = reader.GetValue(reader.GetOrdinal("INDEX_NAME"));
			row["TABLE_NAME"] = reader.GetValue(reader.GetOrdinal("TABLE_NAME"));
			row["INDEX_TYPE"] = reader.GetValue(reader.GetOrdinal("INDEX_TYPE"));
			row["INDEX_ORDINAL_POSITION"] = reader.GetValue(reader.GetOrdinal("SEQ_IN_INDEX"));
			row["COLUMN_NAME"] = reader.GetValue(reader.GetOrdinal("COLUMN_NAME"));
			dtIndexes.Rows.Add(row);
		}
		return dtIndexes;
	}

	/// <summary>
	/// The fourth restriction is the table type, so only base tables are listed and views are left
	/// out.
	/// </summary>
	protected override DataTable GetSchemaTable(DbConnection connection) => connection.GetSchema("Tables", new[] { null, null, null, "BASE TABLE" });

	protected override DbParameter CreerDbParameter() => new MySqlParameter();

	protected override DbCommandBuilder CreerDbCommandBuilder() => new MySqlCommandBuilder();

	protected override bool IsTypeDateTime(Type type) => base.IsTypeDateTime(type) || type == typeof(MySqlDateTime);

	public override async Task BulkCopy(DbConnection connection, IDataReader dataReader, string table, List<string> columns, EventHandler<GalroVik.FW.Events.EventArgs<(int, bool)>>? onRowsCopied, CancellationToken cancellationToken)
	{
		void ROAction(object? sender, MySqlRowsCopiedEventArgs e) => onRowsCopied?.Invoke(sender, new GalroVik.FW.Events.EventArgs<(int, bool)>(((int)e.RowsCopied, e.Abort)));

		// NotifyAfter makes ROAction fire every 1,000 rows, passing on the copied count cast to
		// int and the Abort flag.
		var bulkCopy = new MySqlBulkCopy((MySqlConnection)connection)
		{
			DestinationTableName = table,
			BulkCopyTimeout = 0,
			NotifyAfter = 1_000
		};
		// Source field i goes to destination column columns[i], so the list must follow the
		// reader's field order.
		for (var i = 0; i < columns.Count; i++)
			bulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(i, columns[i]));
		if (onRowsCopied is not null)
			bulkCopy.MySqlRowsCopied += ROAction;
		await bulkCopy.WriteToServerAsync(dataReader, cancellationToken);
	}

	/// <summary>
	/// Returns true for a NullReferenceException as well as for whatever the base accepts.
	/// </summary>
	public override bool VerifierException(Exception ex) => ex is NullReferenceException || base.VerifierException(ex);
}
