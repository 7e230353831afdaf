/*
 * Connects the shared DW connector base to Oracle through the managed provider. The constructor
 * builds the connection settings and keeps an optional owner in proprietaire, which then narrows
 * the table, view and index schema queries. Other overrides supply Oracle provider objects and
 * convert OracleDecimal reads to double. They also report precision 38, scale 0 decimal parameters
 * as integers, fix the isolation level at read committed, and stream rows into a table with
 * OracleBulkCopy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Oracle.ManagedDataAccess.Types;
using Oracle.ManagedDataAccess.Client;

using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface.MyEnum;

using GalroVik.FW.Cryptage;
using GalroVik.FW.Events;

internal sealed class OracleConnector : ConnecteurDWBase
{
    /// <summary>
    /// Owner used as the first schema restriction. It is null when the settings have no owner
    /// entry.
    /// </summary>
    private readonly string proprietaire;

    internal OracleConnector( IReadOnlyDictionary< string, string > cs, string ct )
        : base( EnumConnexion.Oracle )
    {
        // Unlike the other builders there is no database or port here: DataSource names the whole
        // target. Connection and metadata pooling are both off.
        _ConnectionStringBuilder = new OracleConnectionStringBuilder
                                   {
                                       DataSource = cs[ StringTable.ct(2077018838) ], 
                                       UserID = cs[ StringTable.ct(2077018678) ], 
                                       Password = MyDES.DeCrypter( cs[ StringTable.ct(2077018628) ], ct ), 
                                       Pooling = false, 
                                       MetadataPooling = false
                                   };
        // TryGetValue leaves proprietaire null when the key is absent, so the owner is optional.
        cs.TryGetValue( StringTable.ct(2077016362), out proprietaire );
    }

    protected override DbConnection CreerDbConnection()
    {
        return new OracleConnection();
    }

    protected override DbCommand CreerDbCommand()
    {
        return new OracleCommand();
    }

    protected override DbDataAdapter CreerDbDataAdapter()
    {
        return new OracleDataAdapter();
    }

    protected override DataTable GetSchemaTable( DbConnection dbConnection )
    {
        // The owner fills the first restriction and the table slot stays null, so every table of
        // that owner is listed. With a null owner, nothing is filtered.
        return dbConnection.GetSchema( StringTable.ct(2077019312), new[] { proprietaire, null } );
    }

    protected override DataTable GetSchemaViews( DbConnection dbConnection )
    {
        // An empty owner uses the unrestricted view collection, so an empty string is never passed
        // as a filter.
        return string.IsNullOrEmpty( proprietaire ) ? dbConnection.GetSchema( StringTable.ct(2077019271) ) : dbConnection.GetSchema( StringTable.ct(2077019271), new[] { proprietaire, null } );
    }

    protected override object GetValeurGererErreur( IDataReader dataReader, int i )
    {
        if (dataReader is OracleDataReader odr)
        {
            var valeur = odr.GetProviderSpecificValue( i );

            if (valeur is OracleDecimal odec)
            {
                return odec.ToDouble();
            }
        }

        return base.GetValeurGererErreur( dataReader, i );
    }

    protected override bool IsTableSysteme( DataTable table, DataRow row )
    {
        // A table without the owner column is treated as entirely system. Otherwise a row is
        // system when its owner equals a fixed name, ignoring case.
        return table.Columns[ StringTable.ct(2077016377) ] == null || string.Equals( ( string ) row[ table.Columns[ StringTable.ct(2077016377) ] ], StringTable.ct(2077016322), StringComparison.OrdinalIgnoreCase );
    }

    protected override string GetTableName( EnumSchema enumSchema )
    {
        return enumSchema switch
               {
                   EnumSchema.SchemaTable or EnumSchema.SchemaIndexColumns => StringTable.ct(2077019297),
                   EnumSchema.SchemaView => StringTable.ct(2077019046),
                   _ => throw new ArgumentOutOfRangeException( StringTable.ct(2077016337), enumSchema, null )
               };
    }

    protected override string GetSchemaTable( DataRow dataRow, EnumSchema enumSchema )
    {
        // Tables and views read their schema name from one column and index columns from another.
        // Other kinds throw.
        return enumSchema switch
               {
                   EnumSchema.SchemaTable or EnumSchema.SchemaView => dataRow[ StringTable.ct(2077016346) ].ToString(),
                   EnumSchema.SchemaIndexColumns => dataRow[ StringTable.ct(2077016430) ].ToString(),
                   _ => throw new ArgumentOutOfRangeException( StringTable.ct(2077016440), enumSchema, null )
               };
    }

    protected override DataTable GetSchemaIndexes( DbConnection dbConnection, string collectionName, string tableName )
    {
        // When either a table name or an owner is given, the index collection is restricted by
        // owner only and the other three slots stay null. The base lookup runs only when both are
        // empty.
        return !string.IsNullOrEmpty( tableName ) || !string.IsNullOrEmpty( proprietaire ) 
                   ? dbConnection.GetSchema( collectionName, new[] { proprietaire, null, null, null } ) 
                   : base.GetSchemaIndexes( dbConnection, collectionName, tableName );
    }

    protected override DbParameter CreerDbParameter()
    {
        return new OracleParameter();
    }

    public override IsolationLevel GetIsolationLevel()
    {
        return IsolationLevel.ReadCommitted;
    }

    protected override DbCommandBuilder CreerDbCommandBuilder()
    {
        return new OracleCommandBuilder();
    }

    protected override EnumChampDatabase GetTypeDbColumn( Type typeNet, DbParameter sourceDbParameter )
    {
        var parameter = sourceDbParameter as OracleParameter;

        // Example: a decimal parameter with precision 38 and scale 0 becomes Entier. Precision 38
        // with scale 2, or a non-Oracle parameter, goes to the base mapping.
        return parameter != null 
               && parameter.DbType == DbType.Decimal 
               && parameter.Precision == 38 
               && parameter.Scale == 0 ? EnumChampDatabase.Entier : base.GetTypeDbColumn( typeNet, sourceDbParameter );
    }

    public override async Task BulkCopy( DbConnection db,
                                         IDataReader dr,
                                         string tableName,
                                         List< string > lstColonneNom,
                                         EventHandler< EventArgs< (int, bool) > > nbDonnee,
                                         CancellationToken token )
    {
        // The cast requires an OracleConnection. A timeout of 0 lifts the time limit, rows go out
        // in batches of 10000, and progress is raised every 1000 rows.
        using var obs = new OracleBulkCopy( ( OracleConnection ) db, OracleBulkCopyOptions.Default )
                        {
                            DestinationTableName = tableName,
                            BulkCopyTimeout = 0,
                            NotifyAfter = 1000,
                            BatchSize = 10000
                        };

        // Each column maps to a destination column of the same name, so names must match on both
        // sides.
        foreach (var colonne in lstColonneNom)
        {
            obs.ColumnMappings.Add( colonne, colonne );
        }

        if (nbDonnee != null)
        {
            // Each notification passes the running count, narrowed from long to int, with the flag
            // false. For example, after 3000 rows the handler receives (3000, false).
            obs.OracleRowsCopied += ( sender, e ) => nbDonnee( sender, new EventArgs< (int, bool) >( ( ( int ) e.RowsCopied, false ) ) );
        }

        // WriteToServer runs synchronously, so the returned task is already complete when the
        // method returns.
        obs.WriteToServer( dr );
    }

    public override bool VerifierException( Exception e )
    {
        return e is OracleException;
    }

    ~OracleConnector()
    {
        // ClearAllPools empties every Oracle connection pool in the process, not only pools this
        // instance used.
        OracleConnection.ClearAllPools();
    }
}
