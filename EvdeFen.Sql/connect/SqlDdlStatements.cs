namespace EvdeFen.Sql
{
	/// <summary>CREATE TABLE table (column definitions).</summary>
	public class SqlCreateTableStatement : SqlStatement
	{
		public SqlCreateTableStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public override object Clone()
		{
			SqlCreateTableStatement s = new SqlCreateTableStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}
	}

	/// <summary>DROP TABLE table.</summary>
	public class SqlDropStatement : SqlStatement
	{
		public SqlDropStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public override object Clone()
		{
			SqlDropStatement s = new SqlDropStatement(dialectProcessor);
			s.Copy(this);
			return s;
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
