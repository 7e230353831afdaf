/*
 * Holds the cursor state of one query on a connection: the resolved table, query text,
 * materialized rows and current row index, along with the source table, parser and result set.
 * SetResultSources and SetState fill these, the getters read them, and Reset closes both result
 * sets, ignoring errors, and clears everything back to index -1. GetLastResults and
 * GetCachedResults give callers rows from the current state or a fallback.
 */
using System;
namespace ODataProvider
{
	internal partial class QueryState
	{
		private ODataConnection2 connection;

		private EvdeFen.Sql.SqlTable sourceTable;

		private EvdeFen.Sql.SqlTable table;

		private EvdeFen.Sql.SqlParser parser;

		private EvdeFen.Sql.IResultSet sourceResultSet;

		private EvdeFen.Sql.IResultSet resultSet;

		private ItemList2<DataRow2> results;

		private int index;

		private string queryText;

		public QueryState(ODataConnection2 connection)
		{
			this.connection = connection;
			// -1 means no current row; Reset restores this value.
			this.index = -1;
		}

		public string GetCatalogName()
		{
			string result;
			if (this.table != null)
			{
				result = this.table.GetCatalog();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public string GetSchemaName()
		{
			string result;
			if (this.table != null)
			{
				result = this.table.GetSchema();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public string GetTableName()
		{
			string result;
			if (this.table != null)
			{
				result = this.table.GetName();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public EvdeFen.Sql.SqlTable GetTable()
		{
			return this.table;
		}

		public EvdeFen.Sql.SqlParser GetParser()
		{
			return this.parser;
		}

		public string GetQueryText()
		{
			return this.queryText;
		}

		public ItemList2<DataRow2> GetResults()
		{
			return this.results;
		}

		/// <summary>
		/// Falls back to the LastResultInfo table in the connection settings when no rows are held,
		/// and returns null if that table is absent.
		/// </summary>
		public ItemList2<DataRow2> GetLastResults()
		{
			ItemList2<DataRow2> result;
			if (this.results != null)
			{
				result = this.results;
			}
			else
			{
				BulkRowsManager settings = this.connection.GetConnectionSettings();
				if (settings.TableExistsByName("LastResultInfo"))
				{
					DataRow2[] array = settings.QueryRowsByName("LastResultInfo");
					ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
					DataRow2[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						DataRow2 row = array2[i];
						rows.Add(row);
					}
					result = rows;
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		public int GetIndex()
		{
			return this.index;
		}

		/// <summary>
		/// Returns the held rows only when they are non-empty and tableName matches the current
		/// table through StringUtil.TL; otherwise it returns a new empty list, never null.
		/// </summary>
		public ItemList2<DataRow2> GetCachedResults(string tableName)
		{
			ItemList2<DataRow2> rows = this.results;
			ItemList2<DataRow2> result;
			if (!StringUtil.Nm(tableName) && rows != null && rows.Ux() > 0 && StringUtil.TL(tableName, this.GetTableName()))
			{
				int num = this.connection.GetLogVerbosity();
				string text = this.connection.GetLogFilePath();
				// The last row is logged only at verbosity 5 or higher with a log file set;
				// logging errors of type ConnectorException are ignored.
				if (num >= 5 && !StringUtil.Nm(text))
				{
					try
					{
						string text2 = "";
						DataRow2 lastRow = rows.VI(rows.Ux() - 1);
						string[] array = lastRow.ps();
						int i = 0;
						while (i < array.Length)
						{
							if (text2.Length > 0)
							{
								text2 += " ; ";
							}
							// Builds "col1 : v1 ; col2 : v2" from the last row's columns.
							text2 = text2 + array[i] + " : " + lastRow.Lq(array[i], 0);
							i++;
						}
						this.connection.ExecuteWithArgs(5, LogModules.vv, "[LastResults] {0}\r\n", new object[]
						{
							text2
						});
					}
					catch (ConnectorException)
					{
					}
				}
				result = rows;
			}
			else
			{
				result = new ItemList2<DataRow2>();
			}
			return result;
		}

		public EvdeFen.Sql.IResultSet GetResultSet()
		{
			return this.resultSet;
		}

		/// <summary>
		/// Stores the source objects separately from the table, text, rows and index set by
		/// SetState.
		/// </summary>
		public void SetResultSources(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.IResultSet resultSet)
		{
			this.sourceTable = table;
			this.parser = parser;
			this.sourceResultSet = resultSet;
		}

		public void SetState(EvdeFen.Sql.SqlTable table, string queryText, ItemList2<DataRow2> results, int index)
		{
			this.table = table;
			this.queryText = queryText;
			this.results = results;
			this.index = index;
		}

		/// <summary>
		/// Errors while closing are swallowed so that Reset always finishes clearing the state.
		/// </summary>
		public void Reset()
		{
			if (this.sourceResultSet != null)
			{
				try
				{
					this.sourceResultSet.Close();
				}
				catch (Exception)
				{
				}
			}
			if (this.resultSet != null)
			{
				try
				{
					this.resultSet.Close();
				}
				catch (Exception)
				{
				}
			}
			this.sourceTable = null;
			this.parser = null;
			this.sourceResultSet = null;
			this.results = null;
			this.resultSet = null;
			this.index = -1;
			this.queryText = null;
		}
	}
}
