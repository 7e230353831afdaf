namespace EvdeFen.Sql
{
	/// <summary>CREATE [table type] TABLE [IF NOT EXISTS] table (column definitions) [ON COMMIT commit type].</summary>
	public partial class SqlCreateTableStatement : SqlStatement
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
	public partial class SqlDropStatement : SqlStatement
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

	/// <summary>CACHE [cache table] query: keeps the rows of a query (the cache statement) in the cache database, with its
	/// flags (schema only, keep the schema, drop the existing table, truncate it, skip deleted rows); or a cache transaction
	/// (open, commit, rollback, by its id); or the renaming of a cached table.</summary>
	public class SqlCacheStatement : SqlStatement
	{
		public const int NoTransaction = 0;
		public const int OpenTransaction = 1;
		public const int CommitTransaction = 2;
		public const int RollbackTransaction = 3;

		private SqlStatement cacheStatement;
		private int transaction = NoTransaction;
		private string transactionId;
		private string newTableName;
		private bool schemaOnly;
		private bool keepSchema;
		private bool dropExisting;
		private bool truncate;
		private bool skipDeleted;

		public SqlCacheStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		private SqlCollection<SqlCacheOption> options = new SqlCollection<SqlCacheOption>();

		/// <summary>The WITH options of the statement (name = value), as the cache and replication read them.</summary>
		public SqlCollection<SqlCacheOption> GetOptions() { return options; }
		public void SetOptions(SqlCollection<SqlCacheOption> o) { options = o ?? new SqlCollection<SqlCacheOption>(); }

		public SqlStatement GetCacheStatement() { return cacheStatement; }
		public void SetCacheStatement(SqlStatement statement) { cacheStatement = statement; }

		public void SetTransaction(int kind, string id) { transaction = kind; transactionId = id; }
		public string GetTransactionId() { return transactionId; }
		public bool IsTransactionStatement() { return transaction != NoTransaction; }
		public bool IsOpenTransaction() { return transaction == OpenTransaction; }
		public bool IsCommitTransaction() { return transaction == CommitTransaction; }
		public bool IsRollbackTransaction() { return transaction == RollbackTransaction; }

		public void SetNewTableName(string name) { newTableName = name; }
		public string GetNewTableName() { return newTableName; }
		public bool IsRenameStatement() { return newTableName != null; }

		public void SetFlags(bool schemaOnly, bool keepSchema, bool dropExisting, bool truncate, bool skipDeleted)
		{
			this.schemaOnly = schemaOnly;
			this.keepSchema = keepSchema;
			this.dropExisting = dropExisting;
			this.truncate = truncate;
			this.skipDeleted = skipDeleted;
		}

		public bool IsSchemaOnly() { return schemaOnly; }
		public bool IsKeepSchema() { return keepSchema; }
		public bool IsDropExisting() { return dropExisting; }
		public bool IsTruncate() { return truncate; }
		public bool IsSkipDeleted() { return skipDeleted; }

		public override object Clone()
		{
			SqlCacheStatement s = new SqlCacheStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			SqlCacheStatement o = (SqlCacheStatement)obj;
			cacheStatement = o.cacheStatement == null ? null : (SqlStatement)o.cacheStatement.Clone();
			transaction = o.transaction;
			transactionId = o.transactionId;
			newTableName = o.newTableName;
			schemaOnly = o.schemaOnly;
			keepSchema = o.keepSchema;
			dropExisting = o.dropExisting;
			truncate = o.truncate;
			skipDeleted = o.skipDeleted;
		}
	}

	/// <summary>REPLICATE [table] query, or REPLICATE ALL with the tables included and excluded and the columns left out:
	/// copies rows into tables of the replication database; its cache statement and column definitions describe the copy.</summary>
	public class SqlReplicateStatement : SqlStatement
	{
		private SqlStatement cacheStatement;
		private bool replicateAll;
		private SqlCollection<SqlTable> includedTables = new SqlCollection<SqlTable>();
		private SqlCollection<SqlTable> excludedTables = new SqlCollection<SqlTable>();
		private SqlCollection<SqlColumn> excludedColumns = new SqlCollection<SqlColumn>();
		private SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

		public SqlReplicateStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		private SqlCollection<SqlCacheOption> options = new SqlCollection<SqlCacheOption>();

		/// <summary>The WITH options of the statement (name = value), as the cache and replication read them.</summary>
		public SqlCollection<SqlCacheOption> GetOptions() { return options; }
		public void SetOptions(SqlCollection<SqlCacheOption> o) { options = o ?? new SqlCollection<SqlCacheOption>(); }

		public SqlStatement GetCacheStatement() { return cacheStatement; }
		public void SetCacheStatement(SqlStatement statement) { cacheStatement = statement; }

		public bool IsReplicateAllQuery() { return replicateAll; }
		public void SetReplicateAllQuery(bool value) { replicateAll = value; }

		public SqlCollection<SqlTable> GetIncludedTables() { return includedTables; }
		public SqlCollection<SqlTable> GetExcludedTables() { return excludedTables; }
		public SqlCollection<SqlColumn> GetExcludedColumns() { return excludedColumns; }

		public SqlCollection<SqlColumnDefinition> GetColumnDefinitions() { return columnDefinitions; }
		public void SetColumnDefinitions(SqlCollection<SqlColumnDefinition> definitions) { columnDefinitions = definitions ?? new SqlCollection<SqlColumnDefinition>(); }

		public override object Clone()
		{
			SqlReplicateStatement s = new SqlReplicateStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			SqlReplicateStatement o = (SqlReplicateStatement)obj;
			cacheStatement = o.cacheStatement == null ? null : (SqlStatement)o.cacheStatement.Clone();
			replicateAll = o.replicateAll;
			includedTables = new SqlCollection<SqlTable>();
			includedTables.AddRange(o.includedTables);
			excludedTables = new SqlCollection<SqlTable>();
			excludedTables.AddRange(o.excludedTables);
			excludedColumns = new SqlCollection<SqlColumn>();
			excludedColumns.AddRange(o.excludedColumns);
			columnDefinitions = new SqlCollection<SqlColumnDefinition>();
			columnDefinitions.AddRange(o.columnDefinitions);
		}
	}

	/// <summary>MERGE INTO table USING source ON condition: updates matched rows and inserts the others.</summary>
	public partial class SqlMergeStatement : SqlStatement
	{
		private SqlTable sourceTable;

		public SqlMergeStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		/// <summary>The table or query after USING (null while none is given: the parser reads no MERGE).</summary>
		public SqlTable GetSourceTable() { return sourceTable; }

		public void SetSourceTable(SqlTable table) { sourceTable = table; }

		public override object Clone()
		{
			SqlMergeStatement s = new SqlMergeStatement(dialectProcessor);
			s.Copy(this);
			s.sourceTable = sourceTable;
			CopyMergeParts(s);
			return s;
		}

		/// <summary>The merge's other parts copied into its clone (its actions, where connect/SqlMergeStatement.cs holds them).</summary>
		partial void CopyMergeParts(SqlMergeStatement clone);
	}

	/// <summary>A VALUES table: its column names and its rows of values.</summary>
	public partial class SqlTableValues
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
	public partial class SqlColumnMeta
	{
		private ColumnInfo info;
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
