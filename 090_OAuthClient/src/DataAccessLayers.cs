using System;
using System.Data;
using System.Globalization;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The OAuth layer of the chain (like 087's RetryingDataAccess2, which authenticates before each call and retries a
	/// call that failed on an expired token): every call goes to the next access after the authentication of its kind
	/// (i). The OAuth handler that gets and refreshes tokens, OAuthHandler of src/SharePoint_Online_List.cs, builds but is
	/// not this layer (DataAccessFactory's OAuthPKCE line casts the layer to it): its AuthenticateWith runs the
	/// connection's OAuth scripts, which this build's REST connection holds none of, so a connection whose AuthScheme is
	/// an OAuth one is refused at its first call; other schemes need no token. Xg drops the tokens held: none here.
	/// </summary>
	internal sealed class LoggingDataAccess : ProxyIDataAccess
	{
		private static readonly string[] oauthSchemes = { "azuread", "azureadpkce", "awsazuread", "azuremsi", "azurepassword", "oauth", "oauth2", "oauthclient", "oauthimplicit", "oauthjwt", "oauthpassword", "oauthpkce", "oauthsaml1", "oauthsaml2", "pkce", "gcpinstanceaccount", "azureserviceprincipal", "azureserviceprincipalcert", "azureadopenid", "sharepointoauth", "genericoauth", "genericoauthclient", "gcpserviceaccount", "companylevelauth" };

		public LoggingDataAccess(IDataConnection connection, IDataAccess next) : base(connection, next)
		{
		}

		/// <summary>Authenticates for a call of the kind (Schema needs none).</summary>
		public void i(AccessKind kind)
		{
			if (kind == AccessKind.Schema || this._connObj == null)
			{
				return;
			}
			string scheme = this._connObj.GetConnectionProperty("AuthScheme");
			if (!string.IsNullOrEmpty(scheme) && Array.IndexOf(oauthSchemes, scheme.ToLowerInvariant()) >= 0)
			{
				throw new MIRORELException("OAuth", "The OAuth authentication scheme '" + scheme + "' is not available: the connection holds no OAuth scripts for the OAuth handler.");
			}
		}

		/// <summary>Drops the tokens held before a new authentication: none are held here.</summary>
		public void Xg()
		{
		}

		public override CatalogInfo[] GetCatalogs() { this.i(AccessKind.Metadata); return base.GetCatalogs(); }

		public override SchemaInfo[] GetSchemas(string catalog) { this.i(AccessKind.Metadata); return base.GetSchemas(catalog); }

		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] types) { this.i(AccessKind.Metadata); return base.GetTables(catalog, schema, table, types); }

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) { this.i(AccessKind.Metadata); return base.GetColumns(catalog, schema, table); }

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) { this.i(AccessKind.Metadata); return base.GetColumns(catalog, schema, table, column); }

		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) { this.i(AccessKind.Metadata); return base.GetProcedures(catalog, schema, procedure); }

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) { this.i(AccessKind.Metadata); return base.GetProcedureParameters(catalog, schema, procedure); }

		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior) { this.i(AccessKind.Query); return base.ExecuteQuery(statement, parameters, behavior); }

		public override void TestConnection() { this.i(AccessKind.Open); base.TestConnection(); }

		public override void Connect() { this.i(AccessKind.Open); base.Connect(); }
	}

	/// <summary>
	/// The enhanced SQL layer: a SELECT runs in the engine (EvdeFen.Sql's SqlExecutor: WHERE, joins, GROUP BY with
	/// aggregates, HAVING, ORDER BY, DISTINCT, LIMIT) over the rows of each table it names, which the next access gives
	/// for a SELECT * of the table; other statements go to the next access as they are.
	/// </summary>
	internal sealed class EnhancedQueryAccess : ProxyIDataAccess
	{
		public EnhancedQueryAccess(IDataConnection connection, IDataAccess next) : base(connection, next)
		{
		}

		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
		{
			SQLQuery query = statement.GetQuery();
			SqlParser parser = query == null ? null : query.GetQuery();
			if (parser == null || parser.GetStatementType() != EvdeFen.Sql.StatementType.SELECT || query.GetCommandType() == 4 || parser.IsStoredProcedure())
			{
				return base.ExecuteQuery(statement, parameters, behavior);
			}
			SqlExecutor executor = new SqlExecutor(table => this.ReadTable(table), parameters);
			return new DataTableResultSet(executor.ExecuteQuery(parser));
		}

		/// <summary>The rows of a table as the next access gives them for a SELECT * of it.</summary>
		private DataTable ReadTable(SqlTable table)
		{
			SQLQuery all = new SQLQuery(SqlParser.Parse("SELECT * FROM [" + table.GetName() + "]"), 1);
			IDataStatement statement = this._next.CreateStatement(all);
			IResultSet rows = this._next.ExecuteQuery(statement, new QueryParameterCollection(), 0);
			DataTable read = new DataTable(table.GetName());
			try
			{
				ColumnInfo[] columns = rows.GetMetadata() ?? new ColumnInfo[0];
				foreach (ColumnInfo column in columns)
				{
					read.Columns.Add(column.GetColumnName(), System.Data.CData.REST.RESTDataReader.FieldType(column.GetDataType()));
				}
				while (rows.Next())
				{
					DataRow row = read.NewRow();
					for (int i = 0; i < columns.Length; i++)
					{
						object value = rows.GetValue(i);
						row[i] = value == null ? DBNull.Value : Convert.ChangeType(value, read.Columns[i].DataType, CultureInfo.InvariantCulture);
					}
					read.Rows.Add(row);
				}
			}
			finally
			{
				rows.Close();
			}
			return read;
		}
	}

	/// <summary>
	/// The cache layer, outermost: with a cache database (AutoCache, CacheLocation) it would serve the cached tables; no
	/// cache database is opened here (IConnection.Lb gives none), so the #Cache tables are the connection's in-memory
	/// tables (its bulk store) and every other call goes to the next access.
	/// </summary>
	internal sealed class CachingDataAccess : ProxyIDataAccess
	{
		public CachingDataAccess(IDataConnection connection, IDataAccess next) : base(connection, next)
		{
		}

		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
		{
			SQLQuery query = statement.GetQuery();
			SqlStatement sql = query == null || query.GetQuery() == null ? null : query.GetQuery().GetStatement();
			if (sql != null && sql.GetTable() != null && SqlUtilities.IsCacheTable(sql.GetTable().GetName()) && this._connObj is IConnection)
			{
				return ((IConnection)this._connObj).Uh().P().ExecuteQuery(statement, parameters, behavior);
			}
			return base.ExecuteQuery(statement, parameters, behavior);
		}
	}

	/// <summary>The rows of a table the engine computed, as the engine's result set (the columns typed by the DbType code of their .NET type).</summary>
	internal sealed class DataTableResultSet : ResultSetBase
	{
		private readonly DataTable table;
		private readonly ColumnInfo[] columns;
		private int row = -1;

		public DataTableResultSet(DataTable table)
		{
			this.table = table;
			this.columns = new ColumnInfo[table.Columns.Count];
			for (int i = 0; i < this.columns.Length; i++)
			{
				DataColumn column = table.Columns[i];
				int type = (int)ProviderUtilities.ToDbType(column.DataType);
				this.columns[i] = new ColumnInfo(i, null, null, table.TableName, column.ColumnName, type, 0, ColumnSizeBase.Rules().GetColumnSize(type, -1, false), 0, 0, false, false, false, true, true, false, false, null, null, null);
			}
		}

		public override int GetRow() { return this.row; }

		public override bool Next() { return ++this.row < this.table.Rows.Count; }

		public override bool Previous() { return --this.row >= 0; }

		public override bool Absolute(int row)
		{
			this.row = row;
			return row >= 0 && row < this.table.Rows.Count;
		}

		public override void Close() { }

		public override ColumnInfo[] GetMetadata() { return this.columns; }

		public override object GetValue(int column)
		{
			object value = this.table.Rows[this.row][column];
			return value is DBNull ? null : value;
		}

		public override object GetValue(int column, int dataType) { return this.GetValue(column); }

		public override int GetColumnCount() { return this.columns.Length; }

		public override int GetRowsAffected() { return -1; }

		public override void AddNextPageWatcher(INextPageWatcher watcher) { }
	}
}
