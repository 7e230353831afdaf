/*
 * Executes a SQL query for a stream request and writes the result's column schema, rows and
 * next-page token to the request output. ExecutePagedQuery either parses query text from the
 * request or takes a pre-parsed query, parameters, query id and request-derived settings from the
 * context. It then runs the query through the context's data access, or through that access's next
 * layer when one exists. The result set gets this object as its next-page watcher, so OnPageEnd
 * can store the token that WriteResultRows puts into an extra rows@next column. State such as
 * isContinuation and the converter stays on the instance between calls.
 */
using System;

using System.Data;

using System.Data.CData.OData;
namespace ODataProvider
{
	internal sealed class PagedQueryOperation : CommandBase, EvdeFen.Sql.INextPageWatcher
	{
		/// <summary>
		/// Set by OnPageEnd and written into the rows@next slot at most once per WriteResultRows
		/// pass.
		/// </summary>
		private string nextPageToken;

		/// <summary>
		/// Set only on the pre-parsed path when the request carried a non-empty rows@next value. It
		/// then stops the column schema from being written again.
		/// </summary>
		private bool isContinuation;

		/// <summary>
		/// Formats values that are not strings. It is replaced by the connection's primary access
		/// when the context holds an ODataConnection2.
		/// </summary>
		private ConverterEngine converter = ConverterEngine.CultureFormatter;

		public string GetNextPageKey()
		{
			return "";
		}

		void CommandBase.Execute(IStreamContext context) { ExecutePagedQuery(context); }
		public void ExecutePagedQuery(IStreamContext context)
		{
			DataRow2 request = context.pe();
			string queryText = request.Dq("query");
			// Null when the request has no query text, and in that case the parser, parameters and
			// query id come from the context below.
			EvdeFen.Sql.SqlParser parser = ParseQuery(context, queryText);
			EvdeFen.Sql.SQLQuery query;
			string nextPage = context.pp("rows@next");
			if(context.DV("connection") is ODataConnection2)
			{
				converter = ((ODataConnection2)context.DV("connection")).GetPrimaryAccess();
			}

			EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
			if(parser == null)
			{
				parser = (EvdeFen.Sql.SqlParser)context.DV("query");
				parameters = (EvdeFen.Sql.QueryParameterCollection)context.DV("parameters");
				string queryId = (string)context.DV("queryid");
				query = new EvdeFen.Sql.SQLQuery(parser, parser.GetStatement() == null ? 4 : 1, queryId);
				KeyValueMap<string, object> settings = new KeyValueMap<string, object>();
				query.SetSettings(settings);
				// Every request value becomes a query setting. A name with several values is
				// stored as a string array; for example, two values for x give a string[2], while
				// a single value is stored as a plain string.
				foreach(string name in request.ps())
				{
					object value;
					int count = request.Dc(name);
					if(count > 1)
					{
						string[] values = new string[count];
						for(int index = 0; index < count; index++) values[index] = request.Lq(name, index);
						value = values;
					}
					else
					{
						value = request.Dq(name);
					}

					settings.N(name, value);
				}

				if(nextPage != null && nextPage.Length > 0)
				{
					settings.N("rows@next", new EvdeFen.Sql.PageInfo(nextPage));
					isContinuation = true;
				}
			}
			else
			{
				query = new EvdeFen.Sql.SQLQuery(parser, parser.GetStatement() == null ? 4 : 1);
			}

			// Reached only when the context held no parsed query either, and then nothing is
			// executed or written.
			if(parser == null)
			{
				return;
			}

			EvdeFen.Sql.IDataAccess dataAccess = (EvdeFen.Sql.IDataAccess)context.DV("dataaccess");
			EvdeFen.Sql.IDataStatement statement = null;
			EvdeFen.Sql.IResultSet results = null;
			try
			{
				// When the data access has a next layer, both the statement and the query run
				// there instead of on the outer access.
				EvdeFen.Sql.IDataAccess nextAccess = dataAccess.GetNext();
				if(nextAccess != null)
				{
					statement = nextAccess.CreateStatement(query);
					results = nextAccess.ExecuteQuery(statement, parameters, 0);
				}
				else
				{
					statement = dataAccess.CreateStatement(query);
					results = dataAccess.ExecuteQuery(statement, parameters, 0);
				}

				// Registered before any row is read, so a token reported while reading can still
				// reach the output.
				results.AddNextPageWatcher(this);
				WriteResultRows(context, results);
				return;
			}
			catch(System.Exception ex)
			{
				// Every failure, including one from writing rows, is rethrown as a
				// ConnectorException tagged ExecOperation with the original as inner exception.
				throw new ConnectorException("ExecOperation", StringUtil.CJ(ex), ex);
			}
			finally
			{
				// Runs on success and failure alike. It closes the results before the statement,
				// and errors while closing are discarded.
				if(results != null)
				{
					try
					{
						results.Close();
					}
					catch(System.Exception)
					{
					}
				}

				if(statement != null)
				{
					try
					{
						statement.Close();
					}
					catch(System.Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Each column's alias, or its name when the alias is null, is lowercased and mapped to its
		/// index. rows@next takes the next index, so a three-column result puts the token at slot
		/// 3.
		/// </summary>
		public void WriteResultRows(IStreamContext context, EvdeFen.Sql.IResultSet results)
		{
			ArgumentList ordinals = new ArgumentList();
			EvdeFen.Sql.ColumnInfo[] columns = results.GetMetadata();
			if(columns == null)
			{
				return;
			}

			for(int index = 0; index < columns.Length; index++)
			{
				EvdeFen.Sql.ColumnInfo column = columns[index];
				string name = column.GetColumnAlias() != null ? column.GetColumnAlias() : column.GetColumnName();
				ordinals.S(name.ToLower(), index);
			}

			ordinals.S("rows@next", columns.Length);
			// On a first page, one schema record per column is written before any data, carrying
			// its ordinal, key flag, sizes, type name and base names.
			if(!isContinuation)
			{
				for(int ordinal = 0; ordinal < columns.Length; ordinal++)
				{
					EvdeFen.Sql.ColumnInfo column = columns[ordinal];
					context.hz("Ordinal", ordinal.ToString());
					context.hz("@isschema", "true");
					context.hz("IsKey", column.GetIsKey() ? "true" : "false");
					context.hz("NumericScale", column.GetScale().ToString());
					context.hz("NumericPrecision", column.GetPrecision().ToString());
					context.hz("ColumnSize", column.GetColumnSize().ToString());
					context.hz("DataTypeName", EdmTypeMapper.N(column.GetDataType()));
					context.hz("Description", column.GetDescription());
					context.hz("IsAutoIncrement", column.GetIsAutoIncrement() ? "true" : "false");
					context.hz("BaseCatalogName", column.GetCatalogName());
					context.hz("BaseSchemaName", column.GetSchemaName());
					context.hz("BaseTableName", column.GetTableName());
					context.hz("TableName", column.GetTableAlias());
					context.hz("BaseColumnName", column.GetColumnName());
					context.hz("ColumnName", column.GetColumnAlias());
					context.pY();
				}
			}

			RequestContext output = ((SourceHost)context).N();
			ObjectList row = null;
			bool tokenWritten = false;
			while(results.Next())
			{
				row = new ObjectList(ordinals.W());
				row.S(ordinals.W());
				for(int index = 0; index < columns.Length; index++)
				{
					// String values are stored as they are, and any other value goes through
					// converter.NG first.
					object value = results.GetValue(index, 16);
					if(!(value is string))
					{
						row.K(index, converter.NG(value));
					}
					else
					{
						row.K(index, (string)value);
					}
				}

				// The token goes into the first row handled after it becomes known, and into no
				// other row.
				if(!tokenWritten && this.nextPageToken != null)
				{
					row.K((int)ordinals.B("rows@next"), (string)this.nextPageToken);
					tokenWritten = true;
				}

				RowDescriptor descriptor = new RowDescriptor(false, ordinals, row, null);
				ODataEntryDocument entry = new ODataEntryDocument(null, descriptor);
				output.ys(entry);
			}

			// If the token arrived only after every row had been handled, it is set into the last
			// row object.
			if(!tokenWritten && nextPageToken != null && row != null)
			{
				row.K((int)ordinals.B("rows@next"), (string)this.nextPageToken);
			}
		}

		/// <summary>
		/// Text for which StringUtil.Nm is true gives null. A parse that yields no statement and
		/// reports a failure throws at once. Otherwise the context parameters are passed with the
		/// parser to HashUtil.g, and any failure there is wrapped as ExecOperation.
		/// </summary>
		private static EvdeFen.Sql.SqlParser ParseQuery(IStreamContext context, string queryText)
		{
			if(StringUtil.Nm(queryText))
			{
				return null;
			}

			EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(queryText);
			if(parser.GetStatement() == null && parser.GetFailedParseException() != null)
			{
				throw new ConnectorException("", StringUtil.CJ(parser.GetFailedParseException()));
			}

			try
			{
				EvdeFen.Sql.QueryParameterCollection parameters = (EvdeFen.Sql.QueryParameterCollection)context.DV("parameters");
				HashUtil.g(parser, parameters, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMATS);
			}
			catch(System.Exception ex)
			{
				throw new ConnectorException("ExecOperation", StringUtil.CJ(ex), ex);
			}
			return parser;
		}

		public void OnNextPage(Object obj)
		{
		}

		/// <summary>
		/// Stores the token that WriteResultRows places into the rows@next column.
		/// </summary>
		public void OnPageEnd(EvdeFen.Sql.PageInfo obj)
		{
			this.nextPageToken = obj.GetPageToken();
		}
	}
}
