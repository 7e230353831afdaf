/*
 * Supplies the ODBC parts that ConnecteurDWBase asks for, with behaviour that depends on the
 * _TypeConnexion given to the constructor. The constructor builds an OdbcConnectionStringBuilder
 * from a DSN and optional credentials, and the Creer* overrides return System.Data.Odbc objects.
 * For ODBCMySQL the table filters read TABLE_SCHEMA the way the MySQL connector does. For
 * ODBCSQLServer, descriptions are fetched one database at a time, and for ODBCOracle only
 * OracleException is accepted by VerifierException. Other targets fall back to the base class.
 */
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Threading;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface.MyEnum;
using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Events;
using Oracle.ManagedDataAccess.Client;

internal class OdbcDatabaseConnector : ConnecteurDWBase
{
    /// <summary>
    /// Set once in the constructor and returned by HasTrimChar; it stays false unless it is
    /// configured.
    /// </summary>
    private readonly bool _HasTrimChar;

    internal OdbcDatabaseConnector(EnumConnexion typeConnexion, IReadOnlyDictionary<string, string> informations, string designCrypt) : base(typeConnexion)
    {
        _ConnectionStringBuilder = new OdbcConnectionStringBuilder { Dsn = informations[nameof(OdbcConnectionStringBuilder.Dsn)] };
        // UserID and Password are added only when they are non-empty, so empty values are left out
        // of the connection string entirely.
        if (informations["UserID"] != string.Empty)
            _ConnectionStringBuilder.Add("UserID", informations["UserID"]);
        var pwd = MyDES.DeCrypter(informations["Password"], designCrypt);
        if (pwd != string.Empty)
            _ConnectionStringBuilder.Add("Password", pwd);
        // Only a value that bool.TryParse accepts counts: "true" or "False" sets the field, while
        // "yes" or a missing key leaves it false.
        if (informations.TryGetValue("HasTrimChar", out var hasTrimChar) && bool.TryParse(hasTrimChar, out var boolHasTrimChar))
            _HasTrimChar = boolHasTrimChar;
    }

    protected override DbConnection CreerDbConnection() => new OdbcConnection();

    protected override DbCommand CreerDbCommand() => new OdbcCommand();

    protected override DbDataAdapter CreerDbDataAdapter() => new OdbcDataAdapter();

    protected override DbParameter CreerDbParameter() => new OdbcParameter();

    protected override bool HasTrimChar() => _HasTrimChar;

    protected override DbCommandBuilder CreerDbCommandBuilder() => new OdbcCommandBuilder();

    protected override string IndexName => "INDEX_NAME";

    protected override DataTable GetSchemaIndexes(DbConnection connection, string collectionName, string database)
    {
        if (string.IsNullOrEmpty(database))
            return base.GetSchemaIndexes(connection, collectionName, database);

        // For a dotted name, only the part after the first dot becomes the third restriction, so
        // "db.dbo" restricts to "dbo".
        var databaseRestrict = database.Contains('.', StringComparison.OrdinalIgnoreCase) ? database.Split('.')[1] : database;
        return connection.GetSchema(collectionName, new[] { null, null, databaseRestrict, null });
    }

    protected override bool IsTableSysteme(DataTable schemaTable, DataRow row)
    {
        // Only ODBCMySQL connections use the MySQL system schema list; other targets use the base
        // test.
        if (_TypeConnexion.IsIn(EnumConnexion.ODBCMySQL))
            return new List<string> { "information_schema", "mysql", "performance_schema", "sys" }.Any(table => string.Equals((string)row[schemaTable.Columns["TABLE_SCHEMA"]!], table, StringComparison.OrdinalIgnoreCase));
        return base.IsTableSysteme(schemaTable, row);
    }

    protected override bool IsTableAppartientADatabase(DataTable schemaTable, DataRow row, string database)
    {
        if (_TypeConnexion.IsIn(EnumConnexion.ODBCMySQL))
        {
            var table = (string)row[schemaTable.Columns["TABLE_SCHEMA"]!];
            return string.IsNullOrEmpty(database) || string.Equals(table, database, StringComparison.OrdinalIgnoreCase);
        }
        return base.IsTableAppartientADatabase(schemaTable, row, database);
    }

    /// <summary>
    /// Not available over ODBC; every call throws NotImplementedException.
    /// </summary>
    public override Task BulkCopy(DbConnection connection, IDataReader dataReader, string table, List<string> columns, EventHandler<GalroVik.FW.Events.EventArgs<(int, bool)>>? onRowsCopied, CancellationToken cancellationToken) => throw new NotImplementedException();

    protected override RetourAvecErreur<Dictionary<Tuple<string, string>, string>> GetDescriptions(DbConnection connection, List<string> tables)
    {
        if (_TypeConnexion != EnumConnexion.ODBCSQLServer)
            return base.GetDescriptions(connection, tables);
        // Qualified "database.table" names are grouped by database. Unqualified names go into one
        // batch, which is queried with an empty database.
        var parsedTable = new Dictionary<string, List<string>>();
        var mergeRetour = new Dictionary<Tuple<string, string>, string>();
        var tablesSansDatabase = new List<string>();
        foreach (var table in tables)
        {
            if (table.Contains('.', StringComparison.OrdinalIgnoreCase) is false)
            {
                tablesSansDatabase.Add(table);
                continue;
            }
            var database = table.Split('.')[0];
            var tableName = table.Split('.')[1];
            if (parsedTable.ContainsKey(database))
                parsedTable[database].Add(tableName);
            else
                parsedTable.Add(database, new List<string> { tableName });
        }
        // For example, T1, DB1.T2, DB1.T3 and DB2.T4 lead to base calls with ([T1], ""), ([T2,
        // T3], "DB1") and ([T4], "DB2"). The first failed call is returned at once.
        if (tablesSansDatabase.Count != 0)
        {
            var retourSansDatabase = base.GetDescriptions(connection, tablesSansDatabase, string.Empty);
            if (!retourSansDatabase.IsOperationReussie) return retourSansDatabase;
            mergeRetour = new Dictionary<Tuple<string, string>, string>(retourSansDatabase.Retour!);
        }
        else
            mergeRetour = new Dictionary<Tuple<string, string>, string>();
        foreach (var kvp in parsedTable)
        {
            var retourDatabase = base.GetDescriptions(connection, kvp.Value, kvp.Key);
            if (!retourDatabase.IsOperationReussie) return retourDatabase;
            // Keys already present are kept, so on duplicate keys the unqualified batch and
            // earlier databases win.
            foreach (var kvpTablesInfo in retourDatabase.Retour!)
                if (!mergeRetour.ContainsKey(kvpTablesInfo.Key))
                    mergeRetour.Add(kvpTablesInfo.Key, kvpTablesInfo.Value);
        }

        return mergeRetour;
    }

    /// <summary>
    /// For ODBCOracle only OracleException is accepted and the base check is skipped.
    /// </summary>
    public override bool VerifierException(Exception ex) => _TypeConnexion.IsIn(EnumConnexion.ODBCOracle) ? ex is OracleException : base.VerifierException(ex);
}
