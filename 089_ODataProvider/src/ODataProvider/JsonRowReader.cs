/*
 * Reads JSON from text chunks and turns it into data rows. WriteChars passes each chunk to a
 * JsonParser whose callbacks build a path in TextBuffer and track two RecordFlattener scopes.
 * ObjectScope covers the object at CurrentPath, where ItemPath entries become the names in
 * Columns; RowScope takes values under RowPath and names them by position from those Columns.
 * Object rows are passed to Output.VisitJoinLeft and array rows to Output.VisitJoinRight; without
 * Output both go to streamContext.pY(). The file also has JsonTextBuilder and XPathJsonBuilder,
 * which builds a JsonNode tree from path and value pairs and writes it out as JSON text.
 */
using System;

namespace ODataProvider {
	internal partial class JsonRowReader : JsonPathUtil, ICharBufferWriter, IFeedFilter {
		/// <summary>
		/// Column names taken from ItemPath entries, in order; in column mode ColumnPosition
		/// selects the name for each row value.
		/// </summary>
		protected internal ItemList<string> Columns;
		/// <summary>
		/// Path of the object that supplies column names; EndToken can shorten it at its last '/'
		/// and enter ObjectScope there.
		/// </summary>
		protected internal string CurrentPath;
		protected internal string ItemPath;
		protected internal string RowPath;
		protected internal string ParentPath;
		/// <summary>
		/// Copy made by CopyNameMap; maps a value path to a fixed column name, and EmitValue checks
		/// it before positional naming.
		/// </summary>
		protected internal ArgumentList ColumnMap;
		protected internal ArgumentList NameAliases;
		private string columnPrefix;
		private string propertyPrefix;
		protected internal bool ignoreCase;
		protected internal RecordFlattener ObjectScope;
		protected internal RecordFlattener RowScope;
		protected internal string CurrentValue;
		/// <summary>
		/// Non-empty while a nested array or object is being gathered into one value; EndToken
		/// emits and pops it when the structure closes.
		/// </summary>
		private ElementStack matchStack = null;
		 
		/// <summary>
		/// Last value seen while matchStack is active; passed to AddLeafAll and cleared at the end
		/// of each EndToken.
		/// </summary>
		private string firstPath;
		protected internal PathBuilder TextBuffer = null;
		protected internal bool HasColumnMap;
		protected internal bool UseAliases;
		private bool includeSiblings;
		/// <summary>
		/// Set to ModeRow when a row path is entered outside column mode; FlushArrayRows then
		/// rebuilds the column map from Columns.
		/// </summary>
		private int rowMode;
		
		/// <summary>
		/// FlushArrayRows does nothing until this is true; once set, EmitValue names row values
		/// from Columns instead of adding raw indexed paths.
		/// </summary>
		internal bool inColumnMode = false;
		/// <summary>
		/// Index of the current value within a row; set to -1 when a row ends and incremented
		/// before each positional value.
		/// </summary>
		internal int ColumnPosition;
		/// <summary>
		/// Parser level of the row container, set in BeginToken; EndToken compares ColumnPosition
		/// with Reader.v at this level.
		/// </summary>
		internal int ArrayLevel;
		internal bool UseColumnPrefix = false;

		/// <summary>
		/// Cache for ResolveRowPath; only successful matches are stored.
		/// </summary>
		protected internal ArgumentList ResolvedNames = null;

		/// <summary>
		/// True only from a "[" until the next value or token, so EndToken can tell an array closed
		/// right after opening.
		/// </summary>
		protected internal bool arrayOpened;
		protected internal IStreamContext streamContext = null;
		protected internal JsonParser Reader = null;
		protected internal IJoinVisitor Output = null;
		
		protected internal bool objectStarted;
		protected internal bool arrayStarted;
		  
		/// <summary>
		/// Errors stored by earlier callbacks are raised before more input is parsed. Parse
		/// failures whose text contains "Invalid JSON" become a localized 500 error; any other
		/// failure is wrapped in a ConnectorException with code 500.
		/// </summary>
		public void WriteChars(char[] buffer, int offset, int count) {
			ThrowIfError();
			ValidateContentType();
			try {
				Reader.X(buffer, offset, count);
			}catch (System.Exception e)  {
				if (StringUtil.CJ(e).Contains("Invalid JSON")) {
					throw LocalizedErrors.CreateError("500", "{0} Expected json, but could not parse the response.",
					new object[] {StringUtil.CJ(e)});
				}
				throw new ConnectorException("500", StringUtil.CJ(e));
			}
		}

		/// <summary>
		/// RowScope is reset before a stored error is raised, so it is cleared even when Finish
		/// throws; Close calls this.
		/// </summary>
		public void Finish() {
			RowScope.Reset();
			ThrowIfError();
		}

		/// <summary>
		/// HasColumnMap looks at the source map, not the copy.
		/// </summary>
		public virtual void SetColumnMap(ArgumentList map) {
			this.ColumnMap = CopyNameMap(map, LowerCaseValues, ignoreCase);
			HasColumnMap = map != null && map.W() > 0;
		}

		/// <summary>
		/// Reader codes 5 and 2 are the ones MapValueKind turns into KindNull and KindString: null
		/// values become C# null, and strings go through StringUtil.Nd.
		/// </summary>
		public virtual void SetCurrentValue(string value) {
			if (pendingError != null) return;
			try {
				if (Reader.d() == 5) {
					CurrentValue = null;
				 }else if (Reader.d() == 2) {
					CurrentValue = StringUtil.Nd(value, true);
				 } else { 
					CurrentValue = value;
				 }
				
				if (!matchStack.IsEmpty()) {
					firstPath = value;
				}
				arrayOpened = false;
			}catch (System.Exception e) {
				pendingError = e;
			}
		}

		/// <summary>
		/// "{" and "[" set the start flags, and any other token is added to TextBuffer. At a
		/// structure start, rows from the scope that is not open are flushed first, then
		/// ObjectScope is entered if the path matches CurrentPath outside column mode, otherwise
		/// RowScope if it matches RowPath.
		/// </summary>
		public virtual void BeginToken(string token) {
			if (pendingError != null) return;
			arrayOpened = false;
			try {
				objectStarted = false;
				arrayStarted = false;
                if (token.Equals("{")) {
					objectStarted = true;
				} else if (token.Equals("[")) {
					arrayStarted = true;
				} else {
					TextBuffer.l(token);
				}
				if (objectStarted || arrayStarted) {
					if (!ObjectScope.HasCurrentNode() && !inColumnMode) {
						this.FlushObjectRows();
					} else if (!RowScope.HasCurrentNode()) {
						FlushArrayRows();
					}
					string stringbuilder = TextBuffer.ToString();
					if (!inColumnMode  && PathBuilder.S(CurrentPath, stringbuilder)) {
						ObjectScope.EnterPath(stringbuilder);
					} else {
						
						if (UseColumnPrefix) {
							stringbuilder = ResolveRowPath(stringbuilder);
						}
						if (PathBuilder.S(RowPath, stringbuilder)) {
							RowScope.EnterPath(stringbuilder);
							// One level up from the parser top, and one more for "{"; with
							// Reader.m() = 3 this gives 1 for "{" and 2 for "[".
							ArrayLevel = Reader.m() - 1 - ((objectStarted) ? 1 : 0); 
							 // The first row entered inside a nested array starts matchStack, so
							 // that array's contents are gathered as one value.
							 if (matchStack.IsEmpty() && JsonPathUtil.IsInsideNestedArray(Reader, Reader.m() - 1)) {
								matchStack.PushElement(stringbuilder);
								ColumnPosition++;
							}
							if (!inColumnMode) {
								rowMode = ModeRow;
							}
						}
					} 
					if (arrayStarted) {
						arrayOpened = true;
					}
			
					// While gathering, each nested container is recorded under the name the parser
					// holds one level below its top.
					if (!matchStack.IsEmpty()) {
						if (arrayStarted) {
							matchStack.BeginNamedAll(JsonPathUtil.GetPathNameAt(Reader, Reader.m() - 2, null));
						} else if (objectStarted) {
							matchStack.BeginObjectAll(JsonPathUtil.GetPathNameAt(Reader, Reader.m() - 2, null));
						}
					}
				}
				// Cleared so a value from before this token is never emitted under the new path.
				CurrentValue = null;
			}catch (System.Exception e) {
				pendingError = e;
			}
		}

		/// <summary>
		/// Three phases: finishing a gathered matchStack value, closing scopes at "}", "]" or the
		/// root, and otherwise emitting the current value into a scope.
		/// </summary>
		public virtual void EndToken(string token) {
			if (pendingError != null) return;
			bool nameless = false;
			int i = Reader.m() - 1;
			string stackValue;
            
			try {
				// A closing bracket that empties the current match emits the gathered text as one
				// value and returns early.
				if (!matchStack.IsEmpty()) {
					if (token.Equals("]")) {
						matchStack.EndElementAll();
						if (matchStack.IsCurrentEmpty()) {
							EmitValue(matchStack.GetCurrentValue(), matchStack.GetCurrentText());
							matchStack.PopElement();
							return;
						}
					} else if (token.Equals("}")) {
						matchStack.EndObjectAll();
						if (matchStack.IsCurrentEmpty()) {
							EmitValue(matchStack.GetCurrentValue(), matchStack.GetCurrentText());
							matchStack.PopElement();
							return;
						}
					} else if (StringUtil.Nm(token) || (Reader.d() != 0 && Reader.d() != 1)) {
						if (!matchStack.IsCurrentEmpty()) {
							matchStack.AddLeafAll(token, firstPath);
						}
					}
				}
			} catch (System.Exception e) {
				pendingError = e;
			} finally {
				firstPath = null;
			}
			stackValue = TextBuffer.ToString();
			// i == 0 means the parser is back at its root level.
			if (token.Equals("}") || token.Equals("]") || i == 0) {
				try {
					// Leaving the object scope flushes its rows. If an array opened and closed at
					// once outside any array, the pending row is taken without being sent and
					// column mode starts.
					if (ObjectScope.HasCurrentNode() && PathBuilder.S(stackValue, ObjectScope.GetCurrentPath())) {
						ObjectScope.ExitPath();
						if (arrayOpened && !ObjectScope.HasCurrentNode() && ObjectScope.HasRows()) {
							if (!JsonPathUtil.IsInsideArray(Reader, i)) {
								inColumnMode = true;
								ObjectScope.TakeRow();
							}
						}
						this.FlushObjectRows();
						if (includeSiblings) {
							if (JsonPathUtil.IsInsideNestedArray(Reader, i)) {
								ObjectScope.EnterPath(stackValue);
							} else {
								inColumnMode = true;
							}
						}
					} else {
						bool rowEnded = false;
						if (RowScope.HasCurrentNode()) {
							// A row ends when the path matches RowScope's current path; with
							// UseColumnPrefix the match is done with StringUtil.Nk against the
							// path plus the wildcard suffix.
							if ((UseColumnPrefix && StringUtil.Nk(RowScope.GetCurrentPath(), stackValue + "/" + JsonPathUtil.WildcardSuffix, true)) || PathBuilder.S(RowScope.GetCurrentPath(), stackValue)) {
								rowEnded = true;
								// Under a ParentPath, a "}" does not end the row. Instead
								// ParentPath is emitted with a null value while ColumnPosition is
								// below Reader.v(ArrayLevel).
								if (StringUtil.Nm(ParentPath) || !(token.Equals("}"))) {
									RowScope.ExitPath();
									ColumnPosition = -1;
									if (arrayOpened && !RowScope.HasCurrentNode() && RowScope.HasRows()) {
										if (!JsonPathUtil.IsInsideArray(Reader, i)) {
											RowScope.TakeRow();
										}
									}
								} else if (ColumnPosition < Reader.v(ArrayLevel)) {
									ColumnPosition++;
									EmitValue(ParentPath, null);
								}
							}
						}
						if (!rowEnded && ObjectScope.HasRows()) {
							this.FlushObjectRows();
						}
					}
					arrayOpened = false;

					// At the root, any array rows still pending are flushed.
					if (i == 0) {
						FlushArrayRows();
						TextBuffer.m();
					}
				}catch (System.Exception e) {
					pendingError = e;
				}
				return;
			} else {
				// An empty token is an array element; it either restarts the object scope at the
				// same path, flushing its rows, or moves to the next row column.
				if (StringUtil.Nm(token)) {
					nameless = true;
					if (ObjectScope.HasCurrentNode() && PathBuilder.S(stackValue, ObjectScope.GetCurrentPath())) { 
						try {
							ObjectScope.ExitPath();
							this.FlushObjectRows();
							ObjectScope.EnterPath(stackValue);
						}catch (System.Exception e) {
							pendingError = e;
						}
					} else if (RowScope.HasCurrentNode() && (matchStack.IsEmpty() || matchStack.IsCurrentEmpty())) {
						ColumnPosition++;
					}
				} else if (RowScope.HasCurrentNode() && !StringUtil.Nm(ParentPath)) {
					if (UseColumnPrefix && StringUtil.Nk(ParentPath, stackValue, true)) {
						ColumnPosition++;
					} else if (PathBuilder.S(ParentPath, stackValue)) {
						ColumnPosition++;
					} else {
						TextBuffer.m();
						return;
					}  
				}
			}
            
			// The first named value at CurrentPath decides the layout: with no open object and no
			// columns yet, ObjectScope is entered at a shortened CurrentPath; otherwise column
			// mode begins.
			if (!inColumnMode && (!nameless) && PathBuilder.S(stackValue, CurrentPath)) {
				if (!ObjectScope.HasCurrentNode() && Columns.y() == 0) {
					CurrentPath = StringUtil2.d(CurrentPath, 0, CurrentPath.LastIndexOf('/'));
					ObjectScope.EnterPath(CurrentPath);
				} else {
					inColumnMode = true;
				}
			}

			if (!nameless) {
				// Named tokens whose Reader code is 0 or 1, the codes AddJsonValue treats as
				// object and array, hold no scalar and are not emitted.
				if (Reader.d() == 1 || Reader.d() == 0) {
					TextBuffer.m();
					return;
				}
			}

			try {
				if (EmitCurrentValue() && !matchStack.IsEmpty()) {						
					matchStack.PopElement();
				}
			}catch (System.Exception e) {
				pendingError = e;
			}

			CurrentValue = null;
			
			// Inside an array the path is kept for the next element; otherwise the name segment is
			// removed.
			if (!nameless || !(Reader.l(i)).Equals("[")) {  
				TextBuffer.m();
			}
		}

		public void OnEntity(int code, string text) {  }
		public void OnComment(string text) {  }
		public void OnDeclaration(string text) {  }
		public void OnStartDocument() {  }
		public void OnEndDocument() {  }

		protected internal virtual bool EmitCurrentValue() {
			return EmitValue(TextBuffer.ToString(), CurrentValue);
		}
 
		/// <summary>
		/// Tries, in order: ObjectScope (an ItemPath value becomes a column name), ColumnMap, then
		/// positional naming in RowScope. Returns false when none applies.
		/// </summary>
		protected internal virtual bool EmitValue(string path, string value) {
			if (ObjectScope.HasCurrentNode()) {
				if (PathBuilder.S(ItemPath, path)) {
					// The column name comes from CurrentValue, not the value argument; with
					// propertyPrefix "p" and "Name" it becomes "p:Name", unless an alias applies.
					string i = CurrentValue;
					if (UseAliases && NameAliases.ContainsKey((object)i)) {
						i = (string)NameAliases.B(i);
					} else if (!StringUtil.Nm(propertyPrefix)) {
						i = (propertyPrefix) + ":" + i;
					}
					
					Columns.Add((object)i);
					ObjectScope.AddFieldWithPrefix(path, columnPrefix, i);
					return true;
				}
				ObjectScope.AddField(path, value);
				return true;
			}
			if (HasColumnMap && ColumnMap.ContainsKey((object)path)) {
				RowScope.AddFieldWithPrefix(path, (string)this.ColumnMap.B(path), value);
				return true;
			} else if (RowScope.HasCurrentNode()) {
				if (matchStack.IsEmpty() || matchStack.IsCurrentEmpty()) {
					if (!inColumnMode) {
						// Before column mode, values are stored under the path plus the position,
						// for example ".../rows[2]".
						RowScope.AddField((path) + "[" + ColumnPosition + "]", value);
					} else {
						
						// A position with no matching column name throws instead of being stored
						// without a name.
						if (ColumnPosition < 0 || ColumnPosition >= Columns.y()) {
							throw new ConnectorException("JsonStreamRow", "Invalid column index (" + ColumnPosition + ") for the identified columns (size = " + Columns.y() + ").");
						}
 
						if (UseColumnPrefix && !StringUtil.Nm(ParentPath)) {
							RowScope.AddFieldWithPrefix((ParentPath) + "[" + ColumnPosition + "]", Columns.C(ColumnPosition), value);
						} else {
							RowScope.AddFieldWithPrefix((path) + "[" + ColumnPosition + "]", Columns.C(ColumnPosition), value);
						}
					}
					return true;
				}
			}
			return false;
		}
 
		/// <summary>
		/// Sends every completed object row to the left side of the join.
		/// </summary>
		private void FlushObjectRows() {
			while (ObjectScope.HasRows()) {
				DataRow2 Row;
				Row = streamContext.ph();
				Row.DI(true);
				Row.Dn(ObjectScope.TakeRow());
				Row.DY(ObjectScope.GetColumnMap());
				if (Output == null) {
					streamContext.pY();
				} else {
					Output.VisitJoinLeft(this.streamContext);
				}
			}
		}

		/// <summary>
		/// Sends RowScope rows to the right side of the join, only in column mode. In ModeRow the
		/// column map is rebuilt from Columns, plus ColumnMap targets that RowScope knows about
		/// when it has extra columns.
		/// </summary>
		private void FlushArrayRows() {
			if (!inColumnMode) {
				return;
			}
 			while (RowScope.HasRows()) {
 				DataRow2 Row;
 				Row = streamContext.ph();
 				Row.DI(true);
 				Row.Dn(RowScope.TakeRow());

                if (rowMode == ModeRow) {
					ArgumentList stringIntegerMap = new ArgumentList();
					for (int n = 0; n < Columns.y(); n++) {
						stringIntegerMap.S(Columns.C(n), (object)n);
					}

					if (HasColumnMap && RowScope.GetColumnMap().W() > Columns.y()) {
						KeyEnumerator keys = ColumnMap.m();
						while (keys.OUI()) {
							string key = (string)keys.OUL();
							// Targets are lower-cased when LowerCaseValues is set, to match names
							// stored that way.
							string r = LowerCaseValues ? ((string)ColumnMap.B(key)).ToLower() : (string)ColumnMap.B(key);
							if (RowScope.GetColumnMap().ContainsKey((object)r)) {
								stringIntegerMap.S(r, (object)(int)RowScope.GetColumnMap().B(r));
							}
						}
					}
					Row.DY(stringIntegerMap);
					RowScope.SetColumnMap(stringIntegerMap);
				}
 
 				Row.DY(RowScope.GetColumnMap());
 				if (Output == null) {
					streamContext.pY();
				} else {
					Output.VisitJoinRight(streamContext);
				}
			}
		}

		/// <summary>
		/// Maps a path to RowPath when StringUtil.Nk matches; a RowPath ending in the wildcard
		/// suffix also has to pass PathBuilder.l. Returns "" on no match, and that result is not
		/// cached.
		/// </summary>
		private string ResolveRowPath(string Str) {
			if (ResolvedNames.ContainsKey(Str)) {
				return (string)ResolvedNames.B(Str);
            }
			if (StringUtil.Nk(RowPath, Str, true) ) {
				if (!RowPath.EndsWith(JsonPathUtil.WildcardSuffix) ||  PathBuilder.l(Str, this.RowPath , ignoreCase)){
					ResolvedNames.S(Str, RowPath);
					return RowPath;
				}
			}
            return  "";
		}

		public void WriteCharsAll(char[] m) {   
			WriteChars(m, 0, m.Length);
		}

		public void WriteCharRange(char[] m, int s, int c) {
			WriteChars(m, s, c);
		}
		
		public void Flush() {        
		}

		public void Close() {
			Finish();
		}

		public static string ColumnNameAttribute = "columnname";
		/// <summary>
		/// rowMode values; ModeRow turns on the column-map rebuild in FlushArrayRows.
		/// </summary>
		public static int ModeNone = 0;
		public static int ModeRow = 1;
	} 

	/// <summary>
	/// Writes its elements one after another; an output of exactly "[]" or "{}" comes back as "".
	/// </summary>
	internal class JsonTextBuilder {
		private ObjectList elements;
		protected internal bool UseFormatting = true;
		public JsonTextBuilder() {
			elements = new ObjectList();
		}

		public override string ToString() { 
			SqlStringBuilder stringbuilder = new SqlStringBuilder();
			for (int i = 0; i < elements.W(); i++) {
				( (JsonElement)(elements.W(i))).WriteJson("", stringbuilder, UseFormatting);
			}

			if (stringbuilder.ToString().Equals("[]") || stringbuilder.ToString().Equals("{}")) {
				return "";
			}
			return stringbuilder.ToString();
		}
	}

	/// <summary>
	/// Builds a JsonNode tree from "/"-separated paths with optional [n] indexes; ToString writes
	/// the tree.
	/// </summary>
	internal class XPathJsonBuilder {
		private ObjectList roots;
		private JsonNode current;
		/// <summary>
		/// When set, "/Row" segments in paths are rewritten to array indexes before the split.
		/// </summary>
		protected internal bool RowElements;
		/// <summary>
		/// When set, default-kind values starting with '{' or '[' are parsed and expanded into
		/// child nodes.
		/// </summary>
		protected internal bool ParseJsonStrings;
		/// <summary>
		/// When set, a new value replaces existing children at its path instead of being ignored.
		/// </summary>
		protected internal bool MergeDuplicates = false;
		protected internal bool Indented = true;
		private SqlStringBuilder output = new SqlStringBuilder();
		private char quoteChar = '\"';
		private string pendingText = "";
		protected internal SqlStringBuilder CachedBuffer = new SqlStringBuilder(1024);
		protected internal ItemList<int> ArrayIndexes  = new ItemList<int>();

		public XPathJsonBuilder() {
			roots = new ObjectList(); 
		}

		public void SetIndented(bool value) {
			Indented = value;
		}

		public void SetRowElements(bool value) {
			RowElements = value;
		}
       
		public void AddValue(string path, string value) {
			this.AddTypedValue(path, value, JsonNodeBase<JsonNode>.KindDefault);
		}

		/// <summary>
		/// Comma handling: for numbers commas are dropped, so "1,234" becomes "1234". For KindBool,
		/// a comma before a dot is dropped; otherwise dots are dropped and the comma becomes a dot,
		/// so "1.234,5" becomes "1234.5" and "1,5" becomes "1.5".
		/// </summary>
		public void AddTypedValue(string path, string v, int dataType) {
			try {
				string trimmedValue = null;
				if (!StringUtil.Nm(v)) {
					if (dataType == JsonNodeBase<JsonNode>.KindNumber && v.Contains(",")) {
						v = v.Replace(",", "");
					} else if (dataType == JsonNodeBase<JsonNode>.KindBool && v.Contains(",")){
						if (v.IndexOf(",") < v.IndexOf(".")) {
							v = v.Replace(",", "");
						} else {
							v = v.Replace(".", "");
							v = v.Replace(",", ".");
						}
					}
					trimmedValue = v.Trim();
				}
				bool isJsonShapedValue = (!StringUtil.Nm(trimmedValue) && (trimmedValue[0] == '{' || trimmedValue[0] == '['));
				if (ParseJsonStrings && dataType == JsonNodeBase<JsonNode>.KindDefault && isJsonShapedValue)    { 
					if (MergeDuplicates) {
						RemovePath(path);
					}
					
					/* don't split empty array [] and empty object {} */
					if (!trimmedValue.Equals("[]") && !trimmedValue.Equals("{}")) {
						// The value is parsed on its own parser and its members are added below
						// path, starting from the root "$".
						JsonParser xo = new JsonParser();
						xo.N("StringProcessingOptions=1");
						xo.d(v);
						xo.H();

						AddJsonValue(xo, "$", path);
						return;
					}
				}
				
				path = FeedReaderBase.Nv(path);
				
				if (RowElements) {
					path = StringUtil.Ty(path, "/Row[", "[");
					path = StringUtil.Ty(path, "/Row", "[0]");
				}
                
				// Each non-empty segment walks one level down from current, creating nodes as
				// needed.
				string[] parts = StringUtil.H(path, false, '/', true);
				for (int i = 0; i < parts.Length; i++) {
					string part = parts[i];
					if (!part.Equals("")) {
						// A '/' left inside a segment is escaped, so it is written as part of the
						// name.
						if (part.IndexOf('/') >= 0) {
							part = part.Replace("/", "\\/");
						}
						bool isLastOne = (i == parts.Length - 1);
						string name = GetBaseName(part);
						int[] indexes = new int[1] { -1 };
						if (part.IndexOf('[') > 0) {
							indexes = ParseIndexes(part);
						}
						// Node kind: array when indexed, leaf when last, object otherwise.
						int type = JsonNodeBase<JsonNode>.KindObject;
						if (indexes[0] >= 0) {
							type = JsonNodeBase<JsonNode>.KindArray;
						}
						else if (isLastOne) { 
							type = JsonNodeBase<JsonNode>.KindEmpty;
						}
						 
						string value = "";
						if (isLastOne) {
							if (isJsonShapedValue) {
								value = trimmedValue;
							} else {
								value = v; 
							}
						}
						// The first segment is looked up by name among the roots and created if
						// missing.
						if (current == null) {
							foreach (object obj in roots) {
								if (((JsonNode)obj).GetName().Equals(name)) {
									current = (JsonNode)obj;
									break;
								}
							}
							if (current == null) {
								current = new JsonNode(type, name, ""); 
								roots.Add((object)current);
							}
							if (indexes[0] >= 0) {
								current.SetKind(JsonNodeBase<JsonNode>.KindArray);
								AddIndexedNode(indexes, isLastOne, type, value, dataType);
							} else if (isLastOne)    {
								// A leaf value is set only on a node with no children, so an
								// existing object is not replaced by a scalar.
								if (current.GetChildren().y() == 0) {
									current.SetKind(type);
									current.SetValue(value);
								}
							} else {
								current.SetKind(JsonNodeBase<JsonNode>.KindObject);
							}
						} else {
							// Finds the child by name with a linear scan; the first match wins.
							bool bf = false;
							int j = -1;
							for (int ii = 0; !bf && ii < current.GetChildren().y(); ii++) {
								if ((current.GetChild(ii)).GetName().Equals(name)) {
									bf = true;
									j = ii;
								}
							}
							if (!bf) {
								JsonNode _childPath; 
								if (type == JsonNodeBase<JsonNode>.KindArray) {
									_childPath = new JsonNode(JsonNodeBase<JsonNode>.KindArray, name, "");
									current.AddChild(_childPath);
									current = _childPath;
									AddIndexedNode(indexes, isLastOne, type, value, dataType);
								}else { 
									_childPath = new JsonNode(type, name, isLastOne ? value : "", isLastOne ? dataType : JsonNodeBase<JsonNode>.KindDefault);
									current.AddChild(_childPath);
									current = _childPath;
								}
							} else if (indexes[0] >= 0) {
								current = current.GetChild(j);
								AddIndexedNode(indexes, isLastOne, type, value, dataType);
							} else {
								current = current.GetChild(j);
								if (isLastOne) {
									if (current.GetChildren().y() == 0)  {
										current.SetKind(type);
										current.SetValue(value);
									} else if (MergeDuplicates) {
										current.ClearChildren();
										current.SetKind(type);
										current.SetValue(value);
									}
								} else if (current.GetKind() == JsonNodeBase<JsonNode>.KindEmpty) {
									current.SetKind(JsonNodeBase<JsonNode>.KindObject);
								}
							}
						}
					}
				}
			} catch (ConnectorException e) {
				throw new HttpRequestException("Error adding XPath: " + e.GetDetails());
			} finally {
				// Each call starts again from the roots, on every exit.
				current = null;
			}
		}

		/// <summary>
		/// Empties the tree and the output buffer so the builder can be reused.
		/// </summary>
		public void Reset() {
			for (int i = 0; i < roots.W(); i++) {
				((JsonNode)roots.W(i)).ClearChildren();
			}
			roots.Clear();
			current = null;
			pendingText = null;
			output.C(0);
		}

		/// <summary>
		/// Follows the same path translation as AddTypedValue, returns silently at the first
		/// missing node or out-of-range index, and clears the children of the node it reaches.
		/// </summary>
		private void RemovePath(string path) {
			path = FeedReaderBase.Nv(path);
		    if (RowElements) {
				path = StringUtil.Ty(path, "/Row[", "[");
				path = StringUtil.Ty(path, "/Row", "[0]");
            }
			string[] parts = StringUtil.H(path, false, '/', true);
			JsonNode pj = null;
			for (int i = 0; i < parts.Length; i++) {
				string part = parts[i];
				if (!part.Equals("")) {
					if (part.IndexOf('/') >= 0) {
						part = part.Replace("/", "\\/");
					}
					bool isLastOne = (i == (parts.Length - 1));
					string name = GetBaseName(part);
					int[] indexes = new int[1] { -1 };
					if (part.IndexOf('[') > 0) {
						indexes = ParseIndexes(part);
					}
					if (pj == null) {
						foreach (object obj in roots) {
							if (((JsonNode)obj).GetName().Equals(name)) {
								pj = (JsonNode)obj;
								break;
							}
						}
						if (pj == null) {
							return;
						}
					} else {
						bool found = false;
						int pos = -1;
						for (int ii = 0; !found && ii < pj.GetChildren().y(); ii++) {
							if (pj.GetChild(ii).GetName().Equals(name)) {
								found = true;
								pos = ii;
							}
						}
						if ( !found ) {
							return;
						}
						pj = pj.GetChild(pos);
					}
					if (indexes[0] >= 0) {
						for (int j = 0; j < indexes.Length; j++) {
							if (indexes[j] < pj.GetChildren().y()) {
								pj = pj.GetChild(indexes[j]);
							} else {
								return;
							}
						}
					}
					if (isLastOne)   {
						pj.ClearChildren();
					}
				}
			}
		}

		/// <summary>
		/// Walks the parsed value recursively, moving the parser to each child by position text.
		/// Array children add "[i]" to both path and position; object children add "/" and the
		/// parser's C() name. An empty container is stored as "[]" or "{}".
		/// </summary>
		private void AddJsonValue(JsonParser parser, string start, string path) {
			string position = start;
			parser.S(position);
			int num = parser.N();
			if (num == 0) {
				if (parser.d() == 1) {
					AddValue(path, "[]");
					return;
				}
				if (parser.d() == 0) {
					AddValue(path, "{}");
				}
				return;
			}
			for (int i = 0; i < num; i++) {
				if (parser.d() == 1) {
					position = position + ".[" + i + "]";
					parser.S(position);
					if (parser.d() == 1 || parser.d() == 0) {
						AddJsonValue(parser, position, path + "[" + i + "]");
					} else {
						this.AddTypedValue(path + "[" + i + "]", parser.A(), MapValueKind(parser.d()));
					}
				} else if (parser.d() == 0) {
					parser.S(position + ".[" + i + "]");
					position = position + "." + parser.C();
					if (parser.d() == 1 || parser.d() == 0) {
						AddJsonValue(parser, position, path + "/" + parser.C());
					} else {
						this.AddTypedValue(path + "/" + parser.C(), parser.A(), MapValueKind(parser.d()));
					}
				}
				// Nested calls and the position built above move the parser, so each iteration
				// starts again at start.
				position = start;
				parser.S(position);
			}
		}

		/// <summary>
		/// Turns the parser's value codes into node value kinds; unknown codes are stored with the
		/// default kind.
		/// </summary>
		private int MapValueKind(int kind) {
			switch (kind) {
				case 3:
				   return JsonNodeBase<JsonNode>.KindNumber;  
				case 4:
				   return JsonNodeBase<JsonNode>.KindLower;  
				case 5:
				   return JsonNodeBase<JsonNode>.KindNull;   
				case 2:
				   return JsonNodeBase<JsonNode>.KindString;   
				default:
				   return JsonNodeBase<JsonNode>.KindDefault;  
			}
		}

		/** Adds missing "Null" nodes for the array sequence */
		private void PadChildren(JsonNode pj, int count, int type) {
			// Adds nothing when the node already has count or more children; with one child and
			// count 3 it adds two.
			for (int i = pj.GetChildren().y(); i < count; i++) {
				JsonNode _childPath = new JsonNode(type, "", (string)null, JsonNodeBase<JsonNode>.KindNull);
				pj.AddChild(_childPath);
			}
		}

		/** Adds an indexed internal node to the object graph structure. */
		private void AddIndexedNode(int[] generic, bool isValue, int kind, string value, int valueKind) {
			JsonNode _childPath = null;
			if (current.GetKind() != JsonNodeBase<JsonNode>.KindArray) {
				if (current.GetKind() == JsonNodeBase<JsonNode>.KindEmpty) {
					_childPath = new JsonNode(JsonNodeBase<JsonNode>.KindEmpty, "", current.GetValue(), current.GetValueKind());
				} else {
					_childPath = new JsonNode(JsonNodeBase<JsonNode>.KindObject, "", "", JsonNodeBase<JsonNode>.KindDefault, current.GetChildren());
				}
				current.SetKind(JsonNodeBase<JsonNode>.KindArray);
				current.ClearChildren();
				current.AddChild(_childPath);
				_childPath = null;
			}
			for (int i = 0; i < generic.Length; i++)  {
				if (isValue) {
					PadChildren(current, generic[i], (i == generic.Length - 1) ? JsonNodeBase<JsonNode>.KindEmpty : kind);
				} else {
					PadChildren(current, generic[i], (i == generic.Length - 1) ? JsonNodeBase<JsonNode>.KindObject : kind);
				}
				if (generic[i] == current.GetChildren().y()) {
					if (i == generic.Length - 1){
						if (isValue) {
							if ((value != null) || (valueKind == JsonNodeBase<JsonNode>.KindNull)) {
								_childPath = new JsonNode(JsonNodeBase<JsonNode>.KindEmpty, "", value, valueKind);
							}
						} else {
							_childPath = new JsonNode(JsonNodeBase<JsonNode>.KindObject, "", "");
						}
					}else {
						_childPath = new JsonNode(kind, "", "");
					}
					if (_childPath != null) {
						current.AddChild(_childPath);
						current = _childPath;
					}
				}
				else {
					current = current.GetChild(generic[i]);
					if (i == (generic.Length - 1)) {
						if (isValue) {
							if (current.GetChildren().y() == 0) {
								current.SetKind(JsonNodeBase<JsonNode>.KindEmpty);
								current.SetValue(value);
								current.SetValueKind(valueKind);
							}
						} else {
							current.SetKind(JsonNodeBase<JsonNode>.KindObject);
						}
					}else {
						current.SetKind(JsonNodeBase<JsonNode>.KindArray);
					}
				}
			}
		}

		/** Resolves the Array Index for each Node */
		private int[] ParseIndexes(string part) {
			int[] generic;
			// A part without ']' gives {-1}, which callers treat as having no index.
			if (part.IndexOf(']') > 0) {
				string[] parts = StringUtil.TP(part, true, ']');
				generic = new int[parts.Length];
				for (int i = 0; i < parts.Length; i++) {
					try {
						int start = parts[i].IndexOf('[');
						generic[i] = StringUtil.NG(parts[i].Substring(start + 1));
					}catch (System.Exception) {
						// Any index text StringUtil.NG rejects is reported with the whole part.
						throw new ConnectorException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + part);
					}
				}
			} else {
				generic = new int[] {-1};
			}
			return generic;
		}

		/** Abstracts the Name of the NODE */
		private string GetBaseName(string part) {
			// A part without '[' is its own name.
			int j = part.IndexOf('[');
			if (j >= 0) {
				return StringUtil2.d(part, 0, j); 
			}
			return part;
		}

		public override string ToString() {
			// The buffer is reset on each call, so repeated calls do not build up output.
			output.C(0);
			string stringbuilder;
			
			// For any quote other than '"' the character is set on every node recursively;
			// otherwise only the roots are set.
			if (quoteChar != '\"') {
				for (int i = 0; i < roots.W(); i++) {
					JsonNode pj = (JsonNode)roots.W(i);
					ApplyQuoteChar(pj);
					pj.WriteJson("", output, Indented);
				}
			} else {
				for (int i = 0; i < roots.W(); i++) {
					JsonNode pj = (JsonNode)roots.W(i);
					pj.SetQuoteChar(quoteChar);
					pj.WriteJson("", output, Indented);
				}
			}

			stringbuilder = output.ToString();
			if ("[]".Equals(stringbuilder) || "{}".Equals(stringbuilder)) {
				return "";
			}
		    return stringbuilder;
		}

		/// <summary>
		/// Depth-first, so every descendant gets the same quote character.
		/// </summary>
		private void ApplyQuoteChar(JsonNode _childPath) {
			_childPath.SetQuoteChar(quoteChar);
			foreach (JsonNode pj in _childPath.GetChildren()) {
				ApplyQuoteChar(pj);
			}
		}
	}
}
