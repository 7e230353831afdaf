/*
 * Builds SchemaModel trees from a JSON Schema document while it is streamed, by overriding the
 * JsonStream callbacks OpenElement, SetValue and CloseElement. Each event copies currentPath from
 * rootPath, maps the element name to a keyword code and tracks brace depth. Work starts once
 * StartSchema sees a root keyword or the configured schemaPath. After that, AddOnOpen starts a
 * SchemaModel for each property name or hands a new SchemaFrame to frames.o when a properties or
 * subschema keyword opens, and SetValue gathers array values into pendingValues. AddOnClose stores
 * attributes, attaches finished schemas to the frame from frames.k(), and adds the whole schema to
 * schemas when the root closes.
 */
namespace DataAccess
{
    class JsonSchemaParser : JsonStream
    {
        /// <summary>
        /// The schema for the property name now open; set back to null once it is attached or
        /// handed to a new frame.
        /// </summary>
        private SchemaModel currentSchema = null;



        /// <summary>
        /// Values collected by SetValue inside an array; consumed and reset to null by type,
        /// required, dependentRequired and other keywords.
        /// </summary>
        private ItemList<string> pendingValues = null;

        /// <summary>
        /// Path of the current event, copied from rootPath on each open and close.
        /// </summary>
        private string currentPath = null;

        /// <summary>
        /// False until StartSchema matches; while false, opens only test for a schema start and
        /// closes only reach the base class.
        /// </summary>
        private bool inSchema = false;



        /// <summary>
        /// Set inside a nested properties or dependentSchemas level; recomputed by
        /// UpdateRecursionFlag at the start of each AddOnOpen and AddOnClose.
        /// </summary>
        private bool inRecursion = false;



        /// <summary>
        /// Finished top-level schemas, added when the root keyword closes or when StartSchema
        /// begins a new schema while one is still open.
        /// </summary>
        private ItemList<SchemaModel> schemas = new ItemList<SchemaModel>();



        /// <summary>
        /// Names that are not taken as property names when opened, unless inRecursion is set.
        /// </summary>
        private ItemList<string> reservedKeywords = new ItemList<string>();



        /// <summary>
        /// Names stored in a schema's Constraints map; some of them are also in reservedKeywords.
        /// </summary>
        private ItemList<string> constraintKeywords = new ItemList<string>();



        /// <summary>
        /// Frames for schemas whose child schemas are still being read.
        /// </summary>
        private ElementStack<SchemaFrame> frames = new ElementStack<SchemaFrame>();



        /// <summary>
        /// Entries of the dependentRequired object being read, each mapping a name to its collected
        /// values.
        /// </summary>
        private KeyValueMap<string, ItemList<string>> dependentRequired = new KeyValueMap<string, ItemList<string>>();



        /// <summary>
        /// Path at which the schema is expected; set by InitializePaths.
        /// </summary>
        private string schemaPath = "";



        /// <summary>
        /// Name of the innermost open properties, subschema or dependentRequired keyword, or "root"
        /// at the schema start; restored from the frame key when that keyword closes.
        /// </summary>
        private string parentKey = "";



        /// <summary>
        /// Name of the previous open or close event, used to tell whether a name's value ended with
        /// "}".
        /// </summary>
        private string previousElement = "";



        /// <summary>
        /// Keyword code of the current element; -1 when the name is not a known keyword.
        /// </summary>
        private int keyword = -1;



        /// <summary>
        /// Keyword code of parentKey.
        /// </summary>
        private int parentKeyword = -1;



        /// <summary>
        /// Brace nesting level; it starts at -1, so the first "{" gives 0.
        /// </summary>
        private int depth = -1;



        /// <summary>
        /// Depths at which nested properties or dependentSchemas content begins; trimmed as braces
        /// close.
        /// </summary>
        private ItemList<int> recursionDepths = new ItemList<int>();



        /// <summary>
        /// First depth recorded for each path that opened a nested level.
        /// </summary>
        private KeyValueMap<string, int> depthByPath = new KeyValueMap<string, int>();



        /// <summary>
        /// These codes match the numbers returned by GetKeywordCode.
        /// </summary>
        private static int KeywordRoot = 0;



        private static int KeywordProperties = 1;



        private static int KeywordId = 2;



        private static int KeywordType = 3;



        private static int KeywordChildren = 4;



        private static int KeywordDefinitions = 5;



        private static int KeywordContains = 6;



        private static int KeywordItems = 7;



        private static int KeywordDependentSchemas = 8;



        private static int KeywordDependentRequired = 9;



        private static int KeywordRef = 10;



        private static int KeywordAllOf = 11;



        private static int KeywordAnyOf = 12;



        private static int KeywordOneOf = 13;



        private static int KeywordTitle = 14;



        private static int KeywordDescription = 15;



        private static int KeywordRequired = 16;



        private static int KeywordSchema = 17;



        /// <summary>
        /// Codes 18 and 19 are used only by TrackDepth to count braces.
        /// </summary>
        private static int KeywordOpenBrace = 18;



        private static int KeywordCloseBrace = 19;

        public JsonSchemaParser() : base(new JsonKeywordSetFactory().o())
        {

        }

        /// <summary>
        /// Override methods.
        /// </summary>

        /// <param name="paths">The XPath of the first found DOM node.</param>
        public override void InitializePaths(ItemList2<string> paths)
        {
            // Base initialization runs first, then a single path is chosen: the default
            // "/json/$jsonSchema" when paths.tG() is 0, an exception when it is above 1, and
            // otherwise paths.yG(0).
            base.InitializePaths(paths);
            if (paths.tG() == 0)
            {
                this.schemaPath = "/json/$jsonSchema";
            }
            else
            {
                if (paths.tG() > 1)
                {
                    throw new ProviderException("JsonSchemaReader", "Only 1 repeat xPath supported!");
                }
                this.schemaPath = paths.yG(0);
            }
            // The keyword lists are filled here, so reserved and constraint checks see empty lists
            // until this has run; each further call adds the names again.
            this.InitializeKeywords();
        }

        /// <summary>
        /// This is the SAX DOM method override for that is used for start elements.
        /// </summary>
        /// <param name="element">The XPath of the SAX DOM tokens location.</param>
        public override void OpenElement(string element)
        {
            // The base call comes first, so currentPath is read from rootPath only after the base
            // has handled this element.
            base.OpenElement(element);
            this.currentPath = this.rootPath.ToString();
            this.keyword = this.GetKeywordCode(element);
            // Depth is updated before the branch, so a "{" already counts toward depth inside
            // AddOnOpen.
            this.TrackDepth(this.keyword);
            if (!this.inSchema)
            {
                this.StartSchema(element);
            }
            else
            {
                this.AddOnOpen(element);
            }
            // Recorded after handling, so AddOnOpen still sees the element that came before this
            // one.
            this.previousElement = element;
        }

        /// <summary>
        /// This is the SAX DOM method override for that is used for object array elements.
        /// </summary>
        /// <param name="element">The XPath of the SAX DOM tokens location.</param>
        public override void SetValue(string element)
        {
            base.SetValue(element);
            if (!this.inSchema)
            {
                return;
            }
            // A value is collected only when the writer entry read by S at x() - 1 is "["; the
            // list is created on the first such value.
            if (this.writer.S(this.writer.x() - 1).Equals("["))
            {
                if (this.pendingValues == null)
                {
                    this.pendingValues = new ItemList<string>();
                }
                this.pendingValues.Add(this.currentValue);
            }
        }

        /// <summary>
        /// This is the SAX DOM method override for that is used for end elements.
        /// </summary>
        /// <param name="element">The XPath of the SAX DOM tokens location.</param>
        public override void CloseElement(string element)
        {
            // Path, keyword and depth are taken before base.CloseElement runs, so AddOnClose sees
            // the state from before the base's own close handling.
            this.currentPath = this.rootPath.ToString();
            this.keyword = this.GetKeywordCode(element);
            this.TrackDepth(this.keyword);
            if (!this.inSchema)
            {
                base.CloseElement(element);
                return;
            }
            // AddOnClose runs before the base close, and previousElement is updated after both.
            this.AddOnClose(element);
            base.CloseElement(element);
            this.previousElement = element;
        }

        /// <summary>
        /// Overridden with an empty body, so this call does nothing in this class.
        /// </summary>
        protected internal override void EmitPendingItems()
        {

        }

        /// <summary>
        /// This method is called on SAX DOM start elements to add children to schema parents.
        /// </summary>
        /// <param name="element">The XPath of the DOM method.</param>
        private void AddOnOpen(string element)
        {
            // inRecursion is recomputed before any branch depends on it.
            this.UpdateRecursionFlag();
            if (this.keyword == KeywordProperties || this.IsSchemaCollection(this.keyword))
            {
                if (!this.inRecursion)
                {
                    // A properties or dependentSchemas keyword marks the next depth as nested, at
                    // most once per depth; RecordDepth keeps the first depth seen for this path.
                    // Example: opening properties at depth 2 adds 3.
                    if (this.OpensNestedSchema() && !this.recursionDepths.Contains(this.depth))
                    {
                        this.inRecursion = true;
                        this.recursionDepths.Add(this.depth + 1);
                        this.RecordDepth(this.depth + 1);
                    }
                    // A new frame is made when frames.w() is 0 or the frame from frames.k() has
                    // another key. Its schema is currentSchema, or a blank SchemaModel when none
                    // is open. When the key matches, a frame is added only if a currentSchema
                    // exists.
                    if (this.frames.w() == 0 || !this.frames.k().GetKey().Equals(this.parentKey))
                    {
                        this.frames.o(new SchemaFrame(this.parentKey, this.currentSchema != null ? this.currentSchema : new SchemaModel()));
                        this.currentSchema = null;
                    }
                    else if (this.frames.k().GetKey().Equals(this.parentKey))
                    {
                        if (this.keyword == KeywordProperties || this.IsSchemaCollection(this.keyword))
                        {
                            if (this.currentSchema != null)
                            {
                                this.frames.o(new SchemaFrame(this.parentKey, this.currentSchema));
                                this.currentSchema = null;
                            }
                        }
                    }
                    // The keyword becomes the new parent, so the names that follow are matched as
                    // its children.
                    this.parentKey = element;
                    this.parentKeyword = this.GetKeywordCode(this.parentKey);
                    return;
                }
            }
            // A name directly under parentKey starts a child schema unless the depth one above is
            // a recorded nested depth; an empty name is matched as "~empty~".
            if (this.currentPath.EndsWith(this.parentKey + "/" + (StringUtil.IsNullOrEmpty(element) ? "~empty~" : element)) && !this.IsRecursionDepth(this.depth - 1))
            {
                if (this.currentSchema == null)
                {
                    this.currentSchema = new SchemaModel();
                    // For a constraint name outside a nested level, Path is the result of
                    // StringSlicer.T on currentPath up to the index of "/" + element; otherwise
                    // Path is the full currentPath.
                    this.currentSchema.Path = this.constraintKeywords.Contains(element) && !this.inRecursion ? StringSlicer.T(this.currentPath, 0, this.currentPath.IndexOf("/" + element)) : this.currentPath;
                    // A reserved name leaves PropertyName as "" unless inside a nested level,
                    // where a property may carry a keyword's name.
                    if (!this.reservedKeywords.Contains(element) || this.inRecursion)
                    {
                        this.currentSchema.PropertyName = element;
                        return;
                    }
                }
            }
            else if (this.keyword == KeywordDependentRequired)
            {
                // A dependentRequired object becomes the parent, so its entries can be matched
                // against it when they close.
                this.parentKey = element;
                this.parentKeyword = this.GetKeywordCode(this.parentKey);
            }
        }

        /// <summary>
        /// This method is called on SAX DOM end elements to add children to schema parents.
        /// </summary>
        /// <param name="element">The XPath of the DOM method.</param>
        private void AddOnClose(string element)
        {
            this.UpdateRecursionFlag();
            // Under properties or a subschema keyword, a close either ends that keyword's level or
            // ends a child inside it.
            if (this.parentKeyword == KeywordProperties || this.IsSchemaCollection(this.parentKeyword))
            {
                // The parent keyword itself is closing: the pending schema is attached, and
                // parentKey goes back to the key of the frame from frames.k().
                if (this.keyword == this.parentKeyword && !this.inRecursion)
                {
                    this.AttachToParent(element);
                    if (this.parentKeyword == this.keyword)
                    {
                        this.parentKey = this.frames.k().GetKey();
                        this.parentKeyword = this.GetKeywordCode(this.parentKey);
                        return;
                    }
                }
                else
                {
                    // A child name closes when it sits directly under parentKey and is not a
                    // subschema keyword. A constraint name qualifies only if its value ended with
                    // "}", so a property named title with an object value counts but a plain title
                    // string does not. While inRecursion is set, each close reaching here
                    // attaches.
                    if ((this.currentPath.EndsWith(this.parentKey + "/" + (StringUtil.IsNullOrEmpty(element) ? "~empty~" : element)) && !this.IsSchemaCollection(this.keyword) && (!this.IsConstraint(element) || (this.IsConstraint(element) && this.IsCloseBrace(this.previousElement)))) || this.inRecursion)
                    {
                        // A $ref closing as a child gets its resolved path before it is attached.
                        if (this.keyword == KeywordRef)
                        {
                            this.currentSchema.ResolvedName = this.ResolveReference();
                        }
                        this.AttachToParent(element);
                        // Cleared so the next name starts a fresh schema.
                        this.currentSchema = null;
                        return;
                    }
                    else if (this.IsCombinator(this.parentKeyword))
                    {
                        // Under allOf, anyOf or oneOf, a member schema at exactly this path is
                        // attached, and a combinator frame at this path is attached under
                        // parentKey. Anything else becomes an attribute of the open schema.
                        if (this.currentSchema != null && this.currentSchema.Path.Equals(this.currentPath))
                        {
                            this.AttachToParent(element);
                        }
                        else if (this.frames.w() != 0 && this.IsCombinator(this.GetKeywordCode(this.frames.k().Name)) && this.frames.k().Schema.Path.Equals(this.currentPath))
                        {
                            this.AttachToParent(this.parentKey);
                        }
                        else
                        {
                            this.SetSchemaAttribute(element);
                        }
                        return;
                    }
                    // Any other close inside the level sets an attribute.
                    this.SetSchemaAttribute(element);
                }
            }
            else if (this.parentKeyword == KeywordDependentRequired)
            {
                if (this.keyword == this.parentKeyword)
                {
                    // The map is handed to the frame and a fresh one is started, so later entries
                    // do not reach a schema that already holds it.
                    this.frames.k().SetDependentRequired(this.dependentRequired);
                    this.dependentRequired = new KeyValueMap<string, ItemList<string>>();
                    this.parentKey = this.frames.k().GetKey();
                    this.parentKeyword = this.GetKeywordCode(this.parentKey);
                    return;
                }
                // Each entry maps its name to the array values collected for it; for example,
                // credit_card maps to [billing_address].
                if (this.currentPath.EndsWith(this.parentKey + "/" + element))
                {
                    this.dependentRequired.x(element, this.pendingValues);
                    this.pendingValues = null;
                }
            }
            else if (this.keyword == KeywordRoot)
            {
                try
                {
                    // Closing a root keyword ends the schema: the frame's schema goes to schemas,
                    // and inSchema is cleared so a later schema can start.
                    this.schemas.Add(this.frames.k().GetSchema());
                    this.frames.J();
                    this.inSchema = false;
                }
                catch (System.Exception ex)
                {
                    // If reading the frame throws, currentSchema is added instead.
                    this.schemas.Add(this.currentSchema);
                    this.inSchema = false;
                }
            }
            else if (this.keyword == KeywordRef)
            {
                // A $ref outside a properties or subschema level resolves onto currentSchema, or
                // onto the frame's schema when none is open.
                if (this.currentSchema != null)
                {
                    this.currentSchema.ResolvedName = this.ResolveReference();
                }
                else if (this.frames.w() != 0)
                {
                    this.frames.k().Schema.ResolvedName = this.ResolveReference();
                }
            }
            else
            {
                this.SetSchemaAttribute(element);
                return;
            }
        }

        private void AttachToParent(string element)
        {
            // The frame from frames.k() is itself the finished child when its key is parentKey and
            // its Name is element, or when its Name equals its Key and the path ends in "~empty~";
            // && binds tighter than || here.
            if (this.frames.k().GetKey().Equals(this.parentKey) && this.frames.k().Name.Equals(element) || (this.frames.k().Name.Equals(this.frames.k().Key) && this.currentPath.EndsWith("~empty~")))
            {
                // This applies only when its Path equals currentPath and no currentSchema is open:
                // its schema is taken, frames.J() is called, and the schema is added to the frame
                // that frames.k() gives afterwards.
                if (this.frames.k().Schema.Path.Equals(this.currentPath) && this.currentSchema == null)
                {
                    var schema = this.frames.k().GetSchema();
                    this.frames.J();
                    // parentKeyword picks the target collection, and definitions are keyed by
                    // currentPath; for any other code no Add call is made.
                    if (this.parentKeyword == KeywordProperties)
                    {
                        this.frames.k().AddPropertySchema(schema);
                    }
                    else if (this.parentKeyword == KeywordItems)
                    {
                        this.frames.k().AddItemSchema(schema);
                    }
                    else if (this.parentKeyword == KeywordDefinitions)
                    {
                        this.frames.k().AddDefinitionSchema(this.currentPath, schema);
                    }
                    else if (this.parentKeyword == KeywordDependentSchemas)
                    {
                        this.frames.k().AddDependentSchema(schema);
                    }
                    else if (this.parentKeyword == KeywordAllOf)
                    {
                        this.frames.k().AddAllOfSchema(schema);
                    }
                    else if (this.parentKeyword == KeywordAnyOf)
                    {
                        this.frames.k().AddAnyOfSchema(schema);
                    }
                    else if (this.parentKeyword == KeywordOneOf)
                    {
                        this.frames.k().AddOneOfSchema(schema);
                    }
                    else if (this.parentKeyword == KeywordChildren)
                    {
                        this.frames.k().AddChildSchema(schema);
                    }
                    else if (this.parentKeyword == KeywordContains)
                    {
                        this.frames.k().AddContainsSchema(schema);
                    }
                    return;
                }
            }
            // Otherwise an open currentSchema is added to the frame from frames.k() by the same
            // parentKeyword rule and then cleared.
            if (this.currentSchema != null)
            {
                if (this.parentKeyword == KeywordProperties)
                {
                    this.frames.k().AddPropertySchema(this.currentSchema);
                }
                else if (this.parentKeyword == KeywordItems)
                {
                    this.frames.k().AddItemSchema(this.currentSchema);
                }
                else if (this.parentKeyword == KeywordDefinitions)
                {
                    this.frames.k().AddDefinitionSchema(this.currentPath, this.currentSchema);
                }
                else if (this.parentKeyword == KeywordDependentSchemas)
                {
                    this.frames.k().AddDependentSchema(this.currentSchema);
                }
                else if (this.parentKeyword == KeywordAllOf)
                {
                    this.frames.k().AddAllOfSchema(this.currentSchema);
                }
                else if (this.parentKeyword == KeywordAnyOf)
                {
                    this.frames.k().AddAnyOfSchema(this.currentSchema);
                }
                else if (this.parentKeyword == KeywordOneOf)
                {
                    this.frames.k().AddOneOfSchema(this.currentSchema);
                }
                else if (this.parentKeyword == KeywordChildren)
                {
                    this.frames.k().AddChildSchema(this.currentSchema);
                }
                else if (this.parentKeyword == KeywordContains)
                {
                    this.frames.k().AddContainsSchema(this.currentSchema);
                }
                this.currentSchema = null;
            }
        }

        private void SetSchemaAttribute(string element)
        {
            // Attributes go to currentSchema when one is open; otherwise to the schema of the
            // frame from frames.k() when frames.w() is not 0; with neither, nothing is stored.
            if (this.currentSchema != null)
            {
                if (this.keyword == KeywordType)
                {
                    // An empty currentValue means type was given as an array, so the collected
                    // names replace TypeNames, or null if none were collected; a single value is
                    // appended instead.
                    if (StringUtil.IsNullOrEmpty(this.currentValue))
                    {
                        this.currentSchema.TypeNames = (this.pendingValues != null && this.pendingValues.Y() > 0) ? this.pendingValues : null;
                        this.pendingValues = null;
                    }
                    else
                    {
                        this.currentSchema.TypeNames.Add(this.currentValue);
                    }
                }
                else if (this.keyword == KeywordTitle)
                {
                    this.currentSchema.Title = this.currentValue;
                }
                else if (this.keyword == KeywordDescription)
                {
                    this.currentSchema.Description = this.currentValue;
                }
                else if (this.keyword == KeywordId)
                {
                    this.currentSchema.Id = this.currentValue;
                }
                else if (this.keyword == KeywordSchema)
                {
                    this.currentSchema.SchemaUri = this.currentValue;
                }
                else if (this.keyword == KeywordRequired)
                {
                    // required takes the collected array, or null when it was empty.
                    this.currentSchema.RequiredNames = (this.pendingValues != null && this.pendingValues.Y() > 0) ? this.pendingValues : null;
                    this.pendingValues = null;
                }
                else if (this.keyword == KeywordRef)
                {
                    this.currentSchema.ResolvedName = this.ResolveReference();
                }
                else if (this.IsConstraint(element))
                {
                    // Only constraint names not caught above arrive here, such as maximum or
                    // pattern; title, type, id and required are also in constraintKeywords but are
                    // handled earlier.
                    this.currentSchema.Constraints.x(element, this.currentValue);
                }
                else if (!this.IsCloseBrace(element) && !element.Equals("]") && !element.Equals("") && !this.IsCloseBrace(this.previousElement))
                {
                    // Other keywords are stored as text, skipping braces, "]", empty names and any
                    // name whose value ended with "}".
                    this.currentSchema.OtherKeywords.x(element, this.GetPendingValue());
                    this.pendingValues = null;
                }
                return;
            }
            else if (this.frames.w() != 0)
            {
                // The same rules as above, applied to the frame's schema.
                if (this.keyword == KeywordType)
                {
                    if (StringUtil.IsNullOrEmpty(this.currentValue))
                    {
                        this.frames.k().Schema.TypeNames = (this.pendingValues != null && this.pendingValues.Y() > 0) ? this.pendingValues : null;
                        this.pendingValues = null;
                    }
                    else
                    {
                        this.frames.k().Schema.TypeNames.Add(this.currentValue);
                    }
                }
                else if (this.keyword == KeywordTitle)
                {
                    this.frames.k().Schema.Title = this.currentValue;
                }
                else if (this.keyword == KeywordDescription)
                {
                    this.frames.k().Schema.Description = this.currentValue;
                }
                else if (this.keyword == KeywordId)
                {
                    this.frames.k().Schema.Id = this.currentValue;
                }
                else if (this.keyword == KeywordSchema)
                {
                    this.frames.k().Schema.SchemaUri = this.currentValue;
                }
                else if (this.keyword == KeywordRequired)
                {
                    this.frames.k().Schema.RequiredNames = (this.pendingValues != null && this.pendingValues.Y() > 0) ? this.pendingValues : null;
                    this.pendingValues = null;
                }
                else if (this.keyword == KeywordRef)
                {
                    this.frames.k().Schema.ResolvedName = this.ResolveReference();
                }
                else if (this.IsConstraint(element))
                {
                    this.frames.k().AddConstraint(element, this.currentValue);
                }
                else if (!this.IsCloseBrace(element) && !element.Equals("]") && !element.Equals("") && !this.IsCloseBrace(this.previousElement))
                {
                    this.frames.k().AddOtherKeyword(element, this.GetPendingValue());
                    this.pendingValues = null;
                }
            }
        }

        private void StartSchema(string element)
        {
            // A schema starts at a root keyword or at schemaPath itself; a schema still open is
            // added to schemas first.
            if (this.keyword == KeywordRoot || this.schemaPath.Equals(this.currentPath))
            {
                if (this.currentSchema != null)
                {
                    this.schemas.Add(this.currentSchema);
                }
                this.currentSchema = new SchemaModel();
                this.currentSchema.Path = this.currentPath;
                this.inSchema = true;
                // parentKey "root" with code 0 marks the top level, and tracking of nested depths
                // starts empty.
                this.parentKey = "root";
                this.parentKeyword = 0;
                this.recursionDepths = new ItemList<int>();
                this.depthByPath = new KeyValueMap<string, int>();
            }
            else if ((this.schemaPath + "/" + element).Equals(this.currentPath) && this.keyword != KeywordRef)
            {
                // A name directly under schemaPath, other than $ref, also starts a schema, named
                // after the element unless it is reserved.
                if (this.currentSchema != null)
                {
                    this.schemas.Add(this.currentSchema);
                }
                this.currentSchema = new SchemaModel();
                this.currentSchema.Path = this.currentPath;
                this.inSchema = true;
                if (!this.reservedKeywords.Contains(element))
                {
                    this.currentSchema.PropertyName = element;
                }
                this.parentKey = "root";
                this.parentKeyword = 0;
                this.recursionDepths = new ItemList<int>();
                this.depthByPath = new KeyValueMap<string, int>();
            }
        }

        private string ResolveReference()
        {
            // Every "#" in the reference is replaced by the Path of the schema from frames.q(0),
            // or by currentSchema's Path when frames.w() is 0. Example: #/definitions/address with
            // Path /json/$jsonSchema gives /json/$jsonSchema/definitions/address.
            return this.currentValue.Replace("#", this.frames.w() == 0 ? this.currentSchema.Path : this.frames.q(0).Schema.Path);
        }

        private void RecordDepth(int level)
        {
            // Only the first depth recorded for a path is kept.
            if (!this.depthByPath.ContainsKey(this.currentPath))
            {
                this.depthByPath.x(this.currentPath, level);
            }
        }

        private bool IsRecursionDepth(int level)
        {
            // A level not in recursionDepths is never treated as nested.
            if (!this.recursionDepths.Contains(level))
            {
                return false;
            }
            // Among keys for which StringUtil.CS(currentPath, key, true) holds, the longest is
            // chosen, and level is compared with depthByPath.J of that key.
            DictionaryEnumerator enumerator = this.depthByPath.R();
            string longest = null;
            while (enumerator.XtN())
            {
                string candidate = (string)enumerator.XtX();
                if (StringUtil.CS(this.currentPath, candidate, true))
                {
                    if (longest == null || longest.Length < candidate.Length)
                    {
                        longest = candidate;
                    }
                }
            }
            return (longest != null && level == this.depthByPath.J(longest));
        }

        private void TrackDepth(int code)
        {
            // "{" raises depth and "}" lowers it; all other codes leave it unchanged.
            if (code == JsonSchemaParser.KeywordOpenBrace)
            {
                this.depth++;
            }
            else if (code == JsonSchemaParser.KeywordCloseBrace)
            {
                this.depth--;
                // Recorded depths deeper than the new level are trimmed at once.
                this.TrimRecursionDepths();
            }
        }

        private void TrimRecursionDepths()
        {
            // Scans back for the last entry not above depth and calls b with the position after it
            // when later entries exist. Example: entries [1, 3, 4] with depth 2 lead to b(1).
            int count = this.recursionDepths.Y();
            int index = count - 1;
            for (; index >= 0; index--)
            {
                if (this.recursionDepths.S(index) <= this.depth)
                {
                    break;
                }
            }
            if (index + 1 != count)
            {
                this.recursionDepths.b(index + 1);
            }
        }

        private void UpdateRecursionFlag()
        {
            // True only when the current depth is recorded, the parent is properties, and
            // IsRecursionDepth agrees for this path.
            if (this.recursionDepths.Contains(this.depth) && this.parentKeyword == JsonSchemaParser.KeywordProperties && this.IsRecursionDepth(this.depth))
            {
                this.inRecursion = true;
                return;
            }
            this.inRecursion = false;
        }

        private string GetPendingValue()
        {
            // A scalar value wins; otherwise the collected list's ToString is used, or "" when
            // nothing was collected.
            if (!StringUtil.IsNullOrEmpty(this.currentValue))
            {
                return this.currentValue;
            }
            if (this.pendingValues == null || this.pendingValues.Y() <= 0)
            {
                return "";
            }
            return this.pendingValues.ToString();
        }

        private bool OpensNestedSchema()
        {
            // Only these two keywords mark a nested level in AddOnOpen.
            return this.keyword == KeywordProperties || this.keyword == KeywordDependentSchemas;
        }

        private int GetKeywordCode(string element)
        {
            // Several spellings share one code (type and bsonType both give 3); matching is
            // case-sensitive, and unknown names give -1.
            if (element.Equals("$jsonSchema") || element.Equals("schema") || element.Equals("jsonSchema") || element.Equals("root"))
            {
                return 0;
            }
            else if (element.Equals("properties"))
            {
                return 1;
            }
            else if (element.Equals("id") || element.Equals("$id"))
            {
                return 2;
            }
            else if (element.Equals("type") || element.Equals("bsonType"))
            {
                return 3;
            }
            else if (element.Equals("children"))
            {
                return 4;
            }
            else if (element.Equals("$defs") || element.Equals("definitions"))
            {
                return 5;
            }
            else if (element.Equals("contains"))
            {
                return 6;
            }
            else if (element.Equals("items") || element.Equals("prefixItems"))
            {
                return 7;
            }
            else if (element.Equals("dependentSchemas"))
            {
                return 8;
            }
            else if (element.Equals("dependentRequired"))
            {
                return 9;
            }
            else if (element.Equals("$ref") || element.Equals("$recursiveRef"))
            {
                return 10;
            }
            else if (element.Equals("allOf"))
            {
                return 11;
            }
            else if (element.Equals("anyOf"))
            {
                return 12;
            }
            else if (element.Equals("oneOf"))
            {
                return 13;
            }
            else if (element.Equals("title"))
            {
                return 14;
            }
            else if (element.Equals("description"))
            {
                return 15;
            }
            else if (element.Equals("required"))
            {
                return 16;
            }
            else if (element.Equals("$schema"))
            {
                return 17;
            }
            else if (element.Equals("json") && this.schemaPath.Equals("/json"))
            {
                // json counts as root only when schemaPath is "/json".
                return 0;
            }
            else if (element.Equals("{"))
            {
                return 18;
            }
            else if (element.Equals("}"))
            {
                return 19;
            }
            else
            {
                return -1;
            }
        }

        private bool IsSchemaCollection(int code)
        {
            // properties is not in this set; callers test it separately.
            return (code == KeywordDependentSchemas || code == KeywordDefinitions || code == KeywordItems || code == KeywordAllOf || code == KeywordAnyOf || code == KeywordOneOf || code == KeywordChildren || code == KeywordContains);
        }

        private bool IsCombinator(int code)
        {
            return (code == KeywordAllOf || code == KeywordAnyOf || code == KeywordOneOf);
        }

        private bool IsCloseBrace(string element)
        {
            return element.Equals("}");
        }

        private bool IsConstraint(string element)
        {
            return this.constraintKeywords.Contains(element);
        }

        private void InitializeKeywords()
        {
            // Reserved names are not used as property names when opened outside a nested level.
            this.reservedKeywords.Add("unevaluatedItems");
            this.reservedKeywords.Add("$schema");
            this.reservedKeywords.Add("$id");
            this.reservedKeywords.Add("id");
            this.reservedKeywords.Add("$recursiveAnchor");
            this.reservedKeywords.Add("$jsonSchema");
            this.reservedKeywords.Add("title");
            this.reservedKeywords.Add("required");
            this.reservedKeywords.Add("description");
            this.reservedKeywords.Add("properties");
            this.reservedKeywords.Add("dependentRequired");
            this.reservedKeywords.Add("type");
            this.reservedKeywords.Add("bsonType");
            this.reservedKeywords.Add("unevaluatedProperties");
            this.reservedKeywords.Add("exclusiveMinimum");
            this.reservedKeywords.Add("exclusiveMaximum");
            this.reservedKeywords.Add("minimum");
            this.reservedKeywords.Add("maximum");
            this.reservedKeywords.Add("minLength");
            this.reservedKeywords.Add("maxLength");
            this.reservedKeywords.Add("$defs");
            this.reservedKeywords.Add("definitions");
            this.reservedKeywords.Add("additionalProperties");
            this.reservedKeywords.Add("$comment");
            this.reservedKeywords.Add("readOnly");
            this.reservedKeywords.Add("writeOnly");
            this.reservedKeywords.Add("$anchor");
            this.reservedKeywords.Add("maxContains");
            this.reservedKeywords.Add("minContains");
            this.reservedKeywords.Add("maxProperties");
            this.reservedKeywords.Add("minProperties");
            this.reservedKeywords.Add("contentEncoding");
            this.reservedKeywords.Add("contentMediaType");
            this.reservedKeywords.Add("deprecated");
            this.reservedKeywords.Add("items");
            // Constraint names go into Constraints and change how their closes are handled.
            this.constraintKeywords.Add("maximum");
            this.constraintKeywords.Add("minimum");
            this.constraintKeywords.Add("exclusiveMaximum");
            this.constraintKeywords.Add("exclusiveMinimum");
            this.constraintKeywords.Add("multipleOf");
            this.constraintKeywords.Add("maxLength");
            this.constraintKeywords.Add("minLength");
            this.constraintKeywords.Add("pattern");
            this.constraintKeywords.Add("format");
            this.constraintKeywords.Add("maxItems");
            this.constraintKeywords.Add("minItems");
            this.constraintKeywords.Add("uniqueItems");
            this.constraintKeywords.Add("maxProperties");
            this.constraintKeywords.Add("minProperties");
            this.constraintKeywords.Add("title");
            this.constraintKeywords.Add("description");
            this.constraintKeywords.Add("$comment");
            this.constraintKeywords.Add("readOnly");
            this.constraintKeywords.Add("writeOnly");
            this.constraintKeywords.Add("type");
            this.constraintKeywords.Add("bsonType");
            this.constraintKeywords.Add("id");
            this.constraintKeywords.Add("$id");
            this.constraintKeywords.Add("required");
            this.constraintKeywords.Add("unevaluatedItems");
            this.constraintKeywords.Add("additionalProperties");
        }

    }

}
