/*
 * Wraps two page readers and presents whichever one useFirstProvider selects as a single result
 * source. For the second reader it drives client-side paging: it requests pages by writing
 * CLIENTPAGE=offset:size tokens and keeps the offset and the rows requested across calls.
 * GetRowsCurrent drops rows whose key values were seen at the edges of the previous batch, so rows
 * repeated across page boundaries are not returned twice. It uses key columns taken once from the
 * select statement.
 */
using System;
namespace ODataProvider
{
	internal sealed class PagedResultProvider : IResultSet2, PageWriter, ITextWriter
	{
		private int pageOffset;

		private int rowsRequested;

		/// <summary>
		/// Read from the DUPLICATECHECKCOUNT property, with 100 as the default; half of it is
		/// checked at each end of a batch.
		/// </summary>
		private int duplicateCheckCount;

		/// <summary>
		/// Set when a prefetching reader had no room for more requests; the next GetRowsCurrent
		/// issues them.
		/// </summary>
		private bool pendingRequest;

		private bool useFirstProvider;

		private PageReaderBase firstProvider;

		private PageReaderBase secondProvider;

		private int pageSize;

		private Exception error;

		private ItemList2<string> keyColumns;

		private ODataConnection2 connection;

		/// <summary>
		/// Keys from the start and end of the previous batch that the current batch is checked
		/// against.
		/// </summary>
		private KeyValueMap<string, string> seenKeys;

		private KeyValueMap<string, ColumnSet> columnSets;

		private static readonly string PageTokenPrefix = "CLIENTPAGE=";

		private static readonly int DefaultDuplicateCheckCount = 100;

		private int maxRows = -1;

		public PagedResultProvider(ODataConnection2 connection, PageReaderBase firstProvider, PageReaderBase secondProvider)
		{
			this.pageOffset = 0;
			this.pageSize = -1;
			this.firstProvider = firstProvider;
			this.firstProvider.s.LU("pageprovider", this);
			this.secondProvider = secondProvider;
			this.secondProvider.s.LU("pageprovider", this);
			this.connection = connection;
			this.seenKeys = new KeyValueMap<string, string>();
			this.duplicateCheckCount = StringUtil.Tk(this.connection.GetConnectionProperty("DUPLICATECHECKCOUNT"), PagedResultProvider.DefaultDuplicateCheckCount);
		}

		/// <summary>
		/// For "CLIENTPAGE=200:100" it returns 200 and stores 100 in pageSize[0]. Without the
		/// prefix, or without exactly two ':' parts, it returns -1; unparsable numbers also give
		/// -1.
		/// </summary>
		public static int ParsePageToken(string token, int[] pageSize)
		{
			int result;
			if (!token.StartsWith(PagedResultProvider.PageTokenPrefix))
			{
				result = -1;
			}
			else
			{
				string[] array = StringUtil.TO(StringUtil2.d(token, PagedResultProvider.PageTokenPrefix.Length, token.Length), true, ":");
				if (array.Length != 2)
				{
					result = -1;
				}
				else
				{
					if (pageSize != null && pageSize.Length != 0)
					{
						pageSize[0] = StringUtil.Tk(array[1], -1);
					}
					result = StringUtil.Tk(array[0], -1);
				}
			}
			return result;
		}

		public void SetPageSize(int size)
		{
			this.pageSize = size;
		}

		public void SetUseFirstProvider(bool value)
		{
			this.useFirstProvider = value;
		}

		/// <summary>
		/// When the second reader is active, the text is not passed on; any non-empty line just
		/// triggers page requests.
		/// </summary>
		public void WriteTextLine(string text)
		{
			if (!StringUtil.Nm(text))
			{
				if (this.useFirstProvider)
				{
					this.firstProvider.WriteTextLine(text);
				}
				else
				{
					this.RequestPages(this.secondProvider);
				}
			}
		}

		public void Advance()
		{
			this.firstProvider.Advance();
			this.secondProvider.Advance();
		}

		public bool HasRows()
		{
			bool result;
			if (!this.useFirstProvider)
			{
				result = this.secondProvider.HasRows();
			}
			else
			{
				result = this.firstProvider.HasRows();
			}
			return result;
		}

		public string GetCurrentText()
		{
			string result;
			if (!this.useFirstProvider)
			{
				result = this.secondProvider.GetCurrentText();
			}
			else
			{
				result = this.firstProvider.GetCurrentText();
			}
			return result;
		}

		public ItemList2<DataRow2> GetRowsCurrent()
		{
			ItemList2<DataRow2> rows;
			try
			{
				if (this.useFirstProvider)
				{
					rows = this.firstProvider.GetRowsCurrent();
				}
				else
				{
					rows = this.secondProvider.GetRowsCurrent();
				}
			}
			catch (ConnectorException ex)
			{
				// Rethrown unless StringUtil.Ix matches the exception to InternalException and
				// ThrowsKeyNotFound is off.
				if (!StringUtil.Ix(ex, typeof(InternalException)) || this.connection.GetBoolProperty("ThrowsKeyNotFound", false))
				{
					throw;
				}
				// Tries again while rows remain; otherwise it returns an empty batch and keeps the
				// exception for GetError.
				if (this.HasRows())
				{
					rows = this.GetRowsCurrent();
				}
				else
				{
					rows = new ItemList2<DataRow2>();
					this.error = ex;
				}
			}
			// Key columns are derived on the first batch from the second reader only.
			if (this.columnSets == null && !this.useFirstProvider)
			{
				this.InitializeKeyColumns();
			}
			if (this.pendingRequest)
			{
				if (this.useFirstProvider)
				{
					this.RequestPages(this.firstProvider);
				}
				else
				{
					this.RequestPages(this.secondProvider);
				}
				this.pendingRequest = false;
			}
			this.RemoveDuplicates(rows);
			return rows;
		}

		public ItemList2<DataRow2> GetRowsNext()
		{
			ItemList2<DataRow2> result;
			if (!this.useFirstProvider)
			{
				result = this.secondProvider.GetRowsNext();
			}
			else
			{
				result = this.firstProvider.GetRowsNext();
			}
			return result;
		}

		public ColumnSet GetResultRow()
		{
			ColumnSet result;
			if (!this.useFirstProvider)
			{
				result = this.secondProvider.GetResultRow();
			}
			else
			{
				result = this.firstProvider.GetResultRow();
			}
			return result;
		}

		public Exception GetError()
		{
			return this.error;
		}

		/// <summary>
		/// For a PrefetchingPageReader, one page is requested for each unit that the reader's i
		/// exceeds the count of its a, under a lock on the reader; with no room, the request is
		/// deferred through pendingRequest. Other readers get one page.
		/// </summary>
		private void RequestPages(PageReaderBase provider)
		{
			PageReaderBase current = provider;
			if (current is PrefetchingPageReader)
			{
				PrefetchingPageReader reader = (PrefetchingPageReader)provider;
				lock (reader)
				{
					int num = reader.i - reader.a.Count;
					if (num > 0)
					{
						int num2 = 0;
						do
						{
							this.RequestPage(provider);
							num2++;
						}
						while (num2 < num);
					}
					else
					{
						this.pendingRequest = true;
					}
				}
			}
			else
			{
				this.RequestPage(provider);
			}
		}

		/// <summary>
		/// With pageSize 100 and offset 0 it writes "CLIENTPAGE=0:100" and moves the offset to 100.
		/// With maxRows positive the size is capped by the rows still allowed, for example 250 -
		/// 200 = 50, and nothing is written once the cap is reached.
		/// </summary>
		private void RequestPage(PageReaderBase provider)
		{
			int num = (this.maxRows > 0) ? Math.Min(this.pageSize, this.maxRows - this.rowsRequested) : this.pageSize;
			if (num > 0)
			{
				string text = StringUtil.rd(PagedResultProvider.PageTokenPrefix + "{0}:{1}", new string[]
				{
					this.pageOffset.ToString(),
					num.ToString()
				});
				provider.WriteTextLine(text);
				this.pageOffset += num;
				this.rowsRequested += num;
			}
		}

		/// <summary>
		/// Collects the key columns of each prepared column set and requires each one to appear in
		/// the select list, directly or through a wildcard. If any key is missing, keyColumns is
		/// set back to null, which turns duplicate removal off.
		/// </summary>
		private void InitializeKeyColumns()
		{
			EvdeFen.Sql.SqlStatement statement = this.secondProvider.V.GetQuery().GetStatement();
			if (statement is EvdeFen.Sql.SqlSelectStatement && !this.connection.IsQueryPassthroughEnabled() && statement != null)
			{
				this.columnSets = this.connection.PrepareStatement(statement);
				KeyEnumerator keys = this.columnSets.v();
				bool flag = true;
				while (keys.OUI() & flag)
				{
					string text = (string)keys.OUL();
					ColumnSet columnSet = this.columnSets.N(text);
					ItemList<string> keyNames = new ItemList<string>();
					int num = columnSet.t() - 1;
					int num2 = 0;
					while (num2 <= num)
					{
						if (columnSet.B(num2))
						{
							if (this.keyColumns == null)
							{
								this.keyColumns = new ItemList2<string>();
							}
							keyNames.Add(columnSet.g(num2));
						}
						num2++;
					}
					int num3 = keyNames.y() - 1;
					for (int i = 0; i <= num3; i++)
					{
						bool found = false;
						string keyName = keyNames.C(i);
						EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
						int num4 = columns.Size() - 1;
						for (int j = 0; j <= num4; j++)
						{
							EvdeFen.Sql.SqlColumn column = columns.Get(j);
							// A wildcard covers the key but the scan continues, so a later
							// explicit column can still supply an alias.
							if (column is EvdeFen.Sql.SqlWildcardColumn)
							{
								found = true;
							}
							else if (column is EvdeFen.Sql.SqlGeneralColumn && StringUtil.TL(keyName, column.GetColumnName()))
							{
								// When the source resolves aliases, rows carry the alias, so the
								// alias replaces the key name.
								if (this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.SourceResolvesAliases))
								{
									keyNames.m(column.GetAlias(), i);
									keyName = column.GetAlias();
								}
								found = true;
								break;
							}
						}
						if (!found)
						{
							this.keyColumns = null;
							flag = false;
							break;
						}
						this.keyColumns.Add(keyName);
					}
				}
			}
		}

		/// <summary>
		/// With the default count of 100, the first 50 rows and the last 50 rows are checked. The
		/// keys recorded from both groups replace seenKeys for the next batch.
		/// </summary>
		private void RemoveDuplicates(ItemList2<DataRow2> rows)
		{
			if (this.keyColumns == null || rows == null || this.duplicateCheckCount <= 0)
			{
				return;
			}
			int i = 0;
			KeyValueMap<string, string> keys = new KeyValueMap<string, string>();
			while (i < rows.Ux() && i < this.duplicateCheckCount / 2)
			{
				// A removed row shifts the next row into index i, so i is not advanced.
				if (!this.CheckDuplicate(rows, i, keys))
				{
					i++;
				}
			}
			int num = this.duplicateCheckCount / 2;
			if (rows.Ux() >= num)
			{
				for (i = rows.Ux() - num; i < rows.Ux(); i++)
				{
					if (this.CheckDuplicate(rows, i, keys))
					{
						i--;
					}
				}
			}
			this.seenKeys = keys;
		}

		private bool CheckDuplicate(ItemList2<DataRow2> rows, int index, KeyValueMap<string, string> keys)
		{
			DataRow2 row = rows.VI(index);
			if (StringUtil.Tx(row.Dq("@isschema"), false))
			{
				return false;
			}
			bool hasKey = false;
			SqlStringBuilder builder = new SqlStringBuilder();
			for (int j = 0; j < this.keyColumns.Ux(); j++)
			{
				string text = row.Dq(this.keyColumns.VI(j));
				if (!StringUtil.Nm(text))
				{
					hasKey = true;
					builder.OGI(text);
				}
			}
			if (hasKey)
			{
				string text2 = builder.ToString();
				if (this.seenKeys.ContainsKey(text2))
				{
					rows.Remove(row);
					return true;
				}
				else
				{
					keys.N(text2, text2);
				}
			}
			return false;
		}
	}
}
