/*
 * Turns a streamed OData response, in JSON or XML/Atom, into rows pushed through the stream
 * context. The constructor reads its settings from context properties and builds an XML writer
 * plus one JSON parser: a NextLinkTracker when a navigation property is named, otherwise a
 * JsonStreamFlatten. SetContentType fixes the format, ProcessText and ProcessChars route each
 * chunk to the matching parser, and Finish flushes the parsers and throws any error the response
 * matcher built. VisitExpression pushes rows and adds response headers to the first one; when a
 * parser produced no rows, Finish can push a headers-only row and a keep-paging row.
 */
namespace ODataProvider
{
	using System;

	internal partial class ODataReader : ODataClient, IFeedSink, IExpressionVisitor, IOrderVisitor, IFilterVisitor
	{
		/// <summary>
		/// Holds the first failure from parsing or from an unknown format; once it is set,
		/// ProcessText and ProcessChars drop every later chunk.
		/// </summary>
		private System.Exception error;

		/// <summary>
		/// Read from the useidurl property; when true, entity id paths are mapped to an id column
		/// under each JSON repeat path.
		/// </summary>
		private bool useIdUrl;

		/// <summary>
		/// Created only when NavigationName is set, and then used for JSON input instead of
		/// jsonFlattener.
		/// </summary>
		private NextLinkTracker nextLinkTracker;

		/// <summary>
		/// Set only when no navigation name is given; Finish uses its matched next link for
		/// keep-paging.
		/// </summary>
		private JsonStreamFlatten jsonFlattener;

		/// <summary>
		/// Always created in the constructor, so Finish flushes it even for JSON responses.
		/// </summary>
		private XmlStreamWriter xmlWriter;

		/// <summary>
		/// Must be set through SetResponseInfo before any row carries headers, because
		/// AddHeaderRows reads headers and cookies from it.
		/// </summary>
		private MetadataRequest responseInfo;

		/// <summary>
		/// Either the context's CustomErrorParser or a new ResponseMatcher. It is handed to both
		/// JSON parsers, and Finish throws whatever its BuildResult returns.
		/// </summary>
		private readonly ResponseMatcher errorMatcher;

		/// <summary>
		/// Filled from every parentid:* context property and keyed through StringUtil2.d with 9,
		/// the length of the parentid: prefix.
		/// </summary>
		private KeyValueMap<string, string> parentIds = new KeyValueMap<string, string>();

		public bool IsComplete;

		/// <summary>
		/// Set from outside; true means headers still have to be written. It is cleared after the
		/// first header emission, so headers go out at most once.
		/// </summary>
		private bool headersPending;

		/// <summary>
		/// Read from the pushOnlyHeaders property, default false; it lets an empty result still
		/// produce a row that holds only the headers.
		/// </summary>
		private bool pushOnlyHeaders;

		/// <summary>
		/// Set by VisitExpression; Finish checks it to tell whether the JSON flattener produced any
		/// row.
		/// </summary>
		private bool rowPushed;

		private string baseUrl;

		public bool ParseEnabled = true;

		/// <summary>
		/// Kept lower-case; when empty, SetContentType fills in json or xml from the content type.
		/// </summary>
		public string CollectionFormat = "";

		/// <summary>
		/// When non-empty, both Configure methods add sub-repeat paths that reach one level into
		/// this navigation property.
		/// </summary>
		public string NavigationName = "";

		/// <summary>
		/// One of EntitySet, Singleton, NavigationCollection or NavigationEntity; ConfigureJson
		/// rewrites the two navigation kinds.
		/// </summary>
		private string parentType = "EntitySet";

		/// <summary>
		/// Collection selects paths for a multi-valued navigation; any other value selects the
		/// single-entity paths.
		/// </summary>
		private string navigationType = "Collection";

		/// <summary>
		/// Every setting is read before the two Configure calls, because they build their paths
		/// from NavigationName, parentType, navigationType and CollectionFormat.
		/// </summary>
		public ODataReader(IStreamContext context)
		{
			Context = context;
			SetODataVersion(context.pp("odataversion"));
			useIdUrl = StringUtil.Tx(Context.pp("useidurl"), false);
			pushOnlyHeaders = StringUtil.Tx(context.pp("pushOnlyHeaders"), false);
			foreach (string item in context.pe().De("parentid:*"))
			{
				parentIds.N(StringUtil2.d(item, 9), context.pp(item));
			}
			if (!StringUtil.Nm(Context.pp("format")))
			{
				// Format is upper-cased to match the JSON and XML tests in ProcessText;
				// SetContentType may still override it.
				Format = Context.pp("format").ToUpper();
			}
			if (!StringUtil.Nm(Context.pp("collectionformat")))
			{
				CollectionFormat = Context.pp("collectionformat").ToLower();
			}
			if (!StringUtil.Nm(Context.pp("pushOnNavigation")))
			{
				NavigationName = Context.pp("pushOnNavigation");
			}
			if (!StringUtil.Nm(Context.pp("parentType")))
			{
				parentType = Context.pp("parentType");
			}
			if (!StringUtil.Nm(Context.pp("navigationType")))
			{
				navigationType = Context.pp("navigationType");
			}
			// A CustomErrorParser object in the context replaces the default matcher.
			errorMatcher = ((context.DV("CustomErrorParser") == null) ? new ResponseMatcher(context) : ((ResponseMatcher)context.DV("CustomErrorParser")));
			ConfigureXml(context);
			ConfigureJson(context);
		}

		public void SetBaseUrl(string url)
		{
			baseUrl = url;
		}

		public void SetHeadersPending(bool pending)
		{
			headersPending = pending;
		}

		public void SetResponseInfo(MetadataRequest request)
		{
			responseInfo = request;
		}

		/// <summary>
		/// Only the JSON side depends on the version (the results root and the 4.0 branch), so only
		/// ConfigureJson is rerun; it builds a new JSON parser in place of the old one. Because
		/// parentType was already rewritten, the rerun takes the same parent branch.
		/// </summary>
		public void Restart(string version)
		{
			SetODataVersion(version);
			ConfigureJson(Context);
		}

		/// <summary>
		/// Unlike ProcessText, this hands the text to every parser that exists, whatever Format is.
		/// </summary>
		public void AppendText(string text)
		{
			xmlWriter.W(text);
			if (nextLinkTracker != null)
			{
				nextLinkTracker.NM(text);
			}
			if (jsonFlattener != null)
			{
				jsonFlattener.K(text);
			}
		}

		/// <summary>
		/// The json test ignores case but the xml/atom test does not. Example:
		/// "application/atom+xml" gives XML, while "Application/XML" leaves Format as that raw
		/// text, and the next ProcessText records an invalid-markup error. A null or empty value
		/// also falls through to the raw assignment.
		/// </summary>
		public void SetContentType(string contentType)
		{
			if (!StringUtil.Nm(contentType) && contentType.ToLower().Contains("json"))
			{
				Format = "JSON";
				if (CollectionFormat.Equals(""))
				{
					CollectionFormat = "json";
				}
			}
			else if (!StringUtil.Nm(contentType) && (contentType.Contains("xml") || contentType.Contains("atom")))
			{
				Format = "XML";
				if (CollectionFormat.Equals(""))
				{
					CollectionFormat = "xml";
				}
			}
			else
			{
				Format = contentType;
			}
		}

		/// <summary>
		/// Errors never escape from here: the first exception or bad format is stored in error, and
		/// later chunks are ignored. CollectionFormat is applied again on every chunk because
		/// SetContentType can change it after the parsers were built.
		/// </summary>
		public void ProcessText(string text)
		{
			if (error != null)
			{
				return;
			}
			try
			{
				if (Format.Equals("JSON"))
				{
					if (nextLinkTracker != null)
					{
						nextLinkTracker.NS(CollectionFormat);
						nextLinkTracker.N(text);
					}
					else
					{
						jsonFlattener.WriteString(text);
					}
				}
				else if (Format.Equals("XML"))
				{
					xmlWriter.j(CollectionFormat);
					xmlWriter.t(text);
				}
				else
				{
					error = LocalizedErrors.CreateError("500", "Invalid markup. Expected xml or json, but instead found [{0}].", Format);
				}
			}
			catch (System.Exception ex)
			{
				error = ex;
			}
		}

		/// <summary>
		/// Character-range twin of ProcessText, with the same routing and error capture; offset and
		/// length are passed through without checks.
		/// </summary>
		public void ProcessChars(char[] buffer, int offset, int length)
		{
			if (error != null)
			{
				return;
			}
			try
			{
				if (Format.Equals("JSON"))
				{
					if (nextLinkTracker != null)
					{
						nextLinkTracker.NS(CollectionFormat);
						nextLinkTracker.f(buffer, offset, length);
					}
					else
					{
						jsonFlattener.WriteChars(buffer, offset, length);
					}
				}
				else if (Format.Equals("XML"))
				{
					xmlWriter.j(CollectionFormat);
					xmlWriter.C(buffer, offset, length);
				}
				else
				{
					error = LocalizedErrors.CreateError("500", "Invalid markup. Expected xml or json, but instead found [{0}].", Format);
				}
			}
			catch (System.Exception ex)
			{
				error = ex;
			}
		}

		/// <summary>
		/// The order matters: a matcher error is thrown before any flush. Each parser is then
		/// flushed, and when it produced no row, PushHeadersOnly runs and, if a next link was seen,
		/// PushKeepPaging asks for paging to continue. Because PushHeadersOnly clears
		/// headersPending, header rows go out at most once across the three blocks.
		/// </summary>
		public void Finish()
		{
			if (errorMatcher != null && errorMatcher.BuildResult() != null)
			{
				throw errorMatcher.BuildResult();
			}
			if (nextLinkTracker != null)
			{
				nextLinkTracker.FlushNextLink();
				if (nextLinkTracker.itemCount == 0)
				{
					PushHeadersOnly();
					if (!StringUtil.Nm(nextLinkTracker.nextPageUrl))
					{
						PushKeepPaging(nextLinkTracker.nextPageUrl);
					}
					else if (nextLinkTracker.IsFinished() && !StringUtil.Nm(Context.pp("top")))
					{
						// With no next link, a finished tracker and a top property set, the
						// keep-paging value is the literal cdataoffset.
						PushKeepPaging("cdataoffset");
					}
				}
			}
			if (jsonFlattener != null)
			{
				jsonFlattener.FinishWriting();
				if (!rowPushed)
				{
					PushHeadersOnly();
					// The matched value comes from the next-link paths given to SetMatchPaths in
					// ConfigureJson.
					if (!StringUtil.Nm(jsonFlattener.GetMatchedValue()))
					{
						PushKeepPaging(jsonFlattener.GetMatchedValue());
					}
				}
			}
			if (xmlWriter != null)
			{
				xmlWriter.W();
				if (xmlWriter.kez == 0)
				{
					PushHeadersOnly();
					if (!StringUtil.Nm(xmlWriter.kex))
					{
						PushKeepPaging(xmlWriter.kex);
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when the connection's KeepPagingOnEmptyRows is false; it defaults to true.
		/// The context's connection value must be an ODataConnection2, since it is cast directly.
		/// When active, it sets meta:keeppaging to nextPage and pushes through pY.
		/// </summary>
		private void PushKeepPaging(string nextPage)
		{
			if (((ODataConnection2)Context.DV("connection")).GetBoolProperty("KeepPagingOnEmptyRows", true))
			{
				Context.ph().DI(true);
				Context.hz("meta:keeppaging", nextPage);
				Context.pY();
			}
		}

		/// <summary>
		/// Needs both headersPending and pushOnlyHeaders. The pushed row is marked with
		/// pushOnlyHeaders set to true and carries the header columns from AddHeaderRows.
		/// </summary>
		private void PushHeadersOnly()
		{
			if (headersPending && pushOnlyHeaders)
			{
				Context.ph().DI(true);
				Context.ph().Lc("pushOnlyHeaders", "true");
				AddHeaderRows(Context);
				Context.pY();
				headersPending = false;
			}
		}

		/// <summary>
		/// Same as Finish, so it also throws any matcher error.
		/// </summary>
		public void Close()
		{
			Finish();
		}

		private void AddIdPaths(ArgumentList elementMap, string path)
		{
			elementMap.S(path + "/__metadata/uri", "id");
			elementMap.S(path + "/__metadata/id", "id");
			elementMap.S(path + "/[@odata.id]", "id");
		}

		private void AddEtagPaths(ArgumentList elementMap, string path)
		{
			elementMap.S(path + "/__metadata/etag", "entry:entry_etag");
			elementMap.S(path + "/[@odata.etag]", "entry:entry_etag");
		}

		/// <summary>
		/// Annotates subRepeatPaths when its Ux() is above zero, otherwise repeatPaths. Example:
		/// path /json/value with collections [Tags] adds the aggregate mapping /json/value/Tags to
		/// Tags, besides the etag mappings and, with useIdUrl, the id mappings.
		/// </summary>
		private void AddJsonRepeatPaths(ArgumentList elementMap, ItemList2<string> repeatPaths, ItemList2<string> subRepeatPaths, ArgumentList aggregateMap, string[] collections)
		{
			using (ItemEnumerator<string> enumerator = ((subRepeatPaths.Ux() <= 0) ? repeatPaths : subRepeatPaths).A())
			{
				while (enumerator.MoveNext())
				{
					string path = enumerator.get_Current();
					AddEtagPaths(elementMap, path);
					if (useIdUrl)
					{
						AddIdPaths(elementMap, path);
					}
					if (collections != null)
					{
						for (int i = 0; i < collections.Length; i++)
						{
							aggregateMap.S(path + "/" + collections[i], collections[i]);
						}
					}
				}
			}
		}

		/// <summary>
		/// XML counterpart that adds only collection mappings, placed under the Atom
		/// content/properties element; for example, /feed/entry with Tags gives
		/// /feed/entry/content/properties/Tags.
		/// </summary>
		private void AddXmlCollectionPaths(ItemList2<string> repeatPaths, ItemList2<string> subRepeatPaths, ArgumentList aggregateMap, string[] collections)
		{
			using (ItemEnumerator<string> enumerator = ((subRepeatPaths.Ux() <= 0) ? repeatPaths : subRepeatPaths).A())
			{
				while (enumerator.MoveNext())
				{
					string path = enumerator.get_Current();
					if (collections != null)
					{
						for (int i = 0; i < collections.Length; i++)
						{
							aggregateMap.S(path + "/content/properties/" + collections[i], collections[i]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the JSON parser. With NavigationName set, a NextLinkTracker gets parent repeat
		/// paths plus sub-repeat paths one level down into the navigation property. Otherwise a
		/// JsonStreamFlatten gets the entity paths, the rename and element maps, and the next-link
		/// paths it watches for paging.
		/// </summary>
		private void ConfigureJson(IStreamContext context)
		{
			string[] collections = null;
			if (!StringUtil.Nm(context.pp("collections")))
			{
				// Each listed collection becomes an aggregate column under every annotated repeat
				// path.
				collections = StringUtil.Nb(context.pp("collections"), true);
			}
			ArgumentList elementMap = new ArgumentList();
			ArgumentList aggregateMap = new ArgumentList();
			ItemList2<string> repeatPaths = new ItemList2<string>();
			ItemList2<string> subRepeatPaths = new ItemList2<string>();
			// In JSON the navigation parent kinds are treated as their top-level equivalents. This
			// rewrite persists; ConfigureXml runs earlier, so it is not affected.
			if (parentType.Equals("NavigationCollection"))
			{
				parentType = "EntitySet";
			}
			else if (parentType.Equals("NavigationEntity"))
			{
				parentType = "Singleton";
			}
			// Version 1.0 payloads put entities straight under /json/d/; later versions put them
			// under /json/d/results/.
			string resultsPath = "/json/d/results/";
			if (ODataVersion == 1.0)
			{
				resultsPath = "/json/d/";
			}
			string entityName = "";
			if (!StringUtil.Nm(context.pp("xpathentityname")))
			{
				entityName = context.pp("xpathentityname");
			}
			// Sub-repeat paths supplied by the context come first; the branches below append to
			// them.
			int count = Context.pk("subrepeatXPaths");
			for (int i = 0; i < count; i++)
			{
				subRepeatPaths.Add(Context.hD("subrepeatXPaths", i));
			}
			if (!StringUtil.Nm(NavigationName))
			{
				nextLinkTracker = new NextLinkTracker(context);
				nextLinkTracker.y(FeedReaderBase.J);
				nextLinkTracker.NS(StringUtil.Nm(CollectionFormat) ? "json" : CollectionFormat);
				nextLinkTracker.Na(StringUtil.Tx(context.pp("prettyprintaggregates"), true));
				nextLinkTracker.ND(false);
				nextLinkTracker.NN(this);
				nextLinkTracker.S(errorMatcher);
				// Example for version 4.0, an EntitySet parent and NavigationName Orders: repeat
				// path /json/value and sub-repeat path /json/value/Orders. With
				// nestedExpandNavigationName Lines, the pair becomes /json/value/Orders and
				// /json/value/Orders/Lines.
				if (ODataVersion >= 4.0)
				{
					if (parentType.Equals("EntitySet"))
					{
						if (!StringUtil.Nm(context.pp("nestedExpandNavigationName")))
						{
							repeatPaths.Add("/json/value/" + NavigationName);
							subRepeatPaths.Add("/json/value/" + NavigationName + "/" + context.pp("nestedExpandNavigationName"));
							for (int j = 0; j < context.pk("elementmap:path"); j++)
							{
								// Element map entries here are used as given, without the /json/
								// prefix that the other branches add.
								elementMap.S(context.hD("elementmap:path", j), context.hD("elementmap:name", j));
							}
						}
						else
						{
							repeatPaths.Add("/json/value");
							subRepeatPaths.Add("/json/value/" + NavigationName);
						}
					}
					else
					{
						repeatPaths.Add("/json");
						subRepeatPaths.Add("/json/" + NavigationName);
					}
					if (useIdUrl)
					{
						AddJsonRepeatPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
					}
					AddJsonRepeatPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
				}
				else
				{
					// Below 4.0, both the d-wrapped form and the /json/value form are registered.
					// Example for version 2.0, EntitySet, Collection and NavigationName Orders:
					// repeat path /json/d/results/ with sub-repeat path
					// /json/d/results/Orders/results.
					if (parentType.Equals("EntitySet"))
					{
						if (navigationType.Equals("Collection"))
						{
							repeatPaths.Add(resultsPath);
							subRepeatPaths.Add(resultsPath + NavigationName + "/results");
						}
						else
						{
							repeatPaths.Add(resultsPath);
							subRepeatPaths.Add(resultsPath + NavigationName);
						}
						repeatPaths.Add("/json/value/");
						subRepeatPaths.Add("/json/value/" + NavigationName);
					}
					else
					{
						repeatPaths.Add("/json/" + NavigationName);
						for (int k = 0; k < context.pk("elementmap:path"); k++)
						{
							elementMap.S("/json/" + context.hD("elementmap:path", k), context.hD("elementmap:name", k));
						}
						AddJsonRepeatPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
						if (navigationType.Equals("Collection"))
						{
							repeatPaths.Add("/json/d/");
							subRepeatPaths.Add("/json/d/" + NavigationName + "/results");
						}
						else
						{
							repeatPaths.Add("/json/d/");
							subRepeatPaths.Add("/json/d/" + NavigationName);
						}
					}
					AddJsonRepeatPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
				}
				// Count annotations from both JSON dialects map to odata:count. Next-link paths
				// are mapped only in the flattener branch; Finish reads the tracker's nextPageUrl
				// instead.
				elementMap.S("/json/d/[@odata.etag]", "entry_etag");
				elementMap.S("/json/d/__count", "odata:count");
				elementMap.S("/json/[odata.count]", "odata:count");
				elementMap.S("/json/[@odata.count]", "odata:count");
				nextLinkTracker.SetLinkRequired(false);
				nextLinkTracker.B(subRepeatPaths);
				nextLinkTracker.Nj(aggregateMap);
				nextLinkTracker.j(true);
				nextLinkTracker.Nc(false);
				nextLinkTracker.d(elementMap, repeatPaths, true);
			}
			else
			{
				jsonFlattener = new JsonStreamFlatten(context);
				jsonFlattener.PushIndex(JsonStream.ObjectEndState);
				jsonFlattener.SetRootFlag(StringUtil.Tx(context.pp("prettyprintaggregates"), true));
				jsonFlattener.SetItemSink(this);
				jsonFlattener.PushChar('_');
				jsonFlattener.SetValueListener(errorMatcher);
				// Custom paths replace the built-in ones entirely. A collection request (EntitySet
				// not addressed by id) gets the two collection roots; anything else gets the two
				// single-entity roots. Each root is followed by xpathentityname.
				if (context.pk("setcustompaths") > 0)
				{
					for (int l = 0; l < context.pk("setcustompaths"); l++)
					{
						repeatPaths.Add(context.hD("setcustompaths", l));
					}
				}
				else if (parentType.Equals("EntitySet") && !"id".Equals(context.pp("urltype")))
				{
					repeatPaths.Add("/json/d/results" + entityName);
					repeatPaths.Add("/json/value" + entityName);
					if (!StringUtil.Nm(context.pp("FeedPotentialXpath")))
					{
						repeatPaths.Add(context.pp("FeedPotentialXpath"));
					}
					AddRenamePaths(context, "/json/d/results/", elementMap);
					AddRenamePaths(context, "/json/value/", elementMap);
				}
				else
				{
					repeatPaths.Add("/json/d" + entityName);
					repeatPaths.Add("/json" + entityName);
					AddRenamePaths(context, "/json/d/", elementMap);
					AddRenamePaths(context, "/json/", elementMap);
				}
				// In this branch, subRepeatPaths only decides which paths AddJsonRepeatPaths
				// annotates; the flattener itself receives repeatPaths alone.
				AddJsonRepeatPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
				elementMap.S("/json/d/[@odata.etag]", "entry_etag");
				elementMap.S("/json/d/__next", "meta:nextpage");
				elementMap.S("/json/[odata.nextLink]", "meta:nextpage");
				elementMap.S("/json/[@odata.nextLink]", "meta:nextpage");
				elementMap.S("/json/d/__count", "odata:count");
				elementMap.S("/json/[odata.count]", "odata:count");
				elementMap.S("/json/[@odata.count]", "odata:count");
				// Each aggregate mapping also enters the element map twice: once as is, and once
				// in the form StringUtil.Ty makes from it with _ and /.
				KeyEnumerator keys = aggregateMap.m();
				while (keys.OUI())
				{
					string path = (string)keys.OUL();
					string name = (string)aggregateMap.B(path);
					elementMap.S(path, name);
					elementMap.S(StringUtil.Ty(path, "_", "/"), name);
				}
				for (int m = 0; m < context.pk("elementmap:path"); m++)
				{
					elementMap.S("/json/" + context.hD("elementmap:path", m), context.hD("elementmap:name", m));
				}
				// Optional attribute-name map, applied only when setrepeatnameelementmap is true.
				if (StringUtil.Tx(Context.pp("setrepeatnameelementmap"), false))
				{
					ArgumentList repeatNameMap = new ArgumentList();
					for (int n = 0; n < context.pk("repeatnameelementmap:path"); n++)
					{
						repeatNameMap.S("/json/" + context.hD("repeatnameelementmap:path", n), context.hD("repeatnameelementmap:name", n));
					}
					jsonFlattener.SetAttributeNameMap(repeatNameMap);
				}
				// These three next-link locations are what GetMatchedValue reports to Finish for
				// keep-paging.
				jsonFlattener.SetMatchPaths(StringUtil.GC("/json/[@odata.nextLink]", "/json/d/__next", "/json/[odata.nextLink]"));
				jsonFlattener.SetPublishPage(false);
				if (!StringUtil.Nm(Context.pp("jsonvaluedelimiter")))
				{
					jsonFlattener.PushString(Context.pp("jsonvaluedelimiter"));
				}
				jsonFlattener.SetElementMap(elementMap);
				jsonFlattener.SetPaths(repeatPaths);
			}
		}

		/// <summary>
		/// Pairs renamepath[i] with rename[i], both taken from the context, under prefix; the
		/// rename list is read at every index of renamepath.
		/// </summary>
		private static void AddRenamePaths(IStreamContext context, string prefix, ArgumentList elementMap)
		{
			if (context.pk("renamepath") <= 0)
			{
				return;
			}
			for (int i = 0; i < context.pk("renamepath"); i++)
			{
				elementMap.S(prefix + context.hD("renamepath", i), context.hD("rename", i));
			}
		}

		/// <summary>
		/// Runs in the constructor before ConfigureJson, so it sees parentType unrewritten. An
		/// explicit repeatpath takes precedence. With NavigationName, parent rows come from the
		/// feed or entry and sub-rows from the Atom inline link, and an unrecognised parentType
		/// adds no path. Without it, parentType alone picks the entry paths.
		/// </summary>
		private void ConfigureXml(IStreamContext context)
		{
			xmlWriter = new XmlStreamWriter(context);
			xmlWriter.j(StringUtil.Nm(CollectionFormat) ? "xml" : CollectionFormat);
			xmlWriter.y(true);
			xmlWriter.N(false);
			xmlWriter.m(this);
			xmlWriter.i(StringUtil.Tx(context.pp("setIndexParentNodes"), false));
			xmlWriter.S(StringUtil.Tx(context.pp("selfClosingElementAsNull"), true));
			string[] collections = null;
			if (!StringUtil.Nm(context.pp("collections")))
			{
				collections = StringUtil.Nb(context.pp("collections"), true);
			}
			ArgumentList elementMap = new ArgumentList();
			ArgumentList aggregateMap = new ArgumentList();
			ItemList2<string> repeatPaths = new ItemList2<string>();
			ItemList2<string> subRepeatPaths = new ItemList2<string>();
			elementMap.S("/feed/link@rel", "link_rel");
			elementMap.S("/feed/link@href", "link_href");
			if (!StringUtil.Nm(context.pp("repeatpath")))
			{
				repeatPaths.Add(context.pp("repeatpath"));
			}
			else if (!StringUtil.Nm(NavigationName))
			{
				// Example: a Singleton parent with a non-Collection navigationType gives repeat
				// path /entry and sub-repeat path /entry/link/inline/entry.
				if (parentType.Equals("EntitySet"))
				{
					if (navigationType.Equals("Collection"))
					{
						subRepeatPaths.Add("/feed/entry/link/inline/feed/entry");
					}
					else
					{
						subRepeatPaths.Add("/feed/entry/link/inline/entry");
					}
					repeatPaths.Add("/feed/entry");
				}
				else if (parentType.Equals("Singleton"))
				{
					if (navigationType.Equals("Collection"))
					{
						subRepeatPaths.Add("/entry/link/inline/feed/entry");
					}
					else
					{
						subRepeatPaths.Add("/entry/link/inline/entry");
					}
					repeatPaths.Add("/entry");
				}
				else if (parentType.Equals("NavigationCollection"))
				{
					if (navigationType.Equals("Collection"))
					{
						subRepeatPaths.Add("/inline/feed/entry/link/inline/feed/entry");
					}
					else
					{
						subRepeatPaths.Add("/inline/feed/entry/link/inline/entry");
					}
					repeatPaths.Add("/inline/feed/entry");
				}
				else if (parentType.Equals("NavigationEntity"))
				{
					if (navigationType.Equals("Collection"))
					{
						subRepeatPaths.Add("/inline/entry/link/inline/feed/entry");
					}
					else
					{
						subRepeatPaths.Add("/inline/entry/link/inline/entry");
					}
					repeatPaths.Add("/inline/entry");
				}
			}
			else if (parentType.Equals("EntitySet") || parentType.Equals("Singleton"))
			{
				repeatPaths.Add("/feed/entry");
				repeatPaths.Add("/entry");
			}
			else if (parentType.Equals("NavigationCollection"))
			{
				repeatPaths.Add("/inline/feed/entry");
			}
			else if (parentType.Equals("NavigationEntity"))
			{
				repeatPaths.Add("/inline/entry");
			}
			if (!StringUtil.Nm(Context.pp("subrepeatXPath")))
			{
				subRepeatPaths.Add(Context.pp("subrepeatXPath"));
			}
			AddXmlCollectionPaths(repeatPaths, subRepeatPaths, aggregateMap, collections);
			// Count elements at every supported root map to odata:count.
			elementMap.S("/feed/count", "odata:count");
			elementMap.S("/inline/count", "odata:count");
			elementMap.S("/inline/feed/count", "odata:count");
			elementMap.S("/count", "odata:count");
			int aggregateCount = context.pk("aggregate:name");
			for (int i = 0; i < aggregateCount; i++)
			{
				aggregateMap.S(context.hD("aggregate:path", i), context.hD("aggregate:name", i));
			}
			int elementCount = context.pk("elementmap:name");
			for (int j = 0; j < elementCount; j++)
			{
				elementMap.S(context.hD("elementmap:path", j), context.hD("elementmap:name", j));
			}
			bool allRepeatTags = StringUtil.Tx(context.pp("other:getallrepeatelementtags"), true);
			xmlWriter.P(aggregateMap);
			xmlWriter.l(subRepeatPaths);
			xmlWriter.N(elementMap, repeatPaths, allRepeatTags);
		}

		/// <summary>
		/// Requires responseInfo. If the current row lacks a fullurl column, one is added, values
		/// is padded with nulls until its W() is one below columns.W(), and then baseUrl is
		/// appended. Headers become numbered odata:header_name/odata:header_value pairs starting at
		/// 1, and all cookies are joined as name=value text separated by "; " into a final pair
		/// named cookies. Example: two headers use indexes 1 and 2, and the cookie pair gets 3;
		/// with no headers, the cookie pair gets 1.
		/// </summary>
		private void AddHeaderRows(IStreamContext context)
		{
			ArgumentList headers = responseInfo.P();
			ArgumentList cookies = responseInfo.f();
			int index = 0;
			if (headers != null)
			{
				ArgumentList columns = (ArgumentList)context.ph().pk();
				ObjectList values = (ObjectList)context.ph().pp();
				if (!columns.ContainsKey("fullurl"))
				{
					columns.S("fullurl", columns.W());
					while (values.W() < columns.W() - 1)
					{
						values.Add(null);
					}
					values.Add(baseUrl);
				}
				KeyEnumerator headerNames = headers.m();
				while (headerNames.OUI())
				{
					index++;
					string name = (string)headerNames.OUL();
					context.ph().Mw("odata:header_name", name, index);
					context.ph().Mw("odata:header_value", (string)headers.B(name), index);
				}
			}
			if (cookies != null)
			{
				SqlStringBuilder cookieText = new SqlStringBuilder();
				KeyEnumerator cookieNames = cookies.m();
				while (cookieNames.OUI())
				{
					string name = (string)cookieNames.OUL();
					cookieText.OGI((cookieText.W() <= 0) ? "" : "; ").OGI(name).OGI("=")
						.OGI(cookies.B(name));
				}
				index++;
				context.ph().Mw("odata:header_name", "cookies", index);
				context.ph().Mw("odata:header_value", cookieText.ToString(), index);
			}
		}

		/// <summary>
		/// Records that a row was pushed, writes the header columns into the row while
		/// headersPending holds, then pushes the row through pY.
		/// </summary>
		public void VisitExpression(IStreamContext context)
		{
			rowPushed = true;
			if (headersPending)
			{
				AddHeaderRows(context);
				headersPending = false;
			}
			context.pY();
		}

		public void VisitExpressionList(ItemList2<DataRow2> rows)
		{
		}
	}
}
