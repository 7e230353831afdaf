/*
 * Moves bulk rows between callers and table stores, and sets up the local cache those stores use.
 * ResolveTarget in BulkRowsManager decides, from a '#' suffix on the table name, whether a table
 * goes to the connection's transaction or to its default database. The manager then creates,
 * fills, queries or drops the table and hands rows back as a RowSource. CachedRowSource reads an
 * in-memory TempTableStore and ResultSetRowSource reads a live result set, and ColumnBinding
 * matches a RowSource's columns to table column metadata and finds key columns. CacheSettings,
 * CacheFileConnection and CacheEntry work out cache file paths and provider strings, clear cache
 * files that have gone stale, and decide when a cached item has expired.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Sql = EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// Pairs the columns a caller asked for with table column metadata and with ordinals in a
    /// RowSource, then finds the key columns. Subclasses hook in through Initialize, OnColumnBound
    /// and IsKeyColumn.
    /// </summary>
    internal class ColumnBinding
    {
        /// <summary>
        /// Set only by SetKeyIndexes, one name per entry of KeyColumnIndexes, taken from
        /// ColumnInfos at that index.
        /// </summary>
        public string[] KeyColumnNames;

        /// <summary>
        /// Positions into ColumnInfos. They come from the source's key names when it has some,
        /// otherwise from FindKeyIndexes.
        /// </summary>
        public int[] KeyColumnIndexes;

        /// <summary>
        /// One entry per requested column, holding the name exactly as the column reports it.
        /// </summary>
        public readonly string[] ColumnNames;

        /// <summary>
        /// Sized by the table columns, not the requested ones. An entry stays null when no column
        /// set was found, or when an exact-match lookup fails.
        /// </summary>
        public readonly Sql.ColumnInfo[] ColumnInfos;

        /// <summary>
        /// Lower-cased table column names, filled only for indexes below the requested column
        /// count.
        /// </summary>
        public readonly string[] LowerColumnNames;

        /// <summary>
        /// Source ordinals looked up with the lower-cased requested name. Both row sources here
        /// give -1 for a name they cannot find.
        /// </summary>
        public readonly int[] ColumnOrdinals;

        /// <summary>
        /// Makes one SqlGeneralColumn on the given table for each entry columnSet.g(i), with i
        /// running from 0 up to columnSet.t(). It is used only when the caller passed no table
        /// columns.
        /// </summary>
        private static Sql.SqlCollection<Sql.SqlColumn> BuildColumns(Sql.SqlTable table, ColumnSet columnSet)
        {
            Sql.SqlCollection<Sql.SqlColumn> sqlCollection = new Sql.SqlCollection<Sql.SqlColumn>();
            for (int i = 0; i < columnSet.t(); i++)
            {
                sqlCollection.Add(new Sql.SqlGeneralColumn(table, columnSet.g(i)));
            }
            return sqlCollection;
        }

        /// <summary>
        /// Same as the full constructor, with exactMatch false and no column set supplied.
        /// </summary>
        public ColumnBinding(RowSource source, Sql.SqlCollection<Sql.SqlColumn> columns, Sql.SqlCollection<Sql.SqlColumn> tableColumns, Sql.SqlTable table, Sql.IDataConnection connection)
            : this(source, columns, tableColumns, table, connection, false)
        {
        }

        public ColumnBinding(RowSource source, Sql.SqlCollection<Sql.SqlColumn> columns, Sql.SqlCollection<Sql.SqlColumn> tableColumns, Sql.SqlTable table, Sql.IDataConnection connection, bool exactMatch)
            : this(source, columns, tableColumns, table, null, connection, exactMatch)
        {
        }

        /// <summary>
        /// Loads a column set for the table when none is given, and builds table columns from it
        /// when tableColumns is empty. It then binds each requested column in turn. The loop reads
        /// tableColumns.Get(i) for every requested index, so tableColumns must hold at least as
        /// many entries as columns.
        /// </summary>
        public ColumnBinding(RowSource source, Sql.SqlCollection<Sql.SqlColumn> columns, Sql.SqlCollection<Sql.SqlColumn> tableColumns, Sql.SqlTable table, ColumnSet columnSet, Sql.IDataConnection connection, bool exactMatch)
        {
            if (table != null && columnSet == null)
            {
                columnSet = HashUtil.E(connection, table.GetCatalog(), table.GetSchema(), table.GetName());
            }
            if (tableColumns.Size() == 0 && columnSet != null)
            {
                tableColumns = BuildColumns(table, columnSet);
            }
            ColumnNames = new string[columns.Size()];
            ColumnInfos = new Sql.ColumnInfo[tableColumns.Size()];
            LowerColumnNames = new string[tableColumns.Size()];
            ColumnOrdinals = new int[tableColumns.Size()];
            // Initialize runs after the arrays exist but before any OnColumnBound call, so a
            // subclass can set up its own state sized to the same columns.
            Initialize();
            for (int i = 0; i < columns.Size(); i++)
            {
                ColumnNames[i] = columns.Get(i).GetColumnName();
                // The source lookup uses the lower-cased name. CachedRowSource also tries the name
                // as given, and ResultSetRowSource compares it with StringUtil2.f.
                ColumnOrdinals[i] = source.GetOrdinal(ColumnNames[i].ToLower());
                LowerColumnNames[i] = tableColumns.Get(i).GetColumnName().ToLower();
                if (columnSet != null)
                {
                    // ColumnInfo is chosen one of three ways. With exactMatch, an index of -1 from
                    // columnSet.d leaves the entry null. With the FlexibleSchema option on, a name
                    // that columnSet.y rejects still gets a ColumnInfo built from its name and
                    // alias. Otherwise columnSet.u is used directly.
                    if (exactMatch)
                    {
                        int num = columnSet.d(tableColumns.Get(i).GetColumnName(), null);
                        ColumnInfos[i] = ((num == -1) ? null : columnSet.S(num));
                    }
                    else if (((ODataConnection2)connection).GetBoolOption(Sql.DbOptions.FlexibleSchema, false))
                    {
                        ColumnInfos[i] = (columnSet.y(tableColumns.Get(i).GetColumnName()) ? columnSet.u(tableColumns.Get(i).GetColumnName()) : new Sql.ColumnInfo(tableColumns.Get(i).GetColumnName(), tableColumns.Get(i).GetAlias()));
                    }
                    else
                    {
                        ColumnInfos[i] = columnSet.u(tableColumns.Get(i).GetColumnName());
                    }
                }
                OnColumnBound(i);
            }
            // Keys are found only after every ColumnInfo is filled, because FindKeyIndexes scans
            // the whole array.
            LoadKeyColumns(source);
        }

        public virtual void Initialize()
        {
        }

        public virtual void OnColumnBound(int index)
        {
        }

        /// <summary>
        /// Keeps the array it is given and reads names from ColumnInfos. Every index must be in
        /// range and point at a non-null entry, or the lookup throws.
        /// </summary>
        public void SetKeyIndexes(int[] indexes)
        {
            KeyColumnIndexes = indexes;
            KeyColumnNames = new string[KeyColumnIndexes.Length];
            for (int i = 0; i < KeyColumnIndexes.Length; i++)
            {
                KeyColumnNames[i] = ColumnInfos[KeyColumnIndexes[i]].GetColumnName();
            }
        }

        /// <summary>
        /// Prefers the key names the source reports and turns each one into a source ordinal. Those
        /// ordinals are then used as positions into ColumnInfos, so the two orders must line up and
        /// every listed key must resolve. A null list, as from ResultSetRowSource, falls back to
        /// the key flags in the metadata.
        /// </summary>
        protected internal virtual void LoadKeyColumns(RowSource source)
        {
            if (ColumnInfos == null)
            {
                return;
            }
            string[] array = source.GetKeyColumnNames();
            if (array == null)
            {
                SetKeyIndexes(FindKeyIndexes());
                return;
            }
            KeyColumnIndexes = new int[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                KeyColumnIndexes[i] = source.GetOrdinal(array[i]);
            }
            SetKeyIndexes(KeyColumnIndexes);
        }

        /// <summary>
        /// Collects, in column order, the indexes whose ColumnInfo is non-null and passes
        /// IsKeyColumn. For example, metadata [Id (key), Name, null] gives [0], and metadata with
        /// no key columns gives an empty array.
        /// </summary>
        private int[] FindKeyIndexes()
        {
            ItemList2<int> indexes = new ItemList2<int>();
            for (int i = 0; i < ColumnInfos.Length; i++)
            {
                if (ColumnInfos[i] != null && IsKeyColumn(ColumnInfos[i]))
                {
                    indexes.Add(i);
                }
            }
            int[] array = new int[indexes.Ux()];
            for (int j = 0; j < indexes.Ux(); j++)
            {
                array[j] = indexes.VI(j);
            }
            return array;
        }

        /// <summary>
        /// Override point. The default trusts the metadata's own key flag.
        /// </summary>
        protected internal virtual bool IsKeyColumn(Sql.ColumnInfo columnInfo)
        {
            return columnInfo.GetIsKey();
        }
    }

    /// <summary>
    /// Forward-only row reader that ColumnBinding and BulkRowsManager use. Callers advance first,
    /// then read values by ordinal from the current row.
    /// </summary>
    internal abstract class RowSource
    {
        public abstract bool Advance();

        public abstract string[] GetColumnNames();

        /// <summary>
        /// May return null. ColumnBinding then works out keys from column metadata instead.
        /// </summary>
        public abstract string[] GetKeyColumnNames();

        public abstract int GetOrdinal(string name);

        public abstract int GetRowCount();

        public abstract bool HasValue(int index);

        public abstract string GetStringValue(int index);

        /// <summary>
        /// Both row sources here return -1 when there is nothing to read. ResultSetRowSource throws
        /// instead of reading.
        /// </summary>
        public abstract int ReadBytes(int index, byte[] buffer, int offset, int count);

        public abstract void Close();
    }

    /// <summary>
    /// Walks the rows held by a TempTableStore, one at a time.
    /// </summary>
    internal sealed class CachedRowSource : RowSource
    {
        /// <summary>
        /// Rows taken from the store when the source is built. Close sets this to null.
        /// </summary>
        private ItemList2<DataRow2> rows;

        /// <summary>
        /// Name-to-ordinal map used by GetOrdinal. When present, it also sends ReadBytes through
        /// the ODataEntryReader path.
        /// </summary>
        private ArgumentList columnIndexes;

        /// <summary>
        /// Starts at -1, so the first Advance lands on row 0.
        /// </summary>
        private int position;

        /// <summary>
        /// Row picked by the last successful Advance, and null before that. While it is null,
        /// HasValue gives true and the readers give null or -1.
        /// </summary>
        private DataRow2 current;

        private int rowCount;

        private string[] columnNames;

        private string[] keyColumnNames;

        /// <summary>
        /// A null store leaves a source with no rows, no map and no names, so Advance is false
        /// straight away and GetOrdinal is -1. The key list is kept only when the store has at
        /// least one key name.
        /// </summary>
        public CachedRowSource(TempTableStore store)
        {
            position = -1;
            rowCount = 0;
            if (store != null)
            {
                columnIndexes = store.W();
                rows = store.m();
                rowCount = rows.Ux();
                ItemList2<string> keys = store.C();
                if (keys != null && keys.Ux() > 0)
                {
                    keyColumnNames = keys.H();
                }
                Sql.ColumnInfo[] array = store.N();
                int num = array.Length;
                columnNames = new string[num];
                for (int i = 0; i < num; i++)
                {
                    columnNames[i] = array[i].GetColumnName();
                }
            }
        }

        /// <summary>
        /// Tries the name as given, then lower-cased. For example, "Name" that is not in the map is
        /// tried again as "name", and -1 means neither was found.
        /// </summary>
        public override int GetOrdinal(string s)
        {
            if (columnIndexes == null)
            {
                return -1;
            }
            if (columnIndexes.ContainsKey(s))
            {
                return (int)columnIndexes.B(s);
            }
            s = s.ToLower();
            if (columnIndexes.ContainsKey(s))
            {
                return (int)columnIndexes.B(s);
            }
            return -1;
        }

        /// <summary>
        /// Position keeps rising on every call, so after the last row each further call stays
        /// false.
        /// </summary>
        public override bool Advance()
        {
            position++;
            if (position < rowCount)
            {
                current = rows.VI(position);
                return true;
            }
            return false;
        }

        public override string[] GetColumnNames()
        {
            return columnNames;
        }

        public override string[] GetKeyColumnNames()
        {
            return keyColumnNames;
        }

        public override int GetRowCount()
        {
            return rowCount;
        }

        /// <summary>
        /// A slot holding the very ProviderBase2.SyncRoot object, compared by reference, counts as
        /// having a value. A plain null does not.
        /// </summary>
        public override bool HasValue(int n)
        {
            if (current != null)
            {
                string value = current.Dq(n);
                if (ProviderBase2.SyncRoot == (object)value)
                {
                    return true;
                }
                if (value == null)
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// The same SyncRoot marker that HasValue treats as present reads back here as null.
        /// </summary>
        public override string GetStringValue(int n)
        {
            if (current != null)
            {
                string value = current.Dq(n);
                if (ProviderBase2.SyncRoot == (object)value)
                {
                    return null;
                }
                return value;
            }
            return null;
        }

        /// <summary>
        /// Sends the current row's value to IRequestBody.d with the caller's buffer, offset and
        /// count. The SyncRoot marker, a value that is not a body, or no current row all give -1.
        /// An IOException from the body is wrapped in ConnectorException.
        /// </summary>
        public override int ReadBytes(int n, byte[] ba, int im, int mod)
        {
            if (current != null)
            {
                object obj;
                if (columnIndexes != null)
                {
                    obj = ((ODataEntryReader)(object)current).K().N().W(n);
                }
                else
                {
                    obj = current.Dq(n);
                }
                if (ProviderBase2.SyncRoot == obj)
                {
                    return -1;
                }
                if (obj is IRequestBody)
                {
                    try
                    {
                        return ((IRequestBody)obj).d(ba, im, mod);
                    }
                    catch (IOException original)
                    {
                        throw new ConnectorException("", StringUtil.CJ(original), original);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Drops the map and the rows, so later GetOrdinal calls return -1. The store itself is not
        /// touched.
        /// </summary>
        public override void Close()
        {
            columnIndexes = null;
            rows = null;
        }
    }

    /// <summary>
    /// Wraps a query result and the statement that produced it. Close releases both of them.
    /// </summary>
    internal sealed class ResultSetRowSource : RowSource
    {
        private Sql.IResultSet resultSet;

        private Sql.IDataStatement statement;

        private string[] columnNames;

        /// <summary>
        /// If reading metadata fails, the source is left with no column names instead of throwing.
        /// </summary>
        public ResultSetRowSource(Sql.IDataStatement dse, Sql.IResultSet rse)
        {
            statement = dse;
            resultSet = rse;
            Sql.ColumnInfo[] array = null;
            int num = 0;
            try
            {
                array = resultSet.GetMetadata();
                num = array.Length;
            }
            catch (Exception)
            {
            }
            columnNames = new string[num];
            for (int i = 0; i < num; i++)
            {
                columnNames[i] = array[i].GetColumnName();
            }
        }

        /// <summary>
        /// Reads the metadata again on every call and returns the first column that StringUtil2.f
        /// matches. Any failure comes back as -1, not as an exception.
        /// </summary>
        public override int GetOrdinal(string s)
        {
            if (resultSet == null)
            {
                return -1;
            }
            try
            {
                Sql.ColumnInfo[] metadata = resultSet.GetMetadata();
                int num = metadata?.Length ?? 0;
                for (int i = 0; i < num; i++)
                {
                    Sql.ColumnInfo columnInfo = metadata[i];
                    if (StringUtil2.f(s, columnInfo.GetColumnName()))
                    {
                        return i;
                    }
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }

        public override bool Advance()
        {
            if (resultSet != null)
            {
                try
                {
                    // A failure while advancing is thrown, as in HasValue, not taken as the end.
                    return resultSet.Next();
                }
                catch (Exception ex)
                {
                    throw new ConnectorException("", StringUtil.CJ(ex), ex);
                }
            }
            return false;
        }

        public override string[] GetColumnNames()
        {
            return columnNames;
        }

        /// <summary>
        /// Always null, so ColumnBinding falls back to the metadata key flags.
        /// </summary>
        public override string[] GetKeyColumnNames()
        {
            return null;
        }

        public override int GetRowCount()
        {
            throw ErrorFactory.N("NotImplemented", "This feature is not yet implemented.", Array.Empty<object>());
        }

        /// <summary>
        /// Tests whether a value exists by fetching it and throwing the result away.
        /// ValueMissingException means false, and any other error is wrapped and thrown.
        /// </summary>
        public override bool HasValue(int n)
        {
            if (resultSet != null)
            {
                try
                {
                    resultSet.GetValue(n);
                    return true;
                }
                catch (ValueMissingException)
                {
                    return false;
                }
                catch (Exception ex2)
                {
                    throw new ConnectorException("", StringUtil.CJ(ex2), ex2);
                }
            }
            return false;
        }

        /// <summary>
        /// Missing values give null, not an error, while other failures are wrapped and thrown.
        /// </summary>
        public override string GetStringValue(int n)
        {
            if (resultSet != null)
            {
                try
                {
                    return (string)resultSet.GetValue(n, 16);
                }
                catch (ValueMissingException)
                {
                }
                catch (Exception ex2)
                {
                    throw new ConnectorException("", StringUtil.CJ(ex2), ex2);
                }
            }
            return null;
        }

        public override int ReadBytes(int n, byte[] ba, int im, int mod)
        {
            throw ErrorFactory.N("", "Not Implemented.", Array.Empty<object>());
        }

        /// <summary>
        /// Each close has its own try, so a failure closing the result set does not stop the
        /// statement from closing.
        /// </summary>
        public override void Close()
        {
            try
            {
                resultSet.Close();
            }
            catch (Exception)
            {
            }
            try
            {
                statement.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Runs table operations for bulk rows. Each call first goes through ResolveTarget, which picks
    /// the data access for the table and strips a recognised '#' suffix from its name.
    /// </summary>
    internal class BulkRowsManager
    {
        /// <summary>
        /// Built lazily by GetResultColumns and then reused. Changes to the extension or option
        /// made after the first call are not picked up unless this is set back to null.
        /// </summary>
        public ItemList2<Sql.ColumnInfo> ResultInfoColumns;

        private ODataConnection2 connection;

        public BulkRowsManager(ODataConnection2 msy)
        {
            connection = msy;
        }

        /// <summary>
        /// Starts with five fixed LastResultInfo columns at ordinals 0 to 4. It then adds the
        /// bulk-info extension's columns if there is an extension. Otherwise it reads the
        /// ExternalBulkInfoColumns option, which may be a ColumnInfo array added as is, or a string
        /// array where each name becomes a column built with 16 and 255.
        /// </summary>
        public ItemList2<Sql.ColumnInfo> GetResultColumns()
        {
            if (ResultInfoColumns == null)
            {
                ResultInfoColumns = new ItemList2<Sql.ColumnInfo>();
                ResultInfoColumns.Add(new Sql.ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
                ResultInfoColumns.Add(new Sql.ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
                ResultInfoColumns.Add(new Sql.ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
                ResultInfoColumns.Add(new Sql.ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
                ResultInfoColumns.Add(new Sql.ColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
                IColumnProvider provider = connection.GetBulkInfoExtension();
                if (provider != null)
                {
                    Sql.ColumnInfo[] array = provider.GetColumnInfos();
                    if (array != null)
                    {
                        for (int i = 0; i < array.Length; i++)
                        {
                            ResultInfoColumns.Add(array[i]);
                        }
                    }
                }
                else
                {
                    object obj = connection.GetOption(Sql.DbOptions.ExternalBulkInfoColumns);
                    if (obj is Sql.ColumnInfo[])
                    {
                        Sql.ColumnInfo[] array2 = (Sql.ColumnInfo[])obj;
                        for (int j = 0; j < array2.Length; j++)
                        {
                            ResultInfoColumns.Add(array2[j]);
                        }
                    }
                    else if (obj is string[])
                    {
                        string[] array3 = (string[])obj;
                        for (int k = 0; k < array3.Length; k++)
                        {
                            ResultInfoColumns.Add(new Sql.ColumnInfo(array3[k], 16, 255));
                        }
                    }
                }
            }
            return ResultInfoColumns;
        }

        public Sql.IDataAccess GetDataAccessByName(string name)
        {
            return GetDataAccess(Sql.SqlTable.CreateBuilder(name).Build());
        }

        /// <summary>
        /// Gives null when ResolveTarget gives null. The ResolveTarget shown always builds a
        /// target.
        /// </summary>
        public Sql.IDataAccess GetDataAccess(Sql.SqlTable table)
        {
            TableTarget target = ResolveTarget(table);
            if (target != null)
            {
                return target.DataAccess;
            }
            return null;
        }

        /// <summary>
        /// Builds and parses a SELECT * over the bracket-quoted, suffix-stripped name, then
        /// prepares it on the resolved data access. It does not run the statement.
        /// </summary>
        public Sql.IDataStatement CreateSelectStatement(Sql.SqlTable table)
        {
            connection.WriteNamedCount("Query data from BulkRows table:" + table.GetFullName(), 3);
            TableTarget target = ResolveTarget(table);
            SqlStringBuilder builder = new SqlStringBuilder();
            builder.OGI("SELECT * FROM ").OGI(GetQuotedName(target));
            Sql.SQLQuery statement = new Sql.SQLQuery(Sql.SqlParser.Parse(builder.ToString()), 1);
            return target.DataAccess.CreateStatement(statement);
        }

        public DataRow2[] QueryRowsByName(string name)
        {
            return QueryRows(Sql.SqlTable.CreateBuilder(name).Build());
        }

        /// <summary>
        /// Reads the stored rows directly, so the target must be an InMemoryDataAccess. Any other
        /// type throws InvalidCastException.
        /// </summary>
        public DataRow2[] QueryRows(Sql.SqlTable table)
        {
            TableTarget target = ResolveTarget(table);
            connection.WriteNamedCount("Query data from BulkRows table:" + table.GetFullName(), 3);
            return ((InMemoryDataAccess)target.DataAccess).GetTableRows(target.Table);
        }

        /// <summary>
        /// In-memory targets are read straight from their store, which is fetched with
        /// GetOrCreateTable and false. Other targets run a SELECT *, and the ResultSetRowSource
        /// that comes back owns the statement and result set, so the caller must Close it.
        /// </summary>
        public RowSource OpenRowSource(Sql.SqlTable table)
        {
            TableTarget target = ResolveTarget(table);
            if (target.DataAccess is InMemoryDataAccess)
            {
                connection.WriteNamedCount("Query data from BulkRows table:" + table.GetFullName(), 3);
                return new CachedRowSource(((InMemoryDataAccess)target.DataAccess).GetOrCreateTable(target.Table, false));
            }
            Sql.IDataStatement dataStatement = CreateSelectStatement(table);
            Sql.IResultSet rse = GetDataAccess(table).ExecuteQuery(dataStatement, (Sql.QueryParameterCollection)null, 0);
            return new ResultSetRowSource(dataStatement, rse);
        }

        /// <summary>
        /// Works only on targets that can resolve a TempTableStore. A table that cannot be found
        /// throws, naming the table as the caller gave it, and any other data access is refused.
        /// </summary>
        public void ApplyUpdates(Sql.SqlTable table, ObjectList rwe)
        {
            TableTarget target = ResolveTarget(table);
            if (target.DataAccess is ITableResolver)
            {
                TempTableStore store = ((ITableResolver)target.DataAccess).ResolveTable(target.Table);
                if (store == null)
                {
                    throw new ConnectorException("", ErrorFactory.m("The table [{0}] does not exist.", new object[1]
                    {
                        table.GetName()
                    }));
                }
                store.d(rwe);
                return;
            }
            throw new ConnectorException("", ErrorFactory.m("Feature is not supported.", System.Array.Empty<object>()));
        }

        public void InsertRow(Sql.SqlTable table, DataRow2 row)
        {
            connection.WriteNamedCount("Insert data to BulkRows table:" + table.GetFullName(), 3);
            TableTarget target = ResolveTarget(table);
            if (target.DataAccess is InMemoryDataAccess)
            {
                InsertIntoTempTable(target, row);
                return;
            }
            Sql.ColumnInfo[] columns;
            try
            {
                columns = target.DataAccess.GetColumns(target.Table.GetCatalog(), target.Table.GetSchema(), target.Table.GetName(), null);
            }
            catch (Exception ex)
            {
                throw new ConnectorException("", ExceptionFormatter.N(ex), ex);
            }
            if (columns == null || columns.Length == 0)
            {
                throw ErrorFactory.N("", "Unable to retrieve columns for table [{0}].", new object[1]
                {
                    target.Table.GetFullName()
                });
            }
            SqlStringBuilder columnList = new SqlStringBuilder();
            SqlStringBuilder valueList = new SqlStringBuilder();
            Sql.QueryParameterCollection queryParameterCollection = new Sql.QueryParameterCollection();
            Sql.ColumnInfo[] array = columns;
            foreach (Sql.ColumnInfo columnInfo in array)
            {
                // Both lists get their separator at the same time, so column names and
                // placeholders stay in matching positions.
                if (columnList.W() > 0)
                {
                    columnList.OGI(", ");
                    valueList.OGI(", ");
                }
                string columnName = columnInfo.GetColumnName();
                columnList.OGI("[" + columnName + "]");
                // The name is the collection's size before this column is added, so the parameters
                // are numbered 0, 1, 2 in column order.
                string parameterName = string.Concat(queryParameterCollection.Size());
                valueList.OGI("@" + parameterName);
                int dataType = columnInfo.GetDataType();
                object value = ConvertValue(row.Dq(columnName), dataType, 0);
                queryParameterCollection.Add(new Sql.QueryParameter(parameterName, columnInfo.GetDataType(), value));
            }
            Sql.SqlParser sqlParser = Sql.SqlParser.Parse("INSERT INTO " + GetQuotedName(target) + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")");
            Sql.IDataStatement dataStatement = null;
            Sql.IResultSet resultSet = null;
            try
            {
                HashUtil.g(sqlParser, queryParameterCollection, connection.GetDateTimeFormats());
                dataStatement = target.DataAccess.CreateStatement(new Sql.SQLQuery(sqlParser, 1));
                resultSet = target.DataAccess.ExecuteQuery(dataStatement, queryParameterCollection, -100);
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown unchanged, and the finally block still
                // closes the result set and then the statement.
                connection.WriteNamedCount(ExceptionFormatter.N(ex), 3);
                throw;
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
                if (dataStatement != null)
                {
                    dataStatement.Close();
                }
            }
        }

        public void CreateTableByName(string name, Sql.ColumnInfo[] columns)
        {
            CreateTable(Sql.SqlTable.CreateBuilder(name).Build(), columns);
        }

        /// <summary>
        /// Does nothing if the table already exists, even when its columns differ. Otherwise it
        /// builds a CREATE TABLE with no dialect, takes each column's type, size and scale from
        /// ColumnInfo, parses it and runs it.
        /// </summary>
        public void CreateTable(Sql.SqlTable table, Sql.ColumnInfo[] columns)
        {
            connection.WriteNamedCount("Create BulkRows table:" + table.GetFullName(), 3);
            TableTarget target = ResolveTarget(table);
            if (!SqlTableHelper.TableExists(target.DataAccess, target.Table))
            {
                Sql.SqlCreateTableStatement sqlCreateTableStatement = new Sql.SqlCreateTableStatement((Sql.Dialect)null);
                sqlCreateTableStatement.SetTable(target.Table);
                Sql.SqlCollection<Sql.SqlColumnDefinition> sqlCollection = new Sql.SqlCollection<Sql.SqlColumnDefinition>();
                Sql.ColumnInfo[] array = columns;
                foreach (Sql.ColumnInfo columnInfo in array)
                {
                    Sql.SqlColumnDefinition sqlColumnDefinition = new Sql.SqlColumnDefinition();
                    sqlColumnDefinition.ColumnName = columnInfo.GetColumnName();
                    sqlColumnDefinition.DataType = Sql.SqlUtilities.GetSqlType(columnInfo.GetDataType());
                    // Size and scale are written as their decimal text, for example 2000 and 0.
                    sqlColumnDefinition.ColumnSize = string.Concat(columnInfo.GetColumnSize());
                    sqlColumnDefinition.Scale = string.Concat(columnInfo.GetScale());
                    sqlCollection.Add(sqlColumnDefinition);
                }
                sqlCreateTableStatement.SetColumnDefinition(sqlCollection);
                Sql.SqlParser sqlParser = Sql.SqlParser.Parse(Sql.SqlBuilder.CreateBuilder().Build(sqlCreateTableStatement));
                Sql.IDataStatement dataStatement = null;
                Sql.IResultSet resultSet = null;
                try
                {
                    dataStatement = target.DataAccess.CreateStatement(new Sql.SQLQuery(sqlParser, 1));
                    resultSet = target.DataAccess.ExecuteQuery(dataStatement, null, 0);
                }
                catch (Exception ex)
                {
                    connection.WriteNamedCount(ExceptionFormatter.N(ex), 3);
                    throw;
                }
                finally
                {
                    if (resultSet != null)
                    {
                        resultSet.Close();
                    }
                    if (dataStatement != null)
                    {
                        dataStatement.Close();
                    }
                }
            }
        }

        public void CreateResultsTable()
        {
            connection.WriteNamedCount("Create BulkRows Results table.", 3);
            ItemList2<Sql.ColumnInfo> s = GetResultColumns();
            // Uses the lazily built column list, so an extension or option columns found on the
            // first call are included.
            CreateTable(ResultInfoTable, s.K(typeof(Sql.ColumnInfo)));
        }

        /// <summary>
        /// Adds the same five fixed columns as GetResultColumns, followed by the caller's columns.
        /// It does not look up the extension or the option. Null columns gives just the five.
        /// </summary>
        public Sql.ColumnInfo[] BuildResultColumns(Sql.ColumnInfo[] columns)
        {
            ItemList2<Sql.ColumnInfo> list = new ItemList2<Sql.ColumnInfo>();
            list.Add(new Sql.ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
            list.Add(new Sql.ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
            list.Add(new Sql.ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
            list.Add(new Sql.ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
            list.Add(new Sql.ColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
            if (columns != null)
            {
                Sql.ColumnInfo[] array = columns;
                foreach (Sql.ColumnInfo item in array)
                {
                    list.Add(item);
                }
            }
            return list.K(typeof(Sql.ColumnInfo));
        }

        public void CreateLastResultTable(Sql.ColumnInfo[] columns)
        {
            CreateTableByName("LastResultInfo", BuildResultColumns(columns));
        }

        public bool TableExistsByName(string name)
        {
            return TableExists(Sql.SqlTable.CreateBuilder(name).Build());
        }

        /// <summary>
        /// Says a table exists only if GetColumns returns at least one column. Errors and empty
        /// results both count as missing. CreateTable checks through SqlTableHelper instead.
        /// </summary>
        public bool TableExists(Sql.SqlTable table)
        {
            TableTarget target = ResolveTarget(table);
            Sql.ColumnInfo[] columns;
            try
            {
                columns = target.DataAccess.GetColumns(target.Table.GetCatalog(), target.Table.GetSchema(), target.Table.GetName(), null);
            }
            catch (Exception)
            {
                return false;
            }
            if (columns == null || columns.Length == 0)
            {
                return false;
            }
            return true;
        }

        public void DropTableByName(string name)
        {
            DropTable(Sql.SqlTable.CreateBuilder(name).Build());
        }

        /// <summary>
        /// In-memory tables are removed from their store, and a table that cannot be found is
        /// ignored. Other targets get a DROP TABLE, and a failure there is logged and rethrown.
        /// </summary>
        public void DropTable(Sql.SqlTable table)
        {
            connection.WriteNamedCount("Drop BulkRows table:" + table.GetFullName(), 3);
            TableTarget target = ResolveTarget(table);
            if (target.DataAccess is InMemoryDataAccess)
            {
                InMemoryDataAccess memoryAccess = (InMemoryDataAccess)target.DataAccess;
                TempTableStore store = memoryAccess.ResolveTable(target.Table);
                if (store != null)
                {
                    memoryAccess.RemoveTable(store);
                }
            }
            else
            {
                string sql = "DROP TABLE " + GetQuotedName(target);
                Sql.IResultSet resultSet = null;
                Sql.IDataStatement dataStatement = null;
                try
                {
                    dataStatement = target.DataAccess.CreateStatement(new Sql.SQLQuery(Sql.SqlParser.Parse(sql), 1));
                    resultSet = target.DataAccess.ExecuteQuery(dataStatement, null, 0);
                }
                catch (Exception ex)
                {
                    connection.WriteNamedCount(ExceptionFormatter.N(ex), 3);
                    throw;
                }
                finally
                {
                    if (resultSet != null)
                    {
                        resultSet.Close();
                    }
                    if (dataStatement != null)
                    {
                        dataStatement.Close();
                    }
                }
            }
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Gets or creates the LastResultInfo store in memory. If store.W() is null, every entry
        /// from the connection settings' S list is passed to store.m before the reader is built.
        /// Failures are wrapped, and a target that cannot resolve tables gives null.
        /// </summary>
        public ResultForwarder OpenResultsReader()
        {
            try
            {
                TableTarget target = ResolveTarget(ResultInfoTable);
                if (target.DataAccess is ITableResolver)
                {
                    // The target is tested against ITableResolver but cast to InMemoryDataAccess,
                    // so a resolver of any other type throws here, and that error is wrapped
                    // below.
                    TempTableStore store = ((InMemoryDataAccess)target.DataAccess).GetOrCreateTable(ResultInfoTable, true);
                    if (store.W() == null)
                    {
                        ItemList2<Sql.ColumnInfo> s = connection.GetConnectionSettings().S();
                        int num = s.Ux();
                        for (int i = 0; i < num; i++)
                        {
                            store.m(s.VI(i));
                        }
                    }
                    return new ResultForwarder(store);
                }
            }
            catch (Exception original)
            {
                throw new ConnectorException("", StringUtil.CJ(original), original);
            }
            return null;
        }

        /// <summary>
        /// Looks at the text after the last '#'. For example, "Orders#TEMP" has num 6. If
        /// StringUtil.Tw accepts it against "TEMP", the name is cut at num and the default database
        /// is kept. If StringUtil.TL accepts it against "CACHE", the name is cut and the
        /// connection's transaction is used. Names with no '#', or with any other suffix, keep
        /// their full name and go to the default database.
        /// </summary>
        private TableTarget ResolveTarget(Sql.SqlTable table)
        {
            string text = table.GetName();
            int num = text.LastIndexOf("#");
            Sql.IDataAccess dataAccess = null;
            if (num > -1)
            {
                string text2 = StringUtil2.d(text, num + 1);
                if (StringUtil.Tw(text2, "TEMP"))
                {
                    text = StringUtil2.d(text, 0, num);
                }
                else if (StringUtil.TL(text2, "CACHE"))
                {
                    dataAccess = connection.GetTransaction(false);
                    text = StringUtil2.d(text, 0, num);
                }
            }
            if (dataAccess == null)
            {
                dataAccess = connection.GetMetadata().GetDatabase();
            }
            // The rebuilt table keeps the caller's catalog and schema and only changes the name.
            Sql.SqlTable table2 = Sql.SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), text).Build();
            string fullName = table2.GetFullName();
            return new TableTarget(dataAccess, table2, fullName);
        }

        /// <summary>
        /// Fills one row in an existing store. Every column name is first passed to store.u, and
        /// only then is an ObjectList made with store.H() and each value placed at store.R(name).
        /// Rows where px() is true supply a name-to-position table read by index, and the others
        /// supply a name array read by name.
        /// </summary>
        private void InsertIntoTempTable(TableTarget target, DataRow2 row)
        {
            TempTableStore store = ((ITableResolver)target.DataAccess).ResolveTable(target.Table);
            if (store == null)
            {
                throw new ConnectorException("", ErrorFactory.m("The table [{0}] does not exist.", new object[1] { target.Table.GetName() }));
            }
            if (row.px())
            {
                Hashtable names = row.pk();
                foreach (string key in names.Keys)
                {
                    store.u(key);
                }
                ObjectList values = new ObjectList(store.H());
                values.S(store.H());
                foreach (string name in names.Keys)
                {
                    int index = store.R(name);
                    string val = row.Dq((int)names[name]);
                    values.K(index, val);
                }
                store.d(values);
            }
            else
            {
                string[] array = row.ps();
                int num = array.Length;
                for (int i = 0; i < num; i++)
                {
                    store.u(array[i]);
                }
                ObjectList values2 = new ObjectList(store.H());
                values2.S(store.H());
                for (int j = 0; j < num; j++)
                {
                    int index = store.R(array[j]);
                    string val = row.Dq(array[j]);
                    values2.K(index, val);
                }
                store.d(values2);
            }
        }

        /// <summary>
        /// Brackets around each part of the full name, which is how CreateSelectStatement,
        /// InsertRow and DropTable quote targets.
        /// </summary>
        private static string GetQuotedName(TableTarget target)
        {
            return target.Table.GetFullName('[', ']');
        }

        private object ConvertValue(string text, int type, int method)
        {
            if (type == 3)
            {
                // Boolean columns treat "1", "y", "yes", "true" and "T" as true, with "1" matched
                // exactly and the others through StringUtil2.f. All other text becomes false, and
                // a null text stays null. Other types are passed through as strings.
                if (text == null)
                {
                    return null;
                }
                if (text.Equals("1") || StringUtil2.f(text, "y") || StringUtil2.f(text, "yes") || StringUtil2.f(text, "true") || StringUtil2.f(text, "T"))
                {
                    return true;
                }
                return false;
            }
            return text;
        }

        /// <summary>
        /// Has no '#', so ResolveTarget always sends it to the connection's default database.
        /// </summary>
        public static Sql.SqlTable ResultInfoTable = Sql.SqlTable.CreateBuilder("LastResultInfo").Build();

        /// <summary>
        /// The outcome of ResolveTarget: the data access to use, the table with its suffix removed,
        /// and that table's full name.
        /// </summary>
        private sealed class TableTarget
        {
            public readonly Sql.IDataAccess DataAccess;

            public readonly Sql.SqlTable Table;

            public readonly string FullName;

            public TableTarget(Sql.IDataAccess dataAccess, Sql.SqlTable sqlTable, string fullName)
            {
                DataAccess = dataAccess;
                Table = sqlTable;
                FullName = fullName;
            }
        }
    }

    /// <summary>
    /// Owns the cache's in-memory database and works out where the cache lives and how to connect
    /// to it, from connection properties and the runtime environment.
    /// </summary>
    internal class CacheSettings
    {
        private ODataConnection2 connection;

        private ConnectionPool pool;

        private InMemoryDataAccess memoryAccess;

        private ConnectionHolder holder;

        private CacheFileConnection fileConnection;

        /// <summary>
        /// Appended to a configured location by GetCacheFilePath and GetConnectionString.
        /// </summary>
        public string DefaultFileName = "cache.db";

        private int cacheIndex = -1;

        public CacheSettings(ODataConnection2 msy)
        {
            connection = msy;
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Shuts each part down in turn, holder, file connection, then memory store. Each one has
        /// its own try, so one failure does not stop the rest. The pool step is not guarded, so an
        /// error there reaches the caller.
        /// </summary>
        public void Disconnect2()
        {
            if (holder != null)
            {
                try
                {
                    holder.GetConnection().Disconnect();
                }
                catch (Exception)
                {
                }
            }
            if (fileConnection != null)
            {
                try
                {
                    fileConnection.GetConnection().Disconnect();
                }
                catch (Exception)
                {
                }
            }
            if (memoryAccess != null)
            {
                try
                {
                    memoryAccess.ClearStore();
                }
                catch (Exception)
                {
                }
            }
            if (pool != null)
            {
                pool.DisconnectAll();
            }
        }

        /// <summary>
        /// Creates the in-memory access once and returns that same instance on every later call.
        /// </summary>
        public InMemoryDataAccess GetDatabase()
        {
            if (memoryAccess == null)
            {
                memoryAccess = new InMemoryDataAccess(connection, null);
            }
            return memoryAccess;
        }

        /// <summary>
        /// If StringUtil.Ty of the location path is not empty by StringUtil.Nm, it returns that
        /// joined with DefaultFileName. Otherwise it tests a "&lt;assembly name&gt;.db" path
        /// outside the GAC by opening it. If that test fails, it falls back to the same file name
        /// in a fixed folder under the user's application data, creating the folder if needed. If
        /// that also fails, it returns "".
        /// </summary>
        public string GetCacheFilePath()
        {
            string text = "";
            string text2 = StringUtil.Ty(connection.GetLocationPath());
            string text3 = StringUtil.Id(connection.GetLocationPath(), false);
            if (!StringUtil.Nm(text2))
            {
                return StringUtil.A(text2, DefaultFileName);
            }
            if (!StringUtil.Nm(text3))
            {
                StringUtil.A(text3, DefaultFileName);
            }
            // Kept only if reading the assembly name fails, in which case the fallback folder path
            // ends in "cache.db".
            string text4 = "cache.db";
            bool flag = false;
            bool flag2 = false;
            FileStream stream = null;
            // The lock is the shared ODataConnection2.lockObject, so this probe never runs at the
            // same time as other code that locks that object.
            lock (syncLock)
            {
                try
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    text4 = executingAssembly.GetName().Name + ".db";
                    if (!executingAssembly.GlobalAssemblyCache)
                    {
                        text = StringUtil.Id(text4, true);
                        flag2 = !File.Exists(text);
                        // OpenOrCreate with read-write tests whether the path can be written. flag
                        // is set only once the open succeeds.
                        stream = File.Open(text, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        flag = true;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                        try
                        {
                            // A file that this probe created is deleted again, so testing leaves
                            // nothing behind. A file that already existed is kept.
                            if (flag2)
                            {
                                File.Delete(text);
                            }
                        }
                        catch {}
                    }
                }
            }
            // Taken when the assembly is in the GAC or the probe threw.
            if (!flag)
            {
                try
                {
                    string text5 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CData");
                    text = Path.Combine(text5, text4);
                    if (!Directory.Exists(text5))
                    {
                        Directory.CreateDirectory(text5);
                    }
                }
                catch (Exception)
                {
                    text = "";
                }
            }
            return text;
        }

        /// <summary>
        /// An absent or empty "cacheprovider" property falls back to the platform default.
        /// </summary>
        public string GetProviderName()
        {
            string connectionProperty = null;
            connectionProperty = connection.GetConnectionProperty("cacheprovider");
            if (connectionProperty == null || connectionProperty.Length <= 0)
            {
                return GetDefaultProvider();
            }
            return connectionProperty;
        }

        /// <summary>
        /// A non-empty "cacheconnection" property is returned as is. Otherwise a file connection
        /// string is built only when the provider equals the default, ignoring case, and
        /// "cachelocation" is set. If StringUtil.m throws, the unjoined location is used instead.
        /// In all other cases the raw property comes back.
        /// </summary>
        public string GetConnectionString()
        {
            string text = GetProviderName();
            string text2 = connection.GetConnectionProperty("cacheconnection");
            if (StringUtil.Nm(text2))
            {
                string text3 = GetCacheLocation();
                if (text.ToLower().Equals(GetDefaultProvider().ToLower()) && !StringUtil.Nm(text3))
                {
                    try
                    {
                        text3 = StringUtil.m(text3, DefaultFileName);
                    }
                    catch (Exception)
                    {
                    }
                    text2 = "data source=file:" + text3;
                }
            }
            return text2;
        }

        /// <summary>
        /// Checks the StringUtil.P() text with StringUtil.TL against "Mac" and "Unix" to choose the
        /// provider string. Any other platform gets the second string.
        /// </summary>
        private static string GetDefaultProvider()
        {
            string text = StringUtil.P();
            if (StringUtil.TL("Mac", text) || StringUtil.TL("Unix", text))
            {
                return "Microsoft.Data.Sqlite";
            }
            StringUtil.TL("Windows", text);
            return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        }

        /// <summary>
        /// Passes a set "cachelocation" through StringUtil.CH. An empty or missing value is
        /// returned without change.
        /// </summary>
        private string GetCacheLocation()
        {
            string text = connection.GetConnectionProperty("cachelocation");
            if (!StringUtil.Nm(text))
            {
                text = StringUtil.CH(text);
            }
            return text;
        }

        private static object syncLock = ODataConnection2.lockObject;
    }

    internal class ConnectionHolder
    {
        private CacheConnection connection;

        public CacheConnection GetConnection()
        {
            return connection;
        }
    }

    /// <summary>
    /// Gives out its cache connection only after checking whether the file at filePath has gone
    /// stale.
    /// </summary>
    internal class CacheFileConnection
    {
        private CacheConnection connection;

        private string filePath;

        /// <summary>
        /// If the file exists and was last accessed more than 30 minutes ago, it disconnects the
        /// connection, deletes the file and reconnects. For example, a file last touched 45 minutes
        /// ago is deleted, while one touched 20 minutes ago is kept. If the delete fails, a
        /// CacheException is thrown.
        /// </summary>
        public void DeleteStaleFile(CacheConnection cacheConnection, string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            if (fileInfo.Exists && (DateTime.Now.Subtract(fileInfo.LastAccessTime)).TotalMinutes > 30.0)
            {
                if (cacheConnection != null)
                {
                    cacheConnection.Disconnect();
                }
                try
                {
                    fileInfo.Delete();
                }
                catch (Exception ex)
                {
                    throw ErrorFactory.N("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[1] { ex.Message });
                }
                if (cacheConnection != null)
                {
                    cacheConnection.Connect();
                }
            }
            // The file is looked up again because it may have just been deleted. If it is still
            // there, its access time is set to now, so a file checked at least every 30 minutes is
            // never treated as stale.
            fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
            {
                fileInfo.LastAccessTime = DateTime.Now;
            }
        }

        /// <summary>
        /// The stale check runs on every call, before the connection is handed back.
        /// </summary>
        public CacheConnection GetConnection()
        {
            DeleteStaleFile(connection, filePath);
            return connection;
        }
    }

    /// <summary>
    /// Cached value stamped with its creation time, so it can expire after a number of seconds.
    /// </summary>
    internal sealed class CacheEntry
    {
        /// <summary>
        /// Must be in the same unit as Clock.t(), because IsExpired subtracts it from that and
        /// compares with seconds * 1000.
        /// </summary>
        public long CreatedTicks;

        public object Payload;

        /// <summary>
        /// A negative limit means the entry never expires. Otherwise it expires once the elapsed
        /// time reaches seconds * 1000. For example, 30 gives a limit of 30000, and 0 gives an
        /// entry that expires at once. The product is an int, so limits above 2147483 go out of
        /// range.
        /// </summary>
        public bool IsExpired(int seconds)
        {
            if (seconds < 0)
            {
                return false;
            }
            return Clock.t() - CreatedTicks >= seconds * 1000;
        }
    }
}
