/*
 * Connects the shared DW connector base to PostgreSQL through Npgsql. The constructor sets an
 * AppContext switch, then builds the connection settings with an optional search path and port.
 * The overrides supply Npgsql provider objects, flag two named tables as system tables, and skip
 * parameters whose Npgsql type is Unknown. An InvalidCastException raised while reading a value is
 * logged and replaced with a translated error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface.MyEnum;

using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;

using MyTranslation.FW;

using Npgsql;

using NpgsqlTypes;

internal sealed partial class PostgresConnector : ConnecteurDWBase
{
	internal PostgresConnector( IReadOnlyDictionary< string, string > cs, string ct )
        : base( EnumConnexion.PostgreSQL )
	{
        // AppContext switches are process-wide. This one is set before the builder, and it affects
        // every Npgsql use in the process, not just this connector.
        AppContext.SetSwitch( StringTable.ct(2077016397), true );

        // Host, not DataSource, names the server. Pooling is off.
        _ConnectionStringBuilder = new NpgsqlConnectionStringBuilder
                                   {
                                       Host = cs[ StringTable.ct(2077019100) ], 
                                       Database = cs[ StringTable.ct(2077018657) ], 
                                       Username = cs[ StringTable.ct(2077018678) ], 
                                       Password = MyDES.DeCrypter( cs[ StringTable.ct(2077018628) ], ct ), 
                                       Pooling = false
                                   };

        // A non-empty schema entry becomes SearchPath, so unqualified names resolve in that schema
        // first. A missing or empty entry keeps the server default.
        if (cs.TryGetValue( StringTable.ct(2077016758), out string schema ) && !string.IsNullOrEmpty( schema ))
        {
            ( ( NpgsqlConnectionStringBuilder ) _ConnectionStringBuilder ).SearchPath = schema;
        }

        // The port follows the same rule: an absent or empty entry keeps the builder default, and
        // any other value must parse as an int.
        if (cs.TryGetValue( StringTable.ct(2077018737), out string port ) && !string.IsNullOrEmpty( port ))
        {
            ( ( NpgsqlConnectionStringBuilder ) _ConnectionStringBuilder ).Port = int.Parse( port );
        }
    }

	protected override DbConnection CreerDbConnection()
	{
        return new NpgsqlConnection();
	}

    protected override DbCommand CreerDbCommand()
    {
        return new NpgsqlCommand();
    }

    protected override DbDataAdapter CreerDbDataAdapter()
    {
        return new NpgsqlDataAdapter();
    }

    protected override bool IsTableSysteme( DataTable table, DataRow row )
    {
        // The name column is cast straight to string. A table is a system table when its name
        // equals either of two fixed names, ignoring case.
        string tableName = ( string ) row[ table.Columns[ StringTable.ct(2077016717) ] ];

        return string.Equals( tableName,
                              StringTable.ct(2077019028),
                              StringComparison.OrdinalIgnoreCase ) || string.Equals( tableName,
                                                                                     StringTable.ct(2077016734),
                                                                                     StringComparison.OrdinalIgnoreCase );
    }

    protected override DbParameter CreerDbParameter()
    {
        return new NpgsqlParameter();
    }

    protected override DbCommandBuilder CreerDbCommandBuilder()
    {
        return new NpgsqlCommandBuilder();
    }

    protected override bool IsRecupererTypeParameter( DbParameter sourceDbParameter )
    {
        var parameter = ( NpgsqlParameter ) sourceDbParameter;

        // A parameter's type is taken only when the base agrees and the Npgsql type is known.
        // Parameters typed Unknown are left out.
        return base.IsRecupererTypeParameter( sourceDbParameter ) && parameter != null && parameter.NpgsqlDbType != NpgsqlDbType.Unknown;
    }

    protected override object GetValeurGererErreur( IDataReader dataReader, int i )
    {
        object valeur = null;

        try
        {
            // Only InvalidCastException is intercepted; any other exception from the base passes
            // through unchanged.
            valeur = base.GetValeurGererErreur( dataReader, i );
        }
        catch (InvalidCastException e)
        {
            // The original exception is logged first, because the replacement carries only the
            // translated message and no inner exception.
            Journal.EcrireException( e );
            throw new Exception( Traduction.rs_TypePostgresPasPrisEnChargeParBE );
        }

        return valeur;
    }
}
