/*
 * Turns the row batches of an operation result into one or more result sets, where rows flagged
 * @isschema describe columns and the rows after them hold data. currentRows holds the current
 * batch and rowIndex the read position in it. ReadSchemaRows and ReadDataRows consume rows from
 * there, and CreateInnerResultSet builds a parsed set from schema rows or a table or list set from
 * the operation's own column source. BuildColumnConverters must run first. NextResult moves to the
 * next schema block, and Next keeps fetching batches while operationResult.HasFailed() is true.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
	internal sealed class SchemaAwareResultSet : PagedResultSetBase, IMultipleResultSet
	{
		private IOperationResult operationResult;

		private ItemList2<ConnectionProperties2> currentRows;

		private SQLQuery query;

		private ColumnInfoCollection columnInfos;

		private SqlTable table;

		/// <summary>
		/// Stays -1 until the first batch loads, then points at the next unread row of currentRows.
		/// </summary>
		private int rowIndex = -1;

		public SchemaAwareResultSet(IConnectionHost host, IOperationResult result, SQLQuery sqlQuery) : base(host, null)
		{
			operationResult = result;
			query = sqlQuery;
		}

		public void BuildColumnConverters()
		{
			// The batch must be loaded and the table resolved before CreateInnerResultSet, which
			// reads both.
			AdvanceBatch();
			table = GetTable(query);
			_innerRS = this.CreateInnerResultSet();
			if (_innerRS != null)
			{
				columns = _innerRS.GetMetadata();
			}
		}

		public bool NextResult()
		{
			if (_innerRS != null)
			{
				_innerRS.Close();
				_innerRS = null;
				columns = null;
			}
			// After a fully read batch this fetches another one or sets currentRows to null. A
			// batch that still has unread rows, such as a following schema block, is kept.
			AdvanceBatch();
			if (currentRows == null)
			{
				return false;
			}
			_innerRS = this.CreateInnerResultSet();
			columns = _innerRS.GetMetadata();
			return true;
		}

		public bool IsSPResult()
		{
			if (_innerRS != null && _innerRS is ISPResultSet)
			{
				return true;
			}
			return false;
		}

		public override bool Previous()
		{
			return base.Previous();
		}

		public override bool Next()
		{
			if (_innerRS == null)
			{
				return false;
			}
			if (!_innerRS.Next())
			{
				// Unread rows left in the current batch, such as the next schema block, end this
				// result and are left for NextResult.
				if (currentRows != null && rowIndex < currentRows.tG())
				{
					return false;
				}
				while (true)
				{
					// Empty batches are skipped, and the loop ends once HasFailed returns false.
					if (!operationResult.HasFailed())
					{
						break;
					}
					ItemList2<ConnectionProperties2> batch = operationResult.GetRowsAffected();
					if (batch.tG() > 0)
					{
						SetBatch(batch);
						// SetBatch has already closed the old inner set, so NextResult will build
						// the next result from this batch.
						if (batch.yG(0).dL("@isschema") != null)
						{
							return false;
						}
						// A continuation batch reuses the column infos of the current result.
						_innerRS = new ResultSetBuilder(owner, null).CreateTableResultSet(columnInfos, this.ReadDataRows(), table);
						if (_innerRS.Next())
						{
							return true;
						}
					}
				}
				if (_innerRS != null)
				{
					_innerRS.Close();
					_innerRS = null;
				}
				return false;
			}
			return true;
		}

		public override bool Absolute(int row)
		{
			return base.Absolute(row);
		}

		public override void Close()
		{
			base.Close();
		}

		/// <summary>
		/// The first call takes the first batch. Later calls move on only after the current batch
		/// is fully read.
		/// </summary>
		private void AdvanceBatch()
		{
			if (currentRows == null)
			{
				currentRows = operationResult.GetRowsAffected();
				rowIndex = 0;
			}
			else if (rowIndex >= currentRows.tG())
			{
				if (!operationResult.HasFailed())
				{
					currentRows = null;
					return;
				}
				currentRows = operationResult.GetRowsAffected();
				rowIndex = 0;
			}
		}

		private IResultSet CreateInnerResultSet()
		{
			ItemList2<ConnectionProperties2> schemaRows = ReadSchemaRows();
			ItemList2<ConnectionProperties2> dataRows = this.ReadDataRows();
			ResultSetBuilder builder = new ResultSetBuilder(owner, null);
			if (schemaRows == null)
			{
				columnInfos = operationResult.GetSource();
				// When columnInfos.V() is true the rows become a plain list result with
				// rows-affected -1, and otherwise a table result set.
				if (columnInfos.V())
				{
					ListResultSet listResultSet = new ListResultSet(owner, null, dataRows);
					listResultSet.SetRowsAffected(-1);
					return listResultSet;
				}
				return builder.CreateTableResultSet(columnInfos, dataRows, table);
			}
			// The table name may be "DUMMY" when GetTable found no procedure.
			EvdeFen.Sql.ColumnInfo[] fetchedColumns = AliasColumnResolver.FetchColumns(owner, table.GetName(), schemaRows);
			columnInfos = new ColumnInfoCollection(fetchedColumns);
			return builder.CreateParsedResultSet(query.GetQuery(), columnInfos, dataRows, table);
		}

		private void SetBatch(ItemList2<ConnectionProperties2> batch)
		{
			currentRows = batch;
			rowIndex = 0;
			if (_innerRS != null)
			{
				// Errors from closing the old set are swallowed, and the field is cleared either
				// way.
				try
				{
					_innerRS.Close();
				}
				catch (Exception)
				{
				}
				finally
				{
					_innerRS = null;
				}
			}
		}

		private ItemList2<ConnectionProperties2> ReadSchemaRows()
		{
			ItemList2<ConnectionProperties2> schemaRows = null;
			while (rowIndex < currentRows.tG())
			{
				ConnectionProperties2 row = currentRows.yG(rowIndex);
				if (row.dL("@isschema") == null)
				{
					break;
				}
				if (schemaRows == null)
				{
					schemaRows = new ItemList2<ConnectionProperties2>();
				}
				if (row.dL("@start") != null && schemaRows.tG() > 0)
				{
					break;
				}
				schemaRows.Add(row);
				rowIndex++;
			}
			return schemaRows;
		}

		/// <summary>
		/// Reads rows until the next schema row or the batch end, and may return an empty list.
		/// </summary>
		private ItemList2<ConnectionProperties2> ReadDataRows()
		{
			ItemList2<ConnectionProperties2> dataRows = new ItemList2<ConnectionProperties2>();
			while (rowIndex < currentRows.tG())
			{
				ConnectionProperties2 row = currentRows.yG(rowIndex);
				if (row.dL("@isschema") != null)
				{
					break;
				}
				dataRows.Add(row);
				rowIndex++;
			}
			return dataRows;
		}

		/// <summary>
		/// Takes the table of the callable or the exec statement, then the SpName setting. Any
		/// exception from that last lookup gives a table named "DUMMY".
		/// </summary>
		private static SqlTable GetTable(SQLQuery sqlQuery)
		{
			SqlParser parser = sqlQuery.GetQuery();
			if (parser.GetCallable() != null)
			{
				return parser.GetCallable().GetTable();
			}
			if (parser.GetExec() != null)
			{
				return parser.GetExec().GetTable();
			}
			try
			{
				return (SqlTable)sqlQuery.GetSettings().Get("SpName");
			}
			catch (Exception)
			{
				return new SqlTable("DUMMY");
			}
		}
	}
}
