namespace EvdeFen.Sql
{
	/// <summary>CREATE [table type] TABLE [IF NOT EXISTS] table (column definitions) [ON COMMIT commit type].</summary>
	public class SqlCreateTableStatement : SqlStatement
	{
		private SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();
		private string tableType;
		private string commitType;
		private bool createIfNotExists;

		public SqlCreateTableStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public SqlCollection<SqlColumnDefinition> GetColumnDefinitions()
		{
			return columnDefinitions;
		}

		public void SetColumnDefinition(SqlCollection<SqlColumnDefinition> definitions)
		{
			columnDefinitions = definitions ?? new SqlCollection<SqlColumnDefinition>();
		}

		/// <summary>The kind of table written before TABLE (TEMP, GLOBAL TEMPORARY, ...); null or empty for a plain table.</summary>
		public string GetTableType()
		{
			return tableType;
		}

		public void SetTableType(string type)
		{
			tableType = type;
		}

		/// <summary>What a temporary table does with its rows at COMMIT (PRESERVE ROWS, DELETE ROWS); null for nothing.</summary>
		public string GetCommitType()
		{
			return commitType;
		}

		public void SetCommitType(string type)
		{
			commitType = type;
		}

		public bool GetCreateIfNotExists()
		{
			return createIfNotExists;
		}

		public void SetCreateIfNotExists(bool value)
		{
			createIfNotExists = value;
		}

		public override object Clone()
		{
			SqlCreateTableStatement s = new SqlCreateTableStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			SqlCreateTableStatement o = (SqlCreateTableStatement)obj;
			columnDefinitions = new SqlCollection<SqlColumnDefinition>();
			foreach (SqlColumnDefinition d in o.columnDefinitions)
			{
				columnDefinitions.Add((SqlColumnDefinition)d.Clone());
			}
			tableType = o.tableType;
			commitType = o.commitType;
			createIfNotExists = o.createIfNotExists;
		}
	}

	/// <summary>DROP TABLE|VIEW|LOCAL VIEW [IF EXISTS] name.</summary>
	public class SqlDropStatement : SqlStatement
	{
		private string targetType = "TABLE";
		private bool dropIfExist;

		public SqlDropStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		/// <summary>What is dropped: TABLE, VIEW or LOCAL VIEW.</summary>
		public string DropTargetType()
		{
			return targetType;
		}

		public void SetDropTargetType(string type)
		{
			targetType = type;
		}

		public bool GetDropIfExist()
		{
			return dropIfExist;
		}

		public void SetDropIfExist(bool value)
		{
			dropIfExist = value;
		}

		public override object Clone()
		{
			SqlDropStatement s = new SqlDropStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			targetType = ((SqlDropStatement)obj).targetType;
			dropIfExist = ((SqlDropStatement)obj).dropIfExist;
		}
	}

	/// <summary>CACHE [cache table] query: keeps the rows of a query in the cache database.</summary>
	public class SqlCacheStatement : SqlStatement
	{
		public SqlCacheStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public override object Clone()
		{
			SqlCacheStatement s = new SqlCacheStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}
	}

	/// <summary>REPLICATE table query: copies the rows of a query into a table of the replication database.</summary>
	public class SqlReplicateStatement : SqlStatement
	{
		public SqlReplicateStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public override object Clone()
		{
			SqlReplicateStatement s = new SqlReplicateStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}
	}

	/// <summary>MERGE INTO table USING source ON condition: updates matched rows and inserts the others.</summary>
	public class SqlMergeStatement : SqlStatement
	{
		public SqlMergeStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public override object Clone()
		{
			SqlMergeStatement s = new SqlMergeStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}
	}

	/// <summary>A VALUES table: its column names and its rows of values.</summary>
	public class SqlTableValues
	{
		private readonly SqlCollection<SqlExpression> columns;
		private readonly SqlCollection<SqlExpression> values;

		public SqlTableValues(SqlCollection<SqlExpression> columns, SqlCollection<SqlExpression> values)
		{
			this.columns = columns;
			this.values = values;
		}

		public SqlCollection<SqlExpression> GetColumns()
		{
			return columns;
		}

		public SqlCollection<SqlExpression> GetValues()
		{
			return values;
		}
	}

	/// <summary>What a result column knows of its source: the column's metadata, its name before aliasing and the
	/// extension type that the source marks it with.</summary>
	public class SqlColumnMeta
	{
		private readonly ColumnInfo info;
		public string OriginalName;
		public string ExtensionType;

		public SqlColumnMeta(ColumnInfo info)
		{
			this.info = info;
		}

		public ColumnInfo GetInfo()
		{
			return info;
		}
	}

	public partial class SqlColumn
	{
		private SqlColumnMeta metadata;

		public SqlColumnMeta GetMetadata()
		{
			return metadata;
		}

		public void SetMetadata(SqlColumnMeta meta)
		{
			metadata = meta;
		}
	}
}
