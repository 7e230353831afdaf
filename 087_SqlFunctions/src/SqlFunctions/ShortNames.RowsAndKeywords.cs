namespace SqlFunctions
{
	/// <summary>The value at a place of a key row (hx, ItemList's name for it, which the comparisons of two keys and the
	/// cross-apply's child row call on a RowKey): every key row is an expression group, a list of its values.</summary>
	internal partial interface RowKey
	{
		IComparableValue hx(int index);
	}

	internal abstract partial class ExpressionGroup
	{
		public IComparableValue hx(int index)
		{
			return this[index];
		}
	}

	/// <summary>The place in the expression text where the error was found (ExpressionFunction's marker "^" under it).</summary>
	partial class ExpressionException
	{
		public int L()
		{
			return this.GetPosition();
		}
	}
}

namespace SqlFunctions
{
	/// <summary>The rows of a schema or script file (X, the connection's name when it reads sys_connect.rsd).</summary>
	internal abstract partial class DataAccessBase
	{
		public ItemList<DataRow2> X(string name, bool isScript)
		{
			return this.ReadFileRows(name, isScript);
		}
	}
}

namespace SqlFunctions
{
	/// <summary>The names that the script data accesses use for the builder of a script call's input values (088's twin,
	/// StatementValueCollector, calls them SetSkipEmptyValues and BuildValues): SetForceServerSide drops empty values
	/// (the branch without RequiresInputArgs), Process and a build the values.</summary>
	internal partial class ArgumentBuilder
	{
		public void SetForceServerSide(bool skip)
		{
			this.SetSkipEmptyValues(skip);
		}

		public SynchronizedHashtable Process(EvdeFen.Sql.SQLQuery sqlQuery, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			return this.BuildValues(sqlQuery, parameters);
		}

		public SynchronizedHashtable a(EvdeFen.Sql.SQLQuery sqlQuery, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			return this.BuildValues(sqlQuery, parameters);
		}
	}
}

namespace SqlFunctions
{
	/// <summary>The connection's names for the metadata cache's invalidation: j one kind of entry of a table
	/// (RemoveCacheEntry), WS all of the connection's cache (ClearConnectionCache).</summary>
	internal partial class MetadataTableCache
	{
		public void j(CacheMetadataKind queryType, string catalog, string schemaName, string tableName)
		{
			this.RemoveCacheEntry(queryType, catalog, schemaName, tableName);
		}

		public void WS()
		{
			this.ClearConnectionCache();
		}
	}
}

namespace SqlFunctions
{
	/// <summary>An error sink of a script run ("log.service"; ErrorReporter): an error and a status message reported to the
	/// run's log; Report is the settings' name for ReportError.</summary>
	internal partial interface IErrorSink
	{
		void ReportError(System.Exception error);

		void Report(System.Exception error) { this.ReportError(error); }
	}
}

namespace SqlFunctions
{
	/// <summary>The value of a text read as a type code, under the short name that the date literals call (CAST reads a
	/// date's text as ConvertValue(text, 6, 0)).</summary>
	internal partial class ConnectionTypeConverter
	{
		public object i(string data, int type, int scale)
		{
			return this.ConvertValue(data, type, scale);
		}
	}
}

namespace SqlFunctions
{
	/// <summary>The caches' short names for a lookup that tells a miss (Y, TryGet) and for keeping a value (X, Put).</summary>
	partial class BoundedCache<TKey, TValue>
	{
		public bool Y(TKey key, TValue[] result)
		{
			return this.TryGet(key, result);
		}

		public void X(TKey key, TValue value)
		{
			this.Put(key, value);
		}
	}
}

namespace SqlFunctions
{
	/// <summary>The markup parser's short names for a pattern's matches (AttributeRegex.T: Match) and for walking them
	/// (lW HasMatch, j a group's text, lo the next match).</summary>
	internal sealed partial class AttributeRegex
	{
		public PatternMatch T(string text) { return this.Match(text); }
	}

	internal sealed partial class PatternMatch
	{
		public bool lW() { return this.HasMatch(); }

		public string j(int group) { return this.Group(group); }

		public bool lo() { return this.NextMatch(); }
	}
}

namespace SqlFunctions
{
	/// <summary>The names that the script views and the schema provider use for binding a script object's methods to
	/// slots (DefineMethod, H: Bind) and calling one (c: Invoke).</summary>
	partial class MethodBinder
	{
		public void DefineMethod(int index, string methodName, params System.Type[] parameterTypes) { this.Bind(index, methodName, parameterTypes); }

		public void H(int index, string methodName, params System.Type[] parameterTypes) { this.Bind(index, methodName, parameterTypes); }

		protected internal object c(int index, params object[] arguments) { return this.Invoke(index, arguments); }
	}
}

namespace SqlFunctions
{
	/// <summary>The place before the first row, under the names the readers rewind to (Absolute takes no other).</summary>
	internal partial class ResultSetReader2
	{
		public static int BeforeFirstRow { get { return BeforeFirst; } }

		public static int age { get { return BeforeFirst; } }
	}

	/// <summary>The statement's parameters, under the name the replication passes them on with.</summary>
	internal abstract partial class SqlStatementExecutor
	{
		public EvdeFen.Sql.QueryParameterCollection GetQueryParameters() { return this.GetParameters(); }
	}
}

namespace SqlFunctions
{
	/// <summary>The number of mapped columns (CountKeys; 088's twin of the criteria mapping calls it GetCount).</summary>
	internal partial class ColumnMap
	{
		public int G() { return this.CountKeys(); }
	}
}

namespace SqlFunctions
{
	/// <summary>The next link of the chain (GetInner), under the name the select planner reads its parent planner by.</summary>
	internal abstract partial class ForwardingVisitor<TContext>
	{
		protected IChainLink<TContext> hM() { return this.GetInner(); }

		/// <summary>A visitor run over the chain (Visit), under the name the result builder gives its binder and builder.</summary>
		public void Accept<TResult>(ResultVisitor<TResult, TContext> action) { this.Visit(action); }
	}

	internal partial class SelectPlanner
	{
		/// <summary>The entry of a column key (the table's GetValue, as CollectionCalls.hM reads any FunctionTable).</summary>
		public sealed partial class ColumnMap
		{
			private ColumnEntry hM(string key) { return this.GetValue(key); }
		}
	}
}

namespace SqlFunctions
{
	/// <summary>An object list's number of items (P: "any attribute" of a keyword element) and its item at a place
	/// (GetRaw: a record's value by its column index).</summary>
	internal static class ObjectListCalls
	{
		public static int P(this ObjectList list) { return list.Count; }

		public static object GetRaw(this ObjectList list, int index) { return list[index]; }
	}
}

namespace SqlFunctions
{
	/// <summary>A row that stands as one value of a join's match (RowValueRef, its only implementer): its values added one
	/// by one, the whole compared as a value (the result set's row of NULLs is returned as one).</summary>
	internal partial interface MatchValue : IComparableValue
	{
		void AddItem(IComparableValue value);
	}
}

namespace SqlFunctions
{
	/// <summary>The place of a text in a buffer (IndexOf2), under the script runner's name for it.</summary>
	internal static class TextBuilderCalls
	{
		public static int e(this TextBuilder b, string value) { return b.IndexOf2(value); }
	}
}

namespace SqlFunctions
{
	/// <summary>The INSERT (r) and UPDATE (s) mode names that the batch flags read, as InsertCommand asks for statement
	/// type 1 and KeyedUpdateCommand for 2.</summary>
	internal sealed partial class NullHandlingMode
	{
		public string r() { return this.InsertModeName(); }

		public string s() { return this.UpdateModeName(); }
	}

	/// <summary>The dispatcher's loop (Run), under the name its worker thread starts.</summary>
	abstract partial class LogDispatcher
	{
		public void O() { this.Run(); }
	}
}

namespace SqlFunctions
{
	/// <summary>ConnectionProperties' item names (CoreShortNames.cs) on the class itself, for the callers that hold an
	/// OperationContext: its input item (BB), its scratch item (Bg) and the publishing of its output (BW).</summary>
	internal sealed partial class OperationContext
	{
		public DataRow2 BB() { return this.GetInputItem(); }

		public DataRow2 Bg() { return this.GetScratchItem(); }

		public void BW() { this.Publish(); }
	}
}

namespace SqlFunctions
{
	// The keyword factory's names for the descriptor (the keyword's names) of four keywords, each its class's only one.
	internal sealed partial class ReturnKeyword
	{
		internal static KeywordDescriptor Y { get { return Keyword; } }
	}

	internal sealed partial class SwitchKeyword
	{
		internal static KeywordDescriptor P { get { return Keyword; } }
	}

	internal sealed partial class ChildElement
	{
		internal static KeywordDescriptor E { get { return Descriptor; } }
	}

	internal sealed partial class DefaultBlock
	{
		internal static KeywordDescriptor H { get { return Descriptor; } }
	}
}

namespace SqlFunctions
{
	/// <summary>A keyword with sections (else, catch, first, last): the keyword factory hands it each child section element
	/// as it builds it (AttachElse), and each keyword takes it under its own name.</summary>
	internal partial interface ICondition2
	{
		void AttachElse(ElementNode node);
	}

	internal sealed partial class EnumerateKeyword
	{
		public void AttachElse(ElementNode node) { this.LinkHandler(node); }
	}

	internal sealed partial class RenderKeyword
	{
		public void AttachElse(ElementNode node) { this.AddChildScript(node); }
	}

	internal sealed partial class RestrictKeyword
	{
		public void AttachElse(ElementNode node) { this.AddChildScript(node); }
	}

	internal sealed partial class ScriptBlock
	{
		public void AttachElse(ElementNode node) { this.AddChild(node); }
	}

	internal sealed partial class TryStatement
	{
		public void AttachElse(ElementNode node) { this.AddChild(node); }
	}

	internal sealed partial class SelectBlock
	{
		public void AttachElse(ElementNode node) { this.AddChild(node); }
	}

	internal sealed partial class CallKeyword
	{
		public void AttachElse(ElementNode node) { this.AddChild(node); }
	}

	partial class ConditionalElement
	{
		public void AttachElse(ElementNode node) { this.AddChild(node); }
	}
}

namespace SqlFunctions
{
	internal partial interface IRow
	{
		/// <summary>The value at a place of the row (its item).</summary>
		IComparableValue Get(int index) { return this[index]; }

		/// <summary>The values of another row appended (a join row made of its left and right rows).</summary>
		void AddRange(IRow values)
		{
			foreach (IComparableValue value in values)
			{
				this.AddItem(value);
			}
		}
	}
}

namespace SqlFunctions
{
	/// <summary>The paged result's names for JoinCursor's (its only implementer) page fetch (FetchNext: TryFetchPage, from the
	/// start on the first fetch) and its statistics (GetWatchers: GetStatistics).</summary>
	internal partial interface IJoinCursor
	{
		bool TryFetchPage(bool restart);

		bool FetchNext(bool restart) { return this.TryFetchPage(restart); }

		IRowCounter GetWatchers() { return this.GetStatistics(); }
	}
}

namespace SqlFunctions
{
	/// <summary>The evaluator's short name f for its two setters, told apart by their arguments: the statement's original
	/// table, parser and result (SetStatement) and the current result set of a batch (SetResults).</summary>
	internal partial class ResultContext
	{
		public void f(EvdeFen.Sql.SqlTable originalTable, EvdeFen.Sql.SqlParser originalParser, EvdeFen.Sql.IResultSet originalResult) { this.SetStatement(originalTable, originalParser, originalResult); }

		public void f(EvdeFen.Sql.SqlTable currentTable, string query, ItemList<DataRow2> result, int offset) { this.SetResults(currentTable, query, result, offset); }
	}
}

namespace SqlFunctions
{
	internal partial interface DataRow2
	{
		/// <summary>The value of a name at a place, for a name that holds several (GetPropCount of them).</summary>
		string GetProp(string key, int position) { return this.GetStringAt(key, position); }
	}
}
