// Small members that the data access chain's files call: the request factories of
// DataAccessBase2 under their short names, the schema file lock's read and write sections (ProcessLock), a request of
// a named script (MirorelCallBinder.Create), the last results of a statement (QueryResultState.AddResult), value
// texts of the session's formats (SessionSettings), the query slicer's base, the empty query evaluation and the
// retry policy that a data access may implement, and text helpers of StringUtil2.
using System;
using System.Globalization;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	abstract internal partial class DataAccessBase2
	{
		/// <summary>The request context (GetRequestContext).</summary>
		public MetadataSource P() { return this.GetRequestContext(); }

		/// <summary>A request of one page (CreateRequest).</summary>
		public IRowSource P(MIRORELContext context, object state, HeaderCollection inputs) { return this.CreateRequest(context, state, inputs); }

		/// <summary>A paged request whose items go to the feed (CreateHttpRequest).</summary>
		public IRowSource S(MIRORELContext context, object state, SQLQuery query, HeaderCollection inputs, ICompilable feed) { return this.CreateHttpRequest(context, state, query, inputs, feed); }
	}

	/// <summary>The schema file lock's sections: r the cross-process file lock (null for an in-process lock), t/D read, x/c write.</summary>
	internal partial class ProcessLock
	{
		public object r() { return this.fileLock; }

		public void t() { this.EnterReadLock(); }

		public void D() { this.ExitReadLock(); }

		public void x() { this.EnterWriteLock(); }

		public void c() { this.ExitWriteLock(); }
	}

	internal sealed partial class MirorelCallBinder
	{
		/// <summary>A request of a named script with the request's properties and no statement.</summary>
		public static MirorelCallBinder Create(string resource, HeaderCollection properties) { return new MirorelCallBinder(null, null, null, 0, resource, -1, AccessKind.None, properties); }
	}

	internal partial class QueryResultState
	{
		/// <summary>Keeps the items of the last statement on a table (its batch id and the rows it touched with them).</summary>
		public void AddResult(SqlTable table, string batchId, ItemList<MIRORELItem> items, int affectedRows) { this.SetResults(table, batchId, items, affectedRows); }
	}

	internal partial class SessionSettings
	{
		/// <summary>The value of a text of the source, of a type (the DbType code) and scale.</summary>
		public object ParseValue(string text, int dataType, int scale) { return new ColumnValueConverter(null).ConvertValue(text, dataType, scale); }

		/// <summary>The text of a value in the session's culture.</summary>
		public string Format(object value) { return this.Dy(value); }
	}

	/// <summary>The slicer of a query into several (the QuerySlicer engine option names a subclass).</summary>
	internal abstract class QueryRewriterBase
	{
		public abstract SQLQuery[] Slice(IConnection connection, SQLQuery query);
	}

	/// <summary>A query evaluation that reports the same result for every query: nothing to push to the source (None) or all (Complete).</summary>
	internal sealed class EmptyEvaluationResult : IQueryEvaluationResult
	{
		private readonly ResultInfo info;

		public EmptyEvaluationResult(ResultInfo info) { this.info = info; }

		public ResultInfo GetResultInfo() { return this.info; }

		public SQLQuery GetExecutableQuery() { return null; }

		public SqlFunctions.ItemList<object> GetUnsupportedElements() { return new SqlFunctions.ItemList<object>(); }

		public SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> GetUnsupportedOperations() { return new SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>>(); }

		public SqlFunctions.TypedHashtable<object, object> GetExecutionTips() { return new SqlFunctions.TypedHashtable<object, object>(); }
	}

	/// <summary>The retry rule of a data access (RetryProxyFactory): P hears each failed try, s tells whether the error is worth another try.</summary>
	internal interface RetryPolicy
	{
		void P(Exception error);

		bool s(Exception error);
	}

	internal static class ChainNameExtensions
	{
		/// <summary>The number of columns (D).</summary>
		public static int GetColumnCount(this ColumnInfoCollection columns) { return columns.D(); }

		/// <summary>True when there is no column.</summary>
		public static bool j(this ColumnInfoCollection columns) { return columns.D() == 0; }

		public static SpParameterInfo GetAt(this ProcedureParameterList parameters, int index) { return parameters.S(index); }

		public static TValue N<TKey, TValue>(this SqlFunctions.TypedHashtable<TKey, TValue> table, TKey key) { return table.Get(key); }

		public static void S<TKey, TValue>(this SqlFunctions.TypedHashtable<TKey, TValue> table, TKey key, TValue value) { table.Put(key, value); }
	}

	public static partial class StringUtil2
	{
		/// <summary>The text trimmed of white space when trim is set.</summary>
		public static string Normalize(string text, bool trim) { return text == null || !trim ? text : text.Trim(); }

		/// <summary>The text without the quotes around it ([..], "..", `..`).</summary>
		public static string Unquote(string text)
		{
			if (text != null && text.Length >= 2 && (text[0] == '[' && text[text.Length - 1] == ']' || text[0] == '"' && text[text.Length - 1] == '"' || text[0] == '`' && text[text.Length - 1] == '`'))
			{
				return text.Substring(1, text.Length - 2);
			}
			return text;
		}

		public static string[] Split(string text, char separator) { return text.Split(separator); }

		public static string TrimStart(string text, char character) { return text == null ? null : text.TrimStart(character); }

		/// <summary>The index of a value in a list, without case; -1 when absent or without a list.</summary>
		public static int kP(string[] values, string value)
		{
			if (values == null)
			{
				return -1;
			}
			for (int i = 0; i < values.Length; i++)
			{
				if (string.Equals(values[i], value, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>An instance of a type made by its constructor without arguments.</summary>
		public static object jb(Type type) { return Activator.CreateInstance(type); }
	}
}

namespace OAuthClient
{
	/// <summary>The reader of a binary column's content (the BinaryDataOperation engine option names a subclass; ColumnMapper of src/SharePoint_Online_List.cs is one): the value of the column from the item that holds its text ("Value").</summary>
	internal abstract class BinaryOperation
	{
		public abstract object Execute(IConnection connection, EvdeFen.Sql.ColumnInfo column, MelmeTro.MIRORELItem item);
	}

	internal partial class Item
	{
		/// <summary>The value of a key (ResolveValue), from the parents too when inherit is set.</summary>
		public string GetString(ColumnKey key, bool inherit) { return this.ResolveValue(key, inherit); }
	}

	internal partial class ProcedureStatement
	{
		/// <summary>The parameters of the procedure (q: the data access's, as DeriveParameters gives them).</summary>
		internal new ProcedureParameterList B() { return this.q(); }
	}

	internal static class ChainStatementExtensions
	{
		/// <summary>The names of the statement's columns (the alias when there is one).</summary>
		public static EvdeFen.Sql.SqlCollection<string> GetColumnNames(this EvdeFen.Sql.SqlStatement statement)
		{
			EvdeFen.Sql.SqlCollection<string> names = new EvdeFen.Sql.SqlCollection<string>();
			if (statement.GetColumns() != null)
			{
				foreach (EvdeFen.Sql.SqlColumn column in statement.GetColumns())
				{
					names.Add(column.HasAlias() ? column.GetAlias() : column.GetColumnName());
				}
			}
			return names;
		}

		/// <summary>The operations the session allows (its GetSessionId, as the hub names it).</summary>
		public static uint TQ(this IDataSession session) { return session.GetSessionId(); }
	}
}

namespace OAuthClient
{
	/// <summary>The SharePoint slicer's name for the slicer's call (src/SharePointQueryRewriter.cs got the word partial).</summary>
	internal abstract partial class SharePointQueryRewriter
	{
		public override EvdeFen.Sql.SQLQuery[] Slice(IConnection connection, EvdeFen.Sql.SQLQuery query) { return this.RewriteQuery(connection, query); }
	}

	internal static class ChainParserExtensions
	{
		/// <summary>A copy of the parsed statement that the caller may change (Clone).</summary>
		public static EvdeFen.Sql.SqlParser CloneInternal(this EvdeFen.Sql.SqlParser parser) { return (EvdeFen.Sql.SqlParser)parser.Clone(); }
	}
}
