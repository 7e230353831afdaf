/*
 * Streams a JSON document through the JsonStream callbacks and builds SchemaNode trees from the
 * JSON Schema at schemaPath. Each element name maps to a token. While a schema is open, containers
 * such as properties, items, $defs, allOf, anyOf and oneOf push a SchemaEntry on entryStack.
 * Property schemas gather keyword values in currentSchema, and each closing container attaches the
 * finished schema to the entry beneath it. Object depth is tracked so that properties nested
 * inside a property can be told apart from a new property list. SetPaths must run first.
 */
using System;
using System.Transactions;

namespace ODataProvider
{
    internal class JsonSchemaReader : JsonStream {
   /// <summary>
   /// The schema being filled for the current property or keyword scope; it becomes null once it
   /// has been attached to an entry.
   /// </summary>
   private SchemaNode currentSchema;
   /// <summary>
   /// Values gathered inside a JSON array. The type, required, dependentRequired and extras
   /// handling consume them and reset this field to null.
   /// </summary>
   private ItemList<string> arrayValues;
   private string currentPath;
   private bool inSchema;
   /// <summary>
   /// True inside properties nested in a property, where closing elements are handled as property
   /// ends and reserved names still become schema names.
   /// </summary>
   private bool inNestedProperties;
   private ItemList<SchemaNode> schemas = new ItemList<SchemaNode>();
   private ItemList<string> reservedNames = new ItemList<string>();
   private ItemList<string> keywordNames = new ItemList<string>();
   /// <summary>
   /// Holds one SchemaEntry per open container; when a container closes, its schema is given to the
   /// entry below it.
   /// </summary>
   private ItemStack<SchemaEntry> entryStack = new ItemStack<SchemaEntry>();
   private KeyValueMap<string, ItemList<string>> dependentRequired = new KeyValueMap<string, ItemList<string>>();
   private string schemaPath = "";
   /// <summary>
   /// Name of the innermost open container element, set to "root" when a schema starts;
   /// containerToken holds its token.
   /// </summary>
   private string containerName = "";
   private string lastElement = "";
   private int currentToken = -1;
   private int containerToken = -1;
   /// <summary>
   /// Object nesting level. It starts at -1, so the first "{" brings it to level 0.
   /// </summary>
   private int depth = -1;
   /// <summary>
   /// Depths at which nested property lists begin. depthByPath keeps the first depth recorded for
   /// each path.
   /// </summary>
   private ItemList<int> propertyDepths = new ItemList<int>();
   private KeyValueMap<string, int> depthByPath = new KeyValueMap<string, int>();
   public JsonSchemaReader() : base(new StandardProvider().N()) {}
   /// <summary>
   /// When paths.Ux() is 0, the schema is looked for at /json/$jsonSchema. A single path is used as
   /// it is, and more than one throws. InitKeywords runs here, so the reserved and keyword lists
   /// stay empty until SetPaths is called.
   /// </summary>
   public override void SetPaths(ItemList2<string> paths) {
      base.SetPaths(paths);
      if (paths.Ux() == 0) {
         schemaPath = "/json/$jsonSchema";
      }
      else if (paths.Ux() > 1) {
         throw new ConnectorException("JsonSchemaReader", "Only 1 repeat xPath supported!");
      }
      else {
         schemaPath = paths.VI(0);
      }
      InitKeywords();
   }
   public override void HandleStartElement(string element) {
      // The base call comes first so that PathSnapshot already ends with this element. Depth is
      // tracked before the schema handling so that the nested-state checks see the new level.
      base.HandleStartElement(element);
      currentPath = PathSnapshot.ToString();
      currentToken = GetToken(element);
      TrackDepth(currentToken);
      if (!inSchema) {
         BeginSchema(element);
      }
      else {
         StartSchemaElement(element);
      }
      lastElement = element;
   }
   public override void HandleValue(string element) {
      base.HandleValue(element);
      if (!inSchema) {
         return ;
      }
      // When base.parser.l(base.parser.m() - 1) equals "[", the value is added to arrayValues
      // rather than used on its own.
      if (base.parser.l(base.parser.m() - 1).Equals("[")) {
         if (arrayValues == null) {
            arrayValues = new ItemList<string>();
         }
         arrayValues.Add((object) currentValue);
      }
   }
   public override void HandleEndElement(string element) {
      // Path and token are taken before base.HandleEndElement runs, so the schema handling still
      // sees the closing element on the path.
      currentPath = PathSnapshot.ToString();
      currentToken = GetToken(element);
      TrackDepth(currentToken);
      if (!inSchema) {
         base.HandleEndElement(element);
         return ;
      }
      EndSchemaElement(element);
      base.HandleEndElement(element);
      lastElement = element;
   }
   /// <summary>
   /// Overridden with an empty body, so this reader emits nothing through it.
   /// </summary>
   protected internal override void EmitPendingItems() { }
   private void StartSchemaElement(string element) {
      UpdateNestedState();
      // Entering properties or a schema container outside nested properties opens a new container
      // scope and returns.
      if (currentToken == TokenProperties || IsSchemaContainer(currentToken)) {
         if (!inNestedProperties) {
            // A properties or dependentSchemas element at a depth not yet in propertyDepths marks
            // the start of nested properties one level down. That level is recorded for this path.
            if (IsPropertyContainer() && !propertyDepths.Contains((object) depth)) {
               inNestedProperties = true;
               propertyDepths.Add((object) (depth + 1));
               RecordDepth(depth + 1);
            }
            // The pending currentSchema, or a fresh SchemaNode, is pushed as the owner of the new
            // container. If the entry from entryStack.y() already carries containerName, only a
            // non-null currentSchema is pushed.
            if (entryStack.i() == 0 || !entryStack.y().GetName().Equals(containerName)) {
               entryStack.H(new SchemaEntry(containerName, currentSchema != null?currentSchema:new SchemaNode()));
               currentSchema = null;
            }
            else if (entryStack.y().GetName().Equals(containerName)) {
               if (currentToken == TokenProperties || IsSchemaContainer(currentToken)) {
                  if (currentSchema != null) {
                     entryStack.H(new SchemaEntry(containerName, currentSchema));
                     currentSchema = null;
                  }
               }
            }
            containerName = element;
            this.containerToken = GetToken(containerName);
            return ;
         }
      }
      // An element directly under the container starts a property schema when currentSchema is
      // null; an empty element name is matched as ~empty~. This is skipped when depth - 1 is a
      // recursive level. Example: with path /json/$jsonSchema/properties/age, container properties
      // and element age, a schema named age is created with that path as its Origin.
      if (currentPath.EndsWith(containerName + "/" + (StringUtil.Nm(element)?"~empty~":element)) && !IsRecursiveDepth(depth - 1)) {
         if (currentSchema == null) {
            currentSchema = new SchemaNode();
            // For a keyword name outside nested properties, Origin is cut by StringUtil2.d at the
            // index of "/" plus the element. Reserved names leave Name empty unless the reader is
            // in nested properties.
            currentSchema.Origin = (keywordNames.Contains((object) element) && !inNestedProperties)?StringUtil2.d(currentPath, 0, currentPath.IndexOf("/" + element)):currentPath;
            if (!reservedNames.Contains((object) element) || inNestedProperties) {
               currentSchema.Name = element;
               return ;
            }
         }
      }
      else if (currentToken == TokenDependentRequired) {
         containerName = element;
         this.containerToken = GetToken(containerName);
      }
   }
   private void EndSchemaElement(string element) {
      UpdateNestedState();
      // Inside properties or a schema container, a closing element either closes the container,
      // finishes a property schema, handles a composite branch, or records a keyword value.
      if (this.containerToken == TokenProperties || IsSchemaContainer(this.containerToken)) {
         // When the container itself closes, its schema is attached, and the container name and
         // token go back to those of the entry from entryStack.y().
         if (currentToken == this.containerToken && !inNestedProperties) {
            AttachSchema(element);
            if (this.containerToken == currentToken) {
               containerName = entryStack.y().GetName();
               this.containerToken = GetToken(containerName);
               return ;
            }
         }
         else if (currentPath.EndsWith(containerName + "/" + (StringUtil.Nm(element)?"~empty~":element)) && !IsSchemaContainer(currentToken) && (!this.IsKeyword(element) || (this.IsKeyword(element) && IsObjectEnd(lastElement))) || inNestedProperties) {
            if (currentToken == TokenRef) {
               currentSchema.SourceId = ResolveReference();
            }
            AttachSchema(element);
            currentSchema = null;
            return ;
         }
         else if (this.IsCompositeToken(this.containerToken)) {
            if (currentSchema != null && currentSchema.Origin.Equals(currentPath)) {
               AttachSchema(element);
               return ;
            }
            else if (entryStack.i() != 0 && this.IsCompositeToken(GetToken(entryStack.y().key)) && entryStack.y().node.Origin.Equals(currentPath)) {
               AttachSchema(containerName);
               return ;
            }
            else {
               this.SetSchemaValue(element);
            }
         }
         else {
            this.SetSchemaValue(element);
         }
      }
      else if (this.containerToken == TokenDependentRequired) {
         // At the end of dependentRequired the collected map goes onto the entry. Inside it, each
         // key stores the array gathered for it and then resets arrayValues.
         if (currentToken == this.containerToken) {
            entryStack.y().SetDependentRequired(dependentRequired);
            dependentRequired = new KeyValueMap<string, ItemList<string>>();
            containerName = entryStack.y().GetName();
            this.containerToken = GetToken(containerName);
            return ;
         }
         else if (currentPath.EndsWith(containerName + "/" + element)) {
            dependentRequired.N(element, arrayValues);
            arrayValues = null;
         }
      }
      else if (currentToken == TokenRoot) {
         // When the root closes, the node from entryStack.y() is added to schemas and
         // entryStack.W() is called. If that throws, currentSchema is added instead. Either way
         // inSchema turns false, so BeginSchema can start another schema.
         try {
            schemas.Add((object) entryStack.y().GetNode());
            entryStack.W();
            inSchema = false;
         }
         catch (System.Exception) {
            schemas.Add((object) currentSchema);
            inSchema = false;
         }
      }
      else {
         this.SetSchemaValue(element);
      }
   }
   private void AttachSchema(string element) {
      // A container entry counts as complete when two things hold. First, the entry from
      // entryStack.y() names this container and element, or its key equals its name on an ~empty~
      // path. Second, its Origin is the current path and no currentSchema is pending.
      // entryStack.W() is then called, and the node goes to the next entry through the add method
      // that containerToken selects.
      if ((entryStack.y().GetName().Equals(containerName) && entryStack.y().key.Equals(element)) || (entryStack.y().key.Equals(entryStack.y().name) && currentPath.EndsWith("~empty~"))) {
         if (entryStack.y().node.Origin.Equals(currentPath) && currentSchema == null) {
            SchemaNode completed = entryStack.y().GetNode();
            entryStack.W();
            if (this.containerToken == TokenProperties) {
               entryStack.y().AddItem(completed);
               return ;
            }
            else if (this.containerToken == TokenItems) {
               entryStack.y().AddSubSchema(completed);
               return ;
            }
            else if (this.containerToken == TokenDefinitions) {
               entryStack.y().AddDefinition(currentPath, completed);
               return ;
            }
            else if (this.containerToken == TokenDependentSchemas) {
               entryStack.y().AddAnyOf(completed);
               return ;
            }
            else if (this.containerToken == TokenAllOf) {
               entryStack.y().AddOneOf(completed);
               return ;
            }
            else if (this.containerToken == TokenAnyOf) {
               entryStack.y().AddNested(completed);
               return ;
            }
            else if (this.containerToken == TokenOneOf) {
               entryStack.y().AddDependency(completed);
               return ;
            }
            else if (this.containerToken == TokenChildren) {
               entryStack.y().AddContains(completed);
               return ;
            }
            else if (this.containerToken == TokenContains) {
               entryStack.y().AddSchemaItem(completed);
               return ;
            }
         }
      }
      // Otherwise the pending property schema goes to the entry from entryStack.y() through the
      // add method that containerToken selects. With any other token it is only cleared.
      if (currentSchema != null) {
         if (this.containerToken == TokenProperties) {
            entryStack.y().AddItem(currentSchema);
         }
         else if (this.containerToken == TokenItems) {
            entryStack.y().AddSubSchema(currentSchema);
         }
         else if (this.containerToken == TokenDefinitions) {
            // Definitions are keyed by the full current path rather than by the definition name.
            entryStack.y().AddDefinition(currentPath, currentSchema);
         }
         else if (this.containerToken == TokenDependentSchemas) {
            entryStack.y().AddAnyOf(currentSchema);
         }
         else if (this.containerToken == TokenAllOf) {
            entryStack.y().AddOneOf(currentSchema);
         }
         else if (this.containerToken == TokenAnyOf) {
            entryStack.y().AddNested(currentSchema);
         }
         else if (this.containerToken == TokenOneOf) {
            entryStack.y().AddDependency(currentSchema);
         }
         else if (this.containerToken == TokenChildren) {
            entryStack.y().AddContains(currentSchema);
         }
         else if (this.containerToken == TokenContains) {
            entryStack.y().AddSchemaItem(currentSchema);
         }
         currentSchema = null;
      }
   }
   /// <summary>
   /// Writes a keyword value into currentSchema when one is pending, or else into the node of the
   /// entry from entryStack.y(). Each recognised token sets one fixed field. Other keyword names go
   /// to Patterns, and remaining non-structural elements go to Extras.
   /// </summary>
   private void SetSchemaValue(string element) {
      if (currentSchema != null) {
         if (currentToken == TokenType) {
            // A type value that StringUtil.Nm flags means the types came as an array. That array
            // replaces the list, which becomes null when nothing was gathered. A single value is
            // appended instead.
            if (StringUtil.Nm(currentValue)) {
               currentSchema.Required = (arrayValues != null && arrayValues.y() > 0)?arrayValues:null;
               arrayValues = null;
               return ;
            }
            else {
               currentSchema.Required.Add((object) currentValue);
               return ;
            }
         }
         else if (currentToken == TokenTitle) {
            currentSchema.Description = currentValue;
            return ;
         }
         else if (currentToken == TokenDescription) {
            currentSchema.Format = currentValue;
            return ;
         }
         else if (currentToken == TokenId) {
            currentSchema.Title = currentValue;
            return ;
         }
         else if (currentToken == TokenSchema) {
            currentSchema.Pattern = currentValue;
            return ;
         }
         else if (currentToken == TokenRequired) {
            currentSchema.RequiredList = (arrayValues != null && arrayValues.y() > 0)?arrayValues:null;
            arrayValues = null;
            return ;
         }
         else if (currentToken == TokenRef) {
            currentSchema.SourceId = ResolveReference();
            return ;
         }
         else if (this.IsKeyword(element)) {
            currentSchema.Patterns.N(element, currentValue);
         }
         else if (!IsObjectEnd(element) && !element.Equals("]") && !element.Equals("") && !IsObjectEnd(lastElement)) {
            currentSchema.Extras.N(element, this.GetExtraValue());
            arrayValues = null;
         }
      }
      else if (entryStack.i() != 0) {
         if (currentToken == TokenType) {
            if (StringUtil.Nm(currentValue)) {
               entryStack.y().node.Required = (arrayValues != null && arrayValues.y() > 0)?arrayValues:null;
               arrayValues = null;
               return ;
            }
            else {
               entryStack.y().node.Required.Add((object) currentValue);
               return ;
            }
         }
         else if (currentToken == TokenTitle) {
            entryStack.y().node.Description = currentValue;
            return ;
         }
         else if (currentToken == TokenDescription) {
            entryStack.y().node.Format = currentValue;
            return ;
         }
         else if (currentToken == TokenId) {
            entryStack.y().node.Title = currentValue;
            return ;
         }
         else if (currentToken == TokenSchema) {
            entryStack.y().node.Pattern = currentValue;
            return ;
         }
         else if (currentToken == TokenRequired) {
            entryStack.y().node.RequiredList = (arrayValues != null && arrayValues.y() > 0)?arrayValues:null;
            arrayValues = null;
            return ;
         }
         else if (currentToken == TokenRef) {
            entryStack.y().node.SourceId = ResolveReference();
            return ;
         }
         else if (this.IsKeyword(element)) {
            entryStack.y().AddPattern(element, currentValue);
         }
         else if (!IsObjectEnd(element) && !element.Equals("]") && !element.Equals("") && !IsObjectEnd(lastElement)) {
            entryStack.y().AddExtra(element, this.GetExtraValue());
            arrayValues = null;
         }
      }
   }
   private void BeginSchema(string element) {
      // A schema starts at a root-token element, or at schemaPath itself, or at any element one
      // level below schemaPath except $ref. A schema still pending is added to schemas first. Each
      // start resets the container to root (token 0) and clears the depth tracking.
      if (currentToken == TokenRoot || schemaPath.Equals(currentPath)) {
         if (currentSchema != null) {
            schemas.Add((object) currentSchema);
         }
         currentSchema = new SchemaNode();
         currentSchema.Origin = currentPath;
         inSchema = true;
         containerName = "root";
         this.containerToken = 0;
         propertyDepths = new ItemList<int>();
         depthByPath = new KeyValueMap<string, int>();
      }
      else if ((schemaPath + "/" + element).Equals(currentPath) && currentToken != TokenRef) {
         if (currentSchema != null) {
            schemas.Add((object) currentSchema);
         }
         currentSchema = new SchemaNode();
         currentSchema.Origin = currentPath;
         inSchema = true;
         if (!reservedNames.Contains((object) element)) {
            currentSchema.Name = element;
         }
         containerName = "root";
         this.containerToken = 0;
         propertyDepths = new ItemList<int>();
         depthByPath = new KeyValueMap<string, int>();
      }
   }
   private string ResolveReference() {
      // Replaces each "#" in the $ref value with the Origin of currentSchema when entryStack.i()
      // is 0, or else with the Origin of entryStack.l(0)'s node. For example, "#/$defs/addr" with
      // Origin /json/$jsonSchema gives /json/$jsonSchema/$defs/addr.
      return currentValue.Replace("#", entryStack.i() == 0?currentSchema.Origin:entryStack.l(0).node.Origin);
   }
   private void RecordDepth(int level) {
      // Only the first level recorded for a path is kept.
      if (!depthByPath.ContainsKey((object) currentPath)) {
         depthByPath.N(currentPath, level);
      }
   }
   private bool IsRecursiveDepth(int level) {
      // A level counts as recursive when it is in propertyDepths and equals the depth recorded for
      // the longest path in depthByPath for which StringUtil.TN(currentPath, path, true) holds.
      if (!propertyDepths.Contains((object) level)) {
         return false;
      }
      KeyEnumerator keys = depthByPath.v();
      string match = null;
      while (keys.OUI()) {
         string path = (string) keys.OUL();
         if (StringUtil.TN(currentPath, path, true)) {
            if (match == null || match.Length < path.Length) {
               match = path;
            }
         }
      }
      return match != null && level == depthByPath.N(match);
   }
   private void TrackDepth(int token) {
      // Only "{" and "}" tokens change depth; closing an object also trims propertyDepths.
      if (token == TokenObjectStart) {
         depth++;
      }
      else if (token == TokenObjectEnd) {
         depth--;
         TrimPropertyDepths();
      }
   }
   private void TrimPropertyDepths() {
      // Scans from the last index down to the first one whose propertyDepths.C value is not above
      // depth. When later entries exist, it passes the index after that one to propertyDepths.i.
      int count = propertyDepths.y();
      int index = count - 1;
      for (; index >= 0; index--) {
         if (propertyDepths.C(index) <= depth) {
            break;
         }
      }
      if (index + 1 != count) {
         propertyDepths.i(index + 1);
      }
   }
   private void UpdateNestedState() {
      // Nested state is recomputed on every element. It is true only at a recorded depth inside
      // properties, and only when IsRecursiveDepth confirms it.
      if (propertyDepths.Contains((object) depth) && this.containerToken == TokenProperties && IsRecursiveDepth(depth)) {
         inNestedProperties = true;
      }
      else {
         inNestedProperties = false;
      }
   }
   private string GetExtraValue() {
      // A scalar value comes first. Otherwise the gathered array's ToString text is used, or ""
      // when nothing was gathered.
      if (!StringUtil.Nm(currentValue)) {
         return currentValue;
      }
      if (arrayValues == null || arrayValues.y() <= 0) {
         return "";
      }
      return arrayValues.ToString();
   }
   private bool IsPropertyContainer() {
      return currentToken == TokenProperties || currentToken == TokenDependentSchemas;
   }
   private int GetToken(string element) {
      // Codes match the Token constants below, and several spellings share one code. For example,
      // $defs and definitions both give 5 (TokenDefinitions), and any unlisted name gives -1.
      if (element.Equals("$jsonSchema") || element.Equals("schema") || element.Equals("jsonSchema") || element.Equals("root")) {
         return 0;
      }
      if (element.Equals("properties")) {
         return 1;
      }
      if (element.Equals("id") || element.Equals("$id")) {
         return 2;
      }
      if (element.Equals("type") || element.Equals("bsonType")) {
         return 3;
      }
      if (element.Equals("children")) {
         return 4;
      }
      if (element.Equals("$defs") || element.Equals("definitions")) {
         return 5;
      }
      if (element.Equals("contains")) {
         return 6;
      }
      if (element.Equals("items") || element.Equals("prefixItems")) {
         return 7;
      }
      if (element.Equals("dependentSchemas")) {
         return 8;
      }
      if (element.Equals("dependentRequired")) {
         return 9;
      }
      if (element.Equals("$ref") || element.Equals("$recursiveRef")) {
         return 10;
      }
      if (element.Equals("allOf")) {
         return 11;
      }
      if (element.Equals("anyOf")) {
         return 12;
      }
      if (element.Equals("oneOf")) {
         return 13;
      }
      if (element.Equals("title")) {
         return 14;
      }
      if (element.Equals("description")) {
         return 15;
      }
      if (element.Equals("required")) {
         return 16;
      }
      if (element.Equals("$schema")) {
         return 17;
      }
      // The name json counts as root only when schemaPath is exactly /json.
      if (element.Equals("json") && schemaPath.Equals("/json")) {
         return 0;
      }
      if (element.Equals("{")) {
         return 18;
      }
      if (element.Equals("}")) {
         return 19;
      }
      return -1;
   }
   private bool IsSchemaContainer(int token) {
      return token == TokenDependentSchemas || token == TokenDefinitions || token == TokenItems || token == TokenAllOf || token == TokenAnyOf || token == TokenOneOf || token == TokenChildren || token == TokenContains;
   }
   private bool IsCompositeToken(int token) {
      return token == TokenAllOf || token == TokenAnyOf || token == TokenOneOf;
   }
   private bool IsObjectEnd(string element) {
      return element.Equals("}");
   }
   private bool IsKeyword(string element) {
      return keywordNames.Contains((object) element);
   }
   private void InitKeywords() {
      // reservedNames lists element names that never become schema names outside nested
      // properties. keywordNames lists names that are stored as patterns and whose Origin is cut
      // back before the element.
      reservedNames.Add((object) "unevaluatedItems");
      reservedNames.Add((object) "$schema");
      reservedNames.Add((object) "$id");
      reservedNames.Add((object) "id");
      reservedNames.Add((object) "$recursiveAnchor");
      reservedNames.Add((object) "$jsonSchema");
      reservedNames.Add((object) "title");
      reservedNames.Add((object) "required");
      reservedNames.Add((object) "description");
      reservedNames.Add((object) "properties");
      reservedNames.Add((object) "dependentRequired");
      reservedNames.Add((object) "type");
      reservedNames.Add((object) "bsonType");
      reservedNames.Add((object) "unevaluatedProperties");
      reservedNames.Add((object) "exclusiveMinimum");
      reservedNames.Add((object) "exclusiveMaximum");
      reservedNames.Add((object) "minimum");
      reservedNames.Add((object) "maximum");
      reservedNames.Add((object) "minLength");
      reservedNames.Add((object) "maxLength");
      reservedNames.Add((object) "$defs");
      reservedNames.Add((object) "definitions");
      reservedNames.Add((object) "additionalProperties");
      reservedNames.Add((object) "$comment");
      reservedNames.Add((object) "readOnly");
      reservedNames.Add((object) "writeOnly");
      reservedNames.Add((object) "$anchor");
      reservedNames.Add((object) "maxContains");
      reservedNames.Add((object) "minContains");
      reservedNames.Add((object) "maxProperties");
      reservedNames.Add((object) "minProperties");
      reservedNames.Add((object) "contentEncoding");
      reservedNames.Add((object) "contentMediaType");
      reservedNames.Add((object) "deprecated");
      reservedNames.Add((object) "items");
      keywordNames.Add((object) "maximum");
      keywordNames.Add((object) "minimum");
      keywordNames.Add((object) "exclusiveMaximum");
      keywordNames.Add((object) "exclusiveMinimum");
      keywordNames.Add((object) "multipleOf");
      keywordNames.Add((object) "maxLength");
      keywordNames.Add((object) "minLength");
      keywordNames.Add((object) "pattern");
      keywordNames.Add((object) "format");
      keywordNames.Add((object) "maxItems");
      keywordNames.Add((object) "minItems");
      keywordNames.Add((object) "uniqueItems");
      keywordNames.Add((object) "maxProperties");
      keywordNames.Add((object) "minProperties");
      keywordNames.Add((object) "title");
      keywordNames.Add((object) "description");
      keywordNames.Add((object) "$comment");
      keywordNames.Add((object) "readOnly");
      keywordNames.Add((object) "writeOnly");
      keywordNames.Add((object) "type");
      keywordNames.Add((object) "bsonType");
      keywordNames.Add((object) "id");
      keywordNames.Add((object) "$id");
      keywordNames.Add((object) "required");
      keywordNames.Add((object) "unevaluatedItems");
      keywordNames.Add((object) "additionalProperties");
   }
   /// <summary>
   /// Token codes returned by GetToken. Codes 18 and 19 stand for the "{" and "}" events that drive
   /// depth tracking.
   /// </summary>
   private static int TokenRoot = 0;
   private static int TokenProperties = 1;
   private static int TokenId = 2;
   private static int TokenType = 3;
   private static int TokenChildren = 4;
   private static int TokenDefinitions = 5;
   private static int TokenContains = 6;
   private static int TokenItems = 7;
   private static int TokenDependentSchemas = 8;
   private static int TokenDependentRequired = 9;
   private static int TokenRef = 10;
   private static int TokenAllOf = 11;
   private static int TokenAnyOf = 12;
   private static int TokenOneOf = 13;
   private static int TokenTitle = 14;
   private static int TokenDescription = 15;
   private static int TokenRequired = 16;
   private static int TokenSchema = 17;
   private static int TokenObjectStart = 18;
   private static int TokenObjectEnd = 19;
}
}
