/*
 * Reads a UNION by running the top query and then the bottom query and streaming their rows as one
 * result. Bottom values are converted to the top columns' types. Under UNION, each row passes
 * through a RowSet that drops duplicates. OpenResult runs the queries, possibly deferring the
 * bottom one. ReadMetadata merges both sides' column metadata, and ReadRow switches from top rows
 * to bottom rows. In the recursive form, a RecursiveResultSet is bound as the cursor. Rows
 * produced by each page are queued in it through ShouldContinue. The bottom query then reads them
 * by name, level after level, until nothing new is queued.
 */
using System;
using System.Data;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace DataAccess {
internal class UnionResultReader : PushdownResultSetReader, ICursorBinder, IJoinSession, IStreamSource
{
	private IResultSet topResult = null;

	private IResultSet bottomResult = null;

	private SqlQueryStatement topQuery = null;

	private SqlQueryStatement bottomQuery = null;

	/// <summary>
	/// Created only for UNION. For the other accepted union types it stays null, and ReadRow
	/// returns rows without checking for duplicates.
	/// </summary>
	private RowSet distinctRows = null;

	private ColumnInfo[] topColumns = null;

	private ColumnInfo[] bottomColumns = null;

	private bool bottomOpen = false;

	private CoreTypeConverter converter = null;

	/// <summary>
	/// True when the bottom query must be run for real later, at the first read past the top rows.
	/// </summary>
	private bool deferBottom = false;

	private JoinExecutionContext context;

	private IRowList rowList;

	private string unionName = null;

	private bool recursive = false;

	/// <summary>
	/// Set only in recursive mode, when the top rows run out, so the cursor is closed once.
	/// </summary>
	private bool topDone = false;

	private IResultCursor cursor = null;

	/// <summary>
	/// Maps lowercase aliases, and names that differ from them, to columns for RegisterColumns. It
	/// is filled by MergeColumnMetadata.
	/// </summary>
	private KeyValueMap<string, ItemList2<ColumnInfo>> columnMap = new KeyValueMap<string, ItemList2<ColumnInfo>>();

	internal UnionResultReader(IDataAccess dataAccess, QueryContext queryContext, SqlSelectUnionStatement statement, JoinType joinType, CancelToken cancelToken, bool flag, IQueryContext evaluationContext):base(dataAccess, queryContext, statement.GetLeft().GetTable(), joinType, cancelToken, flag, evaluationContext)
	{
		UnionType unionType = statement.GetUnionType();
		// Only union types other than EXCEPT and INTERSECT reach the rest of the constructor.
		if ((unionType == UnionType.EXCEPT || unionType == UnionType.INTERSECT))
		{
			throw new System.Exception(unionType + " is not supported.");
		}
		if (unionType == UnionType.UNION)
		{
			distinctRows = new RowSet(evaluationContext);
		}
		if (statement is NamedUnionStatement)
		{
			unionName = ((NamedUnionStatement)statement).GetOperator();
			// A named statement gives the name under which the bottom query finds the cursor's
			// rows, and IsAll() decides whether recursive mode is used.
			recursive = ((NamedUnionStatement)statement).IsAll();
		}
		topQuery = statement.GetLeft();
		bottomQuery = statement.GetRight();
		converter = evaluationContext.GetEvaluator(false);
	}

	protected override void CloseResult(IResultSet result)
	{
		base.CloseResult(result);
		if (bottomResult != null)
		{
			bottomResult.Close();
		}
	}

	private bool HasCursor()
	{
		return (cursor != null);
	}

	private IResultSet ExecuteUnionQuery(IResultCursor unionCursor, SqlQueryStatement query, JoinExecutionContext executionContext, IRowList rows, int mode, string label)
	{
		// Only deferred bottom runs pass a cursor. Publishing it under unionName on a FormulaQuery
		// root lets the bottom query read the rows queued so far.
		if (unionCursor != null && unionName != null)
		{
			IDataStatement statement = executionContext.GetQueryContext().GetRootNode();
			if (statement is FormulaQuery)
			{
				((FormulaQuery)statement).SetResult(unionName, unionCursor);
			}
		}
		Exception error = null;
		IResultSet result = null;
		try
		{
			if (DataAccessBase3.IsTraceEnabled)
			{
				DataAccessBase3.Trace("*** Executing " + label + " union query " + ((mode == 2) ? "(Schema only) " : "") + "*** ");
			}
			result = ExecutePushdown(query, rows, mode, executionContext);
			return result;
		}
		catch (Exception ex)
		{
			error = ex;
			throw;
		}
		finally
		{
			// Runs whether the query succeeded or threw, so the trace always records the error or
			// the result.
			DataAccessBase3.TraceResult(error, result);
		}
	}

	protected override IResultSet OpenResult(JoinExecutionContext executionContext, SqlTable table, ColumnInfo[] columns, IRowList rows, int mode)
	{
		// Kept so ReadNextRow can run a deferred bottom query later with the same context and
		// rows.
		rowList = rows;
		context = executionContext;
		topResult = ExecuteUnionQuery(null, topQuery, executionContext, rows, mode, "top");
		// When both sides read the same table name, the bottom query runs in mode 2, which the
		// trace labels schema only.
		if (FlagTests.HasFlag8(mode))
		{
			SqlTable topTable = topQuery.GetTable();
			SqlTable bottomTable = bottomQuery.GetTable();
			if (SqlNames.NamesEqual(topTable.GetName(), bottomTable.GetName()))
			{
				mode = 2;
			}
		}
		else if (!FlagTests.HasFlag2(mode) && executionContext.GetQueryContext().GetJoinState().IsPending())
		{
			// While the join state is pending, the bottom query runs schema only now so its
			// metadata exists. Its rows are fetched later in ReadNextRow.
			deferBottom = true;
			mode = 2;
		}
		if (recursive)
		{
			deferBottom = true;
			// The recursion limit comes from the MaximumRecursion connection setting, 100 when it
			// is not set.
			int maxRecursion = context.GetQueryContext().GetConnectionHost().GetIntSetting("MaximumRecursion", 100);
			BindCursor(new RecursiveResultSet(maxRecursion));
		}
		else
		{
			bottomResult = ExecuteUnionQuery(null, bottomQuery, executionContext, rows, mode, "bottom");
		}
		return topResult;
	}

	protected override ColumnInfo[] ReadMetadata(IResultSet result, JoinExecutionContext executionContext)
	{
		topColumns = topResult.GetMetadata();
		// In recursive mode there is no bottom result yet, so the bottom side is given the top
		// columns.
		bottomColumns = (HasCursor() ? topColumns : bottomResult.GetMetadata());
		MergeColumnMetadata();
		if (HasCursor())
		{
			cursor.SetColumns(topColumns);
		}
		return topColumns;
	}

	private void MergeColumnMetadata()
	{
		// Columns are paired by position, so both sides must have the same number of columns.
		if (topColumns.Length != bottomColumns.Length)
		{
			throw new System.Exception(string.Format("Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}", topColumns.Length, bottomColumns.Length));
		}
		KeyValueMap<string, ItemList2<ColumnInfo>> nameMap = new KeyValueMap<string, ItemList2<ColumnInfo>>();
		for (int index = 0;(index < topColumns.Length);index++)
		{
			ColumnInfo topColumn = topColumns[index];
			ColumnInfo bottomColumn = bottomColumns[index];
			ColumnInfo column = topColumn;
			int topSize = topColumn.GetColumnSize();
			int bottomSize = bottomColumn.GetColumnSize();
			// A non-negative top size is widened to a larger bottom size, or replaced by a
			// negative one. Top 10 and bottom 20 give 20. Top 10 and bottom -1 give -1. A negative
			// top size is kept.
			if (topSize >= 0)
			{
				if (((topSize < bottomSize) || (bottomSize < 0)))
				{
					topSize = bottomSize;
					column = new MetaInfo(column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), 0, topSize, column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(), InfoUtilities.CloneExtraInfo(column));
				}
			}
			string name = column.GetColumnName();
			string alias = column.GetColumnAlias();
			if (SqlNames.IsNullOrEmpty(alias))
			{
				alias = name;
			}
			// Keys are lowercased so lookups do not depend on case.
			alias = alias.ToLower();
			name = name.ToLower();
			this.AddColumn(columnMap, alias, column, true);
			if (!SqlNames.NamesEqual(name, alias))
			{
				this.AddColumn(nameMap, name, column, false);
			}
		}
		// Names go in only where no alias uses the same key, so an alias always wins over a column
		// name.
		foreach (string key in nameMap.GetKeyList())
		{
			if (!columnMap.ContainsKey(key))
			{
				columnMap.Put(key, nameMap.Get(key));
			}
		}
	}

	private void AddColumn(KeyValueMap<string, ItemList2<ColumnInfo>> map, string key, ColumnInfo column, bool allowMultiple)
	{
		ItemList2<ColumnInfo> columns;
		if (map.ContainsKey(key))
		{
			// Under the name keys, the first column wins. Under alias keys, further columns are
			// added unless one with the same name and alias is already listed.
			if (!allowMultiple)
			{
				return;
			}
			columns = map.Get(key);
			using (ItemEnumerator<ColumnInfo> enumerator = columns.Iterate())
			{
				while (enumerator.MoveNext())
				{
					ColumnInfo existing = enumerator.Current;
					if ((SqlNames.NamesEqual(existing.GetColumnName(), column.GetColumnName()) && SqlNames.NamesEqual(existing.GetColumnAlias(), column.GetColumnAlias())))
					{
						return;
					}
				}
			}
		}
		else
		{
			columns = new ItemList2<ColumnInfo>();
			map.Put(key, columns);
		}
		columns.Add(column);
	}

	protected override void RegisterColumns(SqlTable table, JoinExecutionContext executionContext, ColumnInfo[] columns)
	{
		ItemList2<SqlTable> tables = new ItemList2<SqlTable>();
		tables.Add(table);
		executionContext.RegisterTableColumns(false, false, tables, columnMap, columns, 0);
	}

	private void RewindBottom()
	{
		// Marks the bottom side as readable again, so ReadNextRow moves on to it after the top
		// rows.
		bottomResult.Absolute(CursorResultSet.BeforeFirst);
		bottomOpen = true;
	}

	protected override void ResetResult(IResultSet result)
	{
		base.ResetResult(result);
		// A deferred bottom query has no result to rewind yet. ReadNextRow will run it.
		if (!deferBottom)
		{
			RewindBottom();
		}
		// Cleared so rows seen before the reset are not dropped as duplicates when read again.
		if (distinctRows != null)
		{
			distinctRows.Clear();
		}
	}

	private IRowList ReadNextRow(IResultSet result, IRowList row)
	{
		// Top rows come first. In non-recursive mode, base.ReadRow is tried again on each call
		// after the top side runs out.
		if (!topDone)
		{
			IRowList topRow = base.ReadRow(result, row);
			if (topRow != null)
			{
				return topRow;
			}
			// Closing the cursor tells RecursiveResultSet that the top rows, already queued, make
			// up the first level.
			if (HasCursor())
			{
				topDone = true;
				cursor.CloseCursor();
			}
		}
		if (!bottomOpen)
		{
			// With no deferred query, a closed bottom side means the union has ended.
			if (!deferBottom)
			{
				return null;
			}
			// The deferred query runs now with the current query depth as its mode, and with the
			// cursor published when recursive.
			int mode = context.GetQueryContext().GetDepth();
			bottomResult = ExecuteUnionQuery(cursor, bottomQuery, context, rowList, mode, (HasCursor() ? "recursive" : "bottom"));
			RewindBottom();
			deferBottom = false;
		}
		// Closing the bottom side makes later calls return null until ResetResult rewinds it.
		if (!bottomResult.Next())
		{
			bottomOpen = false;
			return null;
		}
		int columnCount = bottomResult.GetColumnCount();
		int index = 0;
		for (;(index < columnCount);index = index + 1)
		{
			// Each bottom value takes the top column's data type, converted when the two sides'
			// types differ.
			row.InsertRow(new TypedValue(ConvertValue(index, bottomResult.GetValue(index)), topColumns[index].GetDataType(), base.UsesMirorelTime()));
		}
		return row;
	}

	protected override IRowList ReadRow(IResultSet result, IRowList row)
	{
		IRowList nextRow;
		while (true)
		{
			row.Clear();
			nextRow = ReadNextRow(result, row);
			if ((nextRow == null || distinctRows == null))
			{
				return nextRow;
			}
			// AddRow returning false marks a duplicate. The loop then clears the row and reads the
			// next one.
			if (distinctRows.AddRow(nextRow))
			{
				break;
			}
		}
		return nextRow;
	}

	/// <summary>
	/// Values pass through unchanged when the types match. Otherwise the value is formatted as text
	/// and converted to the top column's type and scale.
	/// </summary>
	private object ConvertValue(int index, object value)
	{
		if (topColumns[index].GetDataType() == bottomColumns[index].GetDataType())
		{
			return value;
		}
		return converter.ConvertTo(converter.FormatForOutput(value), topColumns[index].GetDataType(), topColumns[index].GetScale());
	}

	public void BindCursor(IResultCursor resultCursor)
	{
		cursor = resultCursor;
	}

	protected override void AttachPageWatcher(IResultSet result, INextPageWatcher watcher)
	{
		result.AddNextPageWatcher(watcher);
		if (bottomResult != null)
		{
			bottomResult.AddNextPageWatcher(watcher);
		}
	}

	protected override bool ShouldContinue(ItemList2<IRowList> rows)
	{
		// In recursive mode, every page of produced rows is queued in the cursor for the next
		// level. Reading goes on while rows were produced, the limit was reached, or queued rows
		// remain.
		if ((!HasCursor() || rows == null))
		{
			return true;
		}
		cursor.SetRows(rows);
		return (((rows.GetCount() > 0) || IsLimitReached()) || cursor.HasMoreRows());
	}

	protected override bool CanFetch()
	{
		// Fetching through the base reader is allowed only when no cursor is bound.
		return (!HasCursor());
	}

/// <summary>
/// Queue that feeds rows produced by the recursive union back to its bottom query, and counts
/// recursion levels as the rows are read. pendingCount counts rows queued for the next level.
/// remainingInLevel counts rows still to read in the current level. Reaching maxRecursion levels
/// throws.
/// </summary>
private sealed class RecursiveResultSet : IResultSet, IResultCursor
{
	private IRowList currentRow;

	private ColumnInfo[] columns;

	private int recursionLevel;

	private int pendingCount;

	private int remainingInLevel;

	private bool topFinished;

	private int maxRecursion;

	private RowQueue queue = new RowQueue();

	public RecursiveResultSet(int maximum)
	{
		maxRecursion = maximum;
	}

	private void AdvanceLevel()
	{
		// The first row read after CloseCursor turns the rows queued so far into the current
		// level, without counting that row.
		if (topFinished)
		{
			remainingInLevel = pendingCount;
			pendingCount = 0;
			topFinished = false;
			return;
		}
		remainingInLevel--;
		if (remainingInLevel > 0)
		{
			return;
		}
		// Once the current level is used up, the rows queued meanwhile become the next level.
		recursionLevel++;
		if (recursionLevel >= maxRecursion)
		{
			throw new System.Exception("The maximum recursion " + maxRecursion + " has been exhausted before statement completion.");
		}
		remainingInLevel = pendingCount;
		pendingCount = 0;
	}

	public void SetColumns(ColumnInfo[] metadata)
	{
		columns = metadata;
	}

	public void SetRows(ItemList2<IRowList> rows)
	{
		using (ItemEnumerator<IRowList> enumerator = rows.Iterate())
		{
			while (enumerator.MoveNext())
			{
				IRowList row = enumerator.Current;
				queue.Enqueue(row);
			}
		}
		pendingCount += rows.GetCount();
	}

	public void CloseCursor()
	{
		topFinished = true;
	}

	public bool HasMoreRows()
	{
		return (queue.Count() > 0);
	}

	public bool Previous()
	{
		return false;
	}

	public bool Next()
	{
		currentRow = null;
		if (queue.Count() > 0)
		{
			currentRow = queue.Dequeue();
			AdvanceLevel();
		}
		return (currentRow != null);
	}

	/// <summary>
	/// Only clears the current row. It reports whether rows are queued, without moving position.
	/// </summary>
	public bool Absolute(int position)
	{
		currentRow = null;
		return (queue.Count() > 0);
	}

	public void Close()
	{
	}

	public ColumnInfo[] GetMetadata()
	{
		return columns;
	}

	public object GetValue(int index)
	{
		if (currentRow != null)
		{
			return currentRow.GetRowAt(index).GetValue();
		}
		return null;
	}

	public object GetValue(int index, int dataType)
	{
		return GetValue(index);
	}

	public int GetColumnCount()
	{
		return columns.Length;
	}

	/// <summary>
	/// Reports the number of rows still queued.
	/// </summary>
	public int GetRowsAffected()
	{
		return queue.Count();
	}

	public void AddNextPageWatcher(INextPageWatcher watcher)
	{
	}
/// <summary>
/// Wraps a first-in, first-out queue, so rows are read back in the order they were queued.
/// </summary>
private sealed class RowQueue
{
public int Count()
{
	return rows.Count;
}
public void Enqueue(IRowList row)
{
	rows.Enqueue(row);
}
public IRowList Dequeue()
{
	return rows.Dequeue();
}
private Queue<IRowList> rows = new Queue<IRowList>();
public RowQueue()
{}
}
}
}
}
