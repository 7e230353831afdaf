/*
 * Reads paged query results from one of two page providers, chosen by usePrimary, and forwards
 * most calls to whichever one is active. For a provider it requests pages from itself, it sends
 * "CLIENTPAGE=offset:count" tokens and fills free worker slots when the provider is threaded. Each
 * page read drops rows whose key values repeat a key from the previous page's checked rows. The
 * key columns are taken from the SELECT statement's key columns.
 */
namespace OAuthClient
{
	internal sealed partial class PagedResultReader : PageProvider2, IPageRequest, ITextSink
	{
		/// <summary>
		/// Prefix of the page request tokens sent to providers.
		/// </summary>
		private static readonly string PagePrefix = "CLIENTPAGE=";

		/// <summary>
		/// Fallback for the DUPLICATECHECKCOUNT connection property; half of this count is checked
		/// at each end of a page.
		/// </summary>
		private static readonly int DefaultDuplicateCheckCount = 100;

		private int pageOffset;

		/// <summary>
		/// Row limit; zero or less means no limit in RequestPage.
		/// </summary>
		private int maxRows = -1;

		private int requestedRows;

		private int pageSize;

		/// <summary>
		/// Set when a threaded provider had no free slot, so ReadPage requests again after the next
		/// page.
		/// </summary>
		private bool requestPending;

		private bool usePrimary;

		private PageProvider primaryProvider;

		private PageProvider secondaryProvider;

		private int duplicateCheckCount;

		private System.Exception lastError;

		private ItemList<string> keyColumns;

		private IConnection connection;

		/// <summary>
		/// Keys collected from the last page read; only the next page is compared against them.
		/// </summary>
		private VariableDictionary<string, string> previousKeys;

		/// <summary>
		/// Non-null once key columns have been resolved for a SELECT, which stops ResolveKeyColumns
		/// from running again.
		/// </summary>
		private VariableDictionary<string, ColumnInfoCollection> statementColumns;

		/// <summary>
		/// Both providers get this reader under "pageprovider" in their contexts. pageSize starts
		/// at -1, and at that value RequestPage sends nothing.
		/// </summary>
		public PagedResultReader(IConnection owner, PageProvider primary, PageProvider secondary)
		{
			pageOffset = 0;
			pageSize = -1;
			primaryProvider = primary;
			primaryProvider.context.SetObject("pageprovider", this);
			secondaryProvider = secondary;
			secondaryProvider.context.SetObject("pageprovider", this);
			connection = owner;
			previousKeys = new VariableDictionary<string, string>();
			this.duplicateCheckCount = StringUtil2.ParseInt(connection.GetConnectionProperty("DUPLICATECHECKCOUNT"), DefaultDuplicateCheckCount);
		}

		/// <summary>
		/// Empty tokens are ignored. When the secondary provider is active, the token is not passed
		/// on; it only triggers the next page requests.
		/// </summary>
		public void SinkText(string token)
		{
			if (StringUtil2.IsNullOrEmpty(token))
			{
				return;
			}

			if (usePrimary)
			{
				primaryProvider.SinkText(token);
			}
			else
			{
				RequestPages(secondaryProvider);
			}
		   return;
		}

		public void ResetPager()
		{
			primaryProvider.ResetPage();
			secondaryProvider.ResetPage();
		    return;
		}

		public bool HasMore()
		{
			if (!usePrimary)
			{
				return secondaryProvider.HasMorePages();
			}
			return primaryProvider.HasMorePages();
		}

		public string GetCurrentToken()
		{
			if (!usePrimary)
			{
				return secondaryProvider.GetPageToken();
			}
			return primaryProvider.GetPageToken();
		}

		/// <summary>
		/// When ThrowsKeyNotFound is off, an InternalException skips the page: the next page is
		/// read recursively, or, with none left, an empty page is returned and the error kept for
		/// GetLastError. Other exceptions propagate.
		/// </summary>
		public ItemList<MelmeTro.MIRORELItem> ReadPage()
		{
			ItemList<MelmeTro.MIRORELItem> items;
			try
			{
				if (usePrimary)
				{
					items = primaryProvider.GetPage();
				}
				else
				{
					items = secondaryProvider.GetPage();
				}
			}
			catch (MelmeTro.MIRORELException ex)
			{
				if (StringUtil2.IsExceptionOfType(ex, typeof(InternalException)) && !connection.GetBoolProperty("ThrowsKeyNotFound", false))
				{
					if (HasMore())
					{
						items = ReadPage();
					}
					else
					{
						items = new ItemList<MelmeTro.MIRORELItem>();
						lastError = ex;
					}
				}
				else
				{
					throw;
				}
			}
			// Key columns are resolved on the first secondary read; statementColumns stays null
			// for statements that are not resolved, so this check repeats on later reads.
			if (statementColumns == null && !usePrimary)
			{
				ResolveKeyColumns();
			}
			// Repeats the requests that a full threaded provider deferred.
			if (requestPending)
			{
				RequestPages(usePrimary ? primaryProvider : secondaryProvider);
				requestPending = false;
			}
			RemoveDuplicates(items);
			return items;
		}

		public ItemList<MelmeTro.MIRORELItem> GetPageItems()
		{
			if (!usePrimary)
			{
				return secondaryProvider.GetSchemaRows();
			}
			return primaryProvider.GetSchemaRows();
		}

		public ColumnInfoCollection GetPageColumns()
		{
			if (!usePrimary)
			{
				return secondaryProvider.GetSchemaResult();
			}
			return primaryProvider.GetSchemaResult();
		}

		public System.Exception GetLastError()
		{
			return lastError;
		}

		/// <summary>
		/// A threaded provider gets one request per free slot (MaxThreads minus in-flight tokens);
		/// for example, 4 threads with 1 in flight gives 3 requests. With no free slot, the request
		/// is deferred through requestPending. Other providers get a single request.
		/// </summary>
		private void RequestPages(PageProvider provider)
		{
			if (secondaryProvider is ThreadedPageProvider)
			{
				ThreadedPageProvider threaded = (ThreadedPageProvider)provider;
				lock (threaded)
				{
					int num = threaded.MaxThreads - threaded.InFlightTokens.Count;
					if (num > 0)
					{
						int n = 0;
						do
						{
							RequestPage(provider);
							n++;
						}
						while (n < num);
						return;
					}
					requestPending = true;
				}
			}
			else
			{
				RequestPage(provider);
			}
		    return;
		}

		private void RequestPage(PageProvider provider)
		{
			// The count is pageSize, capped by the rows left under maxRows. Example: pageSize 100,
			// maxRows 250 and 200 already requested at offset 200 give 50 and the token
			// "CLIENTPAGE=200:50". A count of zero or less sends nothing and leaves the offsets
			// unchanged.
			int num = ((maxRows <= 0) ? pageSize : System.Math.Min(pageSize, maxRows - requestedRows));
			if (num > 0)
			{
				string token = StringUtil2.Format(PagePrefix + "{0}:{1}", new string[]
				{
					string.Concat(pageOffset),
					string.Concat(num)
				});
				provider.SinkText(token);
				pageOffset += num;
				requestedRows += num;
			}
		    return;
		}

		/// <summary>
		/// Dedup keys are the key columns of every table in the statement, and each must show in
		/// the select list, either as a matching plain column (replaced by its alias when the
		/// source resolves aliases) or through any wildcard. If one key is missing, keyColumns
		/// becomes null and duplicate removal stays off.
		/// </summary>
		private void ResolveKeyColumns()
		{
			EvdeFen.Sql.SqlStatement statement = secondaryProvider.query.GetQuery().GetStatement();
			if (statement is EvdeFen.Sql.SqlSelectStatement && !connection.IsPassThrough() && statement != null)
			{
				statementColumns = connection.GetStatementColumns(statement);
				AttributeEnumerator tables = statementColumns.GetKeys();
				bool flag = true;
				while (tables.MoveNext() && flag)
				{
					string text = (string)tables.GetCurrent();
					ColumnInfoCollection columns = statementColumns.Get(text);
					ItemQueue<string> keyNames = new ItemQueue<string>();
					for (int i = 0; i < columns.GetColumnCount(); i++)
					{
						if (columns.IsKeyAt(i))
						{
							// keyColumns is created on the first key found; a table without keys
							// adds nothing.
							if (keyColumns == null)
							{
								keyColumns = new ItemList<string>();
							}
							keyNames.Add(columns.GetColumnNameAt(i));
						}
					}
					for (int j = 0; j < keyNames.GetCount(); j++)
					{
						bool flag2 = false;
						string key = keyNames.GetAt(j);
						EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selected = statement.GetColumns();
						for (int k = 0; k < selected.Size(); k++)
						{
							EvdeFen.Sql.SqlColumn sqlColumn = selected.Get(k);
							if (sqlColumn is EvdeFen.Sql.SqlWildcardColumn)
							{
								flag2 = true;
								continue;
							}
							if (sqlColumn is EvdeFen.Sql.SqlGeneralColumn && StringUtil2.EqualsIgnoreCase(key, sqlColumn.GetColumnName()))
							{
								if (connection.HasOption(EvdeFen.Sql.DbOptions.SourceResolvesAliases))
								{
									keyNames.SetAt(sqlColumn.GetAlias(), j);
									key = keyNames.GetAt(j);
								}
								flag2 = true;
								break;
							}
						}
						if (!flag2)
						{
							keyColumns = null;
							flag = false;
							break;
						}
						keyColumns.Add(key);
					}
				}
			}
		    return;
		}

		/// <summary>
		/// Checks only the first duplicateCheckCount/2 rows and the last duplicateCheckCount/2
		/// rows; with the default of 100, that is rows 0 to 49 and the final 50, and a page shorter
		/// than 50 gets only the first pass. The index advances only when no row was removed,
		/// because a removal shifts the next row into place. The keys collected here replace
		/// previousKeys.
		/// </summary>
		private void RemoveDuplicates(ItemList<MelmeTro.MIRORELItem> items)
		{
			if (keyColumns == null || items == null || this.duplicateCheckCount <= 0)
			{
				return;
			}
			int n = 0;
			VariableDictionary<string, string> pageKeys = new VariableDictionary<string, string>();
			while (n < items.GetCount() && n < this.duplicateCheckCount / 2)
			{
				if (!CheckDuplicate(items, n, pageKeys))
				{
					n++;
				}
			}
			int half = this.duplicateCheckCount / 2;
			if (items.GetCount() >= half)
			{
				for (n = items.GetCount() - half; n < items.GetCount(); )
				{
					if (!CheckDuplicate(items, n, pageKeys))
					{
						n++;
					}
				}
			}
			previousKeys = pageKeys;
		    return;
		}

		/// <summary>
		/// Returns true only when the row was removed. Schema rows are never checked. The key is
		/// the concatenation of the row's non-empty key values, so a row whose key values are all
		/// empty is kept and not recorded.
		/// </summary>
		private bool CheckDuplicate(ItemList<MelmeTro.MIRORELItem> items, int index, VariableDictionary<string, string> pageKeys)
		{
			MelmeTro.MIRORELItem item = items.GetAt(index);
			if (StringUtil2.ParseBool(item.GetAttr("@isschema"), false))
			{
				return false;
			}
			bool flag = false;
			TextBuilder2 keyBuilder = new TextBuilder2();
			int i = 0;
			while (i < keyColumns.GetCount())
			{
				string attr = item.GetAttr(keyColumns.GetAt(i));
				if (!StringUtil2.IsNullOrEmpty(attr))
				{
					flag = true;
					keyBuilder.Append(attr);
				}
				i++;
			}
			if (flag)
			{
				string key = keyBuilder.ToString();
				if (previousKeys.ContainsKey(key))
				{
					items.Remove(item);
					return true;
				}
				else
				{
					pageKeys.Set(key, key);
				}
			}
		    return false;
		}
	}
}
