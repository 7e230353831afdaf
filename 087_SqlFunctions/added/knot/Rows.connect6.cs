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

		void ReportError(string message);

		void LogMessage(string level, string message);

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
