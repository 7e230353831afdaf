/*
 * Supplies the SQL Server parts that ConnecteurDWBase asks for, using Microsoft.Data.SqlClient.
 * The constructor fills a SqlConnectionStringBuilder from a settings map, the Creer* overrides
 * return SqlClient objects, and BulkCopy streams a data reader into a table with SqlBulkCopy.
 */
using Microsoft.Data.SqlClient;
using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface.MyEnum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Events;

internal sealed partial class SqlServerConnector : ConnecteurDWBase
{
    internal SqlServerConnector(IReadOnlyDictionary<string, string> informations, string designCrypt) : base(EnumConnexion.SQLServer)
    {
        var dataSource = informations[nameof(SqlConnectionStringBuilder.DataSource)];
        // A non-empty Port is appended to DataSource after SEPARATEUR_MDF; an absent or empty one
        // leaves DataSource as given.
        if (informations.TryGetValue("Port", out string? port) && string.IsNullOrEmpty(port) is false)
            dataSource += SEPARATEUR_MDF + port;
        // Every key read here must exist, and IntegratedSecurity and ColumnEncryptionSetting must
        // hold text that bool.Parse accepts. Pooling is off and Encrypt is Optional.
        _ConnectionStringBuilder = new SqlConnectionStringBuilder{ DataSource = dataSource, InitialCatalog = informations[nameof(SqlConnectionStringBuilder.InitialCatalog)], IntegratedSecurity = bool.Parse(informations[nameof(SqlConnectionStringBuilder.IntegratedSecurity)]), UserID = informations[nameof(SqlConnectionStringBuilder.UserID)], Password = MyDES.DeCrypter(informations[nameof(SqlConnectionStringBuilder.Password)], designCrypt), Pooling = false, ColumnEncryptionSetting = bool.Parse(informations[nameof(SqlConnectionStringBuilder.ColumnEncryptionSetting)]) ? SqlConnectionColumnEncryptionSetting.Enabled : SqlConnectionColumnEncryptionSetting.Disabled, Encrypt = SqlConnectionEncryptOption.Optional };
    }

    /// <summary>
    /// The schema name always comes from TABLE_SCHEMA, whatever enumSchema is.
    /// </summary>
    protected override string GetSchemaTable(DataRow row, EnumSchema enumSchema) => row["TABLE_SCHEMA"].ToString()!;

    protected override DbConnection CreerDbConnection() => new SqlConnection();

    protected override DbCommand CreerDbCommand() => new SqlCommand();

    protected override DbDataAdapter CreerDbDataAdapter() => new SqlDataAdapter();

    protected override DbParameter CreerDbParameter() => new SqlParameter();

    protected override DbCommandBuilder CreerDbCommandBuilder() => new SqlCommandBuilder();

	public override async Task BulkCopy(DbConnection connection, IDataReader dataReader, string table, List<string> columns, EventHandler<GalroVik.FW.Events.EventArgs<(int, bool)>>? onRowsCopied, CancellationToken cancellationToken)
	{
		void ROAction(object? sender, SqlRowsCopiedEventArgs e) => onRowsCopied?.Invoke(sender, new GalroVik.FW.Events.EventArgs<(int, bool)>(((int)e.RowsCopied, e.Abort)));

		// TableLock locks the destination table for the copy, and null means no outside
		// transaction is used. The using statement disposes the SqlBulkCopy once the write ends.
		using var bulkCopy = new SqlBulkCopy((SqlConnection)connection, SqlBulkCopyOptions.TableLock, null)
		{
			DestinationTableName = table,
			BulkCopyTimeout = 0,
			NotifyAfter = 1_000,
		};
		// Columns are mapped by name to the same name, so each listed column needs a source and a
		// destination column of that name, in any order.
		foreach (var column in columns)
			bulkCopy.ColumnMappings.Add(column, column);
		// Progress is reported to onRowsCopied every 1,000 rows, and only when a handler is given.
		if (onRowsCopied is not null)
			bulkCopy.SqlRowsCopied += ROAction;
		await bulkCopy.WriteToServerAsync(dataReader, cancellationToken);
	}
}
