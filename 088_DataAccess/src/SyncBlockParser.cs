/*
 * Parses an XML file of <sync> blocks into SyncBlock objects, each holding ChangeStatementBuilder
 * entries built from <before>/<after> pairs. Each entry then becomes a DELETE, INSERT/UPSERT or
 * UPDATE statement whose values are bound to numbered @_n parameters. SyncBlockParser is driven by
 * XmlStreamReader callbacks. Its depth field holds a state (NONE, SYNC, BEFORE, AFTER, INSERTDATA)
 * that OnStartElement and OnEndElement switch between. Errors are stored in thrown and raised by
 * ParseBlocks after the read. The file also holds a reader and writer for a brace-delimited user
 * view file, which share per-path reader/writer locks through ViewFileBase.
 */
using EvdeFen.Sql;
using System;
using System.Xml;

namespace DataAccess
{
	internal class SyncBlockParser : ICatalogBuilder
	{

		/// <summary>
		/// States kept in depth: SYNC inside &lt;sync&gt;, BEFORE or AFTER inside those blocks, and
		/// INSERTDATA once a table element has been entered, where child elements are column
		/// values.
		/// </summary>
		private static class XmlOperationsReader_DataState
		{
			public const int NONE = 0;
			public const int BEFORE = 1;
			public const int AFTER = 2;
			public const int INSERTDATA = 3;
			public const int SYNC = 4;
		}

        public SyncBlockParser(string filePath)
		{
			// The reader gets this parser as its callback target; path is only used when
			// ParseBlocks runs.
			m_charBuffer = new XmlStreamReader(this, new object());
            m_charBuffer.g();
            m_charBuffer.D("CacheContent=false");
			this.depth = 0;
			this.path = filePath;
			this.currentTxt = new TextBuffer();
		}

		/// <summary>
		/// Runs the whole read through m_charBuffer.S, whose callbacks fill syncs. An error
		/// recorded during the callbacks is thrown only after the read returns, in which case no
		/// blocks are returned.
		/// </summary>
		public SyncBlock[] ParseBlocks()
		{
			this.m_charBuffer.S(this.path);
			if (this.thrown != null)
			{
				throw thrown;
			}
			return this.syncs.ToArray(typeof(SyncBlock));
		}

		/// <summary>
		/// Only text inside a column element, in the INSERTDATA state, is kept. It is appended, so
		/// a value reported in several pieces is joined before OnEndElement stores it.
		/// </summary>
		public void AppendText(string txt)
		{
			if (depth == XmlOperationsReader_DataState.INSERTDATA)
			{
				if (this.currentTxt == null)
				{
					this.currentTxt = new TextBuffer();
				}
				this.currentTxt.Append(StringUtil.aU(txt));
			}
		}

		public void OnEndText(string txt)
		{
		}

		/// <summary>
		/// Once an error is recorded, every later start and end callback returns at once, so
		/// parsing stops changing state.
		/// </summary>
		public void OnEndElement(string uri, string localname, string qname, bool namespaces)
		{
			if (this.thrown != null)
			{
				return;
			}

			string lname = GetLocalName(localname);
			// A column element closes when its name matches the last element opened in INSERTDATA,
			// compared ignoring case. The ColumnValue takes the element name, the buffered text
			// ("" when there is none) and the flags captured at its start.
			if (depth == XmlOperationsReader_DataState.INSERTDATA && StringSlicer.EqualsIgnoreCase(lname, this.currentTableName))
			{
				if (this.currentValues != null)
				{
					this.currentValues.Add(new ColumnValue(this.currentTableName, this.currentTxt == null ? "" : this.currentTxt.ToString(), currentValueFlags));
				}
			}
			else if (StringSlicer.EqualsIgnoreCase(lname, "after"))
			{
				// Clearing activeChange on </after> makes the next <before> or <after> start a new
				// change, so a <before> and the <after> that follows it fill one change.
				if (this.currentUpsert != null)
				{
					this.currentUpsert.activeChange = null;
				}
				depth = XmlOperationsReader_DataState.AFTER;
			}
			else if (StringSlicer.EqualsIgnoreCase(lname, "before"))
			{
				depth = XmlOperationsReader_DataState.BEFORE;
			}
			else if (StringSlicer.EqualsIgnoreCase(lname, "sync"))
			{
				this.currentUpsert = null;
				this.currentValues = null;
				depth = XmlOperationsReader_DataState.NONE;
			}
			// Cleared after every end tag, so text never carries across elements.
			this.currentTxt = null;
		}

		public void OnComment(string qname)
		{
		}

		public void OnProcessingInstruction(int code, string text)
		{
		}

		public void OnDeclaration(string name, string[] values)
		{
		}

		public void OnWhitespace(string text)
		{
		}

		public void OnCData(string txt)
		{
		}

		public void OnEntityRef(string txt)
		{
		}

		public void OnAttribute(string target, string data)
		{
		}

		/// <summary>
		/// &lt;before&gt; always adds a new change. &lt;after&gt; reuses the change opened by a
		/// preceding &lt;before&gt;, or adds one when none is open, and scans the attributes for
		/// isupsert. Inside either block the first child is the table element. Its children are
		/// handled in the INSERTDATA state, where each one's name becomes the current column name.
		/// </summary>
		public void OnStartElement(string uri, string localname, string qname, bool namespaces)
		{
			if (this.thrown != null)
			{
				return;
			}

			string lname = GetLocalName(localname);
			if (StringSlicer.EqualsIgnoreCase(lname, "after"))
			{
				if (this.currentUpsert.activeChange == null)
				{
					this.currentUpsert.activeChange = this.currentUpsert.AddChange();
				}
                depth = XmlOperationsReader_DataState.AFTER;
                if (!this.currentUpsert.activeChange.isUpsert)
				{
					for (int i = 0; i < m_charBuffer.o(); i++)
					{
						try
						{
							// Errors while reading one attribute are swallowed, so the scan moves
							// on to the next attribute.
							if (StringUtil.Iq(getAttributeName(m_charBuffer.E(i)), "isupsert") && StringUtil.Id(StringUtil.aU(m_charBuffer.a(i)), false))
							{
								this.currentUpsert.activeChange.isUpsert = true;
								break;
							}
						}
						catch (Exception)
						{

						}
					}
				}
			}
			else if (StringSlicer.EqualsIgnoreCase(lname, "before"))
			{
				this.currentUpsert.activeChange = this.currentUpsert.AddChange();
				depth = XmlOperationsReader_DataState.BEFORE;
			}
			else if (StringSlicer.EqualsIgnoreCase(lname, "sync"))
			{
				SyncBlock sync = new SyncBlock();
				this.syncs.Add(sync);
				this.currentUpsert = sync;
                depth = XmlOperationsReader_DataState.SYNC;
			} else if (depth == XmlOperationsReader_DataState.AFTER || depth == XmlOperationsReader_DataState.BEFORE)
			{
				// activeChange is null here when an element follows a closed </after> with no new
				// <before> or <after> opened, which is outside a pair.
				if (this.currentUpsert.activeChange == null)
				{
					thrown = new Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" + m_charBuffer.I + "," + m_charBuffer.a() + ").");
					return;
				}

				bool tableElement = false;
				ChangeStatementBuilder upsertElement = this.currentUpsert.activeChange;
				string tableName = upsertElement.tableName;
				// The qualified form needs exactly three attributes named catalog, schema and
				// name, in that order. For example, <table catalog="c" schema="s" name="t"> sets
				// catalog c, schema s, table t and hasTable. <Orders id="5"> instead names the
				// table Orders and adds the column (id, 5, "").
				if ("table".Equals(lname) && m_charBuffer.o() == 3 && "catalog".Equals(getAttributeName(m_charBuffer.E(0))) && "schema".Equals(getAttributeName(m_charBuffer.E(1))) && "name".Equals(getAttributeName(m_charBuffer.E(2))))
				{
					tableElement = true;
				}

				if (tableElement)
				{
					upsertElement.catalog = StringUtil.aU(m_charBuffer.a(0));
					upsertElement.schema = StringUtil.aU(m_charBuffer.a(1));
					upsertElement.tableName = StringUtil.aU(m_charBuffer.a(2));
					upsertElement.hasTable = true;
				}
				else if (tableName.Length == 0)
				{
					upsertElement.tableName = lname;
				}
				else if (!StringSlicer.EqualsIgnoreCase(tableName, lname))
				{
					thrown = new Exception("The table name does not match. Expected: [" + tableName + "]. Error Position: (" + m_charBuffer.I + "," + m_charBuffer.a() + ").");
				}
				this.currentValues = depth == XmlOperationsReader_DataState.AFTER ? upsertElement.afterColumns : upsertElement.beforeColumns;

				if (!tableElement)
				{
					for (int j = 0; j < m_charBuffer.o(); j++)
					{
						this.currentValues.Add(new ColumnValue(getAttributeName(m_charBuffer.E(j)), StringUtil.aU(m_charBuffer.a(j)), ""));
					}
				}
				// From here on, child elements are read as column values until the block closes.
				depth = XmlOperationsReader_DataState.INSERTDATA;
			}
			else if (depth == XmlOperationsReader_DataState.INSERTDATA)
			{
				this.currentTableName = lname;
				this.currentValueFlags = m_charBuffer.o("type");
			}
			else if (depth != XmlOperationsReader_DataState.NONE)
			{
				// In the SYNC state, any element other than <after>, <before> or <sync> is
				// recorded as an error. Elements seen in the NONE state are ignored.
				thrown = new Exception("Unexpected element encountered: [" + localname + "]");
			}
		}

		public void OnDocType(string prefix, string uri)
		{
		}

		private string path;

		private int depth;
		private XmlStreamReader m_charBuffer;
		private TextBuffer currentTxt;
		private Exception thrown = null;

		private string currentTableName = "";
		private string currentValueFlags = "";
		private ItemList2<SyncBlock> syncs = new ItemList2<SyncBlock>();
		private SyncBlock currentUpsert = null;
		private ItemList2<ColumnValue> currentValues = null;

		/// <summary>
		/// Drops a namespace prefix, so ns:after gives after.
		/// </summary>
		private static string GetLocalName(string name)
		{
			string localName = name;
			int colonIndex;
			if ((colonIndex = localName.IndexOf(':')) > -1)
			{
				localName = StringSlicer.TailOf(name, colonIndex + 1);
			}
			return localName;
		}

		/// <summary>
		/// Uses XmlConvert.DecodeName, so an escaped name such as _x0020_ becomes a space.
		/// </summary>
		private static string getAttributeName(string attname)
		{
			return XmlConvert.DecodeName(attname);
		}

    }

	/// <summary>
	/// Represents one &lt;sync&gt; element: its changes in document order, plus activeChange, the
	/// change the parser is currently filling.
	/// </summary>
	internal class SyncBlock
	{
        public ChangeStatementBuilder activeChange;
		public int Count()
		{
			return this.changes.GetCount();
		}
		public ChangeStatementBuilder GetChange(int num)
		{
			return this.changes.GetAt(num);
		}

		public ChangeStatementBuilder AddChange()
		{
			ChangeStatementBuilder ue = new ChangeStatementBuilder();
			this.changes.Add(ue);
			return ue;
		}

		private ItemList2<ChangeStatementBuilder> changes = new ItemList2<ChangeStatementBuilder>();

    }

	/// <summary>
	/// Holds a name, a value and an attribute string. Besides parsed columns, it also holds
	/// generated parameters named _0, _1 and so on.
	/// </summary>
	internal class ColumnValue
	{
		public string name;


		public string value;


		public string attribute;

		public ColumnValue(string key, string value, string flags)
		{
			this.name = key;
			this.value = value;
			this.attribute = flags;
		}
	}

	internal class ChangeStatementBuilder
	{
		public string catalog = "";

		public string schema = "";

		public string tableName = "";
		public bool isUpsert;

		public ItemList2<ColumnValue> beforeColumns = new ItemList2<ColumnValue>();
		public ItemList2<ColumnValue> afterColumns = new ItemList2<ColumnValue>();

		public ItemList2<ColumnValue> parameters = new ItemList2<ColumnValue>();

		public bool hasTable;

		public string Build()
		{
			return BuildWith(null);
		}

		/// <summary>
		/// Picks the statement type. With no after columns it builds a DELETE filtered by before.
		/// With the upsert flag or no before columns it builds an INSERT or UPSERT from after.
		/// Otherwise it builds an UPDATE. A null builder is replaced by SqlBuilder.CreateBuilder().
		/// </summary>
		public string BuildWith(EvdeFen.Sql.SqlBuilder builder)
		{
			if (afterColumns.GetCount() == 0 && this.beforeColumns.GetCount() == 0)
			{
				throw new Exception("Unable to execute command: either 'after' or 'before' must be present.");
			}

			EvdeFen.Sql.SqlStatement statement;
			if (afterColumns.GetCount() == 0)
			{
				statement = delete();
			}
			else if (isUpsert || this.beforeColumns.GetCount() == 0)
			{
				statement = insert();
			}
			else
			{
				statement = update();
			}

			if (builder == null)
			{
				builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			}
			return builder.Build(statement);
		}

		private EvdeFen.Sql.SqlStatement update()
		{
			EvdeFen.Sql.SqlTable sqlTable;

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			using(ItemEnumerator<ColumnValue> c = this.afterColumns.GetCursor()) {
			while (c.MoveNext())
			{
				ColumnValue column = c.Current;
				string value = column.value;
				bool found = false;
				using(ItemEnumerator<ColumnValue> f = this.beforeColumns.GetCursor()) {
				while (f.MoveNext())
				{
					ColumnValue whereColumn = f.Current;
					if (whereColumn.name.Equals(column.name))
					{
						// A same-named before column with a different value ends the inner search
						// with found still false, so the column is set.
						if (!whereColumn.value.Equals(value))
						{
							break;
						}
						found = true;
						}
					}
				}
					if (!found)
					{
						int count = this.parameters.GetCount();
						// The placeholder index is read before the parameter is added, so the
						// placeholder @_n and the parameter _n share a number.
						columns.Add(new EvdeFen.Sql.SqlGeneralColumn(Unquote(column.name), new EvdeFen.Sql.SqlValueExpression("@_" + count)));
						this.parameters.Add(new ColumnValue("_" + count, Unquote(column.value), column.attribute));
					}
				}
			}
			// With a qualified table element, empty catalog, schema or name parts are passed to
			// SqlTable as null.
			if (this.hasTable)
			{
				sqlTable = new EvdeFen.Sql.SqlTable(StringUtil.IsNullOrEmpty(this.catalog) ? null : catalog, StringUtil.IsNullOrEmpty(this.schema) ? null : schema, StringUtil.IsNullOrEmpty(this.tableName) ? null : tableName);
			}
			else
			{
				sqlTable = new EvdeFen.Sql.SqlTable(tableName);
			}

			EvdeFen.Sql.SqlUpdateStatement statement = new EvdeFen.Sql.SqlUpdateStatement(null);
			statement.SetTable(sqlTable);
			statement.SetCriteria(this.BuildCriteria());
			statement.SetColumns(columns);

			return statement;
		}

		/// <summary>
		/// Every after column becomes a placeholder column, in order, and before columns play no
		/// part. isUpsert picks SqlUpsertStatement over SqlInsertStatement.
		/// </summary>
		private EvdeFen.Sql.SqlStatement insert()
		{
			EvdeFen.Sql.SqlTable sqlTable;

            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			using(ItemEnumerator<ColumnValue> c = this.afterColumns.GetCursor()) {
			while (c.MoveNext())
			{
				ColumnValue column = c.Current;
				int count = this.parameters.GetCount();
				columns.Add(new EvdeFen.Sql.SqlGeneralColumn(Unquote(column.name), new EvdeFen.Sql.SqlValueExpression("@_" + count)));
				this.parameters.Add(new ColumnValue("_" + count, Unquote(column.value), column.attribute));
				}
			}
			if (this.hasTable)
			{
				sqlTable = new EvdeFen.Sql.SqlTable(StringUtil.IsNullOrEmpty(this.catalog) ? null : catalog, StringUtil.IsNullOrEmpty(this.schema) ? null : schema, StringUtil.IsNullOrEmpty(this.tableName) ? null : tableName);
			}
			else
			{
				sqlTable = new EvdeFen.Sql.SqlTable(tableName);
			}

			EvdeFen.Sql.SqlStatement statement;
			if (isUpsert)
			{
				statement = new EvdeFen.Sql.SqlUpsertStatement(null);
			}
			else
			{
			statement = new EvdeFen.Sql.SqlInsertStatement(null);
			}
			statement.SetTable(sqlTable);
			statement.SetColumns(columns);
			return statement;
		}

		/// <summary>
		/// Strips one pair of surrounding double quotes when at least one character lies between
		/// them, so "\"id\"" gives id. A two-character "\"\"" is returned unchanged.
		/// </summary>
		protected internal static string Unquote(string name)
		{
			if (name.Length > 2 && name.StartsWith("\"") && name.EndsWith("\""))
			{
				return StringSlicer.Range(name, 1, name.Length - 1);
			}
			return name;
		}

		private EvdeFen.Sql.SqlStatement delete()
		{
			EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
			EvdeFen.Sql.SqlTable sqlTable;

			if (this.hasTable)
			{
				sqlTable = new EvdeFen.Sql.SqlTable(StringUtil.IsNullOrEmpty(this.catalog) ? null : catalog, StringUtil.IsNullOrEmpty(this.schema) ? null : schema, StringUtil.IsNullOrEmpty(this.tableName) ? null : tableName);
			}
			else
			{
				sqlTable = new EvdeFen.Sql.SqlTable(tableName);
			}

			statement.SetTable(sqlTable);
			statement.SetCriteria(this.BuildCriteria());
			return statement;
		}

		private EvdeFen.Sql.SqlConditionNode BuildCriteria()
		{
			EvdeFen.Sql.SqlConditionNode node = null;

			using(ItemEnumerator<ColumnValue> f = this.beforeColumns.GetCursor()) {
			while (f.MoveNext())
			{
				ColumnValue whereColumn = f.Current;
				int count = this.parameters.GetCount();
				if (node == null)
				{
					node = new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(Unquote(whereColumn.name)), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@_" + count));
				}
				else
				{
					node = new EvdeFen.Sql.SqlCondition(node, EvdeFen.Sql.SqlLogicalOperator.And, new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(Unquote(whereColumn.name)), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@_" + count)));
				}
				this.parameters.Add(new ColumnValue("_" + count, Unquote(whereColumn.value), whereColumn.attribute));
				}
			}
			return node;
		}

    }

	internal sealed partial class UserViewReader : ViewFileBase, TextFilterSettings, ICharBlockSink
	{
		public UserViewReader(string filepath, EvdeFen.Sql.ILogger logger) : base(filepath, logger)
		{
			this.path = filepath;
		}

		/// <summary>
		/// Parses the whole view file under the shared read lock for its path, collecting
		/// name/query pairs through the OnStart, OnText and OnEnd callbacks. The reader is then
		/// disposed and set to null, so each call builds a new one. Any read error is replaced by
		/// the ErrorFactory error. Afterwards MoveNext, CurrentName and CurrentQuery walk the pairs
		/// starting from position -1.
		/// </summary>
		public new void GetFile()
		{
			HybridReaderWriterLock lockFile = base.GetFile();
			try
			{
				lockFile.AcquireReadLock();
				if (reader == null)
				{
					reader = new TextFilterBase(this);
					reader.V("StringProcessingOptions=3");
				}
				pos = -1;
				elements = 0;

				depth = 0;
				this.names = new ItemList2<string>();
				values = new ItemList2<string>();
				try
				{
					this.reader.i(this.path);
					this.reader.J();
				}
				catch (Exception)
				{
					throw ErrorFactory.Y("UserDefinedViewReader", "Unable to read from the file.");
				}
				finally
				{
					if (this.reader != null)
					{
						this.reader.Dispose();
						this.reader = null;
					}
				}
				elements = this.names.GetCount();
			}
			finally
			{
				lockFile.ReleaseReadLock();
			}
		}

		public bool MoveNext()
		{
			if (this.names == null)
			{
				return false;
			}
			// pos stops at elements - 1. With two entries, MoveNext returns true twice (pos 0,
			// then 1) and then false.
			if (this.pos >= this.elements - 1)
			{
				return false;
			}
			pos++;
			return true;
		}

		public string CurrentName()
		{
			if (this.names == null)
			{
				return null;
			}
			return this.names.GetAt(pos);
		}

		public string CurrentQuery()
		{
			if (values == null)
			{
				return null;
			}
			return values.GetAt(pos);
		}

		private int depth = 0;
		private TextFilterBase reader = null;
		private ItemList2<string> names;
		private ItemList2<string> values;

		private string query;

		private TextBuffer kyr = new TextBuffer();

		private int elements;

        private int pos = -1;

		/// <summary>
		/// Only text at depth 3, inside a named entry's fields, is buffered.
		/// </summary>
		public void OnText(string charData)
		{
			if (this.depth == 3)
			{
				this.kyr.Append(charData);
			}
		}

		/// <summary>
		/// At depth 3, a closing query saves the buffered text as query. At depth 2, closing an
		/// entry pairs its name with the last saved query. Depth drops after every end.
		/// </summary>
		public void OnEnd(string name)
		{
			switch (this.depth)
			{
				case 2:
					addItem(name, query);
					break;
				case 3:
					if (StringUtil.Iq("query", name))
					{
						query = kyr.ToString();
						kyr.Truncate(0);
					}
					break;
			}
			depth--;
		}

		public void OnNode(int code, string filename)
		{
		}

		public void OnAttributeName(string name)
		{
		}

		public void OnAttributeValue(string enc)
		{
		}

		public void OnNull()
		{
		}

		public void OnEmpty()
		{
		}

		/// <summary>
		/// Every start goes one level deeper and clears the text buffer, so only the innermost
		/// element's text survives.
		/// </summary>
		public void OnStart(string name)
		{
			depth++;
			kyr.Truncate(0);
		}

		/// <summary>
		/// Feeds characters into the active reader and ignores them when there is none, as happens
		/// outside GetFile.
		/// </summary>
		public void WriteBlock(char[] cbuf, int off, int len)
		{
			if (reader != null)
			{
				reader.o(cbuf, off, len);
			}
		}

		private void addItem(string item, string attribute)
		{
			this.names.Add(item);
			values.Add(attribute);
		}
	}

    /// <summary>
    /// Supplies per-path locks. GetFile keys the path through StringUtil.@as and keeps one
    /// HybridReaderWriterLock per key in a static map, so readers and writers of the same file
    /// share a lock.
    /// </summary>
    internal class ViewFileBase
	{

		protected internal string path;

		protected internal EvdeFen.Sql.ILogger logger;

		public ViewFileBase(string fileName, EvdeFen.Sql.ILogger logger)
		{
			this.path = fileName;
			this.logger = logger;
		}

		protected internal HybridReaderWriterLock GetFile()
		{
			string lockFileName = StringUtil.@as(path, true);

			HybridReaderWriterLock lockFile;
			if (locks.ContainsKey(lockFileName))
			{
				lockFile = locks.Get(lockFileName);
			}
			else
			{
				lockFile = new HybridReaderWriterLock(0, lockFileName);
				locks.Put(lockFileName, lockFile);
			}
			return lockFile;
		}

		private static KeyValueMap<string, HybridReaderWriterLock> locks = new KeyValueMap<string, HybridReaderWriterLock>();

	}

	/// <summary>
	/// Calls must run in the order Begin, WriteView as many times as needed, then End. Begin takes
	/// the write lock and creates or clears the buffer that WriteView needs, and End writes the
	/// file and releases the lock.
	/// </summary>
	internal sealed class UserViewWriter : ViewFileBase
    {
        public UserViewWriter(string fileName, EvdeFen.Sql.ILogger logger) : base(fileName, logger)
		{
		}

		public void Begin()
		{
			this.GetFile().AcquireWriteLock();
			if (buffer == null)
			{
				buffer = new TextBuffer();
			}
			else
			{
				buffer.Truncate(0);
			}
		}

		/// <summary>
		/// With buffered entries, appends StringUtil.ioe and the closing brace, then writes the
		/// text through FileWriter.Y. On a ProviderException the write lock is released before the
		/// error is rethrown. With nothing buffered, no file is written. A failure to release the
		/// lock is only logged.
		/// </summary>
		public void End()
		{
			if (this.buffer != null && this.buffer.GetLength() > 0)
			{
				buffer.Append(StringUtil.ioe).Append("}");
				if (StringUtil.C(path))
				{
					StringUtil.Hn(path);
				}
				try
				{
					FileWriter.Y(FileUtilitiesOptions.Default, this.buffer.ToString(), path, 2, false);
				}
				catch (ProviderException e)
				{
					if (logger != null)
						logger.Log(EvdeFen.Sql.LoggingLevel.NORMAL, LogEntry2.Blank.WithPayload("UserDefinedViewWriter"), "Closing the user defined view failed. Error: {0}", StringUtil.sw(e));
					this.GetFile().ReleaseWriteLock();
					throw;
				}
				this.buffer.Truncate(0);
			}
			else if (StringUtil.C(path))
			{
				StringUtil.Hn(path);
			}
			try
			{
				this.GetFile().ReleaseWriteLock();
			}
			catch (ProviderException e)
			{
				if (logger != null)
					logger.Log(EvdeFen.Sql.LoggingLevel.DEBUG, LogEntry2.Blank.WithPayload("UserDefinedViewWriter"), "Closing the user defined view failed. Error: {0}", StringUtil.sw(e));
			}

		}

		internal TextBuffer buffer;

		/// <summary>
		/// The first entry opens the outer brace and later ones are preceded by a comma. Each entry
		/// is the name passed through StringUtil.aC, followed by :{ and a "query" field holding the
		/// contents passed through StringUtil.aC, then a closing brace.
		/// </summary>
		public void WriteView(string tableName, string contents)
		{
			if (this.buffer.GetLength() == 0)
			{
				this.buffer.Append("{").Append(StringUtil.ioe);
			}
			else
			{
				this.buffer.Append(",").Append(StringUtil.ioe);
			}
			this.buffer.Append("\t").Append(StringUtil.aC(tableName)).Append(":{").Append(StringUtil.ioe);
			this.buffer.Append("\t\t\"query\":").Append(StringUtil.aC(contents)).Append(StringUtil.ioe);
			this.buffer.Append("\t}");
		}

	}
}
