/*
 * Wraps result sets and runs cache queries. TrackingResultSet forwards every call to an inner
 * result set. On each Next it keeps the largest value seen in a tracking column, found by matching
 * settings.I against column aliases and names. It can also build a key string from the configured
 * key columns, or hide the tracking column by shifting indexes. RowNumberResultSet adds a trailing
 * column that holds a counter bumped on each Next. CacheTableStatement rewrites the parsed
 * statement, creates the target table first when the parser holds an insert, and then executes.
 * CheckCacheStatement hands its parsed check to a CacheChecker. Both executors throw in
 * BeforePrepare when ivg is set and the connection lacks the matching operation flag.
 */
using System;
using EvdeFen.Sql;
using IResultSet = EvdeFen.Sql.IResultSet;

namespace DataAccess {
	/// <summary>
	/// Result-set decorator: values are read through from the inner set, while Next also records a
	/// running maximum and a per-row key as side effects.
	/// </summary>
	internal class TrackingResultSet : IResultSet {
	  private ConnectionSettings settings;
	  private IResultSet inner;
	  private ColumnInfo[] metadata;
	  private bool hideTrackingColumn;
	  /// <summary>
	  /// Null until the first non-null tracking value arrives. After that its runtime type follows
	  /// the conversions in UpdateMaxValue.
	  /// </summary>
	  private object maxValue;
	  private string[] keyColumns;
	  private int[] keyIndexes;
	  /// <summary>
	  /// Reused for every row, so it only ever holds the key of the row Next last reached.
	  /// </summary>
	  private TextBuffer keyBuffer;
	  private bool trackKeys;
	  /// <summary>
	  /// -1 means no column matched settings.I. In that case Next records no maximum.
	  /// </summary>
	  private int trackingIndex = -1;
	  /// <summary>
	  /// Keeps 6 only when settings.L is false and no tracking column was found, because
	  /// ResolveTrackingType overwrites it otherwise.
	  /// </summary>
	  private int trackingType = 6;

	  public TrackingResultSet(IResultSet resultSet, ConnectionSettings connectionSettings, bool hideColumn) {
		this.inner = resultSet;
		settings = connectionSettings;
		hideTrackingColumn = hideColumn;
		// Key tracking needs all three: settings.L true, the tracking column not hidden, and a
		// non-empty asi list.
		if (settings.L && !hideTrackingColumn && connectionSettings.asi != null && connectionSettings.asi.Length != 0) {
		  keyColumns = connectionSettings.asi;
		  keyIndexes = new int[keyColumns.Length];
		  keyBuffer = new TextBuffer();
		  // Must run after keyIndexes is allocated. A key name with no matching column keeps slot
		  // value 0, the array default, so column 0 is read for it.
		  ResolveKeyIndexes();
		  trackKeys = true;
		}
		// Order matters: ResolveTrackingType reads trackingIndex, so the column has to be located
		// first.
		FindTrackingColumn();
		ResolveTrackingType();
	  }

	  public virtual bool Previous() {
		return inner.Previous();
	  }

	  /// <summary>
	  /// Only Next updates the maximum and the key. Previous and Absolute move the cursor without
	  /// touching either, so rows reached that way are not counted.
	  /// </summary>
	  public virtual bool Next() {
		bool hasRow = inner.Next();
		if (trackingIndex > -1 & hasRow) {
		  object value = inner.GetValue(trackingIndex, trackingType);
		  UpdateMaxValue(value);
		}
		if (trackKeys & hasRow) {
		  // Clears the previous row's key before rebuilding it. For example, key values "1" and
		  // "2" give "1,,2".
		  keyBuffer.Truncate(0);
		  for (int i = 0; i < keyIndexes.Length; i++) {
			// Each key column is read with type code 16 and cast to string.
			keyBuffer.Append((string)inner.GetValue(keyIndexes[i], 16));
			if (i < keyIndexes.Length - 1) {
			  keyBuffer.Append(",,");
			}
		  }
		}
		return hasRow;
	  }

	  public virtual bool Absolute(int row) {
		return inner.Absolute(row);
	  }

	  public virtual void Close() {
		inner.Close();
	  }

	  /// <summary>
	  /// Built once and cached. Later calls return the same array.
	  /// </summary>
	  public virtual ColumnInfo[] GetMetadata() {
		if (metadata == null) {
		  if (hideTrackingColumn) {
			ColumnInfo[] columns = inner.GetMetadata();
			// Assumes the tracking column was found (trackingIndex > -1); otherwise the last column
			// would overflow the shorter array.
			ColumnInfo[] visible = new ColumnInfo[columns.Length - 1];
			int i = 0;
			int count = 0;
			for (; i < columns.Length; i++) {
			  if (i != trackingIndex) {
				visible[count++] = columns[i];
			  }
			}
			metadata = visible;
		  } else {
			metadata = inner.GetMetadata();
		  }
		}
		return metadata;
	  }

	  public virtual object GetValue(int column) {
		// Maps a visible index to the inner index when the tracking column is hidden. With
		// trackingIndex 2, visible column 1 reads inner column 1 and visible column 2 reads inner
		// column 3.
		if (hideTrackingColumn && column >= trackingIndex) {
		  column++;
		}
		return inner.GetValue(column);
	  }

	  public virtual object GetValue(int column, int type) {
		if (hideTrackingColumn && column >= trackingIndex) {
		  column++;
		}
		return inner.GetValue(column, type);
	  }

	  public virtual int GetColumnCount() {
		return inner.GetColumnCount();
	  }

	  public virtual int GetRowsAffected() {
		return inner.GetRowsAffected();
	  }

	  public virtual void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
		inner.AddNextPageWatcher(watcher);
	  }

	  /// <summary>
	  /// Returns null until Next has seen a non-null tracking value.
	  /// </summary>
	  public virtual object GetMaxValue() {
		return maxValue;
	  }

	  /// <summary>
	  /// Returns null when key tracking is off. Otherwise returns the key built by the most recent
	  /// successful Next.
	  /// </summary>
	  public virtual string? GetCachedKey() {
		if (keyBuffer == null) {
		  return null;
		}
		return keyBuffer.ToString();
	  }

	  /// <summary>
	  /// When settings.L is set, code 16 is forced whatever the column's own type, so
	  /// UpdateMaxValue then compares values as strings.
	  /// </summary>
	  private void ResolveTrackingType() {
		if (settings.L) {
		  trackingType = 16;
		  return;
		}
		if (trackingIndex > -1) {
		  trackingType = inner.GetMetadata()[trackingIndex].GetDataType();
		}
	  }

	  /// <summary>
	  /// The first matching column wins. For each column the alias is checked before the name, and
	  /// a null alias is skipped.
	  /// </summary>
	  private void FindTrackingColumn() {
		ColumnInfo[] columns = inner.GetMetadata();
		for (int i = 0; i < columns.Length; i++) {
		  if (columns[i].GetColumnAlias() != null && StringUtil.Iq(settings.I, columns[i].GetColumnAlias())) {
			trackingIndex = i;
			return;
		  }
		  if (StringUtil.Iq(settings.I, columns[i].GetColumnName())) {
			trackingIndex = i;
			return;
		  }
		}
	  }

	  /// <summary>
	  /// Normalizes the value first: under code 5 a DateTimeValue becomes a DateValue, and a raw
	  /// DateTime is wrapped in a DateTimeValue. The first non-null value becomes the maximum
	  /// outright. Later values replace it only when the comparison for the current type code says
	  /// they are greater, so type codes not listed here keep the first value.
	  /// </summary>
	  private void UpdateMaxValue(object? value) {
		if (value == null) {
		  return;
		}
		if (trackingType == 5) {
		  value = DateValue.FromDateTime(((DateTimeValue)value).iN());
		} else if (value is DateTime) {
		  value = new DateTimeValue((DateTime)value);
		}
		if (maxValue == null) {
		  maxValue = value;
		  return;
		}
		if (trackingType == 6) {
		  if (((DateTimeValue)value).ii((DateTimeValue)maxValue) > 0) {
			maxValue = value;
			return;
		  }
		} else if (trackingType == 5) {
		  if (((DateValue)value).CompareTo((DateValue)maxValue) > 0) {
			maxValue = value;
			return;
		  }
		} else if (trackingType == 12) {
		  if ((long)value > (long)maxValue) {
			maxValue = value;
			return;
		  }
		} else if (trackingType == 11) {
		  if ((int)value > (int)maxValue) {
			maxValue = value;
			return;
		  }
		} else if (trackingType == 16) {
		  string current = (string)value;
		  string previous = (string)maxValue;
		  // Two "0x"-prefixed strings are compared with CompareTo only when their lengths are
		  // equal. Values of different lengths never replace the maximum.
		  if (current.StartsWith("0x") && previous.StartsWith("0x")) {
			if (current.Length == previous.Length && current.CompareTo(previous) > 0) {
			  maxValue = value;
			  return;
			}
		  } else if (current.StartsWith("mysql_cdc") && previous.StartsWith("mysql_cdc")) {
			string[] previousParts = CdcNameParser.V(previous);
			string[] currentParts = CdcNameParser.V(current);
			int order = currentParts[1].CompareTo(previousParts[1]);
			if (order == 0) {
			  int previousPosition = StringUtil.Kh(previousParts[2], 0);
			  if (StringUtil.Kh(currentParts[2], 0) > previousPosition) {
				maxValue = value;
				return;
			  }
			} else if (order > 0) {
			  maxValue = value;
			  return;
			}
		  } else if (StringUtil.sp(current) && StringUtil.sp(previous) && StringUtil.KC(current, long.MinValue) > StringUtil.KC(previous, long.MinValue)) {
			maxValue = value;
		  }
		}
	  }

	  /// <summary>
	  /// Each key name takes the index of the first inner column whose name matches it through
	  /// StringUtil.Iq.
	  /// </summary>
	  private void ResolveKeyIndexes() {
		ColumnInfo[] columns = inner.GetMetadata();
		for (int i = 0; i < keyColumns.Length; i++) {
		  for (int j = 0; j < columns.Length; j++) {
			if (StringUtil.Iq(keyColumns[i], columns[j].GetColumnName())) {
			  keyIndexes[i] = j;
			  break;
			}
		  }
		}
	  }
	}

	/// <summary>
	/// Adds one extra trailing column whose value is a counter. The counter is bumped before the
	/// inner Next, so the first row reads 1. The final Next that returns false also bumps it.
	/// Previous and Absolute leave it unchanged.
	/// </summary>
	internal sealed class RowNumberResultSet : IResultSet {
	  private IResultSet inner;
	  private ColumnInfo[] metadata;
	  private int rowNumber;
	  private string columnName;

	  public RowNumberResultSet(IResultSet resultSet, string name) {
		inner = resultSet;
		columnName = name;
	  }

	  public bool Previous() {
		return inner.Previous();
	  }

	  public bool Next() {
		rowNumber++;
		return inner.Next();
	  }

	  public bool Absolute(int row) {
		return inner.Absolute(row);
	  }

	  public void Close() {
		inner.Close();
	  }

	  /// <summary>
	  /// The extra column's ordinal is one above the largest inner ordinal. Catalog, schema and
	  /// table are copied from inner column 0, so at least one inner column is required.
	  /// </summary>
	  public ColumnInfo[] GetMetadata() {
		if (metadata == null) {
		  ColumnInfo[] columns = inner.GetMetadata();
		  ColumnInfo[] result;
		  int maxOrdinal;
		  ColumnInfo[] created = new MetaInfo[columns.Length + 1];
		  result = created;
		  maxOrdinal = columns[0].GetOrdinal();
		  for (int i = 0; i < columns.Length; i++) {
			result[i] = columns[i];
			maxOrdinal = columns[i].GetOrdinal() > maxOrdinal ? columns[i].GetOrdinal() : maxOrdinal;
		  }
		  result[columns.Length] = new MetaInfo(maxOrdinal + 1, columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName(), columns[0].GetTableName(), columnName, columnName, 11, 0, 10, 0, 0, false, false, false, false, true, true, true, "", null, null);
		  metadata = result;
		}
		return metadata;
	  }

	  /// <summary>
	  /// Compares against the cached metadata array, so GetMetadata must have been called before
	  /// any value is read.
	  /// </summary>
	  public object GetValue(int column) {
		if (column == this.metadata.Length - 1) {
		  return rowNumber;
		}
		return inner.GetValue(column);
	  }

	  public object GetValue(int column, int type) {
		if (column == this.metadata.Length - 1) {
		  return rowNumber;
		}
		return inner.GetValue(column, type);
	  }

	  public int GetColumnCount() {
		return inner.GetColumnCount() + 1;
	  }

	  public int GetRowsAffected() {
		return inner.GetRowsAffected();
	  }

	  public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
		inner.AddNextPageWatcher(watcher);
	  }
	}

	internal class CacheTableStatement : QueryExecutor {
	  protected internal override void BeforePrepare() {
		base.BeforePrepare();
		if (ivg && !Connection.Sd(OperationNames.SysConnectionPropsFlag)) {
		  throw ErrorFactory.Y("CacheTableStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"CACHE"});
		}
	  }

	  /// <summary>
	  /// The parameter collection is created lazily. When SqlParameterizer.Modify reports a change,
	  /// the statement is rebuilt with the "Sqlite" builder and re-parsed, so Table is resolved
	  /// from the rewritten parser before the base refresh runs.
	  /// </summary>
	  protected internal override void RefreshTable() {
		if (iva == null) {
		  iva = new QueryParameterCollection();
		}
		if (new SqlParameterizer(Connection, iva).Modify(Parser)) {
		  SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
		  Parser = SqlParser.Parse(builder.Build(Parser.GetStatement()));
		}
		Table = ResolveTableForParser();
		base.RefreshTable();
	  }

	  /// <summary>
	  /// For an insert, the cache table is ensured before the statement is created. On any failure
	  /// the original query text and the error are logged, and the error is rethrown wrapped by
	  /// ErrorResponseFactory.l.
	  /// </summary>
	  protected internal override IResultSet ExecuteResult() {
		IDataAccess dataAccess = Connection.QK(false);
		if (Parser.GetInsert() != null) {
		  EnsureCacheTable(dataAccess, Table);
		}
		try {
		  Statement = dataAccess.CreateStatement(new SQLQuery(Parser, MaxRows, (string)null, (string)null));
		  return dataAccess.ExecuteQuery(Statement, iva, Timeout);
		} catch (Exception ex) {
		  Connection.Z(0, LogEntry2.ExecOrigin, "Executed query: {0}. ", new object[]{Parser.GetOriginal()});
		  Connection.Z(0, LogEntry2.SqlCache, "Cache failed: {0}.", new object[]{StringUtil.sw(ex)});
		  throw ErrorResponseFactory.l(ex);
		}
	  }

	  /// <summary>
	  /// Runs only when ColumnDefinitionFactory.U returns true. Any "]" in the table name is
	  /// doubled inside the brackets, so a]b becomes [a]]b]. Results and statement are closed in
	  /// finally even if Execute throws.
	  /// </summary>
	  private void EnsureCacheTable(IDataAccess dataAccess, SqlTable table) {
		if (ColumnDefinitionFactory.U(dataAccess, table)) {
		  string query = "CACHE SCHEMA ONLY SELECT * FROM [" + (table.GetName() ?? "").Replace("]", "]]") + "]";
		  IResultSet results = null;
		  QueryExecutor statement = new StatementFactory().LocateRow(Connection, 1, query);
		  try {
			results = statement.Execute(null);
			results.Close();
		  } finally {
			if (results != null) {
			  results.Close();
			}
			if (statement != null) {
			  statement.Close();
			}
		  }
		}
	  }
	}

	internal sealed class CheckCacheStatement : QueryExecutor {
	  protected internal override void BeforePrepare() {
		base.BeforePrepare();
		if (ivg && !Connection.Sd(OperationNames.CacheFlag)) {
		  throw ErrorFactory.Y("CheckCacheStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"CACHECACHE"});
		}
	  }

	  /// <summary>
	  /// All the work is delegated to CacheChecker, using this executor's data access and the check
	  /// parsed from the statement.
	  /// </summary>
	  protected internal override IResultSet ExecuteResult() {
		CacheChecker checker = new CacheChecker(Connection);
		return checker.ExecuteCheckCache(GetDataAccess(), Parser.GetCheckCache());
	  }
	}
}
