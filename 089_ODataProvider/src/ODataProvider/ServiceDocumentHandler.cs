/*
 * Reads a service document or feed, streamed in chunks as XML or JSON, and writes one output row
 * per entity set, singleton or function import it finds. SetContentType picks the format, and
 * Write feeds each chunk to the matching parser. The parser calls back StartElement/EndElement or
 * StartJsonProperty/EndJsonProperty, which track the current path in elementPath and use the text
 * gathered by AppendText to fill EntitySetInfo records. EndDocument then rethrows any stored
 * error, adds the feed entity in single-entity mode, optionally sorts, and writes each record
 * through Context. Exceptions inside callbacks are stored in error instead of thrown, and most
 * steps do nothing once it is set.
 */
using System;
namespace ODataProvider {
	/// <summary> Parse a list of tables/modules from the given data</summary>
	internal partial class ServiceDocumentHandler:ODataClient, IFeedSink, IXmlSink, IFeedFilter {
	    /// <summary>
	    /// Both parsers report back to this object and both get CacheContent=false. The reader
	    /// context given here is where rows are written at the end.
	    /// </summary>
	    public ServiceDocumentHandler(IStreamContext oDReader) {
            this.Context = oDReader;
            this.xmlParser = new ComponentWrapper();
	        this.xmlParser.SetListener(this);
	        this.xmlParser.SetBlocking(false);
	        this.xmlParser.SetFlagEnabled(false);
	        this.xmlParser.FindValue("CacheContent=false");
            // Given at construction, as its paths "/json/value" and its items named "" read the JSON as elements.
            this.jsonParser = new JsonParser((IFeedFilter)this);
	        this.jsonParser.o(this);
	        this.jsonParser.X(false);
	        this.jsonParser.N("CacheContent=false");
	    }
	    /// <summary>
	    /// Sends the same charset setting to both parsers, so whichever one SetContentType selects
	    /// has it.
	    /// </summary>
	    public void SetCharset(string charset) {
            this.xmlParser.FindValue("Charset=" + charset);
	        this.jsonParser.N("Charset=" + charset);
	    }
		/// <summary>
		/// JSON is matched case-insensitively, but xml and atom only in the case given. Any other
		/// value, null included, is kept as it is, and the next Write then records an
		/// invalid-markup error.
		/// </summary>
		public void SetContentType(string contentType) {
		    if (!StringUtil.Nm(contentType) && contentType.ToLower().Contains("json")) {
		        this.Format = "JSON";
		    } else if (!StringUtil.Nm(contentType) && (contentType.Contains("xml") || contentType.Contains("atom"))) {
		        this.Format = "XML";
		    } else {
		        this.Format = contentType;
		    }
		}
	    /// <summary>
	    /// Headers and cookies are taken from the header source only for the first row EndDocument
	    /// writes. SetHeaderSource must therefore be called before EndDocument when this flag is
	    /// on.
	    /// </summary>
	    public void SetIncludeHeaders(bool cacheResponseHeaders) {
	        this.includeHeaders = cacheResponseHeaders;
	    }
	    public void SetHeaderSource(MetadataRequest cachedHeaders) {
	        this.headerSource = cachedHeaders;
	    }

	    public void SetMetadataUri(string value) {
	    }

		/// <summary>
		/// Chunks are dropped once an error is stored. Each JSON chunk is followed by a call to
		/// jsonParser.H(), while XML chunks go to the XML parser alone.
		/// </summary>
		public void Write(char[] value, int start, int length) {
	        if (this.error == null) {
	            if ("JSON".Equals(this.Format)) {
	                this.jsonParser.X(value, start, length);
	                this.jsonParser.H();
	            } else if ("XML".Equals(this.Format)) {
	                this.xmlParser.R(value, start, length);
	            } else {
	                this.error = LocalizedErrors.CreateError("500", "Invalid markup. Expected xml or json, but instead found [{0}].", new object[] {this.Format});
	            }
	        }
	    }
	    /// <summary>
	    /// The text passed here is handed to SetODataVersion rather than treated as document
	    /// content.
	    /// </summary>
	    public void WriteString(string value) {
	        this.SetODataVersion(value);
	    }
	    public void SetSortEntries(bool flag) {
	        this.sortEntries = flag;
	    }
	    public void SetBaseUri(string value) {
	    }

	    /// <summary>
	    /// An error stored during parsing surfaces here. A ConnectorException is rethrown
	    /// unchanged, and anything else is wrapped together with the text StringUtil.CJ produces
	    /// for it.
	    /// </summary>
	    public void EndDocument() {
            if (this.error != null) {
                if (this.error is ConnectorException) {
                    throw (ConnectorException) this.error;
                } else {
                    throw new ConnectorException("TablesReader", StringUtil.CJ(this.error));
                }
            }
            // In single-entity mode, the feed becomes the only entity unless StartElement matched
            // it to a listed entry and cleared it. Its URL is the service root, and a missing name
            // is taken from the text after the last '/'; for example, a root ending in /People,
            // with no '?', gives People.
            if (this.singleEntity && this.feedEntity != null) {
                this.feedEntity.Url = this.ServiceRoot.EndsWith("/") ? StringUtil2.d(this.ServiceRoot, 0, this.ServiceRoot.Length - 1) : this.ServiceRoot;
                if (StringUtil.Nm(this.feedEntity.Name)) {
                    string temp = this.feedEntity.Url.Substring(this.feedEntity.Url.LastIndexOf('/') + 1);
                    if (temp.Contains("?")) {
                        temp = StringUtil2.d(temp, 0, temp.IndexOf("?"));
                    }
                    this.feedEntity.Name = temp;
                }
                this.entities.Add(this.feedEntity);
            }
            // Entries are sorted by name only when sorting is on; rows are written either way.
            if (this.sortEntries) {
                this.entities = SortByName(this.entities);    // Sort by table name
            }
                // Each record writes its extra attributes first, then href, name, title, kind and
                // the content format, and FlushRow ends the row.
                for (int i = 0; i < this.entities.y(); i++) {
	                ArgumentList map = this.entities.E(i).Attributes;
	                KeyEnumerator e = map.m();
	                while (e.OUI()) {
	                    string key = (string) e.OUL();
	                    string value = (string) map.B(key);
	                    this.WriteAttribute(key, value);
	                }
		            this.WriteAttribute("href", this.entities.E(i).Url);
		            this.WriteAttribute("name", this.entities.E(i).Name);
		            this.WriteAttribute("title", this.entities.E(i).Title);
		            this.WriteAttribute("kind", this.entities.E(i).Kind);
		            this.WriteAttribute("contenttype", this.Format);

		            ArgumentList headers = null;
		            ArgumentList cookies = null;
		            // includeHeaders is cleared after the first record, so response headers and
		            // cookies appear on that row only.
		            if (this.includeHeaders) {
			            headers = this.headerSource.P();
			            cookies = this.headerSource.f();
			            this.includeHeaders = false;
		            }

		            // Headers are numbered from 1 as name/value pairs. Cookies follow as one extra
		            // pair named cookies, whose value joins key=value entries with "; ", for
		            // example a=1; b=2.
		            int idx = 0;
		            if (headers != null) {
			            KeyEnumerator e2 = headers.m();
			            while (e2.OUI()) {
				            idx++;
				            string key = (string) e2.OUL();
				            this.WriteIndexedAttribute("odata:header_name", key, idx);
				            this.WriteIndexedAttribute("odata:header_value", (string) headers.B(key), idx);
			            }
		            }

		            if (cookies != null) {
			            SqlStringBuilder buffer = new SqlStringBuilder();
			            KeyEnumerator e2 = cookies.m();
			            while (e2.OUI()) {
				            string key = (string) e2.OUL();
				            buffer.OGI(buffer.W() > 0 ? "; " : "").OGI(key).OGI("=").OGI(cookies.B(key));
			            }

			            idx++;
			            this.WriteIndexedAttribute("odata:header_name", "cookies", idx);
			            this.WriteIndexedAttribute("odata:header_value", buffer.ToString(), idx);
		            }

		            this.FlushRow();
	            }
	    }
		/// <summary>
		/// Text builds up across character callbacks until EndElement or EndJsonProperty clears it.
		/// </summary>
		public void AppendText(string value) {
	        try {
	            if (this.error == null) {
	                this.textBuffer += value;
	            }
	        } catch (Exception e) {
	            this.textBuffer = "";
	            this.error = e;
	        }
		}

	    public void OnProcessingInstruction(string ns) {
	    }

		public void OnComment(string prefix) {
	    }
		public void OnEntityReference(int count, string markup) {
	    }
		public void OnDocumentType(string markup, string[] attributes) {
	    }
		public void OnWhitespace(string ns) {
	    }
		public void OnEvdefen(string prefix) {
	    }
		public void OnEntityName(string s) {
	    }
		public void OnAttribute(string data, string target)  {
	    }
		public void OnNamespace(string name, string internalSubset)  {
	    }
		public void StartElement(string ns, string name, string type, bool empty) {
	        try {
				if (this.error == null) {
		            type = StripPrefix(type);
	                this.elementPath = this.elementPath + "/" + type;
		            string path = this.elementPath.ToLower();
		            if (path.Equals("/service")) {
		                if (!StringUtil.Nm(this.xmlParser.ResolveValue("context"))) {
	                        HashUtil.j(HashUtil.WB(this.Context), "@odata.context", this.xmlParser.ResolveValue("context"));
		                }
		            } else if (path.Equals("/service/workspace/collection") || path.Equals("/service/workspace/singleton") || path.Equals("/service/workspace/function-import")) {
		                EntitySetInfo table = new EntitySetInfo();
	                    for (int i = 0; i < this.xmlParser.H(); i++) {
	                        string attrName = this.xmlParser.GetHeaderName(i);
	                        string attrValue = this.xmlParser.GetHeaderOwner(i);
	                        table.Attributes.S(attrName, attrValue);
	                    }
		                string href = this.xmlParser.ResolveValue("href");
		                if (!href.StartsWith("http")) {
		                    href = this.ServiceRoot + href;
		                }
	                    table.Url = href;
	                    table.Name = this.xmlParser.ResolveValue("name");
		                if (type.ToLower().Equals("collection")) {
		                    table.Kind = "EntitySet";
		                } else if (type.ToLower().Equals("singleton")) {
		                    table.Kind = "Singleton";
		                } else if (type.ToLower().Equals("function-import")) {
		                    table.Kind = "FunctionImport";
		                }
		                this.entities.Add(table);
		                // In single-entity mode, a feed entity whose URL matches a listed entry is
		                // dropped, so EndDocument does not add it a second time.
		                if (this.singleEntity && this.feedEntity != null && this.feedEntity.Url.Equals(table.Url)) {
		                    this.feedEntity = null;
		                }
		            }
		        }
	        } catch (Exception e) {
	            this.error = e;
	        }
	    }

	    /// <summary>
	    /// A title closing under a listed entry sets Title on the last record added, and also Name
	    /// when that is still empty. A feed-level title names the feed entity. The path is popped
	    /// only while no error is stored, and textBuffer is cleared in every case.
	    /// </summary>
	    public void EndElement(string ns, string name, string type, bool empty) {
	        try {
	            string path = this.elementPath.ToLower();
	            if (path.Equals("/service/workspace/collection/title") || path.Equals("/service/workspace/singleton/title") || path.Equals("/service/workspace/function-import/title")) {
	                EntitySetInfo table = this.entities.A();          // Get last table in the list
	                if (StringUtil.Nm(table.Name)) {
	                    table.Name = this.textBuffer;
	                }
	                table.Title = this.textBuffer;
	            } else if (path.Equals("/feed/title")) {
	                this.feedEntity.Name = this.textBuffer;
	                this.feedEntity.Title = this.textBuffer;
	            }
	            if (this.error == null) {
	                this.elementPath = StringUtil2.d(this.elementPath, 0, this.elementPath.LastIndexOf('/'));
	            }
	        } catch (Exception e) {
	            this.error = e;
	        }
            this.textBuffer = "";
	    }

	    /// <summary>
	    /// Single-entity mode ignores JSON properties entirely. Unnamed items, such as array
	    /// elements, do not extend the path. One found directly under value or entitysets starts a
	    /// new EntitySetInfo that later properties fill in.
	    /// </summary>
	    public void StartJsonProperty(string type) {
	        if (this.singleEntity) {
	            return;         // Don't need to loop over everything if just trying to retrieve one table
	        }
	        try {
	            if (this.error == null) {
	                if (!type.Equals("")) {
	                    this.elementPath = this.elementPath + "/" + type;
	                }
	                if (this.elementPath.ToLower().Equals("/json/value") || this.elementPath.ToLower().Equals("/json/d/entitysets") || this.elementPath.ToLower().Equals("/json/entitysets")) {
	                    if (type.Equals("")) {
	                        EntitySetInfo table = new EntitySetInfo();
	                        this.entities.Add(table);
	                    }
	                }
	            }
	        } catch (Exception e) {
	            this.error = e;
	        }
	    }
		public void EndJsonProperty(string type) {
	        if (this.singleEntity) {
	            return;         // Don't need to loop over everything if just trying to retrieve one table
	        }
	        try {
	            // Inside a value item, name or tablename, title, kind and url set fields on the
	            // last record, and a url not starting with http gets the ServiceRoot prefix. In
	            // the entitysets form, each unnamed item is itself the name, and its URL is
	            // ServiceRoot followed by that name. A context or metadata member is passed to
	            // HashUtil.j under @odata.context.
	            if (this.elementPath.ToLower().StartsWith("/json/value/")) {
	                EntitySetInfo table = this.entities.A();
	                if (this.elementPath.ToLower().Equals("/json/value/name") || this.elementPath.ToLower().Equals("/json/value/tablename")) {
	                    table.Name = StringUtil.Nd(this.textBuffer, true);
	                } else if (this.elementPath.ToLower().Equals("/json/value/title")) {
	                    table.Title = StringUtil.Nd(this.textBuffer, true);
	                } else if (this.elementPath.ToLower().Equals("/json/value/kind")) {
	                    table.Kind = StringUtil.Nd(this.textBuffer, true);
	                } else if (this.elementPath.ToLower().Equals("/json/value/url")) {
	                    string href = StringUtil.Nd(this.textBuffer, true);
	                    if (!href.StartsWith("http")) {
	                        href = this.ServiceRoot + href;
	                    }
	                    table.Url = StringUtil.Nd(href, true);
	                }
	            } else if (this.elementPath.ToLower().Equals("/json/d/entitysets") || this.elementPath.ToLower().Equals("/json/entitysets")) {
	                if (type.Equals("")) {
	                    EntitySetInfo table = this.entities.A();
	                    table.Name = StringUtil.Nd(this.textBuffer, true);
	                    table.Url = this.ServiceRoot + table.Name;
	                }
	            } else if (StringUtil.TL(this.elementPath, "/json/@odata.context") || StringUtil.TL(this.elementPath, "/json/odata.metadata")) {
	                HashUtil.j(HashUtil.WB(this.Context), "@odata.context", StringUtil.Nd(this.textBuffer, true));
	            }
	            // Only named properties were pushed onto the path, so only they are popped.
	            if (this.error == null && !type.Equals("")) {
	                this.elementPath = StringUtil2.d(this.elementPath, 0, this.elementPath.LastIndexOf('/'));
	            }
	        } catch (Exception e) {
	            this.error = e;
	        }
            this.textBuffer = "";
	    }
		public void OnJsonValue(string name) {
	    }
		public void OnJsonStart() {
	    }
		public void OnJsonEnd() {
	    }
		public void OnFinish() {
	    }
	    /// <summary>
	    /// Switches single-entity mode; in that mode the JSON callbacks return at once and
	    /// EndDocument may add the feed entity.
	    /// </summary>
	    public void SetSkipping(bool b) {
	        this.singleEntity = b;
	    }

	    /// <summary>
	    /// WriteAttribute, WriteIndexedAttribute and FlushRow share one rule: nothing reaches
	    /// Context after an error is stored, and a failure inside them is stored rather than
	    /// thrown.
	    /// </summary>
	    private void WriteAttribute(string key, string value) {
	        try {
	            if (this.error == null) {
	                value = StringUtil.rN(value);
	                this.Context.hz(key, value);
	            }
	        } catch (Exception e) {
	            this.error = e;
	        }
	    }
	    private void WriteIndexedAttribute(string name, string value, int id) {
	        try {
	            if (this.error == null) {
	                value = StringUtil.rN(value);
	                this.Context.Mh(name, value, id);
	            }
	        } catch (Exception e) {
	            this.error = e;
	        }
	    }
	    private void FlushRow() {
	        try {
	            if (this.error == null) {
	                this.Context.pY();
	            }
	        } catch (Exception e) {
	            this.error = e;
	        }
	    }

	    /// <summary>
	    /// Places each table by scanning the list built so far. It calls R with the first position
	    /// whose name compares greater, or calls Add when none does. string.CompareTo is
	    /// culture-sensitive, and a name equal to an existing one never triggers R at that
	    /// position. The work grows with the square of the count.
	    /// </summary>
	    private ItemList<EntitySetInfo> SortByName(ItemList<EntitySetInfo> tables) {
	        ItemList<EntitySetInfo> rtn = new ItemList<EntitySetInfo>();
	        for (int i = 0; i < tables.y(); i++) {
	            EntitySetInfo table = tables.E(i);
	            string name = table.Name;
	            bool added = false;
	            for (int x = 0; x < rtn.y(); x++) {
	                EntitySetInfo orderedTable = rtn.E(x);
	                string orderedName = orderedTable.Name;
	                if (name.CompareTo(orderedName) < 0) {
	                    rtn.R(table, x);
	                    added = true;
	                    break;
	                }
	            }
	            if (!added) {
	                rtn.Add(table);
	            }
	        }
	        return rtn;
	    }

	    /// <summary>
	    /// Names without ':' come back unchanged. Otherwise the index after the first ':' goes to
	    /// StringUtil2.d.
	    /// </summary>
	    private string StripPrefix(string type) {
	        if (type.IndexOf(':') != -1) {
	            return StringUtil2.d(type, type.IndexOf(':') + 1);
	        } else {
	            return type;
	        }
	    }
	    
		private ComponentWrapper xmlParser;
	    private JsonParser jsonParser;
		/// <summary>
		/// The first exception caught in any callback. It suppresses later parsing and writing and
		/// is raised by EndDocument.
		/// </summary>
		private Exception error;
		/// <summary>
		/// One-shot flag that EndDocument clears after the first row.
		/// </summary>
		private bool includeHeaders;
		private MetadataRequest headerSource;
		/// <summary>
		/// Set through SetSkipping.
		/// </summary>
		private bool singleEntity;
		/// <summary>
		/// Slash-joined names of the open elements or named JSON properties, for example
		/// /service/workspace/collection; it is always matched in lowercase.
		/// </summary>
		private string elementPath = "";
		private ItemList<EntitySetInfo> entities = new ItemList<EntitySetInfo>();
		private string textBuffer = "";
		/// <summary>
		/// Starts as an empty record and is used only in single-entity mode; StartElement may set
		/// it to null.
		/// </summary>
		private EntitySetInfo feedEntity = new EntitySetInfo();
		/// <summary>
		/// Sorting by name stays on unless SetSortEntries turns it off.
		/// </summary>
		private bool sortEntries = true;
	}
	
	/// <summary>
	/// Kind defaults to EntitySet, so JSON items without a kind member are reported as entity sets.
	/// Attributes holds the extra XML attributes that are written at the start of each row.
	/// </summary>
	internal sealed class EntitySetInfo {
		public string Kind = "EntitySet";
		public string Url = "";
	    public string Name = "";
	    public string Title = "";
	    public ArgumentList Attributes = new ArgumentList();
	}
}
