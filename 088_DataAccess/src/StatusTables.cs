using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// A row read from a status table with the layout it came from, so that its fields are read under the current column
	/// names (087's StatusRow).
	/// </summary>
	internal sealed class StatusRow
	{
		internal readonly object[] Values;
		private readonly StatusTableLayout layout;
		private readonly SqlReplicateStatement statement;

		public StatusRow(object[] values, StatusTableLayout layout, SqlReplicateStatement statement)
		{
			Values = values;
			this.layout = layout;
			this.statement = statement;
		}

		public SqlReplicateStatement GetReplicateStatement() { return statement; }

		public object GetValue(string key) { return layout.GetField(key, this); }
	}

	/// <summary>
	/// The steps that 087's StatusTableVersion shares among its layouts, under IStatusTableVersion's names. 088's
	/// StatusTableV1 is the current layout (087's StatusTableV4): SyncStatusManager lists V1, V2, V3, V4 and takes index 0
	/// as the latest, where 087 lists V4, V3, V2, V1; so 088's V2, V3, V4 are 087's V3, V2, V1.
	/// </summary>
	internal abstract class StatusTableLayout : IStatusTableVersion
	{
		protected ProviderConnection Connection;
		protected IDataAccess Dest;
		protected SqlTable Table;
		protected CacheSettings Settings;
		protected readonly ColumnInfo[] Columns;

		protected StatusTableLayout(ColumnInfo[] columns) { Columns = columns; }

		public bool Xyc() { return SyncStatusManager.LatestStatusVersion().GetType() == GetType(); }

		/// <summary>The same column names, ignoring order, type and size.</summary>
		public bool XyF(ColumnInfo[] columns)
		{
			if (columns.Length != Columns.Length) return false;
			ColumnInfoCollection names = new ColumnInfoCollection(Columns);
			foreach (ColumnInfo c in columns)
				if (!names.ContainsKey(c.GetColumnName())) return false;
			return true;
		}

		public IStatusTableVersion Ks(ProviderConnection connection, IDataAccess dataAccess, SqlTable table, CacheSettings cacheSettings)
		{
			StatusTableLayout h = (StatusTableLayout)MemberwiseClone();
			h.Connection = connection;
			h.Dest = dataAccess;
			h.Table = table;
			h.Settings = cacheSettings;
			return h;
		}

		/// <summary>Only the current layout makes tables and writes rows.</summary>
		public virtual void XyL() { }

		public void Xys() { ColumnDefinitionFactory.DropTable(Dest, Table, false); }

		public abstract StatusRow rL(SqlReplicateStatement statement, string source, string destination);

		public virtual void XyA(StatusRow row) { }

		public virtual void XyP(StatusRow row) { }

		internal abstract object GetField(string key, StatusRow row);

		protected static ColumnInfo Column(int ordinal, string name, int type, int size, int precision = -1, int scale = -1)
		{
			return new ColumnInfo(ordinal, "", "", "", "", name, null, type, size, precision, scale, false, false, false, true, true, false, false, null, null, null);
		}

		protected string SelectSql()
		{
			System.Text.StringBuilder names = new System.Text.StringBuilder();
			foreach (ColumnInfo c in Columns)
				names.Append(names.Length > 0 ? ", " : "").Append(c.GetColumnName());
			return "SELECT " + names + " FROM " + Table.GetFullName();
		}

		/// <summary>The one row the query finds, null for none; a second row is an error.</summary>
		protected StatusRow FindOne(string sql, QueryParameterCollection parameters, SqlReplicateStatement statement)
		{
			IDataStatement query = null;
			IResultSet rs = null;
			try
			{
				query = Dest.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
				rs = Dest.ExecuteQuery(query, parameters, 0);
				if (!rs.Next()) return null;
				object[] values = new object[rs.GetMetadata().Length];
				for (int i = 0; i < values.Length; i++) values[i] = rs.GetValue(i);
				if (rs.Next()) throw new System.Exception("More than one record retrieved from Server.");
				return new StatusRow(values, this, statement);
			}
			finally
			{
				if (rs != null) try { rs.Close(); } catch (System.Exception) { }
				if (query != null) try { query.Close(); } catch (System.Exception) { }
			}
		}

		protected void Run(SqlStatement statement, QueryParameterCollection parameters)
		{
			SqlBuilder b = SqlBuilder.CreateBuilder();
			b.SetBuildOptions(RebuildOptions.SQLite);
			Run(b.Build(statement), parameters);
		}

		protected void Run(string sql, QueryParameterCollection parameters)
		{
			IDataStatement query = null;
			IResultSet rs = null;
			try
			{
				query = Dest.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
				rs = Dest.ExecuteQuery(query, parameters, 0);
			}
			finally
			{
				if (rs != null) try { rs.Close(); } catch (System.Exception) { }
				if (query != null) try { query.Close(); } catch (System.Exception) { }
			}
		}

		/// <summary>The statement's text without its options, as the status table's Query column holds it.</summary>
		protected static string QueryText(SqlReplicateStatement statement)
		{
			SqlReplicateStatement copy = (SqlReplicateStatement)statement.Clone();
			copy.SetOptions(new SqlCollection<SqlCacheOption>());
			return ReplicateStatusTable.HashIfLong(ReplicateStatusTable.BuildQueryText(copy));
		}

		/// <summary>The fields that a layout without them rebuilds from the statement and the connection; the others its own.</summary>
		protected object Derived(string key, StatusRow row)
		{
			switch (key)
			{
				case "_id": return ReplicateStatusTable.HashKey(ReplicateStatusTable.GetStatementHash(row.GetReplicateStatement()), ReplicateStatusTable.BuildConnectionKey(Connection), ReplicateStatusTable.GetConfigKey(Connection));
				case "ReplicateId": return ReplicateStatusTable.GetStatementHash(row.GetReplicateStatement());
				case "Source": return ReplicateStatusTable.BuildConnectionKey(Connection);
				case "Destination": return ReplicateStatusTable.GetConfigKey(Connection);
				case "Query": return QueryText(row.GetReplicateStatement());
				default: return At(key, row);
			}
		}

		/// <summary>By the table name alone (the two oldest layouts); source and destination are not stored.</summary>
		protected StatusRow ByTableName(SqlReplicateStatement statement)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			parameters.Add(new QueryParameter("@p1", 16, statement.GetTable().GetName()));
			return FindOne(SelectSql() + " WHERE TableName = @p1", parameters, statement);
		}

		/// <summary>The value of the field at its position in this layout's columns.</summary>
		protected object At(string key, StatusRow row)
		{
			for (int i = 0; i < Columns.Length; i++)
				if (Columns[i].GetColumnName() == key) return row.Values[i];
			throw new System.Exception("Unknown status table field.");
		}
	}

	/// <summary>The current layout (087's StatusTableV4), keyed by _id or, under StatusIdentifier ReplicateId, ReplicateId.</summary>
	internal sealed class StatusTableV1 : StatusTableLayout
	{
		public StatusTableV1() : base(new ColumnInfo[] {
			Column(1, "_id", 16, 255), Column(2, "ReplicateId", 16, 255), Column(3, "Source", 16, 4000), Column(4, "Destination", 16, 4000),
			Column(5, "Query", 16, 4000), Column(6, "LastModTime", 6, 20), Column(7, "LastRunTime", 6, 20), Column(8, "Status", 16, 1),
			Column(9, "Info", 16, 4000), Column(10, "AffectedRows", 11, 11, 10, 0), Column(11, "Other", 16, 4000) }) { }

		private bool ByReplicateId() { return StringUtil.EqualsIgnoreCase(Settings.StatusIdentifier, "ReplicateId"); }

		public override void XyL()
		{
			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			foreach (ColumnInfo c in Columns) definitions.Add(ColumnDefinitionFactory.CreateColumnDefinition(c));
			SqlCreateTableStatement create = new SqlCreateTableStatement((Dialect)null);
			create.SetColumnDefinition(definitions);
			create.SetTable(Table);
			// The CREATE statement is built in the SQLite dialect, whatever the destination.
			Run(SqlBuilder.CreateBuilder("Sqlite").Build(create), null);
		}

		public override StatusRow rL(SqlReplicateStatement statement, string source, string destination)
		{
			string replicateId = ReplicateStatusTable.GetStatementHash(statement);
			QueryParameterCollection parameters = new QueryParameterCollection();
			parameters.Add(new QueryParameter("@p1", 16, ByReplicateId() ? replicateId : ReplicateStatusTable.HashKey(replicateId, source, destination)));
			return FindOne(SelectSql() + " WHERE " + (ByReplicateId() ? "ReplicateId" : "_id") + " = @p1", parameters, statement);
		}

		/// <summary>Each column's value read through the row's own layout, so a row of an older layout is converted.</summary>
		private SqlCollection<SqlColumn> Values(StatusRow row, QueryParameterCollection parameters)
		{
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			int i = 1;
			foreach (ColumnInfo c in Columns)
			{
				columns.Add(new SqlGeneralColumn(c.GetColumnName(), new SqlValueExpression("@p" + i)));
				parameters.Add(new QueryParameter("p" + i++, c.GetDataType(), row.GetValue(c.GetColumnName())));
			}
			return columns;
		}

		public override void XyA(StatusRow row)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			SqlInsertStatement insert = new SqlInsertStatement((Dialect)null);
			insert.SetTable(Table);
			insert.SetColumns(Values(row, parameters));
			Run(insert, parameters);
		}

		/// <summary>The row of the key column that rL finds by.</summary>
		public override void XyP(StatusRow row)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			SqlUpdateStatement update = new SqlUpdateStatement((Dialect)null);
			update.SetTable(Table);
			update.SetColumns(Values(row, parameters));
			ColumnInfo key = Columns[ByReplicateId() ? 1 : 0];
			int n = parameters.Size() + 1;
			update.AddCondition(new SqlCriteria(new SqlGeneralColumn(key.GetColumnName()), ComparisonType.EQUAL, new SqlValueExpression("@p" + n)));
			parameters.Add(new QueryParameter("p" + n, key.GetDataType(), row.GetValue(key.GetColumnName())));
			Run(update, parameters);
		}

		internal override object GetField(string key, StatusRow row) { return At(key, row); }
	}

	/// <summary>The third layout (087's StatusTableV3): keyed by query text, source and destination, with an Other column.</summary>
	internal sealed class StatusTableV2 : StatusTableLayout
	{
		public StatusTableV2() : base(new ColumnInfo[] {
			Column(1, "Source", 16, 4000), Column(2, "Destination", 16, 4000), Column(3, "Query", 16, 4000), Column(4, "LastModTime", 6, 20),
			Column(5, "LastRunTime", 6, 20), Column(6, "Status", 16, 1), Column(7, "Info", 16, 4000), Column(8, "AffectedRows", 11, 11, 10, 0),
			Column(9, "Other", 16, 4000) }) { }

		/// <summary>A null source or destination is matched with IS NULL; a row stored without a destination matches any.</summary>
		public override StatusRow rL(SqlReplicateStatement statement, string source, string destination)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			parameters.Add(new QueryParameter("p1", 16, QueryText(statement)));
			string sql = SelectSql() + " WHERE Query = @p1 AND ";
			if (source == null)
				sql += "Source IS NULL AND Destination IS NULL";
			else
			{
				parameters.Add(new QueryParameter("p2", 16, source));
				sql += "Source = @p2 AND ";
				if (destination == null)
					sql += "Destination IS NULL";
				else
				{
					parameters.Add(new QueryParameter("p3", 16, destination));
					sql += "(Destination = @p3 OR Destination IS NULL)";
				}
			}
			return FindOne(sql, parameters, statement);
		}

		internal override object GetField(string key, StatusRow row)
		{
			if (key == "_id" || key == "ReplicateId") return Derived(key, row);
			object value = At(key, row);
			// A row stored without a destination takes the current connection's.
			return key == "Destination" && value == null ? Derived(key, row) : value;
		}
	}

	/// <summary>The second layout (087's StatusTableV2): keyed by table name, with an AffectedRows column.</summary>
	internal sealed class StatusTableV3 : StatusTableLayout
	{
		public StatusTableV3() : base(new ColumnInfo[] { Column(1, "TableName", 16, 250), Column(2, "LastModTime", 6, 20), Column(3, "LastRunTime", 6, 20), Column(4, "Status", 16, 1), Column(5, "Info", 16, 4000), Column(6, "AffectedRows", 11, 11, 10, 0) }) { }

		public override StatusRow rL(SqlReplicateStatement statement, string source, string destination) { return ByTableName(statement); }

		internal override object GetField(string key, StatusRow row) { return key == "Other" ? null : Derived(key, row); }
	}

	/// <summary>The first layout (087's StatusTableV1): the second without AffectedRows, whose count stands in the Info text.</summary>
	internal sealed class StatusTableV4 : StatusTableLayout
	{
		private const string RecordsAffected = "Records affected: ";

		public StatusTableV4() : base(new ColumnInfo[] { Column(1, "TableName", 16, 250), Column(2, "LastModTime", 6, 20), Column(3, "LastRunTime", 6, 20), Column(4, "Status", 16, 1), Column(5, "Info", 16, 4000) }) { }

		public override StatusRow rL(SqlReplicateStatement statement, string source, string destination) { return ByTableName(statement); }

		/// <summary>AffectedRows read back out of the Info text ("... Records affected: 42" gives 42), else 0.</summary>
		internal override object GetField(string key, StatusRow row)
		{
			if (key == "Other") return null;
			if (key == "AffectedRows")
			{
				string info = (string)row.Values[4];
				int at = info == null ? -1 : info.IndexOf(RecordsAffected);
				return at < 0 ? 0 : StringUtil.ParseInt(info.Substring(at + RecordsAffected.Length), 0);
			}
			return Derived(key, row);
		}
	}
}
