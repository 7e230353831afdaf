/*
 * Holds the operations of a provider that treats files as tables: a multipart HTTP upload, CREATE
 * TABLE registration, column listing with optional type detection, and table listing over local,
 * archive, HTTP and stream locations. Each operation reads its inputs from a MIRORELContext, does
 * its work, and emits rows by setting outputs and calling PushItem. DataRequestBase feeds a URI or
 * literal text into a JSON or XML sink. ResponseHeaderCollector captures HTTP headers and cookies,
 * and BufferLimitSink aborts raw reads once a 4096-character budget runs out. Parse errors wait in
 * pendingError until the transfer is closed, and LocalFileTarget follows a local output path
 * through creation, renaming and deletion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using MelmeTro;
using EvdeFen.Sql;
namespace OAuthClient
{
	internal class HttpPostOperation2 : CertificateValidator, MIRORELOperation
	{
		/// <summary>
		/// Returns the XML input schema for the upload: the shared common, auth and OAuth fragments
		/// from HttpOperationHelper, followed by the inputs this operation reads in Exec.
		/// </summary>
		public string Info()
		{
			return "<mirorel:info desc='Execute an HTTP post with multipart form data to upload files to Web servers compliant with RFC1867 (INPUT TYPE=FILE).'>" +
			   HttpOperationHelper.CommonInputSchema +
			   HttpOperationHelper.AuthInputSchema +
			   HttpOperationHelper.OAuthInputSchema +
			   "<input name=header:name#            desc='The name for each custom header to pass with the request.' />" +
			   "<input name=header:value#           desc='The value for each custom header to pass with the request.' />" +
			   "<input name=url                 desc='The destination URL for the post. It is required' />" +
			   "<input name=data                desc='' />" +
			   "<input name=file:*              desc='Path to a file to be uploaded. It's required' />" +
			   "<input name=form:*              desc='Form input variable data to include in the post' />" +
			   "<input name=name:*              desc='If set, the post will use this as name of form or file field' />" +
			   "</mirorel:info>";
		}

		/// <summary>
		/// Builds a multipart POST from file:*, form:* and data inputs, optionally signs it with
		/// OAuth, sends it, and publishes status, body, certificate, cookie and header outputs. The
		/// request settings are created before any parts are added, so each part below goes to the
		/// same HttpRequestProcessor built from those settings.
		/// </summary>
		public void Exec(MIRORELContext ctx)
		{
			if (StringUtil2.V())
			{
				StringUtil2.Eh(ctx, null);
			}
			context = ctx;
			// The file:* and form:* attribute lists are read once up front; each entry is turned
			// into one part by the loops below.
			string[] fileAttrs = ctx.GetInputItem().ListAttrs("file:*");
			string[] formAttrs = ctx.GetInputItem().ListAttrs("form:*");
			MIRORELItem requestItem = HttpOperationHelper.CreateRequestItem(ctx);
			// Read here, before sending, because the catch block below uses it to decide whether a
			// failed send that returned a redirect status is tolerated.
			bool noThrowRedirect = HttpOperationHelper.HandleNoThrowRedirect(requestItem);
			HttpRequestSettings settings = HttpOperationHelper.CreateRequestOptions(ctx, requestItem);
			HttpRequestProcessor request = new HttpRequestProcessor(settings);
			for (int fileIndex = 0; fileIndex < fileAttrs.Length; fileIndex++)
			{
				string fileAttr = fileAttrs[fileIndex];
				// The suffix after the "file:" prefix is used twice: to look up an optional
				// name:<suffix> input for the field name, and as the other argument to kq.
				string fileName = StringHelper.S(fileAttr, "file:".Length);
				// The value of the file:<suffix> input itself is passed as the second argument,
				// alongside the field name built from name:<suffix> and the suffix.
				request.F(StringUtil2.kq(ctx.GetInput("name:" + fileName), fileName), ctx.GetInput(fileAttr));
			}
			for (int formIndex = 0; formIndex < formAttrs.Length; formIndex++)
			{
				string formAttr = formAttrs[formIndex];
				// Form parts follow the same naming scheme as file parts, with the suffix after
				// "form:" used for the name:<suffix> lookup.
				string formName = StringHelper.S(formAttr, "form:".Length);
				request.D(StringUtil2.kq(ctx.GetInput("name:" + formName), formName), ctx.GetInput(formAttr));
			}
			if (!StringUtil2.Tk(ctx.GetInput("data")))
			{
				// The data input is split on '='. Any count of pieces other than exactly two is
				// rejected, so the first piece becomes the field name and the second its value.
				string[] pair = StringUtil2.LP(ctx.GetInput("data"), '=');
				if (pair.Length != 2)
				{
					throw new TimeParseException("Data input must be in the form 'name=value'.");
				}
				request.D(pair[0], pair[1]);
			}
			string version = ctx.GetInput("version");
			if (!StringUtil2.Tk(version))
			{
				// Only the exact strings "1.0" and "2.0" trigger signing. Any other non-empty
				// version leaves the request without an Authorization header from this step.
				if (version.Equals("1.0") || version.Equals("2.0"))
				{
					OAuthSettings oauth = OAuthSettings.CreateFromContext(ctx);
					// The signature is computed for the POST method and the URL held in settings,
					// from OAuth values read out of the context.
					settings.SetHeader("Authorization", OAuthSignatureBuilder.W(oauth, "POST", settings.GetUrl()));
				}
			}
			// Starts empty so that a tolerated redirect failure still reaches the output steps
			// with an empty body.
			string content = "";
			try
			{
				content = new ReceiverAdapter().c(request, "upload");
			}
			catch (MIRORELException)
			{
				// The exception is swallowed only when the no-throw-redirect option was set and
				// the request ended with a redirect status. Every other failure propagates after
				// the finally block runs.
				if (!noThrowRedirect || !HttpOperationHelper.IsRedirectStatus(request))
				{
					throw;
				}
			}
			finally
			{
				// Runs on success and on failure alike, before any outputs are written.
				request.Y();
			}
			ctx.SetOutput("statuscode", request.kk());
			// The rss:guid output carries the response body run through
			// HttpOperationHelper.ToBase64, while the content output below carries it unchanged.
			ctx.SetOutput("rss:guid", HttpOperationHelper.ToBase64(content));
			// Both certificate values must be non-empty for either to be published, so a response
			// with only one of them yields neither output.
			if (!request.W().Equals("") && !request.F().Equals(""))
			{
				ctx.SetOutput("ssl:issuer", request.W());
				ctx.SetOutput("ssl:subject", request.F());
			}
			// Kept in fields as well as published, so the collections from the last Exec stay on
			// the instance.
			cookies = request.N();
			headers = request.i();
			HttpOperationHelper.SetCookieOutputs(ctx, cookies);
			HttpOperationHelper.SetHeaderOutputs(ctx, headers);
			ctx.SetOutput("content", content);
			// The pushed item is titled with the url input and carries the same body as the
			// content output.
			ctx.PushItem("Upload to " + ctx.GetInput("url"), content);
		}
		private HeaderCollection cookies = new HeaderCollection();
		private HeaderCollection headers = new HeaderCollection();
	}
	internal class CreateTableOperation : CsvOperationBase, MIRORELOperation
	{
		/// <summary>
		/// Registers a table from a parsed CREATE statement without writing any file. The
		/// table-type check sits outside the try block, so its exception reaches the caller
		/// unwrapped. Failures inside the try, such as an unparsable column size, are rewrapped as
		/// a MIRORELException with an empty code and the text from wZ.
		/// </summary>
		public void Exec(MIRORELContext context)
		{
			this.Initialize(context);
			IConnection connection = (IConnection)context.GetObject("connection");
			SqlCreateTableStatement statement = ((SqlParser)context.GetObject("query")).GetCreateTable();
			string tableType = statement.GetTableType();
			// The CREATE statement goes ahead only when its table type passes the Tk check. Any
			// other table type is refused here.
			if (!StringUtil2.Tk(tableType))
			{
				throw ErrorMessages2.CreateException("The 'CREATE' statement with table type '{0}' is not supported.", tableType, new object[0]);
			}
			try
			{
				CsvSettings settings = CsvSettings.CreateFromItem(context, this.Item, statement.GetTableName(), connection.gH());
				RegisterTable(statement.GetTableName(), statement.GetColumnDefinitions(), settings.UseRowNumbers);
			}
			catch (Exception ex)
			{
				throw new MIRORELException("", StringUtil2.wZ(ex));
			}
		}
		/// <summary>
		/// Builds the column metadata, then a TableInfo whose URI list holds the literal
		/// "other:uri" followed by the table's .csv location. It registers the table with the
		/// connection's refresher first and then the columns under a SqlTable built from the same
		/// catalog, schema and name.
		/// </summary>
		private void RegisterTable(string tableName, SqlCollection<SqlColumnDefinition> definitions, bool useRowNumbers)
		{
			ColumnInfo[] columns = BuildColumns(tableName, definitions, Connection, useRowNumbers);
			ItemList<string> uris = new ItemList<string>();
			uris.Add("other:uri");
			string uri = this.Item.GetAttr("URI");
			string path = tableName;
			// Only when the connection's IsDestination property reads as true is the table name
			// passed through JE with "/" and the platform separator before it becomes part of the
			// file path.
			if (StringUtil2.kd(Connection.GetConnectionProperty("IsDestination"), false))
			{
				path = StringUtil2.JE(path, "/", PathSeparatorHolder.q());
			}
			// A separator is inserted between the base URI and the table path only when the EA
			// check on the URI fails. The ".csv" suffix is then appended.
			uris.Add((StringUtil2.EA(uri, PathSeparatorHolder.q(), false) ? uri : uri + PathSeparatorHolder.q()) + path + ".csv");
			TableInfo table = new TableInfo(Connection.GetCatalogName(), Connection.GetSchemaName(), tableName, "TABLE", null, null, false, uris);
			IRefreshable refresher = Connection.gR();
			refresher.nmT(table);
			refresher.fT(SqlTable.CreateBuilder(table.GetCatalogName(), table.GetSchemaName(), tableName).Build(), columns);
		}
		/// <summary>
		/// The array has one slot per definition plus one when row numbers are on. For example,
		/// three definitions with row numbers give a length of 4, with RowNumber at index 3.
		/// </summary>
		private ColumnInfo[] BuildColumns(string tableName, SqlCollection<SqlColumnDefinition> definitions, IConnection connection, bool useRowNumbers)
		{
			ColumnInfo[] columns = new ColumnInfo[definitions.Size() + (useRowNumbers ? 1 : 0)];
			string catalog = connection.GetCatalogName();
			string schema = connection.GetSchemaName();
			for (int index = 0; index < definitions.Size(); index++)
			{
				SqlColumnDefinition definition = definitions.Get(index);
				// The size is 2000 when ColumnSize passes Tk, otherwise int.Parse of it. int.Parse
				// throws on non-numeric or overflowing text, which Exec catches and wraps.
				columns[index] = new ColumnInfo(-1, catalog, schema, tableName, tableName, definition.ColumnName, definition.ColumnName, TimeConstants.nbU(definition.DataType), StringUtil2.Tk(definition.ColumnSize) ? 2000 : int.Parse(definition.ColumnSize), 0, 0, false, false, false, true, false, false, false, null, null, null);
			}
			if (useRowNumbers)
			{
				// The trailing RowNumber column uses type code 12 and size 2000. It differs from
				// the user columns only in the two flags set to true near the end of the argument
				// list.
				columns[definitions.Size()] = new ColumnInfo(-1, catalog, schema, tableName, tableName, "RowNumber", "RowNumber", 12, 2000, 0, 0, false, false, false, true, false, true, true, null, null, null);
			}
			return columns;
		}
		public string Info()
		{
			return null;
		}
	}
	/// <summary>
	/// Supplies message text for CreateException through the shared Instance, acting as the text
	/// matcher that Messages consults.
	/// </summary>
	internal class ErrorMessages2 : ITextMatcher
	{
		private VariableDictionary<string, string> translations;
		protected internal ErrorMessages2()
		{
			this.translations = new VariableDictionary<string, string>();
			this.translations.S("Column '{0}' is required.", "");
			this.translations.S("Operator '{0}' not supported.", "");
			this.translations.S("The IncludeFile property supports glob patterns. For example, if you want to specify the .csv file, you need to set the property as '*.csv' to avoid errors in future versions.", "");
		}
		public static MIRORELException CreateException(string message, string detail, params object[] args)
		{
			return Messages.CreateException(ErrorMessages2.Instance, message, detail, args);
		}
		/// <summary>
		/// A lookup happens only when the culture equals Messages.AlternateCulture. The original
		/// text is returned unless the looked-up entry fails the Tk check, in which case that entry
		/// is used.
		/// </summary>
		public string MatchText(string culture, string text)
		{
			string result = text;
			if (culture.Equals(Messages.AlternateCulture))
			{
				string translated = this.translations.N(text);
				if (!StringUtil2.Tk(translated))
				{
					result = translated;
				}
			}
			return result;
		}
		public static ErrorMessages2 Instance = new ErrorMessages2();
	}
	internal class ListColumnsOperation : MIRORELOperation
	{
		private TypeDetectionCache typeCache;
		private CsvSettings settings;
		private bool namesOnly;
		private string detectionScheme;
		/// <summary>
		/// Produces one pushed row per column, using one of three strategies chosen by
		/// TypeDetectionScheme (with "RowScan" passed to kq alongside it). "None" reads names from
		/// a single row, "ColumnCount" fabricates names without reading data, and any other value
		/// scans rows to detect types. Only the type-detecting path reports detected types; the
		/// other two report every column as string.
		/// </summary>
		public void Exec(MIRORELContext context)
		{
			settings = CsvSettings.Create(context, context.GetInputItem(), ((IConnection)context.GetObject("connection")).gH());
			TypeDetectionOptions options = new TypeDetectionOptions();
			options.DisableTypes(context.GetInput("ignoreTypes"));
			string dateFormats = context.GetInput("PreferredDateFormats");
			if (!StringUtil2.Tk(dateFormats))
			{
				// Preferred date and time formats are split on ';' and only replace the option
				// defaults when the input passes the negated Tk check.
				options.DateFormats = StringUtil2.EY(dateFormats, true, ";");
			}
			string timeFormats = context.GetInput("PreferredTimeFormats");
			if (!StringUtil2.Tk(timeFormats))
			{
				options.TimeFormats = StringUtil2.EY(timeFormats, true, ";");
			}
			string culture = context.GetInput("culture");
			if (!StringUtil2.Tk(culture))
			{
				options.CultureName = culture;
			}
			detectionScheme = context.GetInput("TypeDetectionScheme");
			if (StringUtil2.kC(StringUtil2.kq(detectionScheme, "RowScan"), "None"))
			{
				// Set before LoadColumns so that ScanRows limits the read to one row and collects
				// names instead of detecting types.
				namesOnly = true;
				LoadColumns(context);
			}
			else
			{
				if (StringUtil2.kC(StringUtil2.kq(detectionScheme, "RowScan"), "ColumnCount"))
				{
					// The count comes from the ColumnCount input, with 10 given to kW as the
					// second argument. For a count of 3 the names are Col0, Col1 and Col2,
					// followed by _ResourceURI and RowNumber when those settings are on.
					for (int count = StringUtil2.kW(context.GetInput("ColumnCount"), 10), index = 0; index < count; index++)
					{
						columnNames.Add("Col" + index);
					}
					// Resource and row-number columns are appended only in this branch. The other
					// branches get their names from the data or the schema.
					AddExtraColumns();
				}
				else
				{
					this.typeCache = new TypeDetectionCache(options);
					LoadColumns(context);
					// Replaces the list with the keys the type cache collected during the scan, so
					// PushColumns sees exactly the columns that had values.
					columnNames = typeCache.GetKeys();
				}
			}
			PushColumns(context, columnNames, context.GetInput("tablename"));
		}
		private void AddExtraColumns()
		{
			if (settings.IncludeResourceColumns)
			{
				columnNames.Add("_ResourceURI");
			}
			if (settings.UseRowNumbers)
			{
				columnNames.Add("RowNumber");
			}
		}
		/// <summary>
		/// Fails when cA reports the settings URI. When the settings carry a schema with at least
		/// one column, each schema column is copied to the output with table, schema, catalog and
		/// URI attributes and pushed directly, and the method returns without scanning. In that
		/// case the names list and type cache get nothing from here.
		/// </summary>
		private void LoadColumns(MIRORELContext context)
		{
			if (StringUtil2.cA(settings.Uri))
			{
				throw ErrorFactory.Y("ListColumns", "A table could not be found that matches {0}.", new object[]
				{
					context.GetInput("tablename")
				});
			}
			if (settings.Schema != null && settings.Schema.x().yC() > 0)
			{
				using (ItemEnumerator<MIRORELItem> current = settings.Schema.x().a())
				{
					while (current.MoveNext())
					{
						MIRORELItem column = current.Current;
						MIRORELItem output = context.GetOutputItem();
						// Cleared per column so that attributes from the previous schema column do
						// not carry into this row.
						output.ClearAttrs("*");
						foreach (string attr in column.ListAttrs())
						{
							output.SetAttr(attr, column.GetAttr(attr));
						}
						output.SetAttr("TableName", context.GetInput("TableName"));
						output.SetAttr("BaseSchemaName", ((IConnection)context.GetObject("connection")).GetSchemaName());
						output.SetAttr("BaseCatalogName", ((IConnection)context.GetObject("connection")).GetCatalogName());
						output.SetAttr("other:uri", settings.Uri);
						context.PushItem();
					}
					return;
				}
			}
			ScanRows(context, new CsvReadOperation());
		}
		private void ScanRows(MIRORELContext context, CsvReadOperation reader)
		{
			// Reads rows through a CsvReadOperation fed by a copy of the input item. pushempty is
			// forced to true, and a row limit is set for depth-limited scans or for name-only
			// reads.
			MIRORELItem item = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), item, false);
			item.SetAttr("pushempty", "true");
			// A positive RowScanDepth caps type detection. Name-only reads always stop after one
			// row, and a detection scan with depth zero or less gets no limit.
			if (settings.RowScanDepth > 0 && !namesOnly)
			{
				item.SetAttr("limit", "" + settings.RowScanDepth);
			}
			else
			{
				if (namesOnly)
				{
					item.SetAttr("limit", "1");
				}
			}
			IEnumerable<MIRORELItem> feed = context.GetFeed(reader, item);
			foreach (MIRORELItem row in feed)
			{
				// For each value position, the keys are searched for the one mapped to that
				// position, so names are handled in column order rather than key-map order. For
				// example, a key index of {b:1, a:0} handles a first, then b. The cost is values
				// times keys per row.
				for (int valueIndex = 0; valueIndex < row.GetValues().Count; valueIndex++)
				{
					foreach (string name in row.GetKeyIndex().Keys)
					{
						int position = (int)row.GetKeyIndex()[name];
						if (position == valueIndex)
						{
							if (!namesOnly)
							{
								typeCache.DetectType(name, (string)row.GetValues()[position]);
							}
							else
							{
								columnNames.Add(name);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Emits one row per non-empty name, clearing the previous output first.
		/// </summary>
		private void PushColumns(MIRORELContext context, ItemList<string> names, string tableName)
		{
			bool rowScan = StringUtil2.kC(StringUtil2.kq(detectionScheme, "RowScan"), "RowScan");
			bool includeResourceColumns = StringUtil2.kd(context.GetInput("IncludeResourceColumns"), false);
			IConnection connection = (IConnection)context.GetObject("connection");
			string schemaName = StringUtil2.kq(context.GetInput("SchemaName"), connection.GetSchemaName());
			using (ItemEnumerator<string> current = names.a())
			{
				while (current.MoveNext())
				{
					string name = current.Current;
					if (!StringUtil2.Tk(name))
					{
						context.GetOutputItem().ClearAttrs("*");
						// Only the ColumnName output goes through En when simple names are
						// enabled. other:internalname below keeps the raw name, so the original
						// name stays available.
						string columnName = settings.UseSimpleColumnNames ? StringUtil2.En(name) : name;
						context.SetOutput("ColumnName", columnName);
						context.SetOutput("TableName", tableName);
						context.SetOutput("BaseSchemaName", schemaName);
						context.SetOutput("BaseCatalogName", connection.GetCatalogName());
						context.SetOutput("IsKey", StringUtil2.kC(name, "RowNumber") ? "true" : "false");
						// Detected types are used only under the RowScan scheme. "unknown" falls
						// back to string and "currency" is reported as decimal.
						string typeName = rowScan ? typeCache.GetTypeName(name) : "string";
						if (StringUtil2.kC(typeName, "unknown"))
						{
							typeName = "string";
						}
						if (StringUtil2.kC(typeName, "currency"))
						{
							typeName = "decimal";
						}
						context.SetOutput("DataTypeName", typeName);
						context.SetOutput("Description", "This is a generated column, no description is available.");
						context.SetOutput("other:uri", context.GetInput("other:uri"));
						context.SetOutput("other:internalname", name);
						// With IncludeResourceColumns set, the _ResourceURI column is marked as a
						// read-only, optional schema column, and its generic description is
						// overwritten.
						if (includeResourceColumns && StringUtil2.kC("_ResourceURI", name))
						{
							context.SetOutput("@isschema", "true");
							context.SetOutput("Required", "false");
							context.SetOutput("IsReadOnly", "true");
							context.SetOutput("Description", "The URI of the CSV Resource.");
						}
						context.PushItem();
					}
				}
			}
		}
		public string Info()
		{
			return null;
		}
		private ItemList<string> columnNames = new ItemList<string>();
	}
	internal class ListFilesOperation : MIRORELOperation
	{
		private bool addAliasTables;
		/// <summary>
		/// Lists the tables a CSV connection exposes. Aggregated files appear as a single VIEW.
		/// HTTP, HTTPS and stream sources appear as a single streamed table. A single file that
		/// survives the include filter appears as one table, and folders, archives and .gz files
		/// are expanded from a storage listing.
		/// </summary>
		public void Exec(MIRORELContext context)
		{
			IConnection connection = (IConnection)context.GetObject("connection");
			CsvSettings settings = CsvSettings.Create(context, context.GetInputItem(), connection.gH());
			// With aggregation on, only a view-type request produces anything, and that is exactly
			// one AggregatedFiles row. A table-type request returns empty.
			if (settings.AggregateFiles)
			{
				if (!ProviderUtilities.IsViewType(context))
				{
					return;
				}
				MIRORELItem output = context.GetOutputItem();
				output.SetAttr("BaseCatalogName", connection.GetCatalogName());
				output.SetAttr("BaseSchemaName", connection.GetSchemaName());
				output.SetAttr("BaseTableName", "AggregatedFiles");
				output.SetAttr("TableName", "AggregatedFiles");
				output.SetAttr("TableType", "VIEW");
				output.SetAttr("other:uri", settings.Uri);
				context.PushItem();
				return;
			}
			if (!ProviderUtilities.IsTableType(context))
			{
				return;
			}
			MIRORELItem item = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), item, false);
			ProviderUtilities.ApplyConnectionAttributes(item, (IDataConnection)connection);
			PathResolver.ConfigureConnection(context, item, connection);
			string uri = item.GetAttr("URI");
			string rootPrefix = PathResolver.GetRootPrefix(uri);
			ConnectionType type = ConnectionTypeResolver.ResolveType(uri, connection);
			// IncludeFiles is lower-cased and split on commas into patterns before filtering.
			string[] includePatterns = StringUtil2.LN(StringUtil2.kq(settings.IncludeFiles, "").ToLower(), ",");
			string tableName = context.GetInput("TableName");
			// When file extensions are kept, every table also gets a hidden alias row (see
			// PushTable).
			this.addAliasTables = !settings.ExcludeFileExtensions;
			try
			{
				if (type == ConnectionType.Http || type == ConnectionType.Https || type == ConnectionType.Stream)
				{
					PushTable(context, uri, "streamedtable", settings);
				}
				else
				{
					// The single-file path is taken only when the URI is not a container and the
					// include filter leaves exactly one match. Otherwise the location is listed
					// through storage.
					if (!IsContainer(uri, type) && PathResolver.ApplyIncludeFilter(includePatterns, StringUtil2.Uq(new string[]
					{
						uri
					}), rootPrefix).Length == 1)
					{
						// The table name comes from the TableName input, then the connection's
						// TableName property via kq. If the result fails the non-empty check, the
						// name is derived from the URI by c.
						tableName = StringUtil2.kq(tableName, connection.GetConnectionProperty("TableName"));
						string name = !StringUtil2.Tk(tableName) ? tableName : StringUtil2.c(uri);
						PushTable(context, uri, name, settings);
					}
					else
					{
						ConnectionContext connectionContext = new ConnectionContext(context, item);
						StorageBase storage = ConnectionFactory.GetInstance().CreateStorage(connectionContext);
						// IncludeFiles is set on the connection context after the storage is
						// created and before the listing call.
						connectionContext.SetAttribute("IncludeFiles", settings.IncludeFiles);
						string path = connectionContext.GetPath();
						ItemList<StorageItem> entries = storage.nwz(new StorageItem(connectionContext.GetConnectionType(), path));
						storage.On();
						// An empty listing still yields one table when the path itself ends in
						// .gz. Other empty listings push nothing.
						if (entries.yC() == 0)
						{
							if (path.EndsWith(".gz"))
							{
								PushTable(context, rootPrefix + path, StringUtil2.c(path), settings);
							}
						}
						else
						{
							using (ItemEnumerator<StorageItem> current = entries.a())
							{
								while (current.MoveNext())
								{
									StorageItem entry = current.Current;
									bool isArchive = IsArchive(entry.V());
									// Only entries that pass N() and are not archives become
									// tables. Archive entries are skipped, whatever N() reports
									// for them.
									if (entry.N() && !isArchive)
									{
										string fullPath = entry.l();
										// The table name is the entry path with the listed folder
										// prefix cut off.
										string relativePath = StringHelper.S(fullPath, path.Length);
										if (PathResolver.StartsWithSeparator(relativePath))
										{
											// A leading separator is dropped from the relative
											// name unless the entry's type passes IsSpecialType
											// and the listed path is either empty or ends with
											// "/".
											if (!ConnectionTypeResolver.IsSpecialType(entry.M()) || (path.Length > 0 && !path.EndsWith("/")))
											{
												relativePath = StringHelper.S(relativePath, 1);
											}
										}
										PushTable(context, rootPrefix + fullPath, relativePath, entry.P(), settings);
									}
								}
							}
						}
					}
				}
			}
			catch (IOException)
			{
			}
		}
		public string Info()
		{
			return null;
		}
		private void PushTable(MIRORELContext context, string uri, string name, CsvSettings settings)
		{
			PushTable(context, uri, name, null, settings);
		}
		/// <summary>
		/// The name's separators are rewritten to settings.PathSeparator and the extension is
		/// optionally stripped. When aliases are enabled, a hidden alias row is pushed before the
		/// visible row. Otherwise the name is run through Y against usedNames, which persists
		/// across calls on this instance.
		/// </summary>
		private void PushTable(MIRORELContext context, string uri, string name, HeaderCollection attributes, CsvSettings settings)
		{
			string separated = StringUtil2.JE(StringUtil2.JE(name, PathSeparatorHolder.q(), settings.PathSeparator), "/", settings.PathSeparator);
			string tableName = this.StripExtension(separated, settings.ExcludeFileExtensions);
			if (this.addAliasTables)
			{
				this.PushRow(context, uri, this.ToAlternateName(tableName), attributes, true);
			}
			else
			{
				tableName = StringUtil2.Y(this.usedNames, tableName, true);
			}
			this.PushRow(context, uri, tableName, attributes, false);
		}
		/// <summary>
		/// Writes the fixed table columns, then copies entry attributes only for keys whose current
		/// output value passes Tk, and pushes the row. Output is not cleared here, so values from
		/// an earlier row can remain unless they are overwritten.
		/// </summary>
		private void PushRow(MIRORELContext context, string uri, string tableName, HeaderCollection attributes, bool hidden)
		{
			context.SetOutput("BaseTableName", tableName);
			context.SetOutput("TableName", tableName);
			IConnection connection = (IConnection)context.GetObject("connection");
			context.SetOutput("BaseSchemaName", connection.GetSchemaName());
			context.SetOutput("BaseCatalogName", connection.GetCatalogName());
			context.SetOutput("TableType", "TABLE");
			context.SetOutput("IsHidden", StringUtil2.Tc(hidden));
			if (attributes != null)
			{
				AttributeEnumerator keys = StringUtil2.jd(attributes);
				while (keys.nwb())
				{
					string key = (string)keys.nwm();
					if (StringUtil2.Tk(context.GetOutputItem().GetAttr(key)))
					{
						string value = (string)attributes.k(key);
						context.SetOutput(key, value);
					}
				}
			}
			context.SetOutput("other:uri", uri);
			context.PushItem();
		}
		/// <summary>
		/// Extension removal errors are swallowed, leaving the name unchanged.
		/// </summary>
		private string StripExtension(string name, bool exclude)
		{
			string result = name;
			if (exclude)
			{
				try
				{
					result = StringUtil2.cw(result);
				}
				catch (Exception)
				{
				}
			}
			return result;
		}
		/// <summary>
		/// Archives and .gz files always count as containers. Local URIs defer to cA. For remote
		/// URIs, a dot in the name taken from the parsed path, or failing that from the raw URI,
		/// means a file. Only then does a trailing "/" decide, and parse errors fall through to the
		/// next check.
		/// </summary>
		private bool IsContainer(string uri, ConnectionType type)
		{
			if (this.IsArchive(uri) || uri.EndsWith(".gz"))
			{
				return true;
			}
			if (type == ConnectionType.Local)
			{
				return StringUtil2.cA(uri);
			}
			try
			{
				if (StringUtil2.c(new UriInfo(uri).Path()).Contains("."))
				{
					return false;
				}
			}
			catch (Exception)
			{
			}
			try
			{
				if (StringUtil2.c(uri).Contains("."))
				{
					return false;
				}
			}
			catch (Exception)
			{
			}
			return uri.EndsWith("/");
		}
		/// <summary>
		/// Case-sensitive suffix test. For example, "a.tar.gz", "a.tar" and "a.zip" match, but
		/// "a.gz" does not and is handled separately by callers.
		/// </summary>
		private bool IsArchive(string name)
		{
			return name.EndsWith(".tar.gz") || name.EndsWith(".tar") || name.EndsWith(".zip");
		}
		/// <summary>
		/// When cn yields nothing for the name, ".csv" is appended. Otherwise as many trailing
		/// characters as cn returns are removed, so the alias differs from the visible name by that
		/// suffix.
		/// </summary>
		private string ToAlternateName(string name)
		{
			if (StringUtil2.cn(name).Length == 0)
			{
				return name + ".csv";
			}
			return this.RemoveExtension(name);
		}
		private string RemoveExtension(string name)
		{
			return StringHelper.S(name, 0, name.Length - StringUtil2.cn(name).Length);
		}
		private readonly ItemList<string> usedNames = new ItemList<string>();
	}
	/// <summary>
	/// Tracks a local output path, which AppendPath can extend, RenameFile can move and DeleteFiles
	/// removes.
	/// </summary>
	internal class LocalFileTarget
	{
		private string path;
		private readonly string fileMode;
		private readonly IConnection connection;
		public LocalFileTarget(string path, string fileMode, IConnection connection)
		{
			this.path = path;
			this.fileMode = fileMode;
			this.connection = connection;
		}
		/// <summary>
		/// Refuses, returning false, when the current path neither ends with the separator nor has
		/// an empty cn result. Otherwise it appends name. A folder result gets a trailing
		/// separator, and a file result is created empty if absent. Creation and the later cd
		/// errors are ignored, so a true result does not promise that the file exists.
		/// </summary>
		public bool AppendPath(string name)
		{
			if (!this.path.EndsWith(PathSeparatorHolder.q()) && StringUtil2.cn(this.path).Length > 0)
			{
				return false;
			}
			this.path = StringUtil2.S(this.path, name, false);
			if (StringUtil2.cA(this.path))
			{
				if (!this.path.EndsWith("/") && !this.path.EndsWith("\\"))
				{
					this.path += PathSeparatorHolder.q();
				}
			}
			else
			{
				try
				{
					if (!File.Exists(this.path))
					{
						File.Create(this.path).Close();
					}
				}
				catch (Exception)
				{
				}
			}
			try
			{
				StringUtil2.cd(this.path);
			}
			catch (MIRORELException)
			{
			}
			return true;
		}
		/// <summary>
		/// In FilePerBatch mode, the per-batch folder is derived from the directory and the base
		/// name. Its .csv files are deleted, and the folder itself is removed only if nothing else
		/// was seen in it and j reports nothing. Every error in that step is swallowed. Afterwards
		/// the path itself is deleted when cT holds and it is not a folder.
		/// </summary>
		public void DeleteFiles()
		{
			this.connection.D(OperationKinds.DiskIoKeyword, "DeleteLocalFile");
			if (StringUtil2.kC(this.fileMode, "FilePerBatch"))
			{
				try
				{
					string baseName = StringUtil2.cw(this.path);
					string folder = StringUtil2.V(StringUtil2.cq(this.path), baseName);
					if (StringUtil2.cA(folder))
					{
						bool onlyCsv = true;
						string[] files = StringUtil2.P(folder, "*");
						foreach (string file in files)
						{
							if (file.EndsWith(".csv"))
							{
								StringUtil2.ch(StringUtil2.V(folder, file));
							}
							else
							{
								if (onlyCsv)
								{
									onlyCsv = false;
								}
							}
						}
						if (onlyCsv && StringUtil2.j(folder, "*").Length != 0)
						{
							onlyCsv = false;
						}
						if (onlyCsv && StringUtil2.cT(folder))
						{
							StringUtil2.cY(folder);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			if (StringUtil2.cT(this.path) && !StringUtil2.cA(this.path))
			{
				StringUtil2.ch(this.path);
			}
		}
		/// <summary>
		/// The new name stays in the same directory as the current path and gets ".csv" when cn of
		/// it passes Tk. On failure it throws with code 500. On success the stored path follows the
		/// file, so later DeleteFiles targets the renamed file.
		/// </summary>
		public void RenameFile(string name)
		{
			this.connection.D(OperationKinds.DiskIoKeyword, "RenameLocalFile");
			if (StringUtil2.Tk(StringUtil2.cn(name)))
			{
				name += ".csv";
			}
			PathSeparatorHolder source = new PathSeparatorHolder(this.path);
			PathSeparatorHolder target = new PathSeparatorHolder(StringUtil2.V(StringUtil2.cE(this.path), name));
			if (!source.q(target))
			{
				throw new MIRORELException("500", StringUtil2.ut("File couldn't be renamed to {0}.", new string[]
				{
					name
				}));
			}
			this.path = target.l();
		}
	}
	internal class DataRequestBase
	{
		internal ResponseHeaderCollector responseHandler;
		protected internal StorageBase transfer;
		protected internal JsonStream jsonSink;
		protected internal JsonStreamRow xmlSink;
		protected internal MIRORELException pendingError;
		private bool aborted;
		protected internal bool finished;
		private ErrorResponseParser errorParser;
		/// <summary>
		/// Requires a uri or text input. A uri is resolved and fetched into the configured sink
		/// inside a try block that always returns. Only when uri fails the negated Tk check is the
		/// literal text parsed instead. The transfer is closed in the finally block, and after that
		/// an error parked in pendingError is thrown unless another exception is already
		/// propagating.
		/// </summary>
		protected internal void ExecuteRequest(MIRORELContext context, string uri)
		{
			IDataConnection connection = (IDataConnection)context.GetObject("connection");
			this.aborted = false;
			string fileLocation = context.GetInput("filelocation");
			string text = context.GetInput("text");
			bool ignoreContentType = StringUtil2.kd(context.GetInput("ignorecontenttype"), false);
			bool readRaw = !StringUtil2.kd(context.GetInput("parsedata"), true);
			if (StringUtil2.Tk(uri) && StringUtil2.Tk(text))
			{
				throw new TimeParseException("The uri or text attribute must be specified.");
			}
			if (!StringUtil2.Tk(uri))
			{
				bool failed = false;
				try
				{
					ConnectionType type = ConnectionTypeResolver.ResolveType(uri, connection);
					if (type == ConnectionType.None)
					{
						throw new TimeParseException("Could not resolve URI " + uri + ", check that a file exists there");
					}
					if (type == ConnectionType.Local)
					{
						// Local URIs are rebased onto the filelocation input before the connection
						// is configured.
						uri = StringUtil2.V(fileLocation, StringUtil2.j(uri));
					}
					MIRORELItem item = context.CreateItem();
					StringUtil2.Ji(context.GetInputItem(), item, false);
					item.SetAttr("URI", uri);
					ProviderUtilities.ApplyConnectionAttributes(item, connection);
					PathResolver.ConfigureConnection(context, item, (IConnection)connection);
					ConnectionContext connectionContext = new ConnectionContext(context, item);
					// The JSON sink takes precedence over the XML sink, and raw reading applies
					// only when neither is set and parsedata is false. With autoFinish off, the
					// sink is wrapped in a WriterForwarder instead of being set directly.
					if (this.jsonSink != null)
					{
						// The result-code, success-code and error-message inputs are copied under
						// the names ErrorResponseParser reads, before the parser is built from the
						// item.
						item.AppendAttr("errorcodepath", item.GetAttr("resultcodexpath"));
						item.AppendAttr("successcodepath", item.GetAttr("resultsuccesscode"));
						item.AppendAttr("errormessagepath", item.GetAttr("errormsgxpath"));
						this.errorParser = new ErrorResponseParser(item);
						this.jsonSink.SetListener(this.errorParser);
						if (this.autoFinish)
						{
							connectionContext.SetCache(this.jsonSink);
						}
						else
						{
							connectionContext.SetCache(new WriterForwarder(this.jsonSink));
						}
					}
					else
					{
						if (this.xmlSink != null)
						{
							if (this.autoFinish)
							{
								connectionContext.SetCache(this.xmlSink);
							}
							else
							{
								connectionContext.SetCache(new WriterForwarder(this.xmlSink));
							}
						}
						else
						{
							if (readRaw)
							{
								connectionContext.SetCache(new BufferLimitSink(this));
							}
						}
					}
					// Only HTTP and HTTPS get a ResponseHeaderCollector, which feeds Content-Type
					// to the sink unless ignorecontenttype is set.
					if (type == ConnectionType.Http || type == ConnectionType.Https)
					{
						if (this.jsonSink != null)
						{
							this.responseHandler = new ResponseHeaderCollector(connectionContext, this.jsonSink);
						}
						else
						{
							this.responseHandler = new ResponseHeaderCollector(connectionContext, this.xmlSink);
						}
						this.responseHandler.SetParseContent(ignoreContentType);
						this.transfer = ConnectionFactory.GetInstance().CreateStorageWithFactory(connectionContext, this.responseHandler);
					}
					else
					{
						this.transfer = ConnectionFactory.GetInstance().CreateStorage(connectionContext);
					}
					StorageItem storageItem = new StorageItem(connectionContext.GetConnectionType(), connectionContext.GetPath());
					this.transfer.nwO(storageItem);
					if (this.autoFinish)
					{
						this.Finish();
					}
					return;
				}
				catch (Exception ex)
				{
					failed = true;
					// An exception after Abort is treated as a normal end. failed is reset, so the
					// finally block can still throw any pending parse error.
					if (this.aborted)
					{
						failed = false;
						return;
					}
					if (ex is MIRORELException)
					{
						throw;
					}
					throw new TimeParseException(ex);
				}
				finally
				{
					this.CloseTransfer();
					if (!failed && this.pendingError != null)
					{
						throw this.pendingError;
					}
				}
			}
			// Reached only for text input. An error recorded by Finish here stays in pendingError,
			// because this path has no step that throws it.
			this.WriteText(text);
			if (this.autoFinish)
			{
				this.Finish();
			}
		}
		private void CloseTransfer()
		{
			if (this.transfer != null)
			{
				this.transfer.On();
			}
		}
		/// <summary>
		/// Marks the request aborted before calling Finish so that repeated calls return at once,
		/// then calls nwU on any open transfer. All exceptions are swallowed.
		/// </summary>
		public void Abort()
		{
			if (this.aborted)
			{
				return;
			}
			try
			{
				this.aborted = true;
				this.Finish();
				if (this.transfer != null)
				{
					this.transfer.nwU();
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Feeds the text to both sinks when both are set. Only the first MIRORELException is kept;
		/// later ones are dropped.
		/// </summary>
		public void WriteText(string text)
		{
			try
			{
				if (this.jsonSink != null)
				{
					this.jsonSink.ParseText(text);
				}
				if (this.xmlSink != null)
				{
					this.xmlSink.ParseText(text);
				}
			}
			catch (MIRORELException ex)
			{
				if (this.pendingError == null)
				{
					this.pendingError = ex;
				}
			}
		}
		/// <summary>
		/// Never throws; every failure is parked in pendingError, keeping the first one. For the
		/// JSON sink with no pending error, an error found by ErrorResponseParser, or a result code
		/// that differs from the success code, is thrown inside the try and caught below, so
		/// FinishParsing is skipped. The single finished flag covers both sinks, so finishing runs
		/// only once per instance.
		/// </summary>
		public void Finish()
		{
			try
			{
				if (this.jsonSink != null)
				{
					if (this.pendingError == null)
					{
						if (this.errorParser != null)
						{
							MIRORELException error = this.errorParser.GetException();
							if (error != null)
							{
								throw error;
							}
						}
						else
						{
							// Without an error parser, a KeyedTableParser sink is checked
							// directly. If it holds a value under resultcodexpath, that value must
							// match the one under resultsuccesscode. If it holds no result code,
							// any text under error raises an exception.
							if (this.jsonSink is KeyedTableParser)
							{
								if (!StringUtil2.Tk(((KeyedTableParser)this.jsonSink).SetKeyPrefix("resultcodexpath")))
								{
									if (!StringUtil2.kC(((KeyedTableParser)this.jsonSink).SetKeyPrefix("resultcodexpath"), ((KeyedTableParser)this.jsonSink).SetKeyPrefix("resultsuccesscode")))
									{
										throw new MIRORELException("JSONGetOps", ((KeyedTableParser)this.jsonSink).SetKeyPrefix("error"));
									}
								}
								else
								{
									if (!StringUtil2.Tk(((KeyedTableParser)this.jsonSink).SetKeyPrefix("error")))
									{
										throw new MIRORELException("JSONGetOps", ((KeyedTableParser)this.jsonSink).SetKeyPrefix("error"));
									}
								}
							}
						}
					}
					if (!this.finished)
					{
						this.jsonSink.FinishParsing();
						this.finished = true;
					}
				}
				if (this.xmlSink != null)
				{
					if (!this.finished)
					{
						this.xmlSink.ResetValues();
						this.finished = true;
					}
				}
			}
			catch (MIRORELException ex)
			{
				if (this.pendingError == null)
				{
					this.pendingError = ex;
				}
			}
			catch (Exception ex)
			{
				if (this.pendingError == null)
				{
					this.pendingError = new TimeParseException(ex);
				}
			}
		}
		/// <summary>
		/// Starts true, so ExecuteRequest calls Finish itself. Callers that clear it must call
		/// Finish, which also fills pendingError.
		/// </summary>
		protected internal bool autoFinish = true;
	}
	/// <summary>
	/// Collects response headers and cookies for an HTTP transfer and passes the Content-Type value
	/// to the JSON sink.
	/// </summary>
	internal sealed class ResponseHeaderCollector : HttpResponseHandler
	{
		private readonly JsonStreamCore stream;
		private bool ignoreContentType;
		private readonly VariableDictionary<string, string> cookies = new VariableDictionary<string, string>();
		private readonly VariableDictionary<string, string> headers = new VariableDictionary<string, string>();
		public ResponseHeaderCollector(ConnectionContext context, JsonStreamCore stream) : base(context)
		{
			this.stream = stream;
		}
		public void SetParseContent(bool ignore)
		{
			this.ignoreContentType = ignore;
		}
		/// <summary>
		/// Header names are stored lower-cased, and repeated headers are joined with commas. For
		/// example, "Accept: a" then "ACCEPT: b" gives accept = "a,b". Pairs whose name passes the
		/// kC test against Set-Cookie are left out of the header map.
		/// </summary>
		public override void OnPair(string name, string value)
		{
			base.OnPair(name, value);
			if (!StringUtil2.kC(name, "Set-Cookie"))
			{
				if (this.headers.ContainsKey(name.ToLower()))
				{
					value = this.headers.N(name.ToLower()) + "," + value;
				}
				this.headers.S(name.ToLower(), value);
			}
			if (this.stream != null && !this.ignoreContentType && StringUtil2.kC(name, "Content-Type"))
			{
				this.stream.SetMarkup(value);
			}
		}
		/// <summary>
		/// Keeps only each cookie's name and value. A later cookie with the same name goes through
		/// S with that name again.
		/// </summary>
		public override void OnTextFlagRecord(string name, string value, string domain, string path, string expires, bool secure)
		{
			base.OnTextFlagRecord(name, value, domain, path, expires, secure);
			this.cookies.S(name, value);
		}
		public VariableDictionary<string, string> GetCookies()
		{
			return this.cookies;
		}
		public VariableDictionary<string, string> GetHeaders()
		{
			return this.headers;
		}
	}
	/// <summary>
	/// Used for raw reads; it counts characters instead of storing them and aborts the owning
	/// request once the budget is spent.
	/// </summary>
	internal sealed class BufferLimitSink : ITextWriter
	{
		private DataRequestBase request;
		private bool stopped;
		private int remaining = 4096;
		internal BufferLimitSink(DataRequestBase request)
		{
			this.request = request;
		}
		public void WriteCharBuffer(char[] buffer)
		{
			if (this.stopped)
			{
				return;
			}
			// For example, four 1000-character buffers leave 96, and a fifth drives the budget to
			// -904, which triggers Abort.
			this.remaining -= buffer.Length;
			if (this.remaining <= 0)
			{
				this.request.Abort();
			}
		}
		public void WriteCharRange(char[] buffer, int offset, int count)
		{
			if (this.stopped)
			{
				return;
			}
			this.remaining -= count;
			if (this.remaining <= 0)
			{
				this.request.Abort();
			}
		}
		/// <summary>
		/// Restores the full 4096-character budget and clears stopped, so counting starts over
		/// after a flush.
		/// </summary>
		public void FlushText()
		{
			this.stopped = false;
			this.remaining = 4096;
		}
		public void CloseText()
		{
		}
	}
}
