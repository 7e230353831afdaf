using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using FirebirdSql.Data.FirebirdClient;

using GalroVik.FW.Events;

using Npgsql;

/// <summary>
/// The bulk copy of PostgreSQL (abstract in ConnecteurDWBase, not in the snapshot for this connector): a binary COPY of
/// the reader's columns, in order, into the given columns; the handler hears every 1,000 rows and at the end, like the
/// other connectors' NotifyAfter.
/// </summary>
internal sealed partial class PostgresConnector
{
    public override async Task BulkCopy(DbConnection connection, IDataReader dataReader, string table, List<string> columns, EventHandler<EventArgs<(int, bool)>> onRowsCopied, CancellationToken cancellationToken)
    {
        string copie = $"COPY {table} ({string.Join(", ", columns)}) FROM STDIN (FORMAT BINARY)";
        int lignes = 0;
        await using (NpgsqlBinaryImporter importer = await ((NpgsqlConnection)connection).BeginBinaryImportAsync(copie, cancellationToken))
        {
            while (dataReader.Read())
            {
                await importer.StartRowAsync(cancellationToken);
                for (int i = 0; i < columns.Count; i++)
                {
                    object valeur = dataReader.GetValue(i);
                    if (valeur is null || valeur is DBNull)
                        await importer.WriteNullAsync(cancellationToken);
                    else
                        await importer.WriteAsync(valeur, cancellationToken);
                }

                if (++lignes % 1_000 == 0)
                    onRowsCopied?.Invoke(this, new EventArgs<(int, bool)>((lignes, false)));
            }

            await importer.CompleteAsync(cancellationToken);
        }

        onRowsCopied?.Invoke(this, new EventArgs<(int, bool)>((lignes, true)));
    }
}

/// <summary>
/// The bulk copy of Firebird (abstract in ConnecteurDWBase, not in the snapshot for this connector): Firebird has no bulk
/// loader, so each row of the reader is inserted with parameters in one transaction; the handler hears every 1,000 rows
/// and at the end.
/// </summary>
internal sealed partial class FirebirdConnector
{
    public override async Task BulkCopy(DbConnection connection, IDataReader dataReader, string table, List<string> columns, EventHandler<EventArgs<(int, bool)>> onRowsCopied, CancellationToken cancellationToken)
    {
        int lignes = 0;
        await using FbTransaction transaction = await ((FbConnection)connection).BeginTransactionAsync(cancellationToken);
        await using var insertion = new FbCommand($"INSERT INTO {table} ({string.Join(", ", columns)}) VALUES ({string.Join(", ", columns.Select((_, i) => "@p" + i))})", (FbConnection)connection, transaction);
        for (int i = 0; i < columns.Count; i++)
            insertion.Parameters.Add(new FbParameter("@p" + i, null));

        while (dataReader.Read())
        {
            for (int i = 0; i < columns.Count; i++)
                insertion.Parameters[i].Value = dataReader.GetValue(i) ?? DBNull.Value;
            await insertion.ExecuteNonQueryAsync(cancellationToken);

            if (++lignes % 1_000 == 0)
                onRowsCopied?.Invoke(this, new EventArgs<(int, bool)>((lignes, false)));
        }

        await transaction.CommitAsync(cancellationToken);
        onRowsCopied?.Invoke(this, new EventArgs<(int, bool)>((lignes, true)));
    }
}

/// <summary>
/// The warehouse side of SQLite (ConnecteurDWBase's abstract members, which the snapshot's SQLite connector does not
/// hold, as an ETL writes into a SQLite warehouse): its parameters; SQLite has no bulk loader, so its connection does not
/// copy in bulk (ConnexionBaseDeDonnee.IsSupporteBulkCopy) and the writers insert row by row, as for ODBC.
/// </summary>
internal sealed partial class SqliteConnector
{
    protected override DbParameter CreerDbParameter() => new Microsoft.Data.Sqlite.SqliteParameter();

    public override Task BulkCopy(DbConnection connection, IDataReader dataReader, string table, List<string> columns, EventHandler<EventArgs<(int, bool)>> onRowsCopied, CancellationToken cancellationToken) => throw new NotSupportedException();
}
