/*
 * Adapts the shared DW connector base to Firebird. The constructor turns the settings dictionary
 * into an FbConnectionStringBuilder. The factory overrides return Firebird provider objects, and
 * the schema overrides supply the system-table test, schema collection names and the index lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface.MyEnum;

using GalroVik.FW.Cryptage;

using FirebirdSql.Data.FirebirdClient;

internal sealed partial class FirebirdConnector : ConnecteurDWBase
{
	internal FirebirdConnector( IReadOnlyDictionary< string, string > cs, string ct )
        : base(EnumConnexion.Firebird)
    {
        // Every key read through the indexer must be present. The stored password goes to
        // MyDES.DeCrypter together with ct. Dialect must parse as an int. Pooling is off, and
        // Charset starts at a fixed default that the charset check below may replace.
        _ConnectionStringBuilder = new FbConnectionStringBuilder
                                    {
                                        DataSource = cs[ StringTable.ct(2077018838) ], 
                                        Database = cs[ StringTable.ct(2077018657) ], 
                                        UserID = cs[ StringTable.ct(2077018678) ], 
                                        Password = MyDES.DeCrypter( cs[ StringTable.ct(2077018628) ], ct ), 
                                        Dialect = int.Parse( cs[ StringTable.ct(2077018645) ] ), 
                                        Role = cs[ StringTable.ct(2077018651) ],
                                        Pooling = false,
                                        Charset = StringTable.ct(2077018732)
                                    };

        // The port is optional. A missing or empty entry keeps the builder's default port; any
        // other value must parse as an int.
        if (cs.TryGetValue( StringTable.ct(2077018737), out string port ) && !string.IsNullOrEmpty( port ))
        {
            ( ( FbConnectionStringBuilder ) _ConnectionStringBuilder ).Port = int.Parse( port );
        }

        // A non-empty charset entry replaces the default set above. An empty entry keeps the
        // default.
        if (!string.IsNullOrEmpty( cs[ StringTable.ct(2077018746) ] ))
        {
            ( ( FbConnectionStringBuilder ) _ConnectionStringBuilder ).Charset = cs[ StringTable.ct(2077018746) ];
        }
	}

	protected override DbConnection CreerDbConnection()
	{
        return new FbConnection();
	}

    protected override DbCommand CreerDbCommand()
    {
        return new FbCommand();
    }

    protected override DbDataAdapter CreerDbDataAdapter()
    {
        return new FbDataAdapter();
    }

    protected override DbParameter CreerDbParameter()
    {
        return new FbParameter();
    }

    protected override bool IsTableSysteme( DataTable table, DataRow row )
    {
        // A row counts as a system table only when its flag column, unboxed as a short, equals 1.
        return ( short ) row[ table.Columns[ StringTable.ct(2077018696) ] ] == 1;
    }

    protected override string GetTableName( EnumSchema enumSchema )
    {
        // Tables and index columns share one collection name and views have their own. Any other
        // schema kind throws ArgumentOutOfRangeException.
        return enumSchema switch
               {
                   EnumSchema.SchemaTable or EnumSchema.SchemaIndexColumns => StringTable.ct(2077019297),
                   EnumSchema.SchemaView => StringTable.ct(2077019046),
                   _ => throw new ArgumentOutOfRangeException( StringTable.ct(2077019062), enumSchema, null )
               };
    }

    protected override DbCommandBuilder CreerDbCommandBuilder()
    {
        return new FbCommandBuilder();
    }

    protected override DataTable GetSchemaIndexes( DbConnection dbConnection, string collectionName, string tableName )
    {
        // With no table name the base lookup runs. Otherwise the table name fills the third of
        // five restriction slots, and the null slots do not filter.
        return string.IsNullOrEmpty( tableName ) ? base.GetSchemaIndexes( dbConnection, collectionName, tableName ) : dbConnection.GetSchema( collectionName, new[] { null, null, tableName, null, null } );
    }

    protected override bool IsCreateTableEnSerie()
    {
        return true;
    }
}
