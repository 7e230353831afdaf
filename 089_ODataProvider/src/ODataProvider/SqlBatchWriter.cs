/*
 * Turns the rows of a SQL INSERT, UPDATE or DELETE into OData batch requests. Initialize chooses
 * the statement and table info. ExecuteBatch loads column metadata and the bulk row manager, and
 * ProcessRows walks the rows, adding one request per row through AddBatchRequest. A builder is
 * posted by SendBatch when it reaches batchSize or when the rows run out, and its results go to
 * SubmitBatch. Subclasses supply the request verb through GetBatchPrefix and can hook in through
 * OnExecute and OnBeforeSend.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider
{
	internal class SqlBatchWriter : ODataRequestBuilder, CommandBase
	{
		protected internal EvdeFen.Sql.SqlStatement Statement;

		protected internal bool ignoreErrors;

		protected internal int batchSize;

		protected internal EvdeFen.Sql.TableInfo Table;

		/// <summary>
		/// Cleared for DELETE. It gates the request body, the Content-Type header and the accept
		/// header.
		/// </summary>
		protected internal bool includeEtag = true;

		protected internal KeyValueMap<string, ColumnMetadata> headerMap = new KeyValueMap<string, ColumnMetadata>();

		protected internal KeyValueMap<string, string> propertyValues = new KeyValueMap<string, string>();

		protected internal StringPair valueFormatter = new StringPair();

		private bool isTestRun;

		/// <summary>
		/// Set from the row only when a request has index 0, then reused for later requests.
		/// </summary>
		private int etagOrdinal = -1;

		private string tableHref;

		public virtual void OnExecute(IStreamContext context)
		{
		}

		protected internal virtual void Initialize(IStreamContext context, EvdeFen.Sql.StatementType statementType)
		{
			Session = context;
			EvdeFen.Sql.SqlParser sqlParser = (EvdeFen.Sql.SqlParser)context.DV("query");
			if (statementType == EvdeFen.Sql.StatementType.UPDATE)
			{
				Statement = sqlParser.GetUpdate();
			}
			else if (statementType == EvdeFen.Sql.StatementType.INSERT)
			{
				Statement = sqlParser.GetInsert();
			}
			else if (statementType == EvdeFen.Sql.StatementType.DELETE)
			{
				Statement = sqlParser.GetDelete();
				includeEtag = false;
			}
			// A batchSize of 0 means no limit, as the loop in ProcessRows shows.
			batchSize = Connection.VV("batchsize", 0);
			Table = ODataRequestBuilder.GetTableInfo(Connection, context, Payload, Statement.GetTable().GetSchema(), Statement.GetTableName(), true);
		}

		protected internal virtual void ExecuteBatch(IStreamContext context)
		{
			// Being a test run gives every BatchRequestBuilder fixed boundaries.
			isTestRun = !StringUtil.Nm(Connection.GetConnectionProperty("HTTPTestFile"));
			tableHref = StringUtil.Tf(Payload.Dq("batch_tablehref"), Table.GetExtraInfo("other:TableHref"));
			LoadColumnMetadata(Table.GetTableName(), context, headerMap, propertyValues, valueFormatter);
			BulkRowsManager rowsManager = Connection.JG();
			ProcessRows(rowsManager);
		}

		void CommandBase.Execute(IStreamContext context) { Run(context); }
		public void Run(IStreamContext context)
		{
			Initialize(context);
			OnExecute(context);
		}

		private void ProcessRows(BulkRowsManager rowsManager)
		{
			RowSource rows = null;
			ColumnBinding binding;
			try
			{
				string text = HashUtil.i(Statement);
				rows = rowsManager.OpenRowSource(EvdeFen.Sql.SqlTable.CreateBuilder(text).Build());
				// A DELETE binds its select columns as both source and target. INSERT and UPDATE
				// map the select columns onto the statement's own columns.
				if (Statement is EvdeFen.Sql.SqlDeleteStatement)
				{
					binding = new ColumnBinding(rows, ((EvdeFen.Sql.SqlDeleteStatement)Statement).GetSelect().GetColumns(), ((EvdeFen.Sql.SqlDeleteStatement)Statement).GetSelect().GetColumns(), Statement.GetTable(), Connection);
				}
				else if (Statement is EvdeFen.Sql.SqlXsertStatement)
				{
					binding = new ColumnBinding(rows, ((EvdeFen.Sql.SqlXsertStatement)Statement).GetSelect().GetColumns(), Statement.GetColumns(), Statement.GetTable(), Connection);
				}
				else
				{
					binding = new ColumnBinding(rows, ((EvdeFen.Sql.SqlUpdateStatement)Statement).GetSelect().GetColumns(), Statement.GetColumns(), Statement.GetTable(), Connection);
				}
			}
			catch (Exception innerException)
			{
				throw new HttpRequestException(ExceptionFormatter.N(innerException));
			}
			bool flag = true;
			EvdeFen.Sql.TableInfo tableInfo = ODataRequestBuilder.GetTableInfo(Connection, Session, Payload, Statement.GetTable().GetSchema(), Statement.GetTableName(), true);
			string contentType = GetContentType(tableInfo);
			BatchRequestBuilder builder = CreateBatchBuilder();
			int num = 0;
			// Trace with batchSize 2 and three rows. Row 1 gives num=1 and another row exists. Row
			// 2 gives num=2, so flag is false; another row exists, so rows 1–2 are sent and a new
			// builder starts. Row 3 gives num=1 and no row follows, so row 3 is sent and the loop
			// breaks. With no rows, nothing is sent.
			while (rows.Advance())
			{
				while (flag)
				{
					AddBatchRequest(num, contentType, builder, rows, binding, "");
					flag = (++num < batchSize || batchSize == 0);
					if (rows.Advance())
					{
						if (!flag)
						{
							SendBatch(Session, rowsManager, builder);
							builder = CreateBatchBuilder();
							flag = true;
							num = 0;
						}
					}
					else
					{
						SendBatch(Session, rowsManager, builder);
						builder = null;
						break;
					}
				}
			}
			// After sending, every bound column value containing "#temp" at some position after
			// the start, in any letter case, is registered as a temp table. Registration failures
			// are rethrown as HttpRequestException.
			for (int i = 0; i < binding.ColumnNames.Length; i++)
			{
				string text2 = rows.GetStringValue(binding.ColumnOrdinals[i]);
				if (text2 == null || text2.ToLower().IndexOf("#temp") <= 0)
				{
					continue;
				}
				try
				{
					ContentRowLoader.RegisterTempTable(Connection.JG(), text2);
				}
				catch (Exception error)
				{
					throw new HttpRequestException(error.Message, error);
				}
			}
		}

		protected internal virtual string GetBatchPrefix()
		{
			return "";
		}

		protected internal virtual void SubmitBatch(BulkRowsManager rowsManager, DataRow2[] results)
		{
			WriteResultRows(Session, rowsManager, propertyValues, results, UseIdUrl, null);
		}

		protected internal virtual void AddBatchRequest(int index, string contentType, BatchRequestBuilder builder, RowSource row, ColumnBinding binding, string requestPath)
		{
			string keyPrefix = GetKeyPrefixFor(row);
			string body = "";
			if (includeEtag)
			{
				body = BuildBody(contentType, row, binding);
			}
			// The Host header is the builder's host taken from tableHref, followed by this row's
			// key prefix.
			ItemList2<HttpHeader2> headers = BuildRequestHeaders(index, contentType, builder.GetHost() + keyPrefix);
			if (base.UseEtags)
			{
				if (index == 0 && row.GetOrdinal("etag") > -1)
				{
					etagOrdinal = row.GetOrdinal("etag");
				}
				string value = "";
				if (etagOrdinal > -1)
				{
					value = row.GetStringValue(etagOrdinal);
				}
				value = FormatEtag(value);
				// When StringUtil.Nm is true for the formatted etag, "*" is sent so the request
				// matches any version.
				headers.Add(new HttpHeader2("If-Match", StringUtil.Nm(value) ? "*" : value));
			}
			builder.AddRequest(index, body, requestPath, headers);
		}

		protected internal virtual ItemList2<HttpHeader2> BuildRequestHeaders(int index, string contentType, string host)
		{
			ItemList2<HttpHeader2> headers = new ItemList2<HttpHeader2>();
			headers.Add(new HttpHeader2("Host", host));
			headers.Add(new HttpHeader2("Accept-Encoding", "gzip, deflate"));
			if (includeEtag)
			{
				headers.Add(new HttpHeader2("Content-Type", contentType));
			}
			// Content-ID counts from one, so it lines up with the "guid_N" test boundaries in
			// BatchRequestBuilder.
			headers.Add(new HttpHeader2("Content-ID", StringUtil.NO(index + 1)));
			if (UseCsrfToken)
			{
				// With CSRF tokens enabled, the cookie and token are taken from connection
				// properties.
				headers.Add(new HttpHeader2("Cookie", Connection.GetConnectionProperty("_sapcookie")));
				headers.Add(new HttpHeader2("X-CSRF-Token", Connection.GetConnectionProperty("_sapcsrftoken")));
			}
			if (includeEtag)
			{
				if (contentType.Equals("application/atom+xml"))
				{
					headers.Add(new HttpHeader2("accept", "application/atom+xml,application/atomsvc+xml,application/xml"));
				}
				else
				{
					headers.Add(new HttpHeader2("accept", "application/json"));
				}
			}
			return headers;
		}

		protected internal virtual string BuildBody(string contentType, RowSource row, ColumnBinding binding)
		{
			return BuildPayload(contentType, row, binding, false, true);
		}

		protected internal virtual string BuildRequestUrl(string contentType, RowSource row, ColumnBinding binding, bool keysOnly)
		{
			return BuildPayload(contentType, row, binding, keysOnly, true);
		}

		protected internal virtual string BuildPayload(string contentType, RowSource row, ColumnBinding binding, bool keysOnly, bool includeNulls)
		{
			string operation = "";
			// A DELETE gets an empty operation name.
			if (Statement is EvdeFen.Sql.SqlUpdateStatement)
			{
				operation = "update";
			}
			else if (Statement is EvdeFen.Sql.SqlXsertStatement)
			{
				operation = "insert";
			}
			string text = BuildRequestBody(row, contentType, GetODataVersionNumber(), valueFormatter, headerMap, propertyValues, binding, "", "", operation, keysOnly, includeNulls);
			// XML content types get an XML declaration prepended, but only when a body was
			// produced.
			if (!StringUtil.Nm(text) && contentType.Contains("xml"))
			{
				text = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + text;
			}
			return text;
		}

		private void SendBatch(IStreamContext context, BulkRowsManager rowsManager, BatchRequestBuilder builder)
		{
			// The batch boundary is passed as the batch id, so the posted text and its content
			// type share one boundary.
			Payload.Lc("batchid", builder.GetBatchBoundary());
			Payload.Lc("postdata", builder.ToString());
			// Atomic batches take ContinueOnError from the connection. All others always continue
			// on error.
			Payload.Lc("continueonerror", EnableAtomicBatch ? Connection.GetConnectionProperty("ContinueOnError") : "true");
			SetODataVersionHeader(Payload);
			Payload.Lc("parentType", "Singleton");
			OnBeforeSend();
			DataRow2[] results = context.LV(new ODataBatch(), Payload);
			SubmitBatch(rowsManager, results);
		}

		private BatchRequestBuilder CreateBatchBuilder()
		{
			BatchRequestBuilder builder = new BatchRequestBuilder(isTestRun);
			builder.SetBaseUrl(tableHref);
			builder.SetHttpVerb(GetBatchPrefix());
			// Atomic batches place all requests of a builder in one changeset.
			builder.SetBatchOnly(EnableAtomicBatch);
			return builder;
		}

		protected internal virtual void OnBeforeSend()
		{
		}

		public string GetEndpointOverride()
		{
			return null;
		}
	}
}
