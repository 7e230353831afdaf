/*
 * Holds the state of the connection's last query. SetState stores the parsed table, the parser and
 * the open result set, and SetResults stores the result table, the query text, the fetched items
 * and the current row. Reset closes any open result sets and clears every field, putting rowIndex
 * back to -1. The name getters read from the result table and return null until SetResults
 * provides one.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal partial class QueryResultState
	{
		private IConnection connection;

		private SqlTable table;

		private SqlTable resultTable;

		private SqlParser parser;

		private IResultSet resultSet;

		private IResultSet secondaryResultSet;

		private ItemList<MIRORELItem> items;

		private int rowIndex;

		private string queryText;

		public QueryResultState(IConnection owner) : base()
		{
			// -1 means no row is current.
			connection = owner;
			rowIndex = -1;
		}

		public string GetCatalogName()
		{
			if (resultTable != null)
			{
				return resultTable.GetCatalog();
			}
			return null;
		}

		public string GetSchemaName()
		{
			if (resultTable != null)
			{
				return resultTable.GetSchema();
			}
			return null;
		}

		public string GetTableName()
		{
			if (resultTable != null)
			{
				return resultTable.GetName();
			}
			return null;
		}

		public SqlTable GetResultTable()
		{
			return resultTable;
		}

		public SqlParser GetParser()
		{
			return parser;
		}

		public string GetQueryText()
		{
			return queryText;
		}

		public ItemList<MIRORELItem> GetItems()
		{
			return items;
		}

		/// <summary>
		/// Prefers the in-memory items; otherwise it rebuilds a list from the "LastResultInfo" bulk
		/// rows table, and it returns null when neither exists. Loaded rows are not stored back
		/// into items.
		/// </summary>
		public ItemList<MIRORELItem> LoadLastResults()
		{
			if (items != null)
			{
				return items;
			}
			BulkRowsManager manager = connection.GetBulkRowsManager();
			if (manager.TableExists("LastResultInfo"))
			{
				MIRORELItem[] array = manager.GetBulkRows("LastResultInfo");
				ItemList<MIRORELItem> result = new ItemList<MIRORELItem>();
				foreach(MIRORELItem item in array)
				{
					result.Add(item);
				}
				return result;
			}
			return null;
		}

		public int GetRowIndex()
		{
			return rowIndex;
		}

		/// <summary>
		/// Returns the cached items only for a non-empty name that matches the result table, case
		/// ignored; any other request, or an empty cache, gets a new empty list. At verbosity 5 or
		/// more with a log file set, the last item's attributes are first logged as "name : value"
		/// pairs joined by " ; ".
		/// </summary>
		public ItemList<MIRORELItem> GetItemsFor(string tableName)
		{
			ItemList<MIRORELItem> results = items;
			if (!StringUtil2.IsNullOrEmpty(tableName) && results != null && results.GetCount() > 0 && StringUtil2.EqualsIgnoreCase(tableName, GetTableName()))
			{
				int num = connection.GetVerbosity();
				string text = connection.GetLogFile();
				if (num >= 5 && !StringUtil2.IsNullOrEmpty(text))
				{
					// A MIRORELException during logging is ignored, so it never stops the results
					// from being returned.
					try
					{
						string text2 = "";
						MIRORELItem item = results.GetAt(results.GetCount() - 1);
						string[] array = item.ListAttrs();
						for (int i = 0; i < array.Length; i++)
						{
							if (text2.Length > 0)
							{
								text2 += " ; ";
							}
							text2 = text2 + array[i] + " : " + item.GetAttr(array[i], 0);
						}
						connection.Log(5, LogCategory.SqlResultSet, "[LastResults] {0}\r\n", new object[]
						{
							text2
						});
					}
					catch (MIRORELException)
					{
					}
				}
				return results;
			}
			return new ItemList<MIRORELItem>();
		}

		public IResultSet GetSecondaryResults()
		{
			return secondaryResultSet;
		}

		public void SetState(SqlTable sqlTable, SqlParser sqlParser, IResultSet results)
		{
			table = sqlTable;
			parser = sqlParser;
			resultSet = results;
		}

		public void SetResults(SqlTable sqlTable, string query, ItemList<MIRORELItem> resultItems, int index)
		{
			resultTable = sqlTable;
			queryText = query;
			items = resultItems;
			rowIndex = index;
		}

		/// <summary>
		/// Close errors are swallowed, so the reset always completes and every field is cleared.
		/// </summary>
		public void Reset()
		{
			if (resultSet != null)
			{
				try
				{
					resultSet.Close();
				}
				catch (System.Exception)
				{
				}
			}
			if (secondaryResultSet != null)
			{
				try
				{
					secondaryResultSet.Close();
				}
				catch (System.Exception)
				{
				}
			}
			table = null;
			parser = null;
			resultSet = null;
			items = null;
			secondaryResultSet = null;
			rowIndex = -1;
			queryText = null;
		}
	}
}
