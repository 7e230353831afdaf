/*
 * Prepares the working item for the CSV operations by merging connection properties into it, and
 * provides the base class those operations share.
 * ConnectionPropertyMapper.ApplyConnectionProperties copies most settings from the connection onto
 * the item, checking both sides before each copy. CsvOperationBase.Setup calls it after copying
 * the input item, then reads page size, charset and delimiter from the result, and may point the
 * URI at the table's stored location. GetUris turns a query's _ResourceURI filter, or the item's
 * URI, into a list of file URIs by listing storage. EnsureErrorTable and LogError work on an
 * ErrorInfo table through the connection.
 */
using System;
using System.Data;
using System.Web;
using System.Runtime.CompilerServices;
using MelmeTro;

namespace OAuthClient
{
	internal class ConnectionPropertyMapper
	{
		/// <summary>
		/// Runs on every Setup. Most blocks follow one pattern: the item attribute is set from the
		/// connection property only when StringUtil2.Tk is true for the item's value and false for
		/// the connection's value. So Tk on the item side decides whether an attribute can be
		/// overwritten. The exceptions are hdr, IncludeResourceColumns and InsertMode, which
		/// compute a value. TrimSpaces, ignoretypes, MaxCellLength and culture check only the
		/// connection side, and some blocks write under a different name than they read.
		/// </summary>
		public static void ApplyConnectionProperties(MelmeTro.MIRORELContext context, EvdeFen.Sql.IDataConnection connection, MelmeTro.MIRORELItem item)
		{
			// These two calls run first, so every block below sees any attributes they set.
			ProviderUtilities.ApplyConnectionAttributes(item, connection);
			PathResolver.ConfigureConnection(context, item, (IConnection)connection);
			// The check reads __IncludeSubdirectories, but the value is stored as
			// IncludeSubdirectories. The TypeDetectionScheme block below does the same.
			if (StringUtil2.Tk(item.GetAttr("__IncludeSubdirectories")) && !StringUtil2.Tk(connection.GetConnectionProperty("__IncludeSubdirectories")))
			{
				item.SetAttr("IncludeSubdirectories", connection.GetConnectionProperty("__IncludeSubdirectories"));
			}
			// The guard checks the Location property, but the value written comes from the
			// connection's gf() rather than from that property.
			if (StringUtil2.Tk(item.GetAttr("location")) && !StringUtil2.Tk(connection.GetConnectionProperty("Location")))
			{
				item.SetAttr("location", ((IConnection)connection).gf());
			}
			if (StringUtil2.Tk(item.GetAttr("SchemaIniLocation")) && !StringUtil2.Tk(connection.GetConnectionProperty("SchemaIniLocation")))
			{
				item.SetAttr("SchemaIniLocation", connection.GetConnectionProperty("SchemaIniLocation"));
			}
			// StringUtil2.ED fills two lists from ExtendedProperties. The loop then sets each key
			// as an item attribute, using whatever values.i returns at the same position.
			if (StringUtil2.Tk(item.GetAttr("extendedproperties")) && !StringUtil2.Tk(connection.GetConnectionProperty("ExtendedProperties")))
			{
				string extendedProperties = connection.GetConnectionProperty("ExtendedProperties");
				ItemList2 keys = new ItemList2();
				ItemList2 values = new ItemList2();
				StringUtil2.ED(extendedProperties, keys, values);
				int index = 0;
				foreach (object key in keys)
				{
					item.SetAttr((string)key, (string)values.i(index++));
				}
			}
			// hdr is computed, not copied. It is true only when HDR and IncludeColumnHeaders both
			// come out true from StringUtil2.kd (each called with true as its second argument) and
			// StringUtil2.kC does not match TypeDetectionScheme to ColumnCount.
			if (StringUtil2.Tk(item.GetAttr("hdr")))
			{
				bool hasHeader = StringUtil2.kd(connection.GetConnectionProperty("HDR"), true);
				bool includeHeaders = StringUtil2.kd(connection.GetConnectionProperty("IncludeColumnHeaders"), true) && !StringUtil2.kC(connection.GetConnectionProperty("TypeDetectionScheme"), "ColumnCount");
				item.SetAttr("hdr", StringUtil2.Tc(hasHeader & includeHeaders));
			}
			if (StringUtil2.Tk(item.GetAttr("fmt")) && !StringUtil2.Tk(connection.GetConnectionProperty("FMT")))
			{
				string format = connection.GetConnectionProperty("FMT");
				item.SetAttr("fmt", format);
			}
			if (StringUtil2.Tk(item.GetAttr("RowScanDepth")) && !StringUtil2.Tk(connection.GetConnectionProperty("RowScanDepth")))
			{
				item.SetAttr("RowScanDepth", connection.GetConnectionProperty("RowScanDepth"));
			}
			if (StringUtil2.Tk(item.GetAttr("__TypeDetectionScheme")) && !StringUtil2.Tk(connection.GetConnectionProperty("__TypeDetectionScheme")))
			{
				item.SetAttr("TypeDetectionScheme", connection.GetConnectionProperty("__TypeDetectionScheme"));
			}
			if (StringUtil2.Tk(item.GetAttr("PageSize")) && !StringUtil2.Tk(connection.GetConnectionProperty("PageSize")))
			{
				item.SetAttr("PageSize", connection.GetConnectionProperty("PageSize"));
			}
			if (StringUtil2.Tk(item.GetAttr("EnablePaging")) && !StringUtil2.Tk(connection.GetConnectionProperty("EnablePaging")))
			{
				item.SetAttr("EnablePaging", connection.GetConnectionProperty("EnablePaging"));
			}
			if (StringUtil2.Tk(item.GetAttr("partsize")) && !StringUtil2.Tk(connection.GetConnectionProperty("partsize")))
			{
				item.SetAttr("partsize", connection.GetConnectionProperty("partsize"));
			}
			if (StringUtil2.Tk(item.GetAttr("skiptop")) && !StringUtil2.Tk(connection.GetConnectionProperty("skiptop")))
			{
				item.SetAttr("skiptop", connection.GetConnectionProperty("skiptop"));
			}
			// Unlike its neighbours, TrimSpaces checks only the connection side, so a connection
			// value replaces whatever the item already holds. ignoretypes and MaxCellLength below
			// behave the same way.
			if (!StringUtil2.Tk(connection.GetConnectionProperty("TrimSpaces")))
			{
				item.SetAttr("TrimSpaces", connection.GetConnectionProperty("TrimSpaces"));
			}
			if (StringUtil2.Tk(item.GetAttr("includeemptyheaders")) && !StringUtil2.Tk(connection.GetConnectionProperty("includeemptyheaders")))
			{
				item.SetAttr("includeemptyheaders", connection.GetConnectionProperty("includeemptyheaders"));
			}
			if (StringUtil2.Tk(item.GetAttr("skipheadercomments")) && !StringUtil2.Tk(connection.GetConnectionProperty("skipheadercomments")))
			{
				item.SetAttr("skipheadercomments", connection.GetConnectionProperty("skipheadercomments"));
			}
			if (StringUtil2.Tk(item.GetAttr("charset")) && !StringUtil2.Tk(connection.GetConnectionProperty("charset")))
			{
				item.SetAttr("charset", connection.GetConnectionProperty("charset"));
			}
			if (StringUtil2.Tk(item.GetAttr("userownumbers")) && !StringUtil2.Tk(connection.GetConnectionProperty("userownumbers")))
			{
				item.SetAttr("userownumbers", connection.GetConnectionProperty("userownumbers"));
			}
			if (StringUtil2.Tk(item.GetAttr("excludefileextensions")) && !StringUtil2.Tk(connection.GetConnectionProperty("excludefileextensions")))
			{
				item.SetAttr("excludefileextensions", connection.GetConnectionProperty("excludefileextensions"));
			}
			if (StringUtil2.Tk(item.GetAttr("sslmode")) && !StringUtil2.Tk(connection.GetConnectionProperty("sslmode")))
			{
				item.SetAttr("sslmode", connection.GetConnectionProperty("sslmode"));
			}
			if (StringUtil2.Tk(item.GetAttr("skipschemaini")) && !StringUtil2.Tk(connection.GetConnectionProperty("skipschemaini")))
			{
				item.SetAttr("skipschemaini", connection.GetConnectionProperty("skipschemaini"));
			}
			if (StringUtil2.Tk(item.GetAttr("typedetectionscheme")) && !StringUtil2.Tk(connection.GetConnectionProperty("typedetectionscheme")))
			{
				item.SetAttr("typedetectionscheme", connection.GetConnectionProperty("typedetectionscheme"));
			}
			if (StringUtil2.Tk(item.GetAttr("AggregateFiles")) && !StringUtil2.Tk(connection.GetConnectionProperty("AggregateFiles")))
			{
				item.SetAttr("AggregateFiles", connection.GetConnectionProperty("AggregateFiles"));
			}
			// AggregateFiles is read after the block above, so a value copied from the connection
			// counts here. It then becomes the second argument when IncludeResourceColumns is
			// read, which ties the two settings together.
			bool aggregateFiles = StringUtil2.kd(item.GetAttr("AggregateFiles"), false);
			if (StringUtil2.Tk(item.GetAttr("IncludeResourceColumns")))
			{
				bool includeResourceColumns = StringUtil2.kd(connection.GetConnectionProperty("IncludeResourceColumns"), aggregateFiles);
				item.SetAttr("IncludeResourceColumns", StringUtil2.Tc(includeResourceColumns));
			}
			if (StringUtil2.Tk(item.GetAttr("MetadataDiscoveryURI")) && !StringUtil2.Tk(connection.GetConnectionProperty("MetadataDiscoveryURI")))
			{
				item.SetAttr("MetadataDiscoveryURI", connection.GetConnectionProperty("MetadataDiscoveryURI"));
			}
			if (StringUtil2.Tk(item.GetAttr("QuoteCharacter")) && !StringUtil2.Tk(connection.GetConnectionProperty("QuoteCharacter")))
			{
				item.SetAttr("QuoteCharacter", connection.GetConnectionProperty("QuoteCharacter"));
			}
			if (StringUtil2.Tk(item.GetAttr("QuoteEscapeCharacter")) && !StringUtil2.Tk(connection.GetConnectionProperty("QuoteEscapeCharacter")))
			{
				item.SetAttr("QuoteEscapeCharacter", connection.GetConnectionProperty("QuoteEscapeCharacter"));
			}
			if (StringUtil2.Tk(item.GetAttr("RowDelimiter")) && !StringUtil2.Tk(connection.GetConnectionProperty("RowDelimiter")))
			{
				item.SetAttr("RowDelimiter", connection.GetConnectionProperty("RowDelimiter"));
			}
			if (StringUtil2.Tk(item.GetAttr("PushEmptyValuesAsNull")) && !StringUtil2.Tk(connection.GetConnectionProperty("PushEmptyValuesAsNull")))
			{
				item.SetAttr("PushEmptyValuesAsNull", connection.GetConnectionProperty("PushEmptyValuesAsNull"));
			}
			if (StringUtil2.Tk(item.GetAttr("PushNullTextAsNull")) && !StringUtil2.Tk(connection.GetConnectionProperty("PushNullTextAsNull")))
			{
				item.SetAttr("PushNullTextAsNull", connection.GetConnectionProperty("PushNullTextAsNull"));
			}
			if (StringUtil2.Tk(item.GetAttr("NullValues")) && !StringUtil2.Tk(connection.GetConnectionProperty("NullValues")))
			{
				item.SetAttr("NullValues", connection.GetConnectionProperty("NullValues"));
			}
			if (StringUtil2.Tk(item.GetAttr("IgnoreBlankRows")) && !StringUtil2.Tk(connection.GetConnectionProperty("IgnoreBlankRows")))
			{
				item.SetAttr("IgnoreBlankRows", connection.GetConnectionProperty("IgnoreBlankRows"));
			}
			if (StringUtil2.Tk(item.GetAttr("IgnoreIncompleteRows")) && !StringUtil2.Tk(connection.GetConnectionProperty("IgnoreIncompleteRows")))
			{
				item.SetAttr("IgnoreIncompleteRows", connection.GetConnectionProperty("IgnoreIncompleteRows"));
			}
			if (StringUtil2.Tk(item.GetAttr("SimpleUploadLimit")) && !StringUtil2.Tk(connection.GetConnectionProperty("SimpleUploadLimit")))
			{
				item.SetAttr("SimpleUploadLimit", connection.GetConnectionProperty("SimpleUploadLimit"));
			}
			// When Tk is false for UseTempFile, InsertMode follows it: kd reading it as true gives
			// FilePerBatch, false gives SingleFile. Otherwise InsertMode comes from the
			// connection's InsertMode property, with FilePerBatch passed to StringUtil2.kq.
			if (StringUtil2.Tk(item.GetAttr("InsertMode")))
			{
				if (!StringUtil2.Tk(connection.GetConnectionProperty("UseTempFile")))
				{
					if (StringUtil2.kd(connection.GetConnectionProperty("UseTempFile"), true))
					{
						item.SetAttr("InsertMode", "FilePerBatch");
					}
					else
					{
						item.SetAttr("InsertMode", "SingleFile");
					}
				}
				else
				{
					item.SetAttr("InsertMode", StringUtil2.kq(connection.GetConnectionProperty("InsertMode"), "FilePerBatch"));
				}
			}
			if (StringUtil2.Tk(item.GetAttr("PathSeparator")) && !StringUtil2.Tk(connection.GetConnectionProperty("PathSeparator")))
			{
				item.SetAttr("PathSeparator", connection.GetConnectionProperty("PathSeparator"));
			}
			if (StringUtil2.Tk(item.GetAttr("ColumnCount")) && !StringUtil2.Tk(connection.GetConnectionProperty("ColumnCount")))
			{
				item.SetAttr("ColumnCount", connection.GetConnectionProperty("ColumnCount"));
			}
			if (StringUtil2.Tk(item.GetAttr("UseSimpleColumnNames")) && !StringUtil2.Tk(connection.GetConnectionProperty("UseSimpleColumnNames")))
			{
				item.SetAttr("UseSimpleColumnNames", connection.GetConnectionProperty("UseSimpleColumnNames"));
			}
			if (StringUtil2.Tk(item.GetAttr("MaxThreads")) && !StringUtil2.Tk(connection.GetConnectionProperty("MaxThreads")))
			{
				item.SetAttr("MaxThreads", connection.GetConnectionProperty("MaxThreads"));
			}
			// Only logs a warning, at most once, and never changes the item. The warning fires
			// when any entry that StringUtil2.EY yields from includeFiles lacks a dot or an
			// asterisk. Example: "*.csv" passes, while "data.csv" lacks "*" and triggers it.
			string includeFiles = connection.GetConnectionProperty("includeFiles");
			if (!StringUtil2.Tk(includeFiles) && connection.GetLogger() != null)
			{
				foreach (string pattern in StringUtil2.EY(includeFiles, true, ","))
				{
					if (!pattern.Contains(".") || !pattern.Contains("*"))
					{
						connection.GetLogger().Log(1, "", "[Connection: {0}]\t{1}", new string[] { item.GetAttr("ConnectionId"), "The IncludeFile property supports glob patterns. For example, if you want to specify the .csv file, you need to set the property as '*.csv' to avoid errors in future versions." });
						break;
					}
				}
			}
			if (!StringUtil2.Tk(connection.GetConnectionProperty("ignoretypes")))
			{
				item.SetAttr("ignoretypes", connection.GetConnectionProperty("ignoretypes"));
			}
			if (!StringUtil2.Tk(connection.GetConnectionProperty("MaxCellLength")))
			{
				item.SetAttr("MaxCellLength", connection.GetConnectionProperty("MaxCellLength"));
			}
			if (StringUtil2.Tk(item.GetAttr("BatchNamingConvention")) && !StringUtil2.Tk(connection.GetConnectionProperty("BatchNamingConvention")))
			{
				item.SetAttr("BatchNamingConvention", connection.GetConnectionProperty("BatchNamingConvention"));
			}
			if (StringUtil2.Tk(item.GetAttr("CreateBatchFolder")) && !StringUtil2.Tk(connection.GetConnectionProperty("CreateBatchFolder")))
			{
				item.SetAttr("CreateBatchFolder", connection.GetConnectionProperty("CreateBatchFolder"));
			}
			// A culture on the connection is copied and ends the method. Otherwise a non-local URI
			// gets the current culture name stored on the item and passed into the connection's
			// session settings.
			if (!StringUtil2.Tk(connection.GetConnectionProperty("culture")))
			{
				item.SetAttr("culture", connection.GetConnectionProperty("culture"));
				return;
			}
			string uri;
			// When Tk holds for the item's URI, the connection's URI property is used, or
			// DataSource when Tk also holds for URI. Otherwise the item's own URI is kept.
			if (StringUtil2.Tk(item.GetAttr("URI")))
			{
				uri = (StringUtil2.Tk(connection.GetConnectionProperty("URI")) ? connection.GetConnectionProperty("DataSource") : connection.GetConnectionProperty("URI"));
			}
			else
			{
				uri = item.GetAttr("URI");
			}
			// Local paths return here, so no culture is set for them.
			if (PathResolver.IsLocalPath(uri))
			{
				return;
			}
			string culture = System.Globalization.CultureInfo.CurrentCulture.Name;
			item.SetAttr("culture", culture);
			((IConnection)connection).Tw().sj(SessionSettings.Do(culture));
		}
	}
	/// <summary>
	/// Shared fields and helpers for the CSV operations. Setup, or Initialize which calls it, fills
	/// the fields from the context, and the other methods read those fields, so Setup must run
	/// first.
	/// </summary>
	internal class CsvOperationBase
	{
		protected internal MelmeTro.MIRORELContext Context;
		protected internal IConnection Connection;
		protected internal EvdeFen.Sql.SqlParser Statement;
		protected internal EvdeFen.Sql.QueryParameterCollection Parameters;
		protected internal MelmeTro.MIRORELItem Item;
		protected internal string Charset;
		protected internal string Delimiter;
		/// <summary>
		/// Stays 5000 unless Setup replaces it from the PageSize attribute.
		/// </summary>
		protected internal int PageSize = 5000;
		protected internal string Uri;
		protected internal StorageBase CurrentFetcher;
		/// <summary>
		/// URIs come from an IN list on _ResourceURI in the query criteria, else from one equality
		/// on it, else from the item's URI. Each URI is listed through a storage fetcher. If
		/// listing throws or returns nothing, the URI itself is kept. Otherwise each entry for
		/// which N() holds and whose name is not an archive is added, prefixed with the URI's root.
		/// </summary>
		protected internal string[] GetUris()
		{
			ItemList<string> requested = new ItemList<string>();
			if (this.Statement != null && this.Statement.GetStatement() != null && this.Statement.GetStatement().GetCriteria() != null)
			{
				ProviderUtilities.CollectInValues((EvdeFen.Sql.SqlExpression)this.Statement.GetStatement().GetCriteria(), requested, "_ResourceURI");
				if (requested.yC() == 0)
				{
					string single = ProviderUtilities.FindEqualValue((EvdeFen.Sql.SqlExpression)this.Statement.GetStatement().GetCriteria(), "_ResourceURI");
					if (!StringUtil2.Tk(single))
					{
						requested.Add(single);
					}
				}
			}
			if (requested.yC() == 0)
			{
				requested.Add(this.Item.GetAttr("URI"));
			}
			ItemList<string> result = new ItemList<string>();
			using (ItemEnumerator<string> uris = requested.a())
			{
				while (uris.MoveNext())
				{
					string uri = uris.Current;
					// Overwrites the item's URI so that the storage context built next targets
					// this URI. The last requested URI stays set after the loop ends.
					this.Item.SetAttr("URI", uri);
					string root = PathResolver.GetRootPrefix(uri);
					ConnectionContext storageContext = new ConnectionContext(this.Context, this.Item);
					this.CurrentFetcher = ConnectionFactory.GetInstance().CreateStorage(storageContext);
					ItemList<StorageItem> entries = new ItemList<StorageItem>();
					try
					{
						entries = this.CurrentFetcher.nwz(new StorageItem(storageContext.GetConnectionType(), storageContext.GetPath()));
					}
					catch (System.Exception error)
					{
						// Listing failures are only logged; entries stays empty, so the URI is
						// added as it is.
						if (this.Connection.GetLogger() != null)
						{
							this.Connection.GetLogger().LogException(3, "", error);
						}
					}
					finally
					{
						// CurrentFetcher.On() runs whether or not listing failed.
						this.CurrentFetcher.On();
					}
					if (entries.yC() == 0)
					{
						result.Add(uri);
					}
					else
					{
						using (ItemEnumerator<StorageItem> files = entries.a())
						{
							while (files.MoveNext())
							{
								StorageItem entry = files.Current;
								string name = entry.V();
								// Archives are excluded by name: data.tar.gz and data.zip are
								// skipped, while data.csv is kept when N() holds.
								bool isArchive = name.EndsWith(".tar.gz") || name.EndsWith(".tar") || name.EndsWith(".zip");
								if (entry.N() && !isArchive)
								{
									result.Add(root + entry.l());
								}
							}
						}
					}
				}
			}
			return StringUtil2.wc(result.S());
		}

		protected internal void Initialize(MelmeTro.MIRORELContext context)
		{
			Setup(context, true);
		}

		/// <summary>
		/// Builds Item as a copy of the input item with connection properties applied. PageSize,
		/// Charset and Delimiter are read only after ApplyConnectionProperties, so connection
		/// values can feed them. The GetUriFromTableInfo attribute can override useTableInfo.
		/// </summary>
		protected internal void Setup(MelmeTro.MIRORELContext context, bool useTableInfo)
		{
			this.Context = context;
			this.Connection = (IConnection)context.GetObject("connection");
			this.Statement = (EvdeFen.Sql.SqlParser)context.GetObject("query");
			this.Parameters = (EvdeFen.Sql.QueryParameterCollection)context.GetObject("parameters");
			this.Item = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), this.Item, false);
			ConnectionPropertyMapper.ApplyConnectionProperties(context, this.Connection, this.Item);
			this.PageSize = StringUtil2.kW(this.Item.GetAttr("PageSize"), this.PageSize);
			this.Charset = StringUtil2.kq(this.Item.GetAttr("Charset"), "utf-8");
			this.Delimiter = StringUtil2.kq(this.Item.GetAttr("FMT"), ",");
			string tableName = this.Item.GetAttr("TableName");
			if (StringUtil2.Tk(tableName) && this.Statement != null && this.Statement.GetStatement() != null)
			{
				tableName = this.Statement.GetStatement().GetTableName();
			}
			useTableInfo = StringUtil2.kd(this.Item.GetAttr("GetUriFromTableInfo"), useTableInfo);
			bool iterating = ProviderUtilities.GetStateStore(context).nmz("ITERATOR") != null;
			// The table's URI lookup is skipped when there is no table name, while a stored
			// "ITERATOR" exists (so a resumed read keeps its URI), and for CREATE statements.
			if (!StringUtil2.Tk(tableName) & useTableInfo && !iterating && (this.Statement == null || this.Statement.GetStatementType() != EvdeFen.Sql.StatementType.CREATE))
			{
				EvdeFen.Sql.TableInfo table = CsvOperationBase.FindTableInfo(context, this.Connection, this.Statement, tableName);
				string tableUri = (table != null ? table.GetExtraInfo("other:uri") : null);
				if (!StringUtil2.Tk(tableUri))
				{
					this.Item.SetAttr("URI", tableUri);
				}
				if (table != null)
				{
					// Every extra info entry of the table is published to the context as
					// StorageExtraInfo.
					HeaderCollection extraInfo = new HeaderCollection();
					string[] array = table.ListExtraInfoNames();
					foreach (string name in array)
					{
						extraInfo.t(name, table.GetExtraInfo(name));
					}
					context.SetObject("StorageExtraInfo", extraInfo);
				}
			}
			this.Uri = this.Item.GetAttr("URI");
		}

		/// <summary>
		/// Any failure from Tb().o is rethrown wrapped in TimeParseException.
		/// </summary>
		public void EnsureErrorTable()
		{
			try
			{
				this.Connection.Tb().o("ErrorInfo");
			}
			catch (System.Exception error)
			{
				throw new TimeParseException(error);
			}
		}

		/// <summary>
		/// Creates ErrorInfo with URI and Description columns when Tb().V("ErrorInfo") is false,
		/// then inserts one row holding the file URI and the error text. Any failure is wrapped in
		/// TimeParseException.
		/// </summary>
		public void LogError(string uri, string description)
		{
			try
			{
				if (!this.Connection.Tb().V("ErrorInfo"))
				{
					this.Connection.Tb().c("ErrorInfo", new EvdeFen.Sql.ColumnInfo[] { new EvdeFen.Sql.ColumnInfo("URI", 16, 2000), new EvdeFen.Sql.ColumnInfo("Description", 16, 2000) });
				}
				MelmeTro.MIRORELItem row = this.Context.CreateItem();
				row.SetAttr("URI", uri);
				row.SetAttr("Description", description);
				this.Connection.Tb().j("ErrorInfo", row);
			}
			catch (System.Exception error)
			{
				throw new TimeParseException(error);
			}
		}

		protected internal string GetFormat()
		{
			return ResolveFormat(null);
		}

		/// <summary>
		/// Without settings, the FMT attribute is parsed. With settings, fixed-length files report
		/// "FixedLength" and a null delimiter becomes the empty string.
		/// </summary>
		protected internal string ResolveFormat(CsvSettings settings)
		{
			if (settings == null)
			{
				return CsvSettings.ParseDelimiter(Item.GetAttr("FMT"));
			}
			if (settings.FixedLength)
			{
				return "FixedLength";
			}
			return settings.Delimiter == null ? "" : settings.Delimiter;
		}

		/// <summary>
		/// Looks the table up. On a not-found error for this name it may reset the connection's
		/// metadata cache and retry once. ShouldWeResetTheCache is then stored as "No", so later
		/// misses in the same state store skip the reset. Without a reset, the error is rethrown
		/// unless the statement is an INSERT or a CreateSchema call, in which case null is
		/// returned.
		/// </summary>
		private static EvdeFen.Sql.TableInfo FindTableInfo(MelmeTro.MIRORELContext context, IConnection connection, EvdeFen.Sql.SqlParser parser, string tableName)
		{
			EvdeFen.Sql.TableInfo table = null;
			string schemaName = StringUtil2.kq(context.GetInput("SchemaName"), connection.GetSchemaName());
			string catalogName = StringUtil2.kq(context.GetInput("CatalogName"), connection.GetCatalogName());
			try
			{
				table = ProviderUtilities.FetchTables(connection, catalogName, schemaName, tableName, true, true);
			}
			catch (MelmeTro.MIRORELException error)
			{
				// Errors other than not-found propagate unchanged.
				if (!CsvOperationBase.IsTableNotFound(error, tableName))
				{
					throw;
				}
				try
				{
					if (StringUtil2.kd((string)ProviderUtilities.GetStoredValue(ProviderUtilities.GetStateStore(context), "ShouldWeResetTheCache"), true))
					{
						connection.UO();
						if (connection.GetLogger() != null)
						{
							connection.GetLogger().Log(5, LogCategory.Meta.WithLabel(connection.yi()).WithIdentifier(StringUtil2.kq((string)context.GetObject("queryid"), "0"))
							, "Reset meta cache for no matching table. Query: " + ((parser == null) ? "<NULL>" : parser.GetOriginal()));
						}
						ProviderUtilities.SetStoredValue(ProviderUtilities.GetStateStore(context), "ShouldWeResetTheCache", "No");
						// The retry passes a null catalog, unlike the first lookup.
						table = ProviderUtilities.FetchTables(connection, null, schemaName, tableName, true, true);
					}
					else if (!CsvOperationBase.IsInsertOrCreateSchema(parser))
					{
						throw;
					}
				}
				catch (MelmeTro.MIRORELException)
				{
					// Tests the first lookup's error, not the retry's. A failed retry is rethrown
					// unless the statement is an INSERT or a CreateSchema call.
					if (!CsvOperationBase.IsTableNotFound(error, tableName) || !CsvOperationBase.IsInsertOrCreateSchema(parser))
					{
						throw;
					}
				}
				catch (System.Exception other)
				{
					// Failures of other exception types during the reset or retry are wrapped and
					// handed to connection.bT instead of being thrown here.
					connection.bT(new TimeParseException(other), 1);
				}
			}
			return table;
		}

		/// <summary>
		/// Compares the error text, via StringUtil2.En, with the not-found message formatted for
		/// this table name.
		/// </summary>
		private static bool IsTableNotFound(MelmeTro.MIRORELException error, string tableName)
		{
			return StringUtil2.En(StringUtil2.wZ(error), ErrorFactory.c("A table could not be found that matches {0}.", new object[] { tableName }), true);
		}

		/// <summary>
		/// True for INSERT statements and for stored procedure calls whose name StringUtil2.kC
		/// matches to CreateSchema. A failure while reading the procedure name counts as false.
		/// </summary>
		private static bool IsInsertOrCreateSchema(EvdeFen.Sql.SqlParser parser)
		{
			if (parser == null)
			{
				return false;
			}
			if (parser.GetStatementType() == EvdeFen.Sql.StatementType.INSERT)
			{
				return true;
			}
			if (!parser.IsStoredProcedure())
			{
				return false;
			}
			bool isCreateSchema;
			try
			{
				isCreateSchema = StringUtil2.kC("CreateSchema", ProviderUtilities.GetStoredProcedureName(parser));
			}
			catch (MelmeTro.MIRORELException)
			{
				isCreateSchema = false;
			}
			return isCreateSchema;
		}
	}
}
