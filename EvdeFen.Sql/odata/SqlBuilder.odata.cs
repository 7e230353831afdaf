namespace EvdeFen.Sql
{
	/// <summary>
	/// The builders that the drivers derive for one database (089's SqliteSqlBuilder, MySqlSqlBuilder,
	/// OracleSqlBuilder; 087's *QueryBuilder): each names its dialect and makes a fresh copy of itself.
	/// </summary>
	public partial class SqlBuilder
	{
		public const string DEFAULT_DIALECT = "default";
		public const string MYSQL_DIALECT = "mysql";
		public const string ORACLE_DIALECT = "oracle";

		/// <summary>The name of the dialect that the builder writes.</summary>
		public virtual string GetDialect()
		{
			return DEFAULT_DIALECT;
		}

		/// <summary>A builder of the same dialect with its own copy of the rebuild options.</summary>
		public virtual SqlBuilder Clone()
		{
			SqlBuilder b = new SqlBuilder(dialect);
			b.options = options.Clone();
			return b;
		}
	}

	/// <summary>The patterns that a driver sets after cloning a rebuild option set.</summary>
	public partial class RebuildOptions
	{
		/// <summary>How a parameter is written: "?" for a bare marker, "@p{0}" with its name in {0}.</summary>
		public void SetParaNamePattern(string pattern)
		{
			parameterFormat = pattern;
		}

		/// <summary>How an identifier is quoted, the name in {0}: "`{0}`", "[{0}]".</summary>
		public void SetIdentifierQuotePattern(string pattern)
		{
			identifierFormat = pattern;
		}
	}

	/// <summary>The dialect of a source that takes a rebuild option set from the driver.</summary>
	public abstract class ConfigurableDialect : Dialect
	{
		private RebuildOptions rebuildOptions;

		protected ConfigurableDialect(RebuildOptions rebuildOptions)
		{
			this.rebuildOptions = rebuildOptions;
		}

		public override RebuildOptions GetRebuildOptions()
		{
			return rebuildOptions;
		}

		public void SetRebuildOptions(RebuildOptions options)
		{
			rebuildOptions = options;
		}
	}

	/// <summary>Oracle: "quoted" identifiers, :name parameters.</summary>
	public class OracleDialect : ConfigurableDialect
	{
		public OracleDialect() : base(RebuildOptions.Oracle) { }
	}

	/// <summary>MySQL: `quoted` identifiers, ? parameters.</summary>
	public class MySQLDialect : ConfigurableDialect
	{
		public MySQLDialect() : base(RebuildOptions.MySQL) { }
	}
}
