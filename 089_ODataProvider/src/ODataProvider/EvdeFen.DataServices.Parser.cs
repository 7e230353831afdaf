/*
 * Builds an in-memory model of an OData service's $metadata document from streamed XML events and
 * records per-service capability flags in a static cache. The constructor creates a
 * ComponentWrapper reader and registers this object as its listener. OnCharacters hands raw text
 * to that reader, and the start and end element callbacks keep a slash-separated path of element
 * names and dispatch on it. They fill the ContentItem result with schemas, entity types, entity
 * sets, singletons, operations, associations, complex and enum types and annotations. References
 * that cannot be settled while streaming, such as base types declared later or property types not
 * yet seen, are parked in pendingDerivedTypes and unresolvedProperties. Finish must run after the
 * whole document is fed: it rethrows a captured error, resolves the deferred references and
 * navigation targets, sorts and links, and caches the flags under the service URL, which the
 * static lookups read.
 */
using System;
using System.Globalization;

namespace ODataProvider
{
    internal partial class MetadataParser : ODataClient, IFeedSink, IXmlSink
    {
        /// <summary>
        /// Receives the raw text from OnCharacters; the start-element handling reads the current
        /// element's values from it through ResolveValue and its header name/owner pairs.
        /// </summary>
        internal ComponentWrapper Reader;

        /// <summary>
        /// Set through SetCollecting. When false, the key, property, navigation, constraint,
        /// complex type and enum branches of OnStartElement are skipped, and Finish does not retry
        /// deferred property types.
        /// </summary>
        private bool collectColumns;
        /// <summary>
        /// First exception captured by a callback. Once it is set, further text and start elements
        /// are ignored and the path is no longer popped. Finish rethrows it, and only ResetResult
        /// clears it.
        /// </summary>
        private System.Exception error;

        /// <summary>
        /// Association most recently opened; its End and ReferentialConstraint children write into
        /// it, so they rely on their parent Association having been seen first.
        /// </summary>
        private ParseState currentAssociation;

        /// <summary>
        /// Entity type most recently opened; later key, property, navigation, constraint and
        /// annotation elements attach to it.
        /// </summary>
        private SchemaNode2 currentEntityType;
        /// <summary>
        /// Receives the Property children of a ComplexType; the EnumType branch also assigns its
        /// PrimitiveProperty here.
        /// </summary>
        private StructuralType currentComplexType;
        /// <summary>
        /// Schema most recently opened, into which entity types, sets, operations, associations and
        /// complex types are stored.
        /// </summary>
        private SchemaInfo2 currentSchema;
        /// <summary>
        /// Holds every parsed schema in Entries in document order; its Text is the normalised
        /// service URL, and Finish sets its Score to the detected OData version.
        /// </summary>
        private ContentItem result;
        /// <summary>
        /// Service URL with a trailing slash, used as the key into the static cache.
        /// </summary>
        private string serviceUrl;

        /// <summary>
        /// True from the Transformations PropertyValue start until the closing PropertyValue, while
        /// String values inside are checked for aggregate, filter and groupby.
        /// </summary>
        private bool inTransformations;
        /// <summary>
        /// Read once from the context's getannotations value, default false; gates every annotation
        /// branch.
        /// </summary>
        private bool getAnnotations;

        /// <summary>
        /// Read once from the context's getfunctions value, default false; gates the function,
        /// action, import, return type and parameter branches.
        /// </summary>
        private bool getFunctions;

        /// <summary>
        /// Element names from the root to the current element joined by slashes, keeping their
        /// case, for example "/Edmx/DataServices/Schema/EntityType/Property"; a start element
        /// appends a segment and an end element removes the last one.
        /// </summary>
        private string path = "";
        /// <summary>
        /// Text supplied through SetAnnotationText and read in OnEndElement for EnumMember, String
        /// and transformation values.
        /// </summary>
        private string annotationText = "";
        /// <summary>
        /// Entity-type properties whose non-Edm type was not in the current schema's ComplexTypes
        /// when parsed; Finish retries them against every schema.
        /// </summary>
        private ObjectList unresolvedProperties = new ObjectList();

        /// <summary>
        /// Content type from OnFormat; any value other than "XML" turns the first text chunk into
        /// an error.
        /// </summary>
        private string format = "XML";

        /// <summary>
        /// Capability flags gathered while parsing this document; Finish stores it in the static
        /// cache unless the URL already has an entry.
        /// </summary>
        private MetadataCacheEntry cacheEntry = new MetadataCacheEntry();

        /// <summary>
        /// Lowercase attribute names that entity-type Property parsing keeps in dedicated fields,
        /// so they are left out of the property's extra-attribute map; filled by the first
        /// constructor.
        /// </summary>
        private static ItemList<string> standardAttributes = new ItemList<string>();

        /// <summary>
        /// Shared by all instances and keyed by service URL with a trailing slash; written under a
        /// lock in Finish and read by the static lookups.
        /// </summary>
        private static KeyValueMap<string, MetadataCacheEntry> cache = new KeyValueMap<string, MetadataCacheEntry>();

        /// <summary>
        /// Entity types whose BaseType had not been parsed yet, grouped by the BaseType text
        /// exactly as written; an entry is removed once a type whose name matches it is parsed.
        /// </summary>
        private KeyValueMap<string, ItemList<SchemaNode2>> pendingDerivedTypes = new KeyValueMap<string, ItemList<SchemaNode2>>();
        /// <summary>
        /// Takes the service URL from the context's "url" value, letting the value under the empty
        /// key replace it when StringUtil.Nm returns false for that value, then appends "/" so
        /// "svc" and "svc/" share one cache key, matching the normalisation in the static lookups.
        /// It then sets up Reader with this object as listener and fixed settings.
        /// </summary>
        public MetadataParser(IStreamContext context)
            : base() {
            Context = context;
            string url = context.pp("url");
            if (!StringUtil.Nm(context.pp(""))) {
                url = context.pp("");
            }
            if (!url.EndsWith("/")) {
                url += "/";
            }
            // The count is tested again inside the lock, so two constructors that both pass the
            // outer test do not each add the five names.
            if (standardAttributes.y() == 0) {
                lock (standardAttributes) {
                    if (standardAttributes.y() == 0) {
                        standardAttributes.Add("name");
                        standardAttributes.Add("type");
                        standardAttributes.Add("nullable");
                        standardAttributes.Add("unicode");
                        standardAttributes.Add("maxlength");
                    }
                }
            }
            serviceUrl = url;
            result = new ContentItem();
            result.Text = url;
            // Both options use false as the fallback passed to StringUtil.Tx.
            getAnnotations = StringUtil.Tx(context.pp("getannotations"), false);
            getFunctions = StringUtil.Tx(context.pp("getfunctions"), false);
            // Reader is configured before any text arrives; FindValue receives settings as
            // Key=value strings, the same form OnCharset uses later.
            Reader = new ComponentWrapper();
            Reader.SetListener(this);
            Reader.SetBlocking(false);
            Reader.SetFlagEnabled(false);
            Reader.FindValue("CacheContent=false");
        }

        /// <summary>
        /// Must be called before text is fed, since it gates the branches that build properties,
        /// keys and navigations as elements arrive.
        /// </summary>
        public void SetCollecting(bool collecting) { collectColumns = collecting; }

        /// <summary>
        /// Passes the announced charset on to Reader in the Key=value form the constructor uses.
        /// </summary>
        public void OnCharset(string charset)
        {
            Reader.FindValue("Charset=" + charset);
        }
        /// <summary>
        /// Calls the base class overload explicitly; the static SetODataVersion(string) below is a
        /// separate method that only reads the cache.
        /// </summary>
        public void OnNamespaceDeclaration(string version)
        {
            base.SetODataVersion(version);
        }

        public void OnXmlDeclaration(bool standalone)
        {
        }

        public void OnDocumentType(MetadataRequest documentType)
        {
        }

        public void OnEvdefen(string text)
        {
        }

        /// <summary>
        /// A content type containing "xml" or "atom" counts as XML; any other, such as
        /// "application/json", is stored as given and makes OnCharacters record an error.
        /// </summary>
        public void OnFormat(string contentType)
        {
            if (contentType.Contains("xml") || contentType.Contains("atom"))
                format = "XML";
            else
                format = contentType;
        }
        public override ContentItem GetResult()
        {
            return result;
        }

        public void OnWhitespace(string text)
        {
        }
        
        /// <summary>
        /// Forwards each chunk to Reader while no error is recorded and the format is XML.
        /// Otherwise the first chunk records a 500 error naming the format, later chunks are
        /// dropped, and Finish throws.
        /// </summary>
        public void OnCharacters(char[] buffer, int offset, int count)
        {
            if (error == null)
            {
                if (format.Equals("XML"))
                {
                    Reader.R(buffer, offset, count);
                }
                else
                {
                    error = LocalizedErrors.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { format });
                }
            }
        }

        /// <summary>
        /// Clears only the stored error; path, result, cacheEntry and the pending collections keep
        /// what earlier parsing built.
        /// </summary>
        public void ResetResult()
        {
            error = null;
        }
        
        /// <summary>
        /// Normalises the URL as the constructor does and returns the version text Finish cached
        /// for it. It returns "-1.0" when StringUtil.Nm holds for the URL, and null when the
        /// service has no cache entry yet.
        /// </summary>
        public static string GetVersion(string url)
        {
            if (!StringUtil.Nm(url) && !url.EndsWith("/"))
            {
                url += "/";
            }
            else if (StringUtil.Nm(url))
            {
                return "-1.0";
            }
            if (!cache.ContainsKey(url))
            {
                return null;
            }
            return cache.N(url).r;
        }

        /// <summary>
        /// Returns the cached kfe flag for the service, which parsing sets on an
        /// Org.OData.Aggregation.V1.ApplySupported container annotation or an "aggregate"
        /// transformation; false for an empty or uncached URL.
        /// </summary>
        public static bool Invoke(string url)
        {
            if (!StringUtil.Nm(url) && !url.EndsWith("/"))
            {
                url += "/";
            }
            else if (StringUtil.Nm(url))
            {
                return false;
            }
            if (!cache.ContainsKey(url))
            {
                return false;
            }
            return cache.N(url).kfe;
        }

        /// <summary>
        /// Returns the cached h flag, which parsing sets when the Transformations list contains
        /// "groupby"; false for an empty or uncached URL.
        /// </summary>
        public static bool IsGroupableEntry(string url)
        {
            if (!StringUtil.Nm(url) && !url.EndsWith("/"))
            {
                url += "/";
            }
            else if (StringUtil.Nm(url))
            {
                return false;
            }
            if (!cache.ContainsKey(url))
            {
                return false;
            }
            return cache.N(url).h;
        }

        /// <summary>
        /// Reads, and does not change, the cached S flag for the service; false for an empty or
        /// uncached URL.
        /// </summary>
        public static bool SetODataVersion(string url)
        {
            if (!StringUtil.Nm(url) && !url.EndsWith("/"))
            {
                url += "/";
            }
            else if (StringUtil.Nm(url))
            {
                return false;
            }
            if (!cache.ContainsKey(url))
            {
                return false;
            }
            return cache.N(url).S;
        }

        /// <summary>
        /// Must run after the whole document has been fed. A captured error is thrown before the
        /// model is touched: a ConnectorException as it is, anything else wrapped. The model is
        /// then completed schema by schema, with lookups that range over every schema, and the
        /// capability flags are cached once per URL.
        /// </summary>
        public void Finish()
        {
            if (error != null)
            {
                if (error is ConnectorException)
                {
                    throw (ConnectorException)error;
                }
                throw new ConnectorException("xml", StringUtil.CJ(error));
            }
            // Score carries the highest version reported by the edmx and dataservices elements;
            // GetVersion later serves it as text.
            result.Score = ODataVersion;
            // sortcolumns defaults to true. When false, members and navigations stay in document
            // order, and the association constraint linking is skipped too, because it sits inside
            // the same block.
            bool sortColumns = StringUtil.Tx(Context.pp("sortcolumns"), true);
            // Only collecting mode queues deferred lookups, so only it retries them. Each is tried
            // against every schema, and a match in several schemas is applied once per match, so
            // the last match decides kfb.
            if (collectColumns)
            {
                for (int index = 0; index < unresolvedProperties.W(); ++index)
                {
                    UnresolvedProperty unresolved = (UnresolvedProperty)unresolvedProperties.W(index);
                    FeedProperty property = unresolved.Property;
                    foreach (SchemaInfo2 schema in result.Entries)
                    {
                        if (schema.ComplexTypes.ContainsKey(unresolved.TypeName))
                        {
                            ApplyComplexType(schema.ComplexTypes.N(unresolved.TypeName), property, unresolved.EntityType);
                        }
                    }
                }
            }
            foreach (SchemaInfo2 schema in result.Entries)
            {
                // Entity sets are sorted before their types are resolved further down.
                schema.EntitySetList.Sort(new SchemaEntryComparer());
                KeyEnumerator keys = schema.EntityTypes.v();
                while (keys.OUI())
                {
                    string key = (string)keys.OUL();
                    SchemaNode2 entityType = schema.EntityTypes.N(key);
                    foreach (FeedProperty property in entityType.Members)
                    {
                        // A member gets p when its name, bare or prefixed with the schema
                        // namespace, is among the key names. Keys are stored prefixed, so for
                        // namespace "NS" a key "Id" is held as "NS.Id" and the second test
                        // matches, even when the Property preceded its Key element and got h
                        // false.
                        if (entityType.Names.Contains(property.J) || entityType.Names.Contains(schema.Namespace + "." + property.J))
                        {
                            property.p = true;
                        }
                    }
                    // Runs for every entity type whatever sortColumns says.
                    this.ResolveNavigationTypes(entityType);
                }
                if (sortColumns)
                {
                    keys = schema.EntityTypes.v();
                    while (keys.OUI())
                    {
                        string key = (string)keys.OUL();
                        SchemaNode2 entityType = schema.EntityTypes.N(key);
                        // A FeedProperty instance and an EntryNameComparer instance serve as the
                        // comparers for the two sorts.
                        entityType.Members.Sort(new FeedProperty());
                        entityType.Entries.Sort(new EntryNameComparer());
                        // Skips navigations whose Alias StringUtil.Nm flags, which covers v4
                        // navigations since they leave Alias unset. Also skips navigations that
                        // already hold constraints, so only Relationship-based navigations without
                        // constraints are linked here.
                        foreach (EntryNameComparer navigation in entityType.Entries)
                        {
                            if (StringUtil.Nm(navigation.Alias))
                            {
                                continue;
                            }
                            if (navigation.Columns != null && navigation.Columns.y() > 0)
                            {
                                continue;
                            }
                            // The association is looked up first under the schema namespace plus
                            // the Relationship text, then under the text alone, because
                            // associations are stored as namespace plus name. For Relationship
                            // "NS.OrderCustomer", the second form matches in schema NS. The first
                            // match ends the search.
                            foreach (SchemaInfo2 other in result.Entries)
                            {
                                if (other.Associations.ContainsKey(other.Namespace + "." + navigation.Alias))
                                {
                                    if (navigation.Columns == null)
                                    {
                                        navigation.Columns = new ItemList<ReferentialConstraint>();
                                    }
                                    ReferentialConstraint constraint = other.Associations.N(other.Namespace + "." + navigation.Alias).Parser;
                                    navigation.Columns.Add(constraint);
                                    constraint.NavigationProperty = navigation;
                                    // A constraint missing either property name stays attached to
                                    // the navigation but is not indexed in Links.
                                    if (StringUtil.Nm(constraint.DependentProperty) || StringUtil.Nm(constraint.PrincipalProperty))
                                    {
                                        break;
                                    }
                                    // Links is keyed by the dependent and principal property names
                                    // joined by a dot, for example "CustomerId.Id", and one key
                                    // can collect several constraints.
                                    ItemList<ReferentialConstraint> links = entityType.Links.N(constraint.DependentProperty + "." + constraint.PrincipalProperty);
                                    if (links == null)
                                    {
                                        links = new ItemList<ReferentialConstraint>();
                                        entityType.Links.N(constraint.DependentProperty + "." + constraint.PrincipalProperty, links);
                                    }
                                    links.Add(constraint);
                                    break;
                                }
                                // Same steps as above for an association stored under the
                                // Relationship text itself.
                                if (other.Associations.ContainsKey(navigation.Alias))
                                {
                                    if (navigation.Columns == null)
                                    {
                                        navigation.Columns = new ItemList<ReferentialConstraint>();
                                    }
                                    ReferentialConstraint constraint = other.Associations.N(navigation.Alias).Parser;
                                    navigation.Columns.Add(constraint);
                                    constraint.NavigationProperty = navigation;
                                    if (StringUtil.Nm(constraint.DependentProperty) || StringUtil.Nm(constraint.PrincipalProperty))
                                    {
                                        break;
                                    }
                                    ItemList<ReferentialConstraint> links = entityType.Links.N(constraint.DependentProperty + "." + constraint.PrincipalProperty);
                                    if (links == null)
                                    {
                                        links = new ItemList<ReferentialConstraint>();
                                        entityType.Links.N(constraint.DependentProperty + "." + constraint.PrincipalProperty, links);
                                    }
                                    links.Add(constraint);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Entity sets that already have a Node are left alone. For the rest, each schema
                // is tried in turn, and the first schema that yields a type wins.
                foreach (SchemaEntryComparer entitySet in schema.EntitySetList)
                {
                    if (entitySet.Node != null)
                    {
                        continue;
                    }
                    foreach (SchemaInfo2 other in result.Entries)
                    {
                        SchemaNode2 found = null;
                        // Tries the namespace-prefixed identifier, then the identifier as written,
                        // then a leading alias. EntityTypes keys are namespace-qualified, so
                        // "NS.Customer" matches at the second test. For alias "A", "A.Customer"
                        // passes length 2 (alias plus dot) to StringUtil2.d, and the outcome is
                        // tried bare and namespace-prefixed.
                        if (other.EntityTypes.ContainsKey(other.Namespace + "." + entitySet.Identifier))
                        {
                            found = other.EntityTypes.N(other.Namespace + "." + entitySet.Identifier);
                        }
                        else if (other.EntityTypes.ContainsKey(entitySet.Identifier))
                        {
                            found = other.EntityTypes.N(entitySet.Identifier);
                        }
                        else if (entitySet.Identifier.StartsWith(other.Alias + "."))
                        {
                            string unaliased = entitySet.Identifier;
                            unaliased = StringUtil2.d(unaliased, other.Alias.Length + 1);
                            if (other.EntityTypes.ContainsKey(unaliased))
                            {
                                found = other.EntityTypes.N(unaliased);
                            }
                            else if (other.EntityTypes.ContainsKey(other.Namespace + "." + unaliased))
                            {
                                found = other.EntityTypes.N(other.Namespace + "." + unaliased);
                            }
                        }
                        if (found != null)
                        {
                            entitySet.Node = found; break;
                        }
                    }
                }
            }
            // The entry is stored only when the URL has none, so parsing the same service again
            // leaves the first version text and flags in place.
            lock (cache)
            {
                if (!cache.ContainsKey(serviceUrl))
                {
                    // r receives the version as text; for 4.0 the concatenation gives "4".
                    cacheEntry.r = "" + result.Score;
                    cache.N(serviceUrl, cacheEntry);
                }
            }
        }

        /// <summary>
        /// Fills in each navigation's target type and IsHidden flag, differently by version. Finish
        /// calls it after all schemas are parsed, so targets declared in any schema are visible.
        /// </summary>
        private void ResolveNavigationTypes(SchemaNode2 entityType)
        {
            foreach (EntryNameComparer navigation in entityType.Entries)
            {
                if (ODataVersion >= 4.0)
                {
                    // In v4 only the Type text is examined. A Collection( wrapper is handed to
                    // StringUtil2.d with 11, the length of "Collection(", and the length minus
                    // one, and the navigation is marked hidden.
                    string type = navigation.Description;
                    if (type.StartsWith("Collection("))
                    {
                        navigation.Description = StringUtil2.d(type, 11, type.Length - 1);
                        navigation.IsHidden = true;
                    }
                    continue;
                }
                foreach (SchemaInfo2 schema in result.Entries)
                {
                    // Before v4 the Relationship text is looked up in each schema's Associations.
                    // Only the first schema holding it is used, and only its End whose Role equals
                    // the navigation's ToRole.
                    if (navigation.Alias != null && schema.Associations.ContainsKey(navigation.Alias))
                    {
                        foreach (NameValueEntry end in schema.Associations.N(navigation.Alias).Items)
                        {
                            if (!end.Namespace.Equals(navigation.Title))
                            {
                                continue;
                            }
                            foreach (SchemaInfo2 target in result.Entries)
                            {
                                // The End's type is tried as written, then namespace-prefixed,
                                // across all schemas. The found type's Label becomes Description
                                // and its schema namespace becomes Path.
                                if (target.EntityTypes.ContainsKey(end.Key))
                                {
                                    navigation.Description = target.EntityTypes.N(end.Key).Label;
                                    navigation.Path = target.Namespace;
                                    break;
                                }
                                if (target.EntityTypes.ContainsKey(target.Namespace + "." + end.Key))
                                {
                                    navigation.Description = target.EntityTypes.N(target.Namespace + "." + end.Key).Label;
                                    navigation.Path = target.Namespace;
                                    break;
                                }
                            }
                            // Multiplicity "0..1" or "1" leaves the navigation visible; any other
                            // value, such as "*", hides it.
                            if (end.Value.Equals("0..1") || end.Value.Equals("1"))
                            {
                                navigation.IsHidden = false; break;
                            }
                            navigation.IsHidden = true; break;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a leading schema alias with the schema namespace. For alias "Self" and
        /// namespace "My.NS", "Self.Order" becomes "My.NS." followed by what StringUtil2.d returns
        /// for it from offset 5. Names without that alias come back unchanged, as does any name
        /// when the schema has no alias.
        /// </summary>
        private string QualifyName(string name)
        {
            if (!StringUtil.Nm(name) && !StringUtil.Nm(currentSchema.Namespace) && currentSchema.HasAlias && name.StartsWith(currentSchema.Alias + "."))
            {
                string aliased = name;
                name = currentSchema.Namespace + "." + StringUtil2.d(aliased, currentSchema.Alias.Length + 1);
            }
            return name;
        }

        /// <summary>
        /// Supplies the text OnEndElement reads. Nothing in OnEndElement clears it, so a value
        /// stays in place until the next call.
        /// </summary>
        public void SetAnnotationText(string text)
        {
            annotationText = text;
        }

        public void OnText(string text)
        {
        }

        public void OnComment(string text)
        {
        }

        public void OnProcessingInstruction(int kind, string text)
        {
        }

        public void OnStartDocument(string name, string[] values)
        {
        }

        public void OnEndDocument(string name)
        {
        }

        public void OnEntityReference(string name)
        {
        }

        public void OnSkippedEntity(string name)
        {
        }

        public void OnAttributeValue(string name, string value)
        {
        }

        public void OnAttributeName(string name, string value)
        {
        }
        
        /// <summary>
        /// Dispatches on the element name and path in a fixed order; each branch handles one
        /// construct and returns, so the first match wins. An exception from any branch is stored
        /// in error rather than thrown, which stops later start elements from being processed.
        /// </summary>
        public void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            try
            {
                if (error == null)
                {
                    // Pushing happens only while error is null, and OnEndElement pops under the
                    // same condition, so the path stays balanced until an error occurs.
                    path = path + "/" + StripPrefix(qualifiedName);
                    // The path keeps element case, and these lowercase literals are compared
                    // through StringUtil.TL, while the EndsWith tests further down use mixed-case
                    // literals.
                    if (StringUtil.TL(path, "/edmx"))
                    {
                        // Only the exact text "4.0" sets the version here.
                        string version = Reader.ResolveValue("Version");
                        if (!StringUtil.Nm(version) && version.Equals("4.0"))
                        {
                            ODataVersion = 4.0;
                            this.Log2(5, "Set detected ODataVersion based on $metadata to: " + ODataVersion);
                        }
                        return;
                    }
                    if (StringUtil.TL(path, "/edmx/dataservices"))
                    {
                        // Both attributes are parsed with the invariant culture, fall back to -1.0
                        // when absent, and can only raise ODataVersion. With ODataVersion at 2.0,
                        // DataServiceVersion "1.0" and MaxDataServiceVersion "3.0" leave it at
                        // 3.0.
                        double dataServiceVersion = -1.0;
                        double maxDataServiceVersion = -1.0;
                        string versionText = Reader.ResolveValue("DataServiceVersion");
                        string maxVersionText = Reader.ResolveValue("MaxDataServiceVersion");
                        if (!StringUtil.Nm(versionText))
                        {
                            dataServiceVersion = StringUtil.P(versionText, dataServiceVersion, CultureInfo.InvariantCulture);
                        }
                        if (!StringUtil.Nm(maxVersionText))
                        {
                            maxDataServiceVersion = StringUtil.P(maxVersionText, maxDataServiceVersion, CultureInfo.InvariantCulture);
                        }
                        if (dataServiceVersion > ODataVersion)
                        {
                            ODataVersion = dataServiceVersion;
                        }
                        if (maxDataServiceVersion > ODataVersion)
                        {
                            ODataVersion = maxDataServiceVersion;
                        }

                        this.Log2(5, "Set detected ODataVersion based on $metadata to: " + ODataVersion);
                        return;
                    }
                    // Element names are matched on qualifiedName as received, with any prefix
                    // intact, unlike the path segments.
                    if (qualifiedName.Equals("Schema"))
                    {
                        SchemaInfo2 schema = new SchemaInfo2();
                        schema.Namespace = Reader.ResolveValue("Namespace");
                        schema.Alias = Reader.ResolveValue("Alias");
                        schema.HasAlias = !StringUtil.Nm(schema.Alias);
                        currentSchema = schema;
                        result.Entries.Add(schema);
                        return;
                    }
                    // Abstract goes to IsRoot, BaseType to Description and Name to Label, and
                    // every name/owner pair from Reader is copied into AliasMap. The type is
                    // stored under namespace plus name, the key form every EntityTypes lookup here
                    // tries.
                    if (qualifiedName.Equals("EntityType"))
                    {
                        SchemaNode2 entityType = new SchemaNode2();
                        entityType.IsRoot = StringUtil.Tx(Reader.ResolveValue("Abstract"), false);
                        entityType.Description = Reader.ResolveValue("BaseType");
                        entityType.Label = Reader.ResolveValue("Name");
                        for (int index = 0; index < Reader.H(); ++index)
                        {
                            entityType.AliasMap.N(Reader.GetHeaderName(index), Reader.GetHeaderOwner(index));
                        }
                        entityType.Title = currentSchema.Namespace;
                        currentEntityType = entityType;
                        currentSchema.EntityTypes.N(currentSchema.Namespace + "." + entityType.Label, entityType);
                        // A BaseType such as "NS.Base" splits at the last dot into "NS" and
                        // "Base". Its schema is found by alias or namespace, or is the current
                        // schema when there is no dot. A base that is already stored is linked at
                        // once; otherwise the type waits in pendingDerivedTypes under the BaseType
                        // text as written.
                        if (!StringUtil.Nm(entityType.Description))
                        {
                            string baseNamespace = null;
                            string baseName = entityType.Description;
                            if (baseName.IndexOf('.') > -1)
                            {
                                baseNamespace = StringUtil2.d(baseName, 0, baseName.LastIndexOf('.'));
                                baseName = StringUtil2.d(baseName, baseName.LastIndexOf('.') + 1);
                            }
                            SchemaInfo2 baseSchema = null;
                            if (baseNamespace != null)
                            {
                                foreach (SchemaInfo2 schema in result.Entries)
                                {
                                    if (schema.Alias.Equals(baseNamespace) || schema.Namespace.Equals(baseNamespace))
                                    {
                                        baseSchema = schema; break;
                                    }
                                }
                            }
                            else
                            {
                                baseSchema = currentSchema;
                            }
                            ItemList<SchemaNode2> derived = null;
                            if (baseSchema != null && baseSchema.EntityTypes.ContainsKey(baseSchema.Namespace + "." + baseName))
                            {
                                SchemaNode2 baseType = baseSchema.EntityTypes.N(baseSchema.Namespace + "." + baseName);
                                if (baseType.Children == null)
                                {
                                    baseType.Children = new ItemList<SchemaNode2>();
                                }
                                entityType.Parent = baseType;
                                derived = baseType.Children;
                            }
                            else if (pendingDerivedTypes.ContainsKey(entityType.Description))
                            {
                                derived = pendingDerivedTypes.N(entityType.Description);
                            }
                            else
                            {
                                derived = new ItemList<SchemaNode2>();
                                pendingDerivedTypes.N(entityType.Description, derived);
                            }
                            derived.Add(entityType);
                        }
                        // A newly parsed type adopts types waiting on its bare name, its
                        // namespace-prefixed name or its alias-prefixed name, tested in that
                        // order. Only the first matching list is taken and removed. For "Base" in
                        // namespace NS with alias A, an earlier type with BaseType "A.Base" is
                        // found by the third test.
                        ItemList<SchemaNode2> pending;
                        if (pendingDerivedTypes.ContainsKey(entityType.Label))
                        {
                            pending = pendingDerivedTypes.N(entityType.Label);
                            pendingDerivedTypes.C(entityType.Label);
                        }
                        else if (pendingDerivedTypes.ContainsKey(currentSchema.Namespace + "." + entityType.Label))
                        {
                            pending = pendingDerivedTypes.N(currentSchema.Namespace + "." + entityType.Label);
                            pendingDerivedTypes.C(currentSchema.Namespace + "." + entityType.Label);
                        }
                        else if (pendingDerivedTypes.ContainsKey(currentSchema.Alias + "." + entityType.Label))
                        {
                            pending = pendingDerivedTypes.N(currentSchema.Alias + "." + entityType.Label);
                            pendingDerivedTypes.C(currentSchema.Alias + "." + entityType.Label);
                        }
                        else {
                            return;
                        }
                        if (entityType.Children == null)
                        {
                            entityType.Children = new ItemList<SchemaNode2>();
                        }
                        foreach (SchemaNode2 child in pending)
                        {
                            entityType.Children.Add(child);
                            child.Parent = entityType;
                        }
                        return;
                    }
                    // EntityType goes to Identifier, Name goes to SortKey, and other attributes
                    // are kept in Options. The set joins the ordered list and EntitySets, which is
                    // keyed by its entity type, not by its own name.
                    if (qualifiedName.Equals("EntitySet"))
                    {
                        SchemaEntryComparer entitySet = new SchemaEntryComparer();
                        for (int index = 0; index < Reader.H(); ++index)
                        {
                            string attribute = Reader.GetHeaderName(index);
                            if (attribute.Equals("EntityType"))
                            {
                                entitySet.Identifier = Reader.GetHeaderOwner(index);
                            }
                            else if (attribute.Equals("Name"))
                            {
                                entitySet.SortKey = Reader.GetHeaderOwner(index);
                            }
                            else {
                                entitySet.Options.N(attribute, Reader.GetHeaderOwner(index));
                            }
                        }
                        currentSchema.EntitySetList.Add(entitySet);
                        currentSchema.EntitySets.N(entitySet.Identifier, entitySet);
                        return;
                    }
                    // Stored like an entity set, with Type as Identifier and IsCollection set, but
                    // only in EntitySetList, so EntitySets lookups by type do not see it.
                    if (qualifiedName.Equals("Singleton"))
                    {
                        SchemaEntryComparer singleton = new SchemaEntryComparer();
                        for (int index = 0; index < Reader.H(); ++index)
                        {
                            string attribute = Reader.GetHeaderName(index);
                            if (attribute.Equals("Type"))
                            {
                                singleton.Identifier = Reader.GetHeaderOwner(index);
                            }
                            else if (attribute.Equals("Name"))
                            {
                                singleton.SortKey = Reader.GetHeaderOwner(index);
                            }
                            else {
                                singleton.Options.N(attribute, Reader.GetHeaderOwner(index));
                            }
                        }
                        singleton.IsCollection = true;
                        currentSchema.EntitySetList.Add(singleton);
                        return;
                    }
                    // Relies on an EntitySet or Singleton having been added to the current
                    // schema's EntitySetList before this element.
                    if (qualifiedName.Equals("NavigationPropertyBinding"))
                    {
                        currentSchema.EntitySetList.E(currentSchema.EntitySetList.y() - 1).Aliases.N(Reader.ResolveValue("Path"), Reader.ResolveValue("Target"));
                        return;
                    }
                    // Bound and unbound Function and Action elements become operations only when
                    // getfunctions is on. Name and EntitySetPath are read, IsReadOnly marks an
                    // Action, and IsBound sets IsKey when present.
                    if (getFunctions && (qualifiedName.Equals("Function") || qualifiedName.Equals("Action")))
                    {
                        ItemNameComparer operation = new ItemNameComparer();
                        operation.Name = Reader.ResolveValue("Name");
                        operation.Alias = Reader.ResolveValue("EntitySetPath");
                        operation.Name = Reader.ResolveValue("Name");
                        operation.IsReadOnly = qualifiedName.Equals("Action");
                        string isBound = Reader.ResolveValue("IsBound");
                        if (!StringUtil.Nm(isBound))
                        {
                            operation.IsKey = StringUtil.Tx(isBound, operation.IsRequired);
                        }
                        currentSchema.Operations.Add(operation);
                        return;
                    }
                    // An EntityContainer Annotation with the Aggregation ApplySupported term sets
                    // kfe. Every other container annotation is also consumed here and goes no
                    // further.
                    if (path.EndsWith("/EntityContainer/Annotation"))
                    {
                        if ("Org.OData.Aggregation.V1.ApplySupported".Equals(Reader.ResolveValue("Term")))
                        {
                            cacheEntry.kfe = true;
                        }
                        return;
                    }
                    // Transformations are tracked only after ApplySupported has been seen;
                    // OnEndElement then reads the String values inside.
                    if (cacheEntry.kfe && path.EndsWith("/EntityContainer/Annotation/Record/PropertyValue"))
                    {
                        if ("Transformations".Equals(Reader.ResolveValue("Property")))
                        {
                            inTransformations = true;
                        }
                        return;
                    }
                    if (getFunctions)
                    {
                        // An import merges into an unbound operation (IsKey false) of the same
                        // name in the current schema, otherwise it starts a new one; IsComputed
                        // marks it as imported. For a v4 Function "GetTop" followed by
                        // FunctionImport "GetTop", both land on one operation.
                        if (qualifiedName.Equals("FunctionImport") || qualifiedName.Equals("ActionImport"))
                        {
                            ItemNameComparer operation = null;
                            string name = Reader.ResolveValue("Name");
                            foreach (ItemNameComparer candidate in currentSchema.Operations)
                            {
                                if (candidate.Name.Equals(name) && !candidate.IsKey)
                                {
                                    operation = candidate; break;
                                }
                            }
                            if (operation == null)
                            {
                                operation = new ItemNameComparer();
                                operation.Name = Reader.ResolveValue("Name");
                                currentSchema.Operations.Add(operation);
                            }
                            operation.IsComputed = true;
                            // Return type, entity set and entity set path fill only fields
                            // StringUtil.Nm flags, so values already taken from the Function or
                            // its ReturnType are kept.
                            if (StringUtil.Nm(operation.DefaultValue))
                            {
                                operation.DefaultValue = Reader.ResolveValue("ReturnType");
                            }
                            if (StringUtil.Nm(operation.Documentation))
                            {
                                operation.Documentation = Reader.ResolveValue("EntitySet");
                            }
                            if (StringUtil.Nm(operation.Alias))
                            {
                                operation.Alias = Reader.ResolveValue("EntitySetPath");
                            }
                            // IsBindable, IsComposable and IsSideEffecting overwrite IsRequired,
                            // IsUnique and IsReadOnly only when present. HttpMethod is copied into
                            // Namespace without that check.
                            string isBindable = Reader.ResolveValue("IsBindable");
                            string isComposable = Reader.ResolveValue("IsComposable");
                            string isSideEffecting = Reader.ResolveValue("IsSideEffecting");
                            if (!StringUtil.Nm(isBindable))
                            {
                                operation.IsRequired = StringUtil.Tx(isBindable, operation.IsRequired);
                            }
                            if (!StringUtil.Nm(isComposable))
                            {
                                operation.IsUnique = StringUtil.Tx(isComposable, operation.IsUnique);
                            }
                            if (!StringUtil.Nm(isSideEffecting))
                            {
                                operation.IsReadOnly = StringUtil.Tx(isSideEffecting, operation.IsReadOnly);
                            }
                            operation.Namespace = Reader.ResolveValue("HttpMethod");
                            return;
                        }
                    }
                    // A ReturnType child writes its EntitySet, EntitySetPath and Type, with the
                    // alias replaced by the namespace, onto the operation Operations.A() yields,
                    // overwriting the values its parent stored; ReturnTypeInfo only carries them
                    // across.
                    if (getFunctions && qualifiedName.Equals("ReturnType"))
                    {
                        if (path.EndsWith("FunctionImport/ReturnType") || path.EndsWith("ActionImport/ReturnType") || path.EndsWith("Function/ReturnType") || path.EndsWith("Action/ReturnType"))
                        {
                            ReturnTypeInfo returnType = new ReturnTypeInfo();
                            returnType.T = Reader.ResolveValue("EntitySet");
                            returnType.N = Reader.ResolveValue("EntitySetPath");
                            returnType.J = QualifyName(Reader.ResolveValue("Type"));
                            ItemNameComparer operation = currentSchema.Operations.A();
                            operation.DefaultValue = returnType.J;
                            operation.Documentation = returnType.T;
                            operation.Alias = returnType.N;
                            return;
                        }
                    }
                    // Type, Mode and Name go to Text, Label and Id. MaxLength and SRID are
                    // converted when present, and Precision and Scale only when they also pass
                    // StringUtil.Cr. The parameter is appended to the Items of the operation
                    // Operations.A() yields.
                    if (getFunctions && ((qualifiedName.Equals("Parameter") && path.EndsWith("FunctionImport/Parameter")) || (path.EndsWith("ActionImport/ReturnType") || path.EndsWith("Function/Parameter") || path.EndsWith("Action/Parameter"))))
                    {
                        ItemRecord parameter = new ItemRecord();
                        parameter.Text = Reader.ResolveValue("Type");
                        string maxLength = Reader.ResolveValue("MaxLength");
                        string nullable = Reader.ResolveValue("Nullable");
                        string precision = Reader.ResolveValue("Precision");
                        string scale = Reader.ResolveValue("Scale");
                        string srid = Reader.ResolveValue("SRID");
                        if (!StringUtil.Nm(maxLength))
                        {
                            parameter.Position = StringUtil.NG(maxLength);
                        }
                        if (!StringUtil.Nm(nullable))
                        {
                            parameter.IsActive = StringUtil.Tx(nullable, parameter.IsActive);
                        }
                        if (!StringUtil.Nm(precision) && StringUtil.Cr(precision))
                        {
                            parameter.Start = StringUtil.NG(precision);
                        }
                        if (!StringUtil.Nm(scale) && StringUtil.Cr(scale))
                        {
                            parameter.Length = StringUtil.NG(scale);
                        }
                        if (!StringUtil.Nm(srid))
                        {
                            parameter.Limit = StringUtil.NG(srid);
                        }
                        parameter.Label = Reader.ResolveValue("Mode");
                        parameter.Id = Reader.ResolveValue("Name");
                        currentSchema.Operations.A().Items.Add(parameter);
                        return;
                    }
                    // Pre-v4 associations are stored under namespace plus name and become
                    // currentAssociation for the End and ReferentialConstraint children that
                    // follow.
                    if (qualifiedName.Equals("Association"))
                    {
                        ParseState association = new ParseState();
                        association.Text = Reader.ResolveValue("Name");
                        currentAssociation = association;
                        currentSchema.Associations.N(currentSchema.Namespace + "." + association.Text, association);
                        return;
                    }
                    // Each End records Multiplicity as Value, Role as Namespace and the
                    // alias-resolved Type as Key. It is added only when Associations.B() is above
                    // zero.
                    if (path.EndsWith("Association/End"))
                    {
                        if (currentSchema.Associations.B() > 0)
                        {
                            NameValueEntry end = new NameValueEntry();
                            end.Value = Reader.ResolveValue("Multiplicity");
                            end.Namespace = Reader.ResolveValue("Role");
                            end.Key = QualifyName(Reader.ResolveValue("Type"));
                            currentAssociation.Items.Add(end);
                        }
                        return;
                    }
                    if (path.EndsWith("Association/ReferentialConstraint/Principal"))
                    {
                        currentAssociation.Parser.PrincipalRole = Reader.ResolveValue("Role");
                        return;
                    }
                    if (path.EndsWith("Association/ReferentialConstraint/Dependent"))
                    {
                        currentAssociation.Parser.DependentRole = Reader.ResolveValue("Role");
                        return;
                    }
                    // These PropertyRef paths end in "/PropertyRef", so the Principal and
                    // Dependent tests above never catch them. Each PropertyRef overwrites the
                    // stored name, so for a composite key only the last name remains.
                    if (path.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef"))
                    {
                        currentAssociation.Parser.PrincipalProperty = Reader.ResolveValue("Name");
                        return;
                    }
                    if (path.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef"))
                    {
                        currentAssociation.Parser.DependentProperty = Reader.ResolveValue("Name");
                        return;
                    }
                    // Entity-set annotations, including nested paths StringUtil.TI matches, go to
                    // the Fields of the entry EntitySetList.A() yields, created on first use.
                    // AddAnnotation decides from the path whether to start an annotation or extend
                    // one.
                    if (getAnnotations && StringUtil.TI(path, "EntitySet/Annotation", true))
                    {
                        SchemaEntryComparer entitySet = currentSchema.EntitySetList.A();
                        if (entitySet.Fields == null)
                        {
                            entitySet.Fields = new ItemList<SchemaEntry2>();
                        }
                        this.AddAnnotation(entitySet.Fields, path);
                        return;
                    }
                    // Only the Annotation element directly under an entity type matches here, not
                    // its nested records.
                    if (getAnnotations && StringUtil.TL(path, "/edmx/dataservices/schema/entitytype/annotation"))
                    {
                        if (currentEntityType.Fields == null)
                        {
                            currentEntityType.Fields = new ItemList<SchemaEntry2>();
                        }
                        this.AddAnnotation(currentEntityType.Fields, path);
                        return;
                    }
                    // All remaining constructs are parsed only in collecting mode.
                    if (collectColumns)
                    {
                        // Key names are stored namespace-prefixed, for example "NS.Id", the form
                        // the Property branch and Finish test.
                        if (qualifiedName.Equals("PropertyRef") && StringUtil.TL(path, "/edmx/dataservices/schema/entitytype/key/propertyref"))
                        {
                            currentEntityType.Names.Add(currentSchema.Namespace + "." + Reader.ResolveValue("Name"));
                            return;
                        }
                        // Name, normalised Edm type, Nullable (default true), MaxLength, Scale and
                        // Precision fill dedicated fields. h records key membership, which works
                        // only when the Key element came first; the p marking in Finish does not
                        // depend on that order.
                        if (qualifiedName.Equals("Property") && StringUtil.TL(path, "/edmx/dataservices/schema/entitytype/property"))
                        {
                            FeedProperty property = new FeedProperty();
                            property.J = Reader.ResolveValue("Name");
                            property.T = ODataFormatter.NormalizeEdmType(Reader.ResolveValue("Type"));
                            property.r = StringUtil.Tx(Reader.ResolveValue("Nullable"), true);
                            property.N = Reader.ResolveValue("MaxLength");
                            if (!StringUtil.Nm(Reader.ResolveValue("Scale")) && StringUtil.Cr(Reader.ResolveValue("Scale")))
                            {
                                property.kfc = StringUtil.Tk(Reader.ResolveValue("Scale"), property.kfc);
                            }
                            if (!StringUtil.Nm(Reader.ResolveValue("Precision")) && StringUtil.Cr(Reader.ResolveValue("Precision")))
                            {
                                property.kfd = StringUtil.Tk(Reader.ResolveValue("Precision"), property.kfd);
                            }
                            // Names are lowercased before the standardAttributes lookup, so
                            // "MaxLength" stays out of s while other attributes are kept.
                            for (int index = 0; index < Reader.H(); ++index)
                            {
                                if (standardAttributes.IndexOf(Reader.GetHeaderName(index).ToLower()) == -1)
                                {
                                    property.s.N(Reader.GetHeaderName(index), Reader.GetHeaderOwner(index));
                                }
                            }
                            if (currentEntityType.Names.Contains(currentSchema.Namespace + "." + property.J))
                            {
                                property.h = true;
                            }
                            else
                            {
                                property.h = false;
                            }
                            currentEntityType.Members.Add(property);
                            currentEntityType.MemberMap.N(property.J, property);
                            string typeName = property.T;
                            // A Collection( wrapper goes through StringUtil2.d with 11, the length
                            // of "Collection(", and the length minus one. T takes the result and S
                            // marks the collection.
                            if (property.T.IndexOf("Collection(") == 0)
                            {
                                typeName = StringUtil2.d(typeName, 11, typeName.Length - 1);
                                property.T = typeName;
                                property.S = true;
                            }
                            // Types outside Edm. are linked to a complex or enum type now or
                            // queued for Finish.
                            this.ResolvePropertyType(property, typeName);
                            return;
                        }
                        // A property annotation attaches to the member Members.A() yields; any
                        // other Annotation reaching this point is consumed without effect.
                        if (getAnnotations && qualifiedName.Equals("Annotation"))
                        {
                            if (StringUtil.TL(path, "/edmx/dataservices/schema/entitytype/property/annotation"))
                            {
                                FeedProperty property = currentEntityType.Members.A();
                                if (property.I == null)
                                {
                                    property.I = new ItemList<SchemaEntry2>();
                                }
                                this.AddAnnotation(property.I, path);
                            }
                            return;
                        }
                        // v4 reads ContainsTarget (looked up as "containstarget"), Partner, Type
                        // and Nullable (default true). Earlier versions read ToRole, FromRole and
                        // Relationship, which ResolveNavigationTypes and Finish use to reach the
                        // association.
                        if (qualifiedName.Equals("NavigationProperty"))
                        {
                            EntryNameComparer navigation = new EntryNameComparer();
                            navigation.Name = Reader.ResolveValue("Name");
                            if (ODataVersion >= 4.0)
                            {
                                if (!StringUtil.Nm(Reader.ResolveValue("containstarget")))
                                {
                                    navigation.IsDefault = StringUtil.Tx(Reader.ResolveValue("containstarget"), false);
                                }
                                navigation.Label = Reader.ResolveValue("Partner");
                                navigation.Description = Reader.ResolveValue("Type");
                                navigation.IsVisible = StringUtil.Tx(Reader.ResolveValue("Nullable"), true);
                            }
                            else
                            {
                                navigation.Title = Reader.ResolveValue("ToRole");
                                navigation.Prefix = Reader.ResolveValue("FromRole");
                                navigation.Alias = Reader.ResolveValue("Relationship");
                            }
                            currentEntityType.Entries.Add(navigation);
                            return;
                        }
                        // In v4 the constraint joins the navigation Entries.A() yields and is
                        // indexed in Links under its Property name; a member of that name in
                        // MemberMap gets the navigation in i. The ReferentialConstraint element
                        // inside a pre-v4 Association also arrives here, and the version check
                        // skips it.
                        if (qualifiedName.Equals("ReferentialConstraint"))
                        {
                            if (ODataVersion >= 4.0 && currentEntityType.Entries.y() > 0)
                            {
                                EntryNameComparer navigation = currentEntityType.Entries.A();
                                ReferentialConstraint constraint = new ReferentialConstraint();
                                constraint.PropertyName = Reader.ResolveValue("Property");
                                constraint.ReferencedPropertyName = Reader.ResolveValue("ReferencedProperty");
                                if (navigation.Columns == null)
                                {
                                    navigation.Columns = new ItemList<ReferentialConstraint>();
                                }
                                navigation.Columns.Add(constraint);
                                constraint.NavigationProperty = navigation;
                                ItemList<ReferentialConstraint> links = currentEntityType.Links.N(constraint.PropertyName);
                                if (links == null)
                                {
                                    links = new ItemList<ReferentialConstraint>(); currentEntityType.Links.N(constraint.PropertyName, links);
                                }
                                links.Add(constraint);
                                if (currentEntityType.MemberMap.ContainsKey(constraint.PropertyName))
                                {
                                    currentEntityType.MemberMap.N(constraint.PropertyName).i = navigation;
                                }
                            }
                            return;
                        }
                        // BaseType goes to Prefix and OpenType to IsAbstract. The type is stored
                        // under namespace plus name and receives the Property children that
                        // follow.
                        if (qualifiedName.Equals("ComplexType"))
                        {
                            StructuralType complexType = new StructuralType();
                            complexType.Name = Reader.ResolveValue("Name");
                            complexType.Prefix = Reader.ResolveValue("BaseType");
                            complexType.IsAbstract = StringUtil.Tx(Reader.ResolveValue("OpenType"), false);
                            complexType.BaseNamespace = currentSchema.Namespace;
                            currentComplexType = complexType;
                            currentSchema.ComplexTypes.N(complexType.BaseNamespace + "." + complexType.Name, currentComplexType);
                            return;
                        }
                        // Enum types share the ComplexTypes map as PrimitiveProperty instances,
                        // with IsFlags in IsNullable and UnderlyingType in TypeName;
                        // ResolvePropertyType recognises them by that class.
                        if (qualifiedName.Equals("EnumType"))
                        {
                            PrimitiveProperty enumType = new PrimitiveProperty();
                            enumType.Name = Reader.ResolveValue("Name");
                            string isFlags = Reader.ResolveValue("IsFlags");
                            string underlyingType = Reader.ResolveValue("UnderlyingType");
                            if (!StringUtil.Nm(isFlags))
                            {
                                enumType.IsNullable = StringUtil.Tx(isFlags, false);
                            }
                            if (!StringUtil.Nm(underlyingType))
                            {
                                enumType.TypeName = underlyingType;
                            }
                            enumType.BaseNamespace = currentSchema.Namespace;
                            currentComplexType = enumType;
                            currentSchema.ComplexTypes.N(enumType.BaseNamespace + "." + enumType.Name, currentComplexType);
                            return;
                        }
                        // Complex-type properties keep the Type text without normalisation, copy
                        // every attribute into s without the standard-name filter, and have h
                        // false. For a collection, S is set while T keeps the wrapper, and only
                        // the unwrapped name is resolved.
                        if (qualifiedName.Equals("Property") && StringUtil.TL(path, "/edmx/dataservices/schema/complextype/property"))
                        {
                            FeedProperty property = new FeedProperty();
                            property.J = Reader.ResolveValue("Name");
                            property.T = Reader.ResolveValue("Type");
                            property.r = StringUtil.Tx(Reader.ResolveValue("Nullable"), true);
                            property.N = Reader.ResolveValue("MaxLength");
                            property.h = false;
                            string typeName = property.T;
                            if (property.T.IndexOf("Collection(") == 0)
                            {
                                property.S = true;
                                typeName = StringUtil2.d(typeName, 11, typeName.Length - 1);
                            }
                            this.ResolvePropertyType(property, typeName);
                            for (int index = 0; index < Reader.H(); ++index)
                            {
                                property.s.N(Reader.GetHeaderName(index), Reader.GetHeaderOwner(index));
                            }
                            currentComplexType.Properties.Add(property);
                            return;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The exception is kept for Finish to throw, and the error check at the top skips
                // every later start element.
                error = ex;
            }
        }

        /// <summary>
        /// For an Annotation element it starts a new entry, with Term as Name and the other
        /// attributes in Attributes. For a PropertyValue inside an annotation Record, it adds that
        /// element's attributes to the entry annotations.A() yields. Any other path adds nothing.
        /// </summary>
        private void AddAnnotation(ItemList<SchemaEntry2> annotations, string elementPath)
        {
            if (elementPath.EndsWith("/Annotation"))
            {
                SchemaEntry2 annotation = new SchemaEntry2();
                for (int index = 0; index < Reader.H(); ++index)
                {
                    if (Reader.GetHeaderName(index).Equals("Term"))
                    {
                        annotation.Name = Reader.GetHeaderOwner(index);
                    }
                    else
                    {
                        annotation.Attributes.N(Reader.GetHeaderName(index), Reader.GetHeaderOwner(index));
                    }
                }
                annotations.Add(annotation);
                return;
            }
            if (StringUtil.TI(elementPath, "/Annotation/Record/", true) && elementPath.EndsWith("PropertyValue"))
            {
                for (int index = 0; index < Reader.H(); ++index)
                {
                    annotations.A().Attributes.N(Reader.GetHeaderName(index), Reader.GetHeaderOwner(index));
                }
            }
        }

        /// <summary>
        /// The annotation checks run before the path is popped, so the path still ends with the
        /// closing element. EnumMember text is appended to Keys of the current property's last
        /// annotation, and String text is stored as a "String" attribute; both need non-empty
        /// annotationText. Unlike start elements, these run even after an error.
        /// </summary>
        public void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            try
            {
                qualifiedName = StripPrefix(qualifiedName);
                if (getAnnotations && qualifiedName.Equals("EnumMember") && collectColumns && !StringUtil.Nm(this.annotationText) && StringUtil.TL(path, "/edmx/dataservices/schema/entitytype/property/annotation/enummember"))
                {
                    SchemaEntry2 annotation = currentEntityType.Members.A().I.A();
                    if (annotation.Keys == null)
                    {
                        annotation.Keys = new ItemList<string>();
                    }
                    annotation.Keys.Add(this.annotationText);
                }
                else if (getAnnotations && qualifiedName.Equals("String") && collectColumns && !StringUtil.Nm(this.annotationText))
                {
                    if (StringUtil.TL(path, "/edmx/dataservices/schema/entitytype/property/annotation/string"))
                    {
                        FeedProperty property = currentEntityType.Members.A();

                        if (property.I == null)
                        {
                            property.I = new ItemList<SchemaEntry2>();
                        }
                        property.I.A().Attributes.N("String", this.annotationText);
                    }
                    else if (getAnnotations && StringUtil.TL(path, "/edmx/dataservices/schema/entitytype/annotation/string"))
                    {
                        if (currentEntityType.Fields == null)
                        {
                            currentEntityType.Fields = new ItemList<SchemaEntry2>();
                        }
                        currentEntityType.Fields.A().Attributes.N("String", this.annotationText);
                    }
                }
                // Removes the last "/segment"; skipped once an error is set, matching the push in
                // OnStartElement.
                if (error == null)
                {
                    path = StringUtil2.d(path, 0, path.LastIndexOf('/'));
                }
                // Transformation names set kfe for "aggregate", p for "filter" and h for
                // "groupby"; the closing PropertyValue ends the list.
                if (inTransformations)
                {
                    if (qualifiedName.Equals("PropertyValue"))
                    {
                        inTransformations = false;
                    }
                    else if (qualifiedName.Equals("String"))
                    {
                        if (this.annotationText.Equals("aggregate"))
                        {
                            cacheEntry.kfe = true;
                        }
                        else if (this.annotationText.Equals("filter"))
                        {
                            cacheEntry.p = true;
                        }
                        else if (this.annotationText.Equals("groupby"))
                        {
                            cacheEntry.h = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                error = ex;
            }
        }

        /// <summary>
        /// Edm. types need nothing. Other names are looked up as written in the current schema's
        /// ComplexTypes, keyed by namespace plus name. A hit is applied at once, and an enum hit
        /// also appends ".Edm.String" to T. A miss, such as a type declared later or in another
        /// schema, is queued with its alias replaced so Finish can match every schema's keys.
        /// </summary>
        private void ResolvePropertyType(FeedProperty property, string typeName)
        {
            if (!typeName.StartsWith("Edm."))
            {
                if (currentSchema.ComplexTypes.ContainsKey(typeName))
                {
                    ApplyComplexType(currentSchema.ComplexTypes.N(typeName), property, currentEntityType);
                    if (property.kfb is PrimitiveProperty)
                    {
                        property.T += ".Edm.String";
                    }
                    return;
                }

                UnresolvedProperty unresolved = new UnresolvedProperty();
                unresolved.EntityType = currentEntityType;
                unresolved.Property = property;
                unresolved.TypeName = QualifyName(typeName);
                unresolvedProperties.Add(unresolved);
            }
        }

        /// <summary>
        /// Sets kfb to the given type. When that type's BaseType text names a complex type in any
        /// schema, it repeats with that base, so for C based on B based on A, kfb ends as A. A base
        /// that cannot be found stops the walk at the last type reached.
        /// </summary>
        private void ApplyComplexType(StructuralType complexType, FeedProperty property, SchemaNode2 entityType)
        {
            property.kfb = complexType;
            if (!StringUtil.Nm(complexType.Prefix))
            {
                StructuralType baseType = null;
                foreach (SchemaInfo2 schema in result.Entries)
                {
                    if (schema.ComplexTypes.ContainsKey(complexType.Prefix))
                    {
                        baseType = schema.ComplexTypes.N(complexType.Prefix);
                        break;
                    }
                }
                if (baseType != null)
                {
                    ApplyComplexType(baseType, property, entityType);
                }
            }
        }

        /// <summary>
        /// Hands the name and the position after its first colon to StringUtil2.d; a name without a
        /// colon is returned unchanged.
        /// </summary>
        private string StripPrefix(string name)
        {
            if (name.IndexOf(':') != -1)
            {
                return StringUtil2.d(name, name.IndexOf(':') + 1);
            }
            return name;
        }

        public void OnFinish()
        {
        }
    }

    /// <summary>
    /// A deferred type lookup: the property to complete, the entity type it belongs to, and the
    /// alias-resolved type name Finish searches for.
    /// </summary>
    internal sealed class UnresolvedProperty
    {
        public SchemaNode2 EntityType;
        public FeedProperty Property;
        public string TypeName = "";
        public UnresolvedProperty()
            : base()
        {
        }
    }
    /// <summary>
    /// Holds either form of a constraint. Pre-v4 associations fill the role and property pairs, and
    /// v4 navigation constraints fill PropertyName and ReferencedPropertyName. NavigationProperty
    /// is set when the constraint is attached to a navigation.
    /// </summary>
    internal class ReferentialConstraint
    {
        /// <summary>
        /// Set only by the constructor that takes a ParseState.
        /// </summary>
        public ParseState Association;
        public EntryNameComparer NavigationProperty;
        public string PrincipalRole = "";
        public string PrincipalProperty = "";
        public string DependentRole = "";
        public string DependentProperty = "";
        public string PropertyName = "";
        public string ReferencedPropertyName = "";
        public ReferentialConstraint()
            : base()
        {
        }

        public ReferentialConstraint(ParseState association)
        {
            Association = association;
        }
    }

    /// <summary>
    /// One parsed Schema element. Its maps are keyed by namespace plus name, except EntitySets,
    /// which is keyed by entity type identifier.
    /// </summary>
    internal class SchemaInfo2
    {
        /// <summary>
        /// Set when StringUtil.Nm returns false for the Alias attribute; QualifyName rewrites names
        /// only when it is true.
        /// </summary>
        public bool HasAlias;
        public KeyValueMap<string, SchemaNode2> EntityTypes = new KeyValueMap<string, SchemaNode2>();
        public KeyValueMap<string, SchemaEntryComparer> EntitySets = new KeyValueMap<string, SchemaEntryComparer>();
        /// <summary>
        /// Holds both complex types and enum types, told apart by their class.
        /// </summary>
        public KeyValueMap<string, StructuralType> ComplexTypes = new KeyValueMap<string, StructuralType>();
        /// <summary>
        /// Functions, actions and imports in document order; an import is merged into an earlier
        /// unbound operation of the same name instead of being added twice.
        /// </summary>
        public ItemList<ItemNameComparer> Operations = new ItemList<ItemNameComparer>();

        public KeyValueMap<string, ParseState> Associations = new KeyValueMap<string, ParseState>();
        /// <summary>
        /// Entity sets and singletons in document order until Finish sorts it; the binding and
        /// annotation branches write into entries of this list.
        /// </summary>
        public ItemList<SchemaEntryComparer> EntitySetList = new ItemList<SchemaEntryComparer>();

        /// <summary>
        /// Both start empty and are replaced by whatever Reader returns for the Schema element's
        /// Namespace and Alias attributes.
        /// </summary>
        public string Namespace = "";
        public string Alias = "";
        public SchemaInfo2()
            : base()
        {
        }
    }
}
