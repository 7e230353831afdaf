/*
 * Sends an authenticated JSON request to one of the analytics web APIs and turns the response into
 * output rows. SendRequest registers this object as the HTTP sink, so OnResponseStatus and
 * OnDataReceived collect the body and feed it to a JsonPathReader. That reader is set up by
 * ConfigureSchema or ConfigureUniversal, chosen by the schema input. EmitRow takes each parsed row
 * from the context and either raises an error from it or routes it, by service and API version, to
 * the report, metadata or management writers, which call context.PushRow. GA4 report rows wait in
 * pendingRows until FinishResponse, and errors caught while reading wait in pendingError until
 * then.
 */
using DataAccess;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;


namespace DataAccess
{
	internal partial class AnalyticsRequestHandler : IRowEmitter, IWriteSink, IHttpContext
	{
		/// <summary>
		/// Base addresses for the Management, Admin and Data APIs. The subclasses append paths to
		/// them to form the request address.
		/// </summary>
		public static string ManagementApiUrl = "https://www.googleapis.com/analytics/v3/management/";
		public static string AdminApiUrl = "https://analyticsadmin.googleapis.com/v1alpha/";
		public static string DataApiUrl = "https://analyticsdata.googleapis.com/v1beta/";
		public static string NamespaceDeclaration = "<ns prefix='ga' name='http://www.ns-schema.example/ns?AnalyticsOps/v1/' />";
		/// <summary>
		/// Created anew by ConfigureSchema or ConfigureUniversal on each SendRequest. It parses the
		/// response and has this handler set as its sink.
		/// </summary>
		protected internal JsonPathReader ResponseParser;
		/// <summary>
		/// When true, a 404 from the server is raised as KeyNotFoundException instead of being
		/// parsed as an error body.
		/// </summary>
		protected internal bool IsSingleEntity = false;
		/// <summary>
		/// Read from the ignorePermissionsException input. When true, a 403 ends the request with
		/// the rows gathered so far instead of failing.
		/// </summary>
		protected internal bool IgnorePermissionsException = false;
		public static string UniversalAnalyticsSchema = "UniversalAnalytics";
		public static string GoogleAnalytics4Schema = "GoogleAnalytics4";
		/// <summary>
		/// Column names chosen as their own output columns. Any dimension or metric not listed here
		/// is folded into the combined dimensions or metrics text.
		/// </summary>
		private ItemList<string> selectedDimensions = new ItemList<string>();
		private ItemList<string> selectedMetrics = new ItemList<string>();
		/// <summary>
		/// Universal Analytics header names, lowercased and without the ga: prefix. Their order
		/// matches the order of values in each data row, and columnTypes runs parallel to this
		/// list.
		/// </summary>
		private ItemList<string> columnNames = new ItemList<string>();
		/// <summary>
		/// GA4 header names in the order they were received. Value i of a row's dimension or metric
		/// list belongs to entry i here.
		/// </summary>
		private ItemList<string> dimensionNames = new ItemList<string>();
		private ItemList<string> metricNames = new ItemList<string>();
		private ItemList<string> columnTypes = new ItemList<string>();
		private KeyValueMap<string, string> headerTypes = new KeyValueMap<string, string>();
		/// <summary>
		/// Created only for GA4 reporting, so only that path buffers rows and pages through them.
		/// </summary>
		private ItemList2<ConnectionProperties2> pendingRows = null;
		private DisposableRegistry stateStore = null;
		private AnalyticsRequestBuilder attrBuilder = null;
		private string apiVersion = "";
		/// <summary>
		/// Collects every received body chunk. The catch path in SendRequest reads the error body
		/// from it.
		/// </summary>
		private ByteBuffer responseBuffer = new ByteBuffer();
		/// <summary>
		/// An error held back so that FinishResponse throws it only after the rows already parsed
		/// have been emitted.
		/// </summary>
		private ProviderException pendingError = null;
		/// <summary>
		/// Set once a status of 400 or more arrives. After that, body chunks are still buffered but
		/// no longer parsed.
		/// </summary>
		private bool errorStatusReceived = false;
		private string schemaName;

		public AnalyticsRequestHandler() : base()
		{
		}
		/// <summary>
		/// Entry point for the subclasses. It always passes an empty body, so SendRequest issues a
		/// GET.
		/// </summary>
		public virtual void ExecuteRequest(CacheContext context, string url, string elementName)
		{
			this.SendRequest(context, url, "", elementName);
		}
		/// <summary>
		/// Reads the inputs, builds an authorized JSON request, configures the parser and runs the
		/// request with this object as sink, so the body arrives through OnDataReceived. On
		/// failure, the server's answer becomes a specific exception, an early finish, or parsed
		/// error rows that EmitRow raises. The request is reset afterwards, and FinishResponse
		/// flushes the parsed rows.
		/// </summary>
		public virtual void SendRequest(CacheContext context, string url, string body, string elementName)
		{
			string accessToken = context.GetInput("oauthaccesstoken");
			// A missing or unparseable input falls back to false.
			this.IgnorePermissionsException = StringUtil.ToBoolean(context.GetInput("ignorePermissionsException"), false);
			this.apiVersion = context.GetInput("ApiVersion");
			this.schemaName = context.GetInput("schema");
			this.stateStore = (DisposableRegistry)context.GetObject("statestore");
			// A missing state store leaves attrBuilder null. EmitRow reads it only for
			// PropertiesList operations.
			if ((this.stateStore != null))
			{
				this.attrBuilder = (AnalyticsRequestBuilder)this.stateStore.FindHandler("attrBuilder");
			}                ;
			if (StringUtil.IsNullOrEmpty(accessToken))
			{
				throw LocalizedErrorMessages.CreateException("AnalyticsCoreException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}                ;
			string authorization = "Bearer " + accessToken;
			HttpRequestConfig config = new HttpRequestConfig(context.GetConnectionProperties(), ProviderHelpers.GetConnectionLogger(context));
			config.SetContentType("application/json; charset=utf-8");
			config.SetUrl(url);
			config.AddHeader("Authorization", authorization);
			HttpRequest request = new HttpRequest(config);
			request.SetPrimarySink(this);
			// The schema input picks the parser layout. Any value other than GoogleAnalytics4,
			// including a missing one, gets the Universal Analytics layout.
			if (StringUtil.EqualsIgnoreCase(context.GetInput("schema"), GoogleAnalytics4Schema))
			{
				this.ConfigureSchema(context, elementName);
			}
			else
			{
				this.ConfigureUniversal(context);
			}                ;
			try
			{
				// POST is used only for the reporting service with a non-empty body. Every other
				// call is a GET.
				if (StringUtil.EqualsIgnoreCase(context.GetInput("service"), "reporting") && !StringUtil.IsNullOrEmpty(body))
				{
					request.SetBody(body);
					request.Post();
				}
				else
				{
					request.Get();
				}                ;
			}
			catch (ProviderException error)
			{
				// Takes whatever body arrived before the failure, with any trailing partial UTF-8
				// sequence dropped.
				string responseText = responseBuffer.TrimIncompleteUtf8();
				// Maps the JSON error object onto the columns that EmitRow checks, errormessage
				// first.
				ColumnIndex errorMappings = new ColumnIndex();
				errorMappings.AddMapping("/json/error/code", "errorcode");
				errorMappings.AddMapping("/json/error/message", "errormessage");
				errorMappings.AddMapping("/json/error/status", "errorstatus");
				errorMappings.AddMapping("/json/error/errors/reason", "errorreason");
				// A FilterException always leaves this block. An HTML body becomes a generic
				// message, the denied-property text becomes a 403 error, and anything else is
				// rethrown unchanged.
				if (error is FilterException)
				{
					string message = StringUtil.GetExceptionMessage(error);
					if (StringUtil.ContainsText(message, "<html", false) || StringUtil.ContainsText(message, "<p>", false))
					{
						throw new FilterException(error.GetErrorCode(), "Operation failed. Invalid response returned from server.");
					}
					if (responseText.Contains("This property is denied access to the API. Contact Google Analytics API Support for more information."))
					{
						throw new ProviderException("403", "This property is denied access to the API. Contact Google Analytics API Support for more information.");
					}
					throw;
				}
				else if (StringUtil.ContainsText(error.GetDetails(), "401 Unauthorized.", true) && StringUtil.ContainsText(responseText, "Request had invalid authentication credentials. Expected OAuth 2 access token", true))
				{
					throw new WrappedException("401", error);
				}                ;
				// On a single-entity lookup, a 404 is reported to the caller as a missing item and
				// is not parsed as an error body.
				if (error.GetDetails().Contains("404 Not Found") && this.IsSingleEntity)
				{
					throw new KeyNotFoundException("404 Not Found");
				}
				else if (error.GetDetails().Contains("403 Forbidden") && this.IgnorePermissionsException)
				{
					// Emits what was parsed before the 403 and returns. The finally block still
					// resets the request.
					this.FinishResponse(context);
					return;
				}
				// Parses the error body so that EmitRow receives the mapped error columns and
				// throws the matching exception.
				this.ResponseParser.ReadJsonWithMappings(responseText, errorMappings, "/json", true);
				// With no body there is nothing to parse, so the original exception is kept for
				// FinishResponse to throw.
				if (StringUtil.IsNullOrEmpty(responseText))
				{
					this.pendingError = error;
				}                ;
			}
			finally
			{
				// Runs whether the request succeeded, was handled or threw.
				request.Reset();
			}                ;
			// Reached after a success and after a handled failure. Rows are flushed first, and any
			// stored error is thrown last.
			this.FinishResponse(context);
		}
		/// <summary>
		/// Sets up the parser for GA4 responses. Each repeat path yields separate rows named by
		/// their element, and ProcessGA4Element reads that name from json:repeatelementname.
		/// Reporting reads the headers, rows and rowCount. Metadata reads the dimensions and
		/// metrics arrays. Other services read the array named by elementName and map nextPageToken
		/// to a column.
		/// </summary>
		public virtual void ConfigureSchema(CacheContext context, string elementName)
		{
			this.ResponseParser = new JsonPathReader(context);
			this.ResponseParser.SetSink(this);
			ItemList2<string> repeatPaths = new ItemList2<string>();
			ColumnIndex columnMappings = new ColumnIndex();
			string service = context.GetInput("service");
			string dimensionColumns = context.GetInput("selectdimensioncolumns");
			string metricColumns = context.GetInput("selectmetriccolumns");
			if ((service == null))
			{
				throw LocalizedErrorMessages.CreateException("AnalyticsCoreException", "Service is null. Ensure the Service input is set in the schema file.");
			}                ;
			// The error object is always a repeat path, so an error body yields a row with
			// errormessage set.
			repeatPaths.Add("/json/error/");
			if (service.ToLower().Equals("reporting"))
			{
				if (!StringUtil.IsNullOrEmpty(dimensionColumns))
				{
					// The selection inputs are comma-separated lists. Each name is trimmed before
					// it is stored.
					foreach (string column in StringUtil.SplitAndTrim(dimensionColumns, true, ","))
					{
						this.selectedDimensions.Add(column);
					}					
				}                ;
				if (!StringUtil.IsNullOrEmpty(metricColumns))
				{
					foreach (string column in StringUtil.SplitAndTrim(metricColumns, true, ","))
					{
						this.selectedMetrics.Add(column);
					}					
				}                ;
				repeatPaths.Add("/json/rowCount");
				repeatPaths.Add("/json/dimensionHeaders/");
				repeatPaths.Add("/json/dimensionHeaders/name");
				repeatPaths.Add("/json/metricHeaders/");
				repeatPaths.Add("/json/rows");
				// A fresh list for each request. GA4 report rows wait here until FinishResponse.
				this.pendingRows = new ItemList2<ConnectionProperties2>();
			}
			else if (service.ToLower().Equals("metadata"))
			{
				repeatPaths.Add("/json/dimensions/");
				repeatPaths.Add("/json/metrics/");
			}
			else
			{
				string root = "/json/";
				repeatPaths.Add(root + elementName + "/");
				columnMappings.AddMapping(root + "nextPageToken", "nextPageToken");
			}            ;
			this.ResponseParser.SetTrackFullPaths(false);
			this.ResponseParser.SetRepeatNames(true);
			this.ResponseParser.SetEmitRepeatOrder(false);
			this.ResponseParser.InitializeReader(columnMappings, repeatPaths, true);
		}
		/// <summary>
		/// Sets up the parser for Universal Analytics responses. Reporting with ApiVersion v4 reads
		/// the column headers and data rows under reports, maps reports/nextPageToken to nextlink
		/// and exposes the sampling arrays as columns. Other reporting versions read columnHeaders
		/// and rows. Every other service reads items. Each layout maps its next-page value to the
		/// nextlink column.
		/// </summary>
		public virtual void ConfigureUniversal(CacheContext context)
		{
			this.ResponseParser = new JsonPathReader(context);
			this.ResponseParser.SetSink(this);
			ItemList2<string> repeatPaths = new ItemList2<string>();
			ColumnIndex columnMappings = new ColumnIndex();
			string service = context.GetInput("service");
			string dimensionColumns = context.GetInput("selectdimensioncolumns");
			string metricColumns = context.GetInput("selectmetriccolumns");
			if ((service == null))
			{
				throw LocalizedErrorMessages.CreateException("AnalyticsCoreException", "Service is null. Ensure the Service input is set in the schema file.");
			}                ;
			repeatPaths.Add("/json/error/errors/");
			if (service.ToLower().Equals("reporting"))
			{
				if (!StringUtil.IsNullOrEmpty(dimensionColumns))
				{
					foreach (string column in StringUtil.SplitAndTrim(dimensionColumns, true, ","))
					{
						this.selectedDimensions.Add(column);
					}					
				}                ;
				if (!StringUtil.IsNullOrEmpty(metricColumns))
				{
					foreach (string column in StringUtil.SplitAndTrim(metricColumns, true, ","))
					{
						this.selectedMetrics.Add(column);
					}					
				}                ;
				if (StringUtil.EqualsIgnoreCase(this.apiVersion, "v4"))
				{
					repeatPaths.Add("/json/reports/columnHeader/dimensions");
					repeatPaths.Add("/json/reports/columnHeader/metricHeader/metricHeaderEntries");
					repeatPaths.Add("/json/reports/data/rows");
					repeatPaths.Add("/json/sessions/activities");
					columnMappings.AddMapping("/json/reports/nextPageToken", "nextlink");
					ColumnIndex arrayMappings = new ColumnIndex();
					arrayMappings.AddMapping("/json/reports/data/samplesReadCounts", "samplesReadCounts");
					arrayMappings.AddMapping("/json/reports/data/samplingSpaceSizes", "samplingSpaceSizes");
					this.ResponseParser.SetArrayAliases(arrayMappings);
				}
				else
				{
					repeatPaths.Add("/json/columnHeaders/");
					repeatPaths.Add("/json/rows/");
					columnMappings.AddMapping("/json/nextLink", "nextlink");
				}                ;
			}
			else
			{
				repeatPaths.Add("/json/items/");
				columnMappings.AddMapping("/json/nextLink", "nextlink");
			}            ;
			this.ResponseParser.SetTrackFullPaths(false);
			this.ResponseParser.SetRepeatNames(true);
			this.ResponseParser.SetEmitRepeatOrder(false);
			this.ResponseParser.InitializeReader(columnMappings, repeatPaths, true);
		}
		/// <summary>
		/// Flushes the parser's last row, emits the buffered GA4 rows, and then throws any stored
		/// error, so rows parsed before a failure are still pushed.
		/// </summary>
		private void FinishResponse(CacheContext context)
		{
			this.schemaName = context.GetInput("schema");
			this.ResponseParser.FlushPendingRow();
			// Buffered GA4 rows are emitted only here, after the whole body has been parsed and
			// the header names from it have been added.
			if (StringUtil.EqualsIgnoreCase(this.schemaName, GoogleAnalytics4Schema))
			{
				this.EmitPendingRows(context);
			}                ;
			if ((this.pendingError != null))
			{
				throw this.pendingError;
			}                ;
		}
		/// <summary>
		/// Flattens nested fields into buffer, where child names take the form prefix_child. A name
		/// that has children recurses into each child. A leaf appends each non-empty value,
		/// separated by ", " and labelled with the last name part unless valuesOnly is set. For
		/// example, a leaf address_city with value X appends city:X.
		/// </summary>
		private void AppendNestedValues(ConnectionProperties2 row, string name, TextBuffer buffer, bool valuesOnly)
		{
			string[] childNames = row.FindNames(name + "_*");
			string[] nameParts = StringUtil.Split(name, "_");
			if ((childNames.Length != 0))
			{
				for (int i = 0; (i < childNames.Length); i++)
				{
					this.AppendNestedValues(row, childNames[i], buffer, valuesOnly);
				}				
				return;
			}                ;
			for (int count = row.GetValueCount(name), i = 0; (i < count); i++)
			{
				if (!StringUtil.IsNullOrEmpty(row.GetValueAt(name, i)))
				{
					if ((buffer.GetLength() > 0))
					{
						buffer.Append(", ");
					}                    ;
					if (!valuesOnly)
					{
						buffer.Append(nameParts[(nameParts.Length - 1)]).Append(":");
					}                    ;
					buffer.Append(row.GetValueAt(name, i));
				}                ;
			}			
		}
		/// <summary>
		/// Handles the context's current row. A row with errormessage set is turned into an
		/// exception. Any other row is copied into a new row, the current row is cleared, and the
		/// copy is routed by service: reporting, except UserActivity operations, to
		/// ProcessReportRow; metadata to EmitMetadataRow; everything else to EmitManagementRow, or
		/// to CollectPropertyNames for PropertiesList with IncludeZeroRows.
		/// </summary>
		public virtual void EmitRow(CacheContext context)
		{
			ConnectionProperties2 row = context.GetCurrentRow();
			string service;
			ConnectionProperties2 outputRow;
			string reason;
			if (!StringUtil.IsNullOrEmpty(row.GetValue("errormessage")))
			{
				// On a 403, daily quota, rate-limit and permission errors each get their own
				// exception. A FilterException with code 429 marks rate limiting.
				if (row.GetValue("errorcode").Equals("403"))
				{
					reason = row.GetValue("errorReason");
					if (!StringUtil.IsNullOrEmpty(reason))
					{
						if (reason.Equals("dailyLimitExceeded"))
						{
							throw new ProviderException("AnalyticsCoreException", "You have used up your daily quota. Request an increase of the maximum quota amount from Google Analytics API.");
						}
						else if ((reason.Equals("userRateLimitExceeded") || (!StringUtil.IsNullOrEmpty(row.GetValue("reason")) && (row.GetValue("reason").Equals("rateLimitExceeded") || row.GetValue("reason").Equals("quotaExceeded")))))
						{
							throw new FilterException("429", row.GetValue("errormessage"));
						}                        ;
					}                    ;
					if (StringUtil.EqualsIgnoreCase(row.GetValue("errormessage"), "The caller does not have permission"))
					{
						throw new KeyNotFoundException("404 Not Found");
					}                    ;
					throw new ProviderException("AnalyticsCoreException", row.GetValue("errormessage"));
				}                ;
				// Only with handlePrpDeniedEx set does the denied-property message become
				// KeyNotFoundException. Otherwise it falls through to the generic error.
				if (StringUtil.ToBoolean(context.GetInput("handlePrpDeniedEx"), false))
				{
					if (StringUtil.EqualsIgnoreCase(row.GetValue("errormessage"), "This property is denied access to the API. Contact Google Analytics API Support for more information."))
					{
						throw new KeyNotFoundException(row.GetValue("errormessage"));
					}                    ;
				}                ;
				throw new ProviderException("AnalyticsCoreException", row.GetValue("errormessage"));
			}
			else
			{
				service = context.GetInput("service");
				outputRow = context.CreateRow();
				StringUtil.CopyValues(row, outputRow, false);
				// After the copy the current row is emptied, so the writers below read only from
				// outputRow.
				row.RemoveAll("*");
				if (service.ToLower().Equals("reporting") && !StringUtil.ContainsText(outputRow.GetValue("operation"), "UserActivity", false))
				{
					this.ProcessReportRow(context, outputRow);
					return;
				}
				else if (service.ToLower().Equals("metadata"))
				{
					this.EmitMetadataRow(context, outputRow);
					return;
				}                ;
				string operation = outputRow.GetValue("operation");
				string collectionName = "";
				// These checks run in order with no else. When the operation text matches several
				// names, the last match sets collectionName.
				if (StringUtil.ContainsText(operation, "PropertiesList", false))
				{
					// With IncludeZeroRows, the property names are fed back into the request
					// builder as a filter and are not output.
					if (this.attrBuilder.IncludeZeroRows)
					{
						this.CollectPropertyNames(this.attrBuilder, outputRow);
						return;
					}                    ;
					collectionName = "properties";
				}                ;
				if (StringUtil.ContainsText(operation, "googleAdsLinks", false))
				{
					collectionName = "googleAdsLinks";
				}                ;
				if (StringUtil.ContainsText(operation, "firebaseLinks", false))
				{
					collectionName = "firebaseLinks";
				}                ;
				if (StringUtil.ContainsText(operation, "dataStreams", false))
				{
					collectionName = "dataStreams";
				}                ;
				if (StringUtil.ContainsText(operation, "AccountSummaries", false))
				{
					collectionName = "AccountSummaries";
				}                ;
				// An empty collectionName means no match. EmitManagementRow then writes nested
				// values without labels and sets no parent.
				this.EmitManagementRow(context, outputRow, collectionName);
			}            ;
		}
		/// <summary>
		/// The GA4 schema takes precedence over ApiVersion. For Universal Analytics, v3 uses the
		/// flat layout and any other version uses the v4 layout.
		/// </summary>
		private void ProcessReportRow(CacheContext context, ConnectionProperties2 row)
		{
			if (StringUtil.EqualsIgnoreCase(context.GetInput("schema"), GoogleAnalytics4Schema))
			{
				this.ProcessGA4Element(context, row);
				return;
			}
			else if (StringUtil.EqualsIgnoreCase(this.apiVersion, "v3"))
			{
				this.ProcessV3Row(context, row);
				return;
			}
			this.ProcessV4Element(context, row);
		}
		/// <summary>
		/// Routes one GA4 repeat element. Header rows add dimension or metric names, data rows are
		/// buffered for FinishResponse, and rowCount drives paging.
		/// </summary>
		public virtual void ProcessGA4Element(CacheContext context, ConnectionProperties2 row)
		{
			string elementName = row.GetValue("json:repeatelementname");
			if (StringUtil.EqualsIgnoreCase(elementName, "dimensionheaders"))
			{
				this.AddHeader(row.GetValue("name"), "dimension");
				return;
			}
			else if (StringUtil.EqualsIgnoreCase(elementName, "metricHeaders"))
			{
				this.AddHeader(row.GetValue("name"), "metric");
				return;
			}
			else if (StringUtil.EqualsIgnoreCase(elementName, "rows"))
			{
				this.pendingRows.Add(row);
				return;
			}
			else if (StringUtil.EqualsIgnoreCase(elementName, "rowCount"))
			{
				// Passes the rowCount value, read from the _ column, as the total. The fetched
				// count uses only the rows buffered before this element.
				this.UpdatePaging(context, row.GetValue("_"));
			}                ;
		}
		/// <summary>
		/// Pushes each buffered GA4 row in the order received. Does nothing when GA4 reporting was
		/// not configured.
		/// </summary>
		private void EmitPendingRows(CacheContext context)
		{
			if ((this.pendingRows != null))
			{
				for (int i = 0; (i < this.pendingRows.GetCount()); i++)
				{
					this.EmitGA4Row(context, this.pendingRows.GetAt(i));
				}				
			}                ;
		}
		/// <summary>
		/// Decides whether to request another page. The first part of rows@next is the number
		/// fetched before this page, and the rows buffered so far are added to it. For example,
		/// rows@next 100|100 with 50 buffered rows and a total of 400 gives 150 fetched and a next
		/// page of 150|50. No next page is set once the query limit or the total is reached.
		/// </summary>
		private void UpdatePaging(CacheContext context, string totalRowsText)
		{
			ProviderConnection connection = (ProviderConnection)context.GetObject("connection");
			int limit = ((EvdeFen.Sql.SqlParser)context.GetObject("query")).GetSelect().GetLimit();
			StringUtil.ToInt32(context.GetInput("offset"));
			string next = context.GetInput("rows@next");
			if (!StringUtil.IsNullOrEmpty(next))
			{
				next = StringUtil.Split(next, "|")[0];
			}            ;
			int fetched = StringUtil.ToInt32OrDefault(next, 0) + this.pendingRows.GetCount();
			int total = StringUtil.ToInt32(totalRowsText);
			// A limit of 0 or below places no cap here.
			if (limit > 0 && fetched >= limit)
			{
				return;
			}
			if (total > fetched)
			{
				((IKeyTracked)context.GetObject("PAGEPROVIDER")).SetNextPage(fetched + "|" + this.pendingRows.GetCount());
			}                ;
		}
		/// <summary>
		/// Handles Universal Analytics v3 rows. Header rows carry columnType and fill columnNames
		/// and columnTypes. Data rows carry their values in _, in the same order as the headers.
		/// </summary>
		private void ProcessV3Row(CacheContext context, ConnectionProperties2 row)
		{
			if ((row.GetValue("columnType") != null))
			{
				string name = row.GetValue("name").ToLower();
				if (name.StartsWith("ga:"))
				{
					this.columnNames.Add(StringSlicer.Substring(name, 3, name.Length));
				}
				else
				{
					this.columnNames.Add(name);
				}                    ;
				this.columnTypes.Add(row.GetValue("columnType").ToLower());
			}
			else
			{
				KeyValueMap<string, string> values = new KeyValueMap<string, string>();
				for (int i = 0; (i < row.GetValueCount("_")); i++)
				{
					string column = this.columnNames.GetAt(i);
					string type = this.columnTypes.GetAt(i);
					string value = row.GetValueAt("_", i);
					if (column.ToLower().Equals("date"))
					{
						if (value.Length < 8)
						{
							throw LocalizedErrorMessages.CreateException("AnalyticsCoreException", "The date value [{0}] could not be parsed.", new object[] { value });
						}
						// An eight-digit value such as 12345678 becomes 1234-56-78.
						value = new StringBuilder().Insert(0, StringSlicer.Substring(value, 0, 4)).Append("-").ToString() + StringSlicer.Substring(value, 4, 6) + "-" + StringSlicer.Substring(value, 6, 8);
					}                    ;
					// Dimensions and metrics not chosen as their own columns are joined with
					// commas into one text, and values containing a comma are quoted: a and b,c
					// give a,"b,c".
					if (type.Equals("dimension") && !this.selectedDimensions.Contains(column))
					{
						if (value.Contains(","))
						{
							value = "\"" + value + "\"";
						}                        ;
						string dimensions = values.Get("dimensions");
						string joined = (dimensions == null ? value : dimensions + "," + value);
						values.Put("dimensions", joined);
					}
					else if (type.Equals("metric") && !this.selectedMetrics.Contains(column))
					{
						if (value.Contains(","))
						{
							value = "\"" + value + "\"";
						}                        ;
						string metrics = values.Get("metrics");
						string joined = (metrics == null ? value : metrics + "," + value);
						values.Put("metrics", joined);
					}
					else
					{
						values.Put(column, value);
					}                    ;
				}				
				// Outputs every header column. A column folded into the combined text gets null
				// here.
				for (int i = 0; (i < this.columnNames.GetCount()); i++)
				{
					context.SetOutput(this.columnNames.GetAt(i), values.Get(this.columnNames.GetAt(i)));
				}				
				if (values.ContainsKey("dimensions"))
				{
					context.SetOutput("dimensions", values.Get("dimensions"));
				}                ;
				if (values.ContainsKey("metrics"))
				{
					context.SetOutput("metrics", values.Get("metrics"));
				}                ;
				context.SetOutput("startdate", context.GetInput("startdate"));
				context.SetOutput("enddate", context.GetInput("enddate"));
				context.SetOutput("nextlink", row.GetValue("nextlink"));
				context.PushRow();
			}            ;
		}
		/// <summary>
		/// v4 headers arrive as repeat elements. dimensions holds all the dimension names in _,
		/// while each metricHeaderEntries element holds one metric name. Anything else is a data
		/// row.
		/// </summary>
		private void ProcessV4Element(CacheContext context, ConnectionProperties2 row)
		{
			string elementName = row.GetValue("json:repeatelementname");
			if (StringUtil.EqualsIgnoreCase(elementName, "dimensions"))
			{
				for (int i = 0; (i < row.GetValueCount("_")); i++)
				{
					this.AddHeader(row.GetValueAt("_", i), "dimension");
				}				
				return;
			}
			else if (StringUtil.EqualsIgnoreCase(elementName, "metricHeaderEntries"))
			{
				this.AddHeader(row.GetValue("name"), "metric");
				return;
			}
			this.EmitV4Row(context, row);
		}
		/// <summary>
		/// Writes one GA4 row. Value i of each list belongs to entry i of the matching name list.
		/// Every value gets its own output column and, unless its column is selected, also joins
		/// the combined dimensions or metrics text.
		/// </summary>
		private void EmitGA4Row(CacheContext context, ConnectionProperties2 row)
		{
			TextBuffer dimensions = new TextBuffer();
			TextBuffer metrics = new TextBuffer();
			int count = row.GetValueCount("metricvalues_value");
			for (int i = 0; (i < count); i++)
			{
				this.SetColumnValue(context, this.metricNames.GetAt(i), row.GetValueAt("metricvalues_value", i), metrics);
			}			
			count = row.GetValueCount("dimensionvalues_value");
			for (int i = 0; (i < count); i++)
			{
				string value = row.GetValueAt("dimensionvalues_value", i);
				this.SetColumnValue(context, this.dimensionNames.GetAt(i), value, dimensions);
				// For the first dimension, or for a dateRange dimension, GetDateRangeIndex picks
				// which startdate and enddate inputs are output. Columns other than dateRange use
				// index 0.
				if (i == 0 || StringUtil.EqualsIgnoreCase(this.dimensionNames.GetAt(i), "daterange"))
				{
					context.SetOutput("startdate", context.GetInputAt("startdate", this.GetDateRangeIndex(this.dimensionNames.GetAt(i), value)));
					context.SetOutput("enddate", context.GetInputAt("enddate", this.GetDateRangeIndex(this.dimensionNames.GetAt(i), value)));
				}
			}			
			if (dimensions.GetLength() > 0)
			{
				context.SetOutput("dimensions", dimensions.ToString());
			}                ;
			if (metrics.GetLength() > 0)
			{
				context.SetOutput("metrics", metrics.ToString());
			}                ;
			context.SetOutput("samplesReadCounts", this.JoinValues("samplesReadCounts", row));
			context.SetOutput("samplingSpaceSizes", this.JoinValues("samplingSpaceSizes", row));
			context.SetOutput("cohortstartdates", context.GetInput("cohortstartdates"));
			context.SetOutput("cohortenddates", context.GetInput("cohortenddates"));
			context.SetOutput("nextlink", row.GetValue("nextlink"));
			context.PushRow();
		}
		/// <summary>
		/// Writes v4 rows. columnNames lists the dimension headers first and the metric headers
		/// after them, so metric i is named by columnNames at i plus the dimension count.
		/// </summary>
		private void EmitV4Row(CacheContext context, ConnectionProperties2 row)
		{
			TextBuffer dimensions = new TextBuffer();
			TextBuffer metrics = new TextBuffer();
			int count = row.GetValueCount("dimensions");
			for (int i = 0; (i < count); i++)
			{
				this.SetColumnValue(context, this.columnNames.GetAt(i), row.GetValueAt("dimensions", i), dimensions);
			}			
			int rangeCount = context.GetInputCount("endDate");
			count = row.GetValueCount("metrics_values");
			// With two date ranges, metrics_values holds both ranges one after the other, and one
			// output row is pushed per range. For example, 6 values give range 0 indexes 0 to 2
			// and range 1 indexes 3 to 5. The metrics buffer is reset for each range.
			if (rangeCount == 2)
			{
				count = count / 2;
			}                ;
			for (int range = 0; range < rangeCount; range++)
			{
				metrics = new TextBuffer();
				for (int i = 0; (i < count); i++)
				{
					int index = (range == 0 ? i : i + count);
					this.SetColumnValue(context, this.columnNames.GetAt(i + row.GetValueCount("dimensions")), row.GetValueAt("metrics_values", index), metrics);
				}				
				if (dimensions.GetLength() > 0)
				{
					context.SetOutput("dimensions", dimensions.ToString());
				}                    ;
				if (metrics.GetLength() > 0)
				{
					context.SetOutput("metrics", metrics.ToString());
				}                    ;
				context.SetOutput("samplesReadCounts", this.JoinValues("samplesReadCounts", row));
				context.SetOutput("samplingSpaceSizes", this.JoinValues("samplingSpaceSizes", row));
				context.SetOutput("startdate", context.GetInputAt("startdate", range));
				context.SetOutput("enddate", context.GetInputAt("enddate", range));
				context.SetOutput("cohortstartdates", context.GetInput("cohortstartdates"));
				context.SetOutput("cohortenddates", context.GetInput("cohortenddates"));
				context.SetOutput("nextlink", row.GetValue("nextlink"));
				// A profileid such as ga:12345 outputs 12345, the second colon-separated part.
				if (!StringUtil.IsNullOrEmpty(context.GetConnectionProperties().GetValue("profileid")))
				{
					context.SetOutput("profile", StringUtil.Split(context.GetConnectionProperties().GetValue("profileid"), ":")[1]);
				}                    ;
				context.PushRow();
			}			
		}
		/// <summary>
		/// Feeds the returned property names back to the builder and emits no rows. Each field name
		/// is cut at its first _. All name values are joined with commas into a name filter, and
		/// nextPageToken goes to SetPending.
		/// </summary>
		private void CollectPropertyNames(AnalyticsRequestBuilder builder, ConnectionProperties2 row)
		{
			foreach (string name in row.FindNames("*"))
			{
				if (!name.StartsWith("_"))
				{
					string key;
					if (name.Contains("_"))
					{
						key = StringSlicer.Substring(name, 0, name.IndexOf("_"));
					}
					else
					{
						key = name;
					}                        ;
					if (StringUtil.EqualsIgnoreCase(key, "name"))
					{
						string joined = "";
						for (int i = 0; (i < row.GetValueCount(key)); i++)
						{
							if (!joined.Equals(""))
							{
								joined += ",";
							}                                ;
							joined += row.GetValueAt(key, i);
						}						
						builder.AddFilter(key, joined, true);
					}                        ;
					if (StringUtil.EqualsIgnoreCase(key, "nextPageToken"))
					{
						builder.SetPending(row.GetValue(key));
					}                        ;
				}                ;
			}			
		}
		/// <summary>
		/// Writes one metadata entry. A field named type is mapped through
		/// ReportSchemaBuilder.MapDataType and marks the row as Metric. When the current row has no
		/// type, String and Dimension are written instead.
		/// </summary>
		private void EmitMetadataRow(CacheContext context, ConnectionProperties2 row)
		{
			foreach (string name in row.FindNames("*"))
			{
				if (!name.StartsWith("_"))
				{
					string key = name;
					string value = row.GetValue(key);
					if (StringUtil.EqualsIgnoreCase(key, "type"))
					{
						value = ReportSchemaBuilder.MapDataType(value);
						context.SetOutput("fieldtype", "Metric");
					}                        ;
					context.SetOutput(key, value);
				}                ;
			}			
			if (StringUtil.IsNullOrEmpty(context.GetCurrentRow().GetValue("type")))
			{
				context.SetOutput("type", "String");
				context.SetOutput("fieldtype", "Dimension");
			}                ;
			// customdefinition defaults to false when absent.
			if (StringUtil.IsNullOrEmpty(context.GetCurrentRow().GetValue("customdefinition")))
			{
				context.SetOutput("customdefinition", "false");
			}                ;
			context.PushRow();
		}
		/// <summary>
		/// Writes one management entry. Each field name is cut at its first _. Link fields take
		/// their href, nested fields are flattened by AppendNestedValues, and other fields join all
		/// their values with commas.
		/// </summary>
		private void EmitManagementRow(CacheContext context, ConnectionProperties2 row, string collectionName)
		{
			foreach (string name in row.FindNames("*"))
			{
				if (!name.StartsWith("_"))
				{
					string key;
					if (name.Contains("_"))
					{
						key = StringSlicer.Substring(name, 0, (name.IndexOf("_")));
					}
					else
					{
						key = name;
					}                        ;
					string value = "";
					if ((key.ToLower().Equals("childlink") || key.ToLower().Equals("parentlink")))
					{
						value = row.GetValue((key + "_href"));
					}
					else if (row.FindNames(key + "_*").Length != 0)
					{
						TextBuffer buffer = new TextBuffer();
						this.AppendNestedValues(row, key, buffer, StringUtil.IsNullOrEmpty(collectionName));
						value = buffer.ToString();
					}
					else if (StringUtil.EqualsIgnoreCase(collectionName, "properties") && StringUtil.EqualsIgnoreCase(key, "name"))
					{
						{
							string item;
							int i = 0;
							for (; (i < row.GetValueCount(key)); i++)
							{
								if (!value.Equals(""))
								{
									value += ",";
								}                                        ;
								item = row.GetValueAt(key, i);
								// For properties, properties/123 is output as 123 under the column
								// Id rather than name.
								if ((item.IndexOf("properties/") > ((int)-1)))
								{
									// 11 is the length of properties/.
									item = StringSlicer.Substring(item, (item.IndexOf("properties/") + 11));
									key = "Id";
								}                                        ;
								value += item;
							}							
						}
					}
					else
					{
						for (int i = 0; i < row.GetValueCount(key); i++)
						{
							if (!value.Equals(""))
							{
								value += ",";
							}                                ;
							value += row.GetValueAt(key, i);
						}						
					}                        ;
					context.SetOutput(key, value);
					// The parent is the name up to the slash before the collection name, so
					// properties/1/dataStreams/2 gives properties/1. A value renamed to Id above
					// skips this check.
					if (!StringUtil.IsNullOrEmpty(collectionName) && key.ToLower().Equals("name"))
					{
						int index = (value.IndexOf(collectionName) - 1);
						if (index >= 0)
						{
							context.SetOutput("parent", StringSlicer.Substring(value, 0, index));
						}                            ;
					}                        ;
				}                ;
			}			
			context.PushRow();
		}
		/// <summary>
		/// Records a header. Universal Analytics headers go to columnNames, lowercased and without
		/// ga:, with their type added to columnTypes. Other headers go to dimensionNames or
		/// metricNames. Adding them in response order keeps the indexes aligned with the values in
		/// data rows.
		/// </summary>
		private void AddHeader(string name, string type)
		{
			this.headerTypes.Put(name, type);
			if (StringUtil.EqualsIgnoreCase(this.schemaName, UniversalAnalyticsSchema))
			{
				if (name.StartsWith("ga:"))
				{
					this.columnNames.Add(StringSlicer.Substring(name, 3, name.Length).ToLower());
				}
				else
				{
					this.columnNames.Add(name.ToLower());
				}                    ;
				this.columnTypes.Add(type);
			}
			else if (StringUtil.EqualsIgnoreCase(type, "dimension"))
			{
				this.dimensionNames.Add(name);
			}
			else
			{
				this.metricNames.Add(name);
			}                ;
			if (StringUtil.EqualsIgnoreCase(type, "metrics") && !this.selectedMetrics.Contains(name))
			{
				this.headerTypes.Put(name, type);
				return;
			}
			else if (!this.selectedDimensions.Contains(name))
			{
				this.headerTypes.Put(name, type);
			}                ;
		}
		/// <summary>
		/// Outputs value under column. Unless that column is selected as its own column, the value
		/// is also appended to buffer with commas. date values are reformatted, and (other) and 0
		/// become null.
		/// </summary>
		private void SetColumnValue(CacheContext context, string column, string value, TextBuffer buffer)
		{
			if (StringUtil.EqualsIgnoreCase(column, "date"))
			{
				if (value.Equals("(other)") || value.Equals("0"))
				{
					value = null;
				}
				else
				{
					if (value.Length < 8)
					{
						throw LocalizedErrorMessages.CreateException("AnalyticsCoreException", "The date value [{0}] could not be parsed.", new object[] { value });
					}
					value = new StringBuilder().Insert(0, StringSlicer.Substring(value, 0, 4)).Append("-").ToString() + StringSlicer.Substring(value, 4, 6) + "-" + StringSlicer.Substring(value, 6, 8);
				}                    ;
			}                ;
			if (!this.selectedDimensions.Contains(column.ToLower()) && !this.selectedMetrics.Contains(column.ToLower()))
			{
				if ((buffer.GetLength() > 0))
				{
					buffer.Append(",");
				}                    ;
				buffer.Append(value);
			}                ;
			context.SetOutput(column, value);
		}
		/// <summary>
		/// Returns the parsed value for a dateRange column and 0 for any other. The result is used
		/// as the index of the startdate and enddate inputs.
		/// </summary>
		private int GetDateRangeIndex(string column, string value)
		{
			if (column.ToLower().Equals("daterange"))
			{
				return StringUtil.ToInt32(value);
			}                ;
			return 0;
		}
		/// <summary>
		/// Joins all values of name with ", ". The result is an empty string when there are none.
		/// </summary>
		private string JoinValues(string name, ConnectionProperties2 row)
		{
			string result = "";
			for (int i = 0; (i < row.GetValueCount(name)); i++)
			{
				result += row.GetValueAt(name, i);
				result = (i < row.GetValueCount(name) - 1 ? result + ", " : result);
			}			
			return result;
		}
		public virtual void EmitRows(ItemList2<ConnectionProperties2> rows)
		{
		}
		public virtual void OnPageStarted(int code, string text)
		{
		}
		public virtual void OnRequestSent(string method, int code, string text)
		{
		}
		public virtual void OnStatusLine(int code, string text)
		{
		}
		public virtual void OnRetry(int attempt)
		{
		}
		public virtual void OnWarning(int code, string text)
		{
		}
		/// <summary>
		/// Passes the response content type to the parser.
		/// </summary>
		public virtual void OnHeaderReceived(string name, string value)
		{
			if (name.ToLower().Equals("content-type"))
			{
				this.ResponseParser.SetContentType(value);
			}                ;
		}
		public virtual void OnChunk(int code, string name, string value)
		{
		}
		public virtual void OnCookies(string cookies, bool[] accept)
		{
		}
		public virtual void OnFormPart(string name, string value, string domain, string path, string expires, bool secure)
		{
		}
		public virtual void OnBinaryPart(byte[] data, string name, string fileName, string contentType, bool[] handled)
		{
		}
		public virtual void OnTextPart(string text)
		{
		}
		public virtual void OnFinished(int code)
		{
		}
		/// <summary>
		/// Marks error responses, so that OnDataReceived keeps the body for the catch path in
		/// SendRequest and does not parse it as data.
		/// </summary>
		public virtual void OnResponseStatus(string version, int statusCode, string description)
		{
			if (statusCode >= 400)
			{
				this.errorStatusReceived = true;
			}                ;
		}
		/// <summary>
		/// Only kind 1 chunks are handled. Each one is added to responseBuffer, and while no error
		/// status has arrived, the whole accumulated text, minus any trailing partial UTF-8
		/// sequence, is handed to FinishRead.
		/// </summary>
		public virtual void OnDataReceived(int kind, long position, int length, byte[] data)
		{
			if (kind == 1)
			{
				try
				{
					this.responseBuffer.AppendBytes(data);
					if (!this.errorStatusReceived)
					{
						this.ResponseParser.FinishRead(this.responseBuffer.TrimIncompleteUtf8());
					}                                ;
					return;
				}
				catch (ProviderException error)
				{
					// A parse failure is kept here and thrown later by FinishResponse, so it does
					// not escape from this callback.
					this.pendingError = error;
				}
			}                ;
		}
	}
}
