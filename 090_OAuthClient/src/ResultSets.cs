using System;
using System.Globalization;
using System.Linq;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The base of the driver's result sets (BaseResultSet, PagedResultSet, MirorelMultiResultSet):
	/// the session and its log, the columns of the result (ColumnInfos, or jev for a result that takes another's), a
	/// converter per column from the source's text to the column's type (InitConverters), the types whose conversion
	/// errors give null (SetIgnoreTypeErrors), and the paging calls, which a result without pages answers for its one
	/// page. Statement is MirorelMultiResultSet's name for the session.
	/// </summary>
	internal abstract partial class ResultSetBase2 : ResultSetBase
	{
		protected internal IDataSession Session;
		protected internal ILogger Logger;
		protected internal ColumnInfo[] ColumnInfos;
		protected internal ColumnInfo[] jev;
		protected internal ColumnValueConverter[] Converters;
		protected internal bool SuppressValues;
		protected internal bool IsClosed;
		private string ignoreTypeErrors;

		protected ResultSetBase2(IDataSession session, IResultSet inner) : base(inner)
		{
			this.Session = session;
			this.Logger = session == null ? null : session.GetLogger();
		}

		protected internal IDataSession Statement { get { return this.Session; } }

		/// <summary>The rows of the current page (-1: not known).</summary>
		public virtual int RowCount() { return -1; }

		public virtual bool SetIndexWithinPage(int index) { return this.Absolute(index); }

		public virtual int GetRowsInPage() { return this.RowCount(); }

		public virtual void SetCacheSize(int size) { }

		public virtual int GetCacheSize() { return 0; }

		/// <summary>A result of one page is on its first page.</summary>
		public virtual bool MoveToFirstPage() { return this.Absolute(-1); }

		public virtual bool NextPage() { return false; }

		public virtual bool IsPagingSupport() { return false; }

		public override ColumnInfo[] GetMetadata()
		{
			if (this.ColumnInfos != null)
			{
				return this.ColumnInfos;
			}
			return this.jev ?? base.GetMetadata();
		}

		public override int GetColumnCount()
		{
			ColumnInfo[] columns = this.GetMetadata();
			return columns == null ? 0 : columns.Length;
		}

		public override void Close()
		{
			this.IsClosed = true;
			base.Close();
		}

		/// <summary>One converter per column, in the session's formats.</summary>
		protected internal void InitConverters()
		{
			int count = this.ColumnInfos == null ? 0 : this.ColumnInfos.Length;
			this.Converters = new ColumnValueConverter[count];
			for (int i = 0; i < count; i++)
			{
				this.Converters[i] = new ColumnValueConverter(this.Session);
			}
		}

		/// <summary>The types whose conversion errors give null: "true" or "*" all of them, else a list of type names ("int,datetime").</summary>
		public void SetIgnoreTypeErrors(string types) { this.ignoreTypeErrors = types; }

		protected internal bool IsNullOnError(int dataType)
		{
			if (StringUtil2.Tk(this.ignoreTypeErrors))
			{
				return false;
			}
			string types = this.ignoreTypeErrors.Trim();
			if (types == "*" || types.Equals("true", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			string name = TimeConstants.nbR(dataType);
			foreach (string type in types.Split(','))
			{
				if (TimeConstants.nbU(type.Trim()) == dataType || type.Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The value of a column from the source's text: a number in the invariant culture, a flag (true/false, 1/0, yes/no),
	/// a date or time (the source's formats when the connection gives them, else any invariant form), a GUID, base64
	/// binary; other types keep the text.
	/// </summary>
	internal sealed class ColumnValueConverter
	{
		private readonly SourceDataTimeFormats formats;

		public ColumnValueConverter(IDataSession session)
		{
			this.formats = session == null ? null : session.GetSourceDateFormats();
		}

		public object ConvertValue(string text, int dataType, int scale)
		{
			if (text == null)
			{
				return null;
			}
			CultureInfo c = CultureInfo.InvariantCulture;
			switch (dataType)
			{
				case (int)System.Data.DbType.Byte: return byte.Parse(text, c);
				case (int)System.Data.DbType.Int16: return short.Parse(text, c);
				case (int)System.Data.DbType.Int32: return int.Parse(text, c);
				case (int)System.Data.DbType.Int64: return long.Parse(text, c);
				case (int)System.Data.DbType.Single: return float.Parse(text, c);
				case (int)System.Data.DbType.Double: return double.Parse(text, c);
				case (int)System.Data.DbType.Decimal: return scale >= 0 ? Math.Round(decimal.Parse(text, NumberStyles.Float, c), Math.Min(scale, 28)) : decimal.Parse(text, NumberStyles.Float, c);
				case (int)System.Data.DbType.Boolean: return StringUtil2.kd(text, false) || text == "1";
				case (int)System.Data.DbType.DateTime: return this.ParseDate(text, this.formats == null ? null : this.formats.DateTimeFormat);
				case (int)System.Data.DbType.Date: return this.ParseDate(text, this.formats == null ? null : this.formats.DateFormat).Date;
				case (int)System.Data.DbType.Time: return TimeSpan.Parse(text, c);
				case (int)System.Data.DbType.Guid: return Guid.Parse(text);
				case (int)System.Data.DbType.Binary: return Convert.FromBase64String(text);
			}
			return text;
		}

		private DateTime ParseDate(string text, string format)
		{
			if (!StringUtil2.Tk(format))
			{
				DateTime exact;
				if (DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out exact))
				{
					return exact;
				}
			}
			return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}
	}

	/// <summary>
	/// The column of a result that a statement's column names (ColumnMapper2): looked up in the columns of its table (the
	/// statement plan, by lower-case table name; the statement's table for an unqualified column), by alias or name
	/// without case; with a flexible schema a column that no table declares is read as text.
	/// </summary>
	internal sealed class ColumnResolver : ColumnMapper2
	{
		private readonly IDataSession session;
		private readonly SqlStatement statement;
		private readonly VariableDictionary<string, ColumnInfoCollection> schemas;
		private readonly bool flexible;

		public ColumnResolver(IDataSession session, SqlStatement statement, VariableDictionary<string, ColumnInfoCollection> schemas, bool flexible)
		{
			this.session = session;
			this.statement = statement;
			this.schemas = schemas;
			this.flexible = flexible;
		}

		public override ColumnInfo MapColumn(SqlTable table, SqlColumn column)
		{
			SqlTable owner = column.GetTable() ?? table ?? (this.statement == null ? null : this.statement.GetTable());
			string name = column.GetColumnName();
			if (this.schemas != null && owner != null)
			{
				ColumnInfoCollection columns = this.schemas.N(owner.GetName().ToLower());
				if (columns != null)
				{
					for (int i = 0; i < columns.D(); i++)
					{
						ColumnInfo info = columns.GetColumnAt(i);
						if (string.Equals(info.GetColumnName(), name, StringComparison.OrdinalIgnoreCase))
						{
							return info;
						}
					}
				}
			}
			if (this.flexible && name != null)
			{
				return new ColumnInfo(0, null, null, owner == null ? null : owner.GetName(), name, (int)System.Data.DbType.String, 0, ColumnSizeBase.Rules().GetColumnSize((int)System.Data.DbType.String, -1, false), 0, 0, false, false, false, true, true, false, false, null, null, null);
			}
			return null;
		}
	}

	/// <summary>
	/// Makes the result sets of the chain, like 087's ResultSetBuilder: paged over a page source (SetPageSource: the
	/// result must be an item result set; its pages kept up to the count, -1 none), the count of rows a statement touched
	/// (H(int)), rows of values of given columns (g(columns, rows)), and items as rows of given columns of a table
	/// (g(columns, items, table) and g(parser, columns, items, table)); H()/Build give the result.
	/// </summary>
	internal sealed class ResultSetFactory
	{
		private readonly IDataSession session;
		private IResultSet resultSet;

		public ResultSetFactory(IDataSession session, IResultSet resultSet)
		{
			this.session = session;
			this.resultSet = resultSet;
		}

		public ResultSetFactory SetPageSource(PageProvider2 source, int maxCachePages)
		{
			if (!(this.resultSet is BaseResultSet))
			{
				throw new MIRORELException("Internal Error. ", "The paging is not supported for this type of ResultSet.");
			}
			PagedResultSet paged = new PagedResultSet(this.session, source, (BaseResultSet)this.resultSet);
			paged.EnableCache(maxCachePages);
			this.resultSet = paged;
			return this;
		}

		public ResultSetFactory H(int rowsAffected)
		{
			this.resultSet = new ValueResultSet(this.session, rowsAffected);
			return this;
		}

		public ResultSetFactory g(ColumnInfo[] columns, ItemQueue<ItemList2> rows)
		{
			this.resultSet = new ValueResultSet(this.session, columns, rows);
			return this;
		}

		public IResultSet H() { return this.resultSet; }

		public IResultSet Build() { return this.resultSet; }

		/// <summary>The items as rows of the given columns of the table.</summary>
		public IResultSet g(ColumnInfoCollection columns, ItemList<MIRORELItem> items, SqlTable table)
		{
			VariableDictionary<string, ColumnInfoCollection> tables = new VariableDictionary<string, ColumnInfoCollection>();
			tables.Put(table.GetName().ToLower(), columns);
			SqlQueryStatement select = AliasColumnMapper.ParseSelect(columns, table.GetName(), false).GetSelect();
			ItemResultSet result = new ItemResultSet(this.session, select, items);
			result.SetColumnResolver(new ColumnResolver(this.session, select, tables, false));
			result.Initialize(tables);
			return result;
		}

		/// <summary>The items as rows of the given columns of the table, as the query names them.</summary>
		public IResultSet g(SqlParser parser, ColumnInfoCollection columns, ItemList<MIRORELItem> items, SqlTable table)
		{
			SqlQueryStatement select = AliasColumnMapper.BuildSelectStatement(columns.GetColumnArray(), table, false, parser.GetStatement());
			ItemResultSet result = new ItemResultSet(this.session, select, items);
			result.SetColumnResolver(new ArrayColumnMapper(select.GetColumns(), columns.GetColumnArray()));
			result.Initialize(null);
			return result;
		}
	}

	/// <summary>Rows of values of given columns, or only the count of rows a statement touched (like 087's ValueResultSet).</summary>
	internal sealed class ValueResultSet : ResultSetBase2
	{
		private readonly ItemQueue<ItemList2> rows;
		private readonly int rowsAffected = -1;
		private int row = -1;

		public ValueResultSet(IDataSession session, int rowsAffected) : base(session, null)
		{
			this.ColumnInfos = new ColumnInfo[0];
			this.rows = new ItemQueue<ItemList2>();
			this.rowsAffected = rowsAffected;
		}

		public ValueResultSet(IDataSession session, ColumnInfo[] columns, ItemQueue<ItemList2> rows) : base(session, null)
		{
			this.ColumnInfos = columns;
			this.rows = rows;
		}

		public override int RowCount() { return this.rows.H(); }

		public override int GetRow() { return this.row; }

		public override bool Next() { return ++this.row < this.rows.H(); }

		public override bool Previous() { return --this.row >= 0; }

		public override bool Absolute(int row)
		{
			this.row = row;
			return row >= -1 && row < this.rows.H();
		}

		public override object GetValue(int column) { return this.rows.ElementAt(this.row)[column]; }

		public override object GetValue(int column, int dataType) { return this.GetValue(column); }

		public override int GetRowsAffected() { return this.rowsAffected; }
	}

	/// <summary>The table named by a text (AliasHelper's reading of a table name).</summary>
	internal static class SqlTableParser
	{
		public static SqlTable ParseTable(SqlTokenizer tokenizer) { return SqlFunctions.AliasHelper.Y(tokenizer); }
	}

	/// <summary>A SELECT * made explicit: the columns of its table in the statement plan (lower-case table name) in place of the asterisk.</summary>
	internal static class SqlStatementBuilder
	{
		public static SqlParser ExpandSelect(SqlParser parser, VariableDictionary<string, ColumnInfoCollection> columnMap, string alias, bool qualify)
		{
			SqlParser expanded = (SqlParser)parser.Clone();
			SqlQueryStatement select = expanded.GetSelect();
			SqlTable table = select.GetTable();
			ColumnInfoCollection columns = table == null || columnMap == null ? null : columnMap.N(table.GetName().ToLower());
			if (columns == null)
			{
				return expanded;
			}
			SqlCollection<SqlColumn> list = new SqlCollection<SqlColumn>();
			for (int i = 0; i < columns.D(); i++)
			{
				list.Add(new SqlGeneralColumn(qualify ? table : null, columns.GetColumnAt(i).GetColumnName()));
			}
			select.SetColumns(list);
			return expanded;
		}
	}
}
