/*
 * Fetches JSON from one or more URIs and turns the responses into output rows. Exec reads its
 * settings from the context inputs and builds either a JsonStreamRow (JSONROWS) or a
 * KeyedTableParser (JSON and LDJSON) with this operation as its item sink. It then calls
 * ExecuteRequest for each URI and calls Finish once at the end. Rows the parser produces come back
 * through SinkContext or EndOperation into PushRow, which checks the first row for an error result
 * and adds the page number, headers, cookies, URI, reflected and currency columns before pushing.
 * SavedIndexState carries the parser's saved indexes between Exec calls through the state store,
 * and DocumentFlattener and RowPushParser are further stream parsers that add key columns or emit
 * only paths.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Acts both as the operation and as the sink of the parser it builds, so every parsed row
	/// re-enters this class through SinkContext or EndOperation.
	/// </summary>
	internal class JsonGetOperation2 : DataRequestBase, MelmeTro.MIRORELOperation, IContextReceiver, IOperationSink
	{
		/// <summary>
		/// Set at the start of Exec and read by BuildUriList, so BuildUriList only works once Exec
		/// has stored the context.
		/// </summary>
		internal MIRORELContext Context = null;

		internal bool PushNextRows = false;

		/// <summary>
		/// When true, a failing URI is recorded in FailedUris and ErrorMessages and the loop moves
		/// on; when false, the failure is thrown.
		/// </summary>
		internal bool PushErrorsInResultSet = false;

		/// <summary>
		/// Stays null unless at least one currencyname input exists; PushRow skips currency
		/// handling while it is null.
		/// </summary>
		internal ItemList<string> Currencies = null;

		internal bool IncludeResourceColumns = false;

		internal string CurrentUri = null;

		/// <summary>
		/// ReflectedNames and ReflectedValues are parallel arrays of the same length, filled in
		/// pairs from the reflectedelementname and reflectedelementvalue inputs.
		/// </summary>
		internal string[] ReflectedNames = null;

		internal string[] ReflectedValues = null;

		/// <summary>
		/// Attribute positions of the reflected columns, found on the first row so later rows can
		/// be written by index instead of by name.
		/// </summary>
		internal int[] ReflectedAttrIndexes = null;

		/// <summary>
		/// Stored lowercased by Exec; PushRow uses each entry both as the lookup key and in the
		/// "header:" column name.
		/// </summary>
		internal string[] HeaderNames = null;

		internal string[] CookieNames = null;

		internal ILogger Logger;

		/// <summary>
		/// Null until Exec builds it from the "uri" inputs, unless SetUris supplied a list first.
		/// </summary>
		internal ItemList<string> Uris = null;

		/// <summary>
		/// Counts PushRow calls on this instance; the value 1 marks the first row, which gets the
		/// error check and the reflected-index setup.
		/// </summary>
		internal int PageCounter = 0;

		/// <summary>
		/// Entry i here and entry i of ErrorMessages describe the same failure; both lists are
		/// cleared at the start of each parsing Exec.
		/// </summary>
		internal ItemList<string> FailedUris = new ItemList<string>();

		internal ItemList<string> ErrorMessages = new ItemList<string>();

		#region MIRORELOperation Members

		public string Info()
		{
			return "";
		}

		/// <summary>
		/// Gets its result by configuring a parser from the inputs, running every URI through
		/// ExecuteRequest, and saving parser state afterwards; the rows themselves are emitted from
		/// PushRow as the parser calls back.
		/// </summary>
		public void Exec(MIRORELContext a)
		{
			this.Context = a;
			Logger = ((IDataConnection)a.GetObject("connection")).GetLogger();
			// A list set earlier through SetUris is kept and not rebuilt from the inputs.
			if (Uris == null)
			{
				Uris = BuildUriList();
			}
			// With parsedata evaluating false (its default is true), only the first URI is
			// requested and the method returns before any sink is built or Finish is called.
			if (!StringUtil2.kd(a.GetInput("parsedata"), true))
			{
				ExecuteRequest(a, Uris.bf(0));
				return;
			}
			// pageidcolumns decides whether parser indexes are loaded from and saved to the state
			// store around the request loop.
			bool includePageColumn = StringUtil2.kd(a.GetInput("pageidcolumns"), false);
			PushErrorsInResultSet = StringUtil2.kd(a.GetInput("pusherrorsinresultset"), false);
			IncludeResourceColumns = StringUtil2.kd(a.GetInput("includeresourcecolumns"), false);
			SavedIndexState jsonSavedIndexes = null;
			StateStore stateStore = null;
			if (includePageColumn)
			{
				stateStore = (StateStore)a.GetObject("statestore");
				jsonSavedIndexes = (SavedIndexState)stateStore.nmz("jsonsavedindexes");
			}
			// Header names are lowercased so PushRow looks them up and names the columns
			// consistently; cookie names below keep their case.
			int additionalHeaderFieldsSize = a.GetInputCount("pushresponseheader");
			if (additionalHeaderFieldsSize > 0)
			{
				HeaderNames = new string[additionalHeaderFieldsSize];
				for (int indx = 0; indx < additionalHeaderFieldsSize; indx++)
				{
					string field = a.GetInput("pushresponseheader", indx).ToLower();
					HeaderNames[indx] = field;
				}
			}
			int additionalCookieFieldsSize = a.GetInputCount("pushresponsecookie");
			if (additionalCookieFieldsSize > 0)
			{
				CookieNames = new string[additionalCookieFieldsSize];
				for (int indx = 0; indx < additionalCookieFieldsSize; indx++)
				{
					string field = a.GetInput("pushresponsecookie", indx);
					CookieNames[indx] = field;
				}
			}
			PushNextRows = StringUtil2.kd(a.GetInput("pushrowsnext"), false);
			string parentTablePath = a.GetInput("parenttablepath");
			// collectionmode defaults to "DELIMITED" and is compared case-insensitively; only
			// "PUSHEACHENTRY" switches the parser to JsonStream.StringMode.
			int collectionMode = JsonStream.NumberMode;
			if (StringUtil2.kq(a.GetInput("collectionmode"), "DELIMITED").ToUpper().Equals("PUSHEACHENTRY"))
			{
				collectionMode = JsonStream.StringMode;
			}
			// Maps JSON paths to output column names; the result code, success code and error
			// message paths are mapped to their own input names, which lets PushRow find them as
			// "resultcodexpath" and "errormsgxpath".
			HeaderCollection elementMap = new HeaderCollection();
			// Paths and names are matched by position, so unequal counts are rejected before any
			// mapping is added.
			if (a.GetInputCount("elementmappath") != a.GetInputCount("elementmapname"))
			{
				throw new MIRORELException("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
			}
			for (int elem = 0; elem < a.GetInputItem().GetAttrCount("elementmappath"); elem++)
			{
				elementMap.t(a.GetInput("elementmappath", elem), a.GetInput("elementmapname", elem));
			}
			if (!StringUtil2.Tk(a.GetInput("resultcodexpath")))
			{
				elementMap.t(a.GetInput("resultcodexpath"), "resultcodexpath");
			}
			if (!StringUtil2.Tk(a.GetInput("resultsuccesscode")))
			{
				elementMap.t(a.GetInput("resultsuccesscode"), "resultsuccesscode");
			}
			if (!StringUtil2.Tk(a.GetInput("errormsgxpath")))
			{
				elementMap.t(a.GetInput("errormsgxpath"), "errormsgxpath");
			}
			if (a.GetInputCount("reflectedelementname") > 0)
			{
				if (a.GetInputCount("reflectedelementname") != a.GetInputCount("reflectedelementvalue"))
				{
					throw new MIRORELException("JSONGetOps", "You must specify an reflectedelementvalue for each reflectedelementname, and vice versa.");
				}
				int refCount = a.GetInputItem().GetAttrCount("reflectedelementname");
				ReflectedNames = new string[refCount];
				ReflectedValues = new string[refCount];
				for (int elem = 0; elem < refCount; elem++)
				{
					ReflectedNames[elem] = a.GetInput("reflectedelementname", elem);
					ReflectedValues[elem] = a.GetInput("reflectedelementvalue", elem);
				}
			}
			for (int currencyCol = 0; currencyCol < a.GetInputItem().GetAttrCount("currencyname"); currencyCol++)
			{
				if (Currencies == null)
				{
					Currencies = new ItemList<string>();
				}
				Currencies.Add(a.GetInput("currencyname", currencyCol));
			}
			// The format input defaults to "JSON" and is upper-cased, so "ldjson" becomes 2,
			// "JSONRows" becomes 1, and any other text throws.
			int jsonFormat = 0;
			string jsonFormatVal = StringUtil2.kq(a.GetInput("JSONFormat"), "JSON").ToUpper();
			if (jsonFormatVal.Equals("JSON"))
			{
				jsonFormat = 0;
			}
			else if (jsonFormatVal.Equals("JSONROWS"))
			{
				jsonFormat = 1;
			}
			else if (jsonFormatVal.Equals("LDJSON"))
			{
				jsonFormat = 2;
			}
			else
			{
				throw new MIRORELException("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: " + jsonFormatVal);
			}
			// JSONROWS uses a JsonStreamRow configured with column, row and value paths plus
			// column aliases; jsonSink stays unassigned on this path.
			if (jsonFormat == 1)
			{
				xmlSink = new JsonStreamRow(a);
				xmlSink.SetItemHandler(this);
				xmlSink.SetColumnMap(elementMap);
				xmlSink.SetRowElement(a.GetInput("columnspath"));
				xmlSink.SetColumnNameVector(a.GetInput("columnnamepath"));
				xmlSink.SetColumnRepeatElement(a.GetInput("rowvaluepath"));
				xmlSink.SetValuePath(a.GetInput("rowspath"));
				xmlSink.SetObjectFlag(false);
				xmlSink.AddValueKey(StringUtil2.kq(a.GetInput("qualifycolumns"), "none"));
				xmlSink.AddValueIndex(StringUtil2.kW(a.GetInput("dropprefixcount"), 0));
				xmlSink.SetValueLevel(StringUtil2.kW(a.GetInput("flattenrowlimit"), 0));
				HeaderCollection colMap = new HeaderCollection();
				if (a.GetInputCount("rowcolumnmapname") != a.GetInputCount("rowcolumnmapalias"))
				{
					throw new MIRORELException("JSONGetOps", "You must specify an rowcolumnmapname for each rowcolumnmapalias, and vice versa.");
				}
				for (int elem = 0; elem < a.GetInputItem().GetAttrCount("rowcolumnmapname"); elem++)
				{
					colMap.t(a.GetInput("rowcolumnmapname", elem), a.GetInput("rowcolumnmapalias", elem));
				}
				xmlSink.SetColumnAliases(colMap);
				xmlSink.Initialize();
			}
			else
			{
				// JSON and LDJSON share one KeyedTableParser that sends each completed row back to
				// this operation.
				jsonSink = new KeyedTableParser(a);
				jsonSink.SetItemSink(this);
				jsonSink.SetCollectValues(StringUtil2.kd(a.GetInput("getallrepeatelementtags"), false));
				jsonSink.F(collectionMode);
				// Only the first character of pathdelimiter is used, so "::" acts the same as ":".
				jsonSink.i(StringUtil2.kq(a.GetInput("pathdelimiter"), ".")[0]);
				jsonSink.SetDefaultName(StringUtil2.kq(a.GetInput("acceptcontenttype"), ""));
				jsonSink.x(StringUtil2.kq(a.GetInput("valuedelimiter"), ","));
				jsonSink.SetStructure(StringUtil2.kq(a.GetInput("qualifycolumns"), "none"));
				jsonSink.r(StringUtil2.kW(a.GetInput("dropprefixcount"), 0));
				jsonSink.j(StringUtil2.kW(a.GetInput("flattenrowlimit"), 0));
				jsonSink.SetEmitOuterValue(StringUtil2.kd(a.GetInput("pushoutervaluerow"), false));
				jsonSink.SetEmitOnClose(StringUtil2.kd(a.GetInput("pushrowsfornullrepeat"), true));
				((KeyedTableParser)jsonSink).SetRelationMode(StringUtil2.kq(a.GetInput("datamodel"), ""));
				((KeyedTableParser)jsonSink).SetLoadPages(false);
				((KeyedTableParser)jsonSink).SetKeyFlag(false);
				((KeyedTableParser)jsonSink).SetEmitNestedKeys(StringUtil2.kd(a.GetInput("preferinnermostrowaggregate"), false));
				((KeyedTableParser)jsonSink).SetBuildRelations(StringUtil2.kd(a.GetInput("pushkeycolumn"), true));
				((KeyedTableParser)jsonSink).SetIdColumn(StringUtil2.kq(a.GetInput("keycolumnname"), ""));
				((KeyedTableParser)jsonSink).SetMarkup(StringUtil2.kq(a.GetInput("keycolumntabledelimiter"), ":"));
				((KeyedTableParser)jsonSink).SetTableName(StringUtil2.kq(a.GetInput("parenttablename"), ""));
				((KeyedTableParser)jsonSink).SetBasePath(parentTablePath);
				if (jsonFormat == 2)
				{
					jsonSink.SetParserMode("LDJSON");
				}
				// Indexes saved by an earlier Exec are handed back to the parser before any
				// request is parsed.
				if (jsonSavedIndexes != null)
				{
					((KeyedTableParser)jsonSink).RestoreState(jsonSavedIndexes.Indexes);
				}
				if (!StringUtil2.Tk(a.GetInput("errormsgxpath")))
				{
					((KeyedTableParser)jsonSink).SetHasPendingKey(true);
				}
				HeaderCollection parentTableMap = new HeaderCollection();
				if (a.GetInputCount("repeatnameelementmappath") != a.GetInputCount("repeatnameelementmapname"))
				{
					throw new MIRORELException("JSONGetOps", "You must specify an repeatnameelementmappath for each repeatnameelementmapname, and vice versa.");
				}
				for (int elem = 0; elem < a.GetInputItem().GetAttrCount("repeatnameelementmappath"); elem++)
				{
					parentTableMap.t(a.GetInput("repeatnameelementmappath", elem), a.GetInput("repeatnameelementmapname", elem));
				}
				// The repeat elements plus the parent table path form the list given to
				// ParseFragment; an empty list puts KeyedTableParser into its wrapped mode.
				ItemList<string> repeatElements = new ItemList<string>();
				for (int repeat = 0; repeat < a.GetInputItem().GetAttrCount("repeatelement"); repeat++)
				{
					repeatElements.Add(a.GetInput("repeatelement", repeat));
				}
				if (!StringUtil2.Tk(parentTablePath))
				{
					repeatElements.Add(parentTablePath);
				}
				jsonSink.SetValueMap(elementMap);
				jsonSink.P(parentTableMap);
				jsonSink.ParseFragment(repeatElements);
			}
			FailedUris.Clear();
			ErrorMessages.Clear();
			int urlCount = Uris.yC();
			// With several URIs the base autoFinish is switched off, and Finish is called from the
			// finally block once the loop ends.
			if (urlCount > 1)
			{
				base.autoFinish = false;
			}
			try
			{
				for (int urlIndex = 0; urlIndex < urlCount; urlIndex++)
				{
					try
					{
						// jsonSink is assigned only for JSON and LDJSON, so the JSONROWS path
						// skips the per-request SaveState.
						if (jsonSink != null)
						{
							jsonSink.SaveState();
						}
						CurrentUri = Uris.bf(urlIndex);
						ExecuteRequest(a, CurrentUri);
						// A pendingError left by the request is turned into a recorded failure for
						// this URI and cleared, so it is neither thrown after the loop nor carried
						// to the next URI.
						if (PushErrorsInResultSet && pendingError != null)
						{
							FailedUris.Add(CurrentUri);
							ErrorMessages.Add(pendingError.GetMessage());
							pendingError = null;
						}
					}
					catch (MIRORELException e)
					{
						// Without PushErrorsInResultSet the exception is rethrown, ending the
						// loop; the finally block still calls Finish.
						if (PushErrorsInResultSet)
						{
							FailedUris.Add(CurrentUri);
							ErrorMessages.Add(e.GetMessage());
							pendingError = null;
						}
						else
						{
							throw;
						}
					}
				}
			}
			finally
			{
				Finish();
			}
			// Reached only when PushErrorsInResultSet is off, because the loop clears pendingError
			// whenever that flag is on.
			if (pendingError != null)
			{
				throw pendingError;
			}
			// Indexes are written back only when pageidcolumns loaded a state store and a
			// KeyedTableParser ran; the next Exec restores them before parsing.
			if (stateStore != null && jsonSink != null)
			{
				jsonSavedIndexes = new SavedIndexState();
				jsonSavedIndexes.Indexes = ((KeyedTableParser)jsonSink).SaveState();
				stateStore.fd("jsonsavedindexes", jsonSavedIndexes);
			}
		}

		/// <summary>
		/// SinkContext and EndOperation both end in PushRow, so each call produces one pushed row
		/// and advances PageCounter.
		/// </summary>
		public void SinkContext(MIRORELContext a)
		{
			PushRow(a);
		}

		public void StartOperation(MIRORELContext a)
		{
			//do nothing
		}

		public void EndOperation(MIRORELContext a)
		{
			PushRow(a);
		}

		private void PushRow(MIRORELContext a)
		{
			// Incremented before any checks, so the first row sees PageCounter equal to 1.
			PageCounter++;
			MIRORELItem item = a.GetOutputItem();
			// Only the first row is checked: a resultcodexpath value that differs from
			// resultsuccesscode, ignoring case, throws with the errormsgxpath value, e.g. "OK"
			// against "ok" passes; an errormsgxpath column with no result code column always
			// throws.
			if (PageCounter == 1)
			{
				if (item.GetKeyIndex().ContainsKey("resultcodexpath"))
				{
					if (!item.GetAttr("resultcodexpath", 0).ToLower().Equals(a.GetInput("resultsuccesscode").ToLower()))
					{
						throw new MIRORELException("JSONGetOps", item.GetAttr("errormsgxpath", 0));
					}
				}
				else if (item.GetKeyIndex().ContainsKey("errormsgxpath"))
				{
					throw new MIRORELException("JSONGetOps", item.GetAttr("errormsgxpath", 0));
				}
			}
			if (PushNextRows)
			{
				// Writes the current PageCounter value, e.g. "3" on the third row.
				item.SetAttr("rows@next", StringUtil2.TE(PageCounter));
			}
			// responseHandler is tested because headers and cookies can only be read after a
			// request has produced a response handler.
			if (HeaderNames != null && responseHandler != null)
			{
				VariableDictionary<string, string> headers = responseHandler.P();
				foreach (string header in HeaderNames)
				{
					item.SetAttr("header:" + header, headers.N(header));
				}
			}
			if (CookieNames != null && responseHandler != null)
			{
				VariableDictionary<string, string> cookies = responseHandler.W();
				foreach (string cookie in CookieNames)
				{
					item.SetAttr("cookie:" + cookie, cookies.N(cookie));
				}
			}
			if (IncludeResourceColumns)
			{
				item.SetAttr(ColumnsParser.ResourceUriColumn.ToLower(), CurrentUri);
			}
			if (ReflectedValues != null)
			{
				// The first row sets reflected columns by name and records their normalized
				// attribute indexes; later rows write the same values through the stored indexes.
				if (PageCounter == 1)
				{
					ReflectedAttrIndexes = new int[ReflectedValues.Length];
					for (int reflectedAddedCol = 0; reflectedAddedCol < ReflectedNames.Length; reflectedAddedCol++)
					{
						item.SetAttr(ReflectedNames[reflectedAddedCol], ReflectedValues[reflectedAddedCol]);
						ReflectedAttrIndexes[reflectedAddedCol] = item.GetAttrIndex(ResourceHelper.ToNormalizedName(ReflectedNames[reflectedAddedCol]));
					}
				}
				else
				{
					ReflectedNames = null;
					for (int reflectedAddedCol = 0; reflectedAddedCol < ReflectedValues.Length; reflectedAddedCol++)
					{
						item.SetAttr(ReflectedAttrIndexes[reflectedAddedCol], ReflectedValues[reflectedAddedCol]);
					}
				}
			}
			// Only columns whose value passes the StringUtil2.Tk check are rewritten through
			// StringUtil2.nE; the others are left as they are.
			if (Currencies != null)
			{
				using (ItemEnumerator<string> iterator = Currencies.a())
				{
					while (iterator.MoveNext())
					{
						string col = iterator.Current;
						string val = item.GetAttr(col);
						if (!StringUtil2.Tk(val))
						{
							val = StringUtil2.nE(val);
							item.SetAttr(col, val);
						}
					}
				}
			}
			// Pushing happens after every added column, so each pushed item carries all configured
			// columns.
			a.PushItem();
		}

		#endregion

		/// <summary>
		/// Returns the live list, which the next parsing Exec clears.
		/// </summary>
		public ItemList<string> GetFailedUris()
		{
			return FailedUris;
		}

		public ItemList<string> GetErrorMessages()
		{
			return ErrorMessages;
		}

		/// <summary>
		/// Must be called before Exec to replace the "uri" inputs, since Exec builds its own list
		/// only while Uris is null.
		/// </summary>
		public void SetUris(ItemList<string> a)
		{
			Uris = a;
		}

		private ItemList<string> BuildUriList()
		{
			ItemList<string> l = new ItemList<string>();
			int attrCount = Context.GetInputCount("uri");
			for (int ind = 0; ind < attrCount; ind++)
			{
				l.Add(Context.GetInput("uri", ind));
			}

			return l;
		}
	}

	/// <summary>
	/// Holds the parser's NameIndex under the "jsonsavedindexes" key of the state store; Reset
	/// leaves Indexes untouched.
	/// </summary>
	internal sealed class SavedIndexState : IStorage
	{
		public NameIndex Indexes = null;

		public void Reset()
		{
			//do nothing
		}
	}

	/// <summary>
	/// With an empty repeat-element list it treats the input as wrapped rows, holding values found
	/// before the first row in PendingValues and writing them into the builder when the first row
	/// object starts.
	/// </summary>
	internal class KeyedTableParser : JsonStreamFlatten2
	{
		internal bool JsonWrapped = false;

		internal static byte[] EmptyBuffer;

		internal bool FirstRow = true;

		internal VariableDictionary<string, string> PendingValues = new VariableDictionary<string, string>();

		public KeyedTableParser(MIRORELContext context) : base(context)
		{
		}

		/// <summary>
		/// RootPaths is cleared only after the base call, so the wrapped mode starts with no root
		/// paths from the base setup.
		/// </summary>
		public override void ParseFragment(ItemList<string> repeatElements)
		{
			base.ParseFragment(repeatElements);
			if (repeatElements.yC() == 0)
			{
				RootPaths.Clear();
				JsonWrapped = true;
			}
		}

		/// <summary>
		/// Any exception is stored in ParseError, and every later start event returns at once while
		/// ParseError is set.
		/// </summary>
		public override void HandleStartElement(string name)
		{
			if (ParseError != null)
			{
				return;
			}
			try
			{
				if (JsonWrapped)
				{
					// For the "json" name in JsonStreamCore.ico parser mode, "/json" is registered
					// once as a root path and FirstRow is cleared so later values are not
					// buffered; a root "json" while FirstRow is still set only calls
					// ValueBuilder.Z.
					if (ParserMode == JsonStreamCore.ico && name.Equals("json"))
					{
						//this is opening array with only one table, skip over opening json element name
						//no other entities besides the row array will have this happen
						ValueBuilder.Z("/json");
						if (!RootPaths.Contains("/json"))
						{
							RootPaths.Add("/json");
						}
						FirstRow = false;
					}
					else if (FirstRow && name.Equals("json"))
					{
						//ignore json element at the root
						ValueBuilder.Z("/json");
					}
					else if (name.Equals("{"))
					{
						// An object start counts as a row start when the token Reader.V returns
						// for index Reader.H() - 2 is "[".
						int openBracketIndex = Reader.H() - 2;
						if (Reader.V(openBracketIndex).Equals("["))
						{
							// On the first row the buffered values are flushed right after
							// ValueBuilder.P, so root-level values are added before the row's own
							// columns.
							if(FirstRow)
							{
								ValueBuilder.P();
								FlushPendingValues();
							}
							// The current path becomes a root path when RelationMode is nonzero or
							// ValueBuilder.D() is false, and each path is added at most once.
							if (RelationMode != 0 || !ValueBuilder.D())
							{
								//create local path string
								string localName = CurrentPath.ToString();
								if (!RootPaths.Contains(localName))
								{
									RootPaths.Add(localName);
								}
							}
							FirstRow = false;
						}
					}
				}
				base.HandleStartElement(name);
			}
			catch (System.Exception e)
			{
				ParseError = e;
			}
		}

		/// <summary>
		/// While wrapped and before the first row, values at value-mapped paths, or any value when
		/// CollectValues is set and ValueBuilder.D() is true, are also buffered by path; the base
		/// still stores every value.
		/// </summary>
		protected internal override void StoreCurrentValue(string val)
		{
			if (JsonWrapped && FirstRow && CurrentValue != null)
			{
				//local is the Json path that the element was found at.
				string nameSoFar = CurrentPath.ToString();
				if (HasValueMap && ValueMap.ContainsKey(nameSoFar))
				{
					PendingValues.S(nameSoFar, CurrentValue);
				}
				else if (CollectValues && ValueBuilder.D())
				{
					PendingValues.S(nameSoFar, CurrentValue);
				}
			}
			
			base.StoreCurrentValue(val);
		}

		/// <summary>
		/// Mapped paths are written with their mapped column name through ValueBuilder.H and the
		/// rest through ValueBuilder.g; clearing at the end makes a second flush add nothing.
		/// </summary>
		private void FlushPendingValues()
		{
			AttributeEnumerator jsonPathIterator = PendingValues.W();
			while (jsonPathIterator.nwb())
			{
				string nameSoFar = (string)jsonPathIterator.nwm();
				if (HasValueMap && ValueMap.ContainsKey(nameSoFar))
				{
					ValueBuilder.H(nameSoFar, (string) ValueMap.k(nameSoFar), PendingValues.N(nameSoFar));
				}
				else
				{
					ValueBuilder.g(nameSoFar, PendingValues.N(nameSoFar));
				}
			}
			PendingValues.Clear();
		}

		/// <summary>
		/// Finds s in the dictionary from ValueBuilder.g(), uses the stored number as a position in
		/// ValueBuilder.a(), and returns that entry, or the first element when the entry is itself
		/// an ItemList2; it returns null when s is absent, the list is empty or the position is out
		/// of range.
		/// </summary>
		public string SetKeyPrefix(string s)
		{
			if (ValueBuilder.g().ContainsKey(s))
			{
				ItemList2 vector = ValueBuilder.a();
				if (vector.D() > 0)
				{
					int pos = (int)ValueBuilder.g().k(s);
					if (pos < vector.D())
					{
						if (vector.q(pos) is ItemList2)
						{
							return (string)((ItemList2)vector.q(pos)).q(0);
						}
						else
						{
							return (string)vector.q(pos);
						}
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Flattens JSON documents into rows and adds key columns: dataModel 2 (RELATIONAL) writes
	/// parent and own key columns, dataModel 1 (FLATTENEDDOCUMENTS) builds unique key names from
	/// paths, and tableMode 1 (PARENTTABLES) prefixes values with a parent-table local path kept in
	/// CurrentPath2.
	/// </summary>
	internal class DocumentFlattener : JsonStreamFlatten
	{
		private int tableMode = 0;

		private string parentTableName;

		private int dataModel = 0;

		private bool objectsMode = false;

		private bool objectsWithValuesMode = false;

		private bool arraysMode = false;

		private bool noRepeatElements = false;

		/// <summary>
		/// Set once any element name had a backslash or slash replaced by a marker, and never reset
		/// here.
		/// </summary>
		private bool escaped = false;

		private bool addKeys = true;

		private string keyColumnName = "_id";

		private string localDelimiter = ":";

		private string valueRootName = "json";

		/// <summary>
		/// Maps each generated key column name to the JSON path it was made for; ResolveUniqueKey
		/// renames entries here when names clash.
		/// </summary>
		private VariableDictionary<string, string> keyColumns = new VariableDictionary<string, string>();

		/// <summary>
		/// Records, for each clashing name, the longer name it was renamed to.
		/// </summary>
		private VariableDictionary<string, string> aliases = new VariableDictionary<string, string>();

		private ItemList<string> keyNames = new ItemList<string>();

		private ItemList<string> keyColumnList = new ItemList<string>();

		/// <summary>
		/// Holds the parent-table local path in PARENTTABLES mode; pathLengths stores earlier
		/// lengths so PopPath can cut it back.
		/// </summary>
		protected internal TextBuilder2 CurrentPath2 = new TextBuilder2(1024);

		private IntStack pathLengths = new IntStack(64);

		private VariableDictionary<string, string> parentPaths = new VariableDictionary<string, string>();

		private VariableDictionary<string, string> pathMap = new VariableDictionary<string, string>();

		public DocumentFlattener(MIRORELContext context) : base(context)
		{
		}

		/// <summary>
		/// Per-parse state is reset here, and tableMode survives only when dataModel is 1.
		/// </summary>
		public override void ParseFragment(ItemList<string> repeatElements)
		{
			base.ParseFragment(repeatElements);
			if (repeatElements.yC() == 0)
			{
				RootPaths.Clear();
				noRepeatElements = true;
			}
			keyColumns.Clear();
			if (dataModel != 1)
			{
				tableMode = 0;
			}
		}

		/// <summary>
		/// The names are built from keyColumns only while the list is empty, so the first non-empty
		/// result is returned on later calls.
		/// </summary>
		public ItemList<string> GetKeyNames()
		{
			if (keyNames == null)
			{
				keyNames = new ItemList<string>();
			}
			if (keyNames.yC() == 0)
			{
				AttributeEnumerator iter = keyColumns.W();
				while (iter.nwb())
				{
					keyNames.Add((string)iter.nwm());
				}
			}
			return keyNames;
		}

		public VariableDictionary<string, string> GetAliases()
		{
			return aliases;
		}

		public ItemList<string> GetKeyColumnList()
		{
			return keyColumnList;
		}

		public VariableDictionary<string, string> GetPathMap()
		{
			return pathMap;
		}

		public bool IsEscaped()
		{
			return escaped;
		}

		/// <summary>
		/// The argument is stored as is: true turns key columns on.
		/// </summary>
		public void SetAddKeys(bool ignore)
		{
			addKeys = ignore;
		}

		public void SetKeyColumnName(string val)
		{
			if (StringUtil2.Tk(val))
			{
				return;
			}
			keyColumnName = val;
		}

		/// <summary>
		/// "PARENTTABLES" in any case gives tableMode 1; any other text gives 0.
		/// </summary>
		public void SetPageMarker(string value)
		{
			value = value.ToUpper();
			if (value.Equals("PARENTTABLES"))
			{
				tableMode = 1;
			}
			else
			{
				tableMode = 0;
			}
		}

		public void SetDelimiter(string val)
		{
			localDelimiter = val;
		}

		/// <summary>
		/// Sets parentTableName directly; SetPath derives a name only while it is still unset.
		/// </summary>
		public void SetKeyPrefix(string path)
		{
			parentTableName = path;
		}

		/// <summary>
		/// Takes the text after the last '/' of the converted path; with no '/' LastIndexOf gives
		/// -1, so the whole converted path is used.
		/// </summary>
		public void SetPath(string path)
		{
			if (StringUtil2.Tk(path))
			{
				return;
			}
			path = JsonStreamCore.ToPathKey(path);
			if (!StringUtil2.Tk(parentTableName))
			{
				return;
			}
			parentTableName = path.Substring(path.LastIndexOf('/') + 1);
		}

		/// <summary>
		/// Case-insensitive: "relational" gives 2, "flatteneddocuments" gives 1, anything else 0.
		/// </summary>
		public void SetStructure(string val)
		{
			val = val.ToUpper();
			if (val.Equals("RELATIONAL"))
			{
				dataModel = 2;
				return;
			}
			else if (val.Equals("FLATTENEDDOCUMENTS"))
			{
				dataModel = 1;
				return;
			}
			dataModel = 0;
		}

		/// <summary>
		/// Takes a comma list in any case; OBJECTS and OBJECTSWITHVALUES exclude each other and the
		/// last one listed wins, while ARRAYS combines with either, so "objects,arrays" sets
		/// objectsMode and arraysMode.
		/// </summary>
		public void SetObjectMode(string val)
		{

			objectsMode = false;
			objectsWithValuesMode = false;
			arraysMode = false;
			if (val == null)
			{
				return;
			}
			string[] cruft = StringUtil2.LN(val.ToUpper(), ",");
			foreach (var s in cruft)
			{
				if (s.Equals("OBJECTS"))
				{
					objectsMode = true;
					objectsWithValuesMode = false;
				}
				else if (s.Equals("OBJECTSWITHVALUES"))
				{
					objectsWithValuesMode = true;
					objectsMode = false;
				}
				else if (s.Equals("ARRAYS"))
				{
					arraysMode = true;
				}
			}
		}

		public void SetValueRootName(string val)
		{
			if (StringUtil2.Tk(val))
			{
				valueRootName = "json";
				return;
			}
			valueRootName = val;
		}

		public override void SetStringValue(string value)
		{
			if (ParseError != null)
			{
				return;
			}
			try
			{
				if (Reader.g() == 5)
				{
					//this is a special case which only applies to value entities
					CurrentValue = null;
				}
				else
				{
					CurrentValue = value;
				}

				// The raw text is appended to TextBuffer whenever StructureTracker.D() is false,
				// even when CurrentValue was set to null above.
				if (!StructureTracker.D())
				{
					this.TextBuffer.nwd(value);
				}
			}
			catch (System.Exception e)
			{
				ParseError = e;
			}
		}

		public override void HandleStartElement(string name)
		{
			if (ParseError != null)
			{
				return;
			}
			try
			{
				// Names of one character, such as "{", are left as is; longer names with '\' or
				// '/' get "~bs~" or "~fs~" so they cannot split the path.
				if (name.Length > 1)
				{
					if (name.IndexOf('\\') >= 0)
					{
						name = StringUtil2.JE(name, "\\", "~bs~");
						escaped = true;
					}

					if (name.IndexOf('/') >= 0)
					{
						name = StringUtil2.JE(name, "/", "~fs~");
						escaped = true;
					}
				}

				if (noRepeatElements && ParserMode == JsonStreamCore.ico && name.Equals("json"))
				{
					//this is opening array with only one table, skip over opening json element name
					//no other entities besides the row array will have this happen
					ValueBuilder.Z("/json");
				}
				else if (noRepeatElements && name.Equals("{"))
				{
					int openBracketIndex = Reader.H() - 2;
					if (Reader.V(openBracketIndex).Equals("["))
					{
						// An object inside an array starts a row when dataModel is nonzero or no
						// row is active; an active row is emitted first, and the type map is
						// updated once the local path is set.
						if (dataModel != 0 || !ValueBuilder.D())
						{
							if (!ValueBuilder.D())
							{
								EmitItems();
							}
							//create local path string
							string localName = CurrentPath.ToString();
							ValueBuilder.Z(localName);
							if (!StructureTracker.D())
							{
								TypeMap.r(localName);
								StructureTracker.i();
							}
						}
					}
					else if (objectsMode || objectsWithValuesMode)
					{
						// In either objects mode, an object not directly inside an array also
						// starts a row under the same condition.
						if (dataModel != 0 || !ValueBuilder.D())
						{
							if (!ValueBuilder.D())
							{
								EmitItems();
							}
							ValueBuilder.Z(CurrentPath.ToString());
						}
					}
				}
				base.HandleStartElement(name);
				// The parent-path and key-column steps below apply only while a row is active.
				if (!ValueBuilder.D())
				{
					return;
				}
				// At a row object start in PARENTTABLES mode, a unique local name plus delimiter
				// is pushed onto CurrentPath2; e.g. a top-level array with defaults gives "json:"
				// unless that name already belongs to another path.
				if (tableMode == 1 && IsObjectStart && StructureTracker.D() && CurrentPath.t() == ValueBuilder.H().Length)
				{
					string actualLocal;
					if (Reader.H() == 2)
					{
						//we are dealing with a top level array so we want the local name to be the root name
						actualLocal = valueRootName;
					}
					else
					{
						actualLocal = ColumnNamer.E(CurrentPath.ToString(), localDelimiter, HasElementNames);
					}
					string localNameOverride = ResolveUniqueKey(parentPaths, pathMap, actualLocal + localDelimiter, localDelimiter);
					this.PushPath(localNameOverride);
					parentPaths.S(CurrentPath2.ToString(), ValueBuilder.H());
				}
				if (addKeys && IsObjectStart && CurrentPath.t() == ValueBuilder.H().Length)
				{
					WriteKeyColumn();
				}
			}
			catch (System.Exception e)
			{
				ParseError = e;
			}
		}

		public override void HandleEndElement(string value)
		{
			if (ParseError != null)
			{
				return;
			}
			// At the closing "}" of the active row's own path, the parent local path is popped so
			// values that follow are not prefixed with it.
			if (tableMode == 1)
			{
				if (ValueBuilder.D() && StructureTracker.D() && value.Equals("}") && CurrentPath.ToString().Equals(ValueBuilder.H()))
				{
					//need to pop off the element we just read so no inner things think they are inside this json object
					//we know we are in here because we are a parent table and we have got to the end of a json element
					//the join tables above should handle cleaning themselves up once they hit their own terminator
					PopPath();
				}
			}
			// Key columns are written on an empty end value when a row is active at that depth; if
			// no row is active, hitRowEnd rechecks after the base handler.
			bool hitRowEnd = false;
			if(addKeys && StringUtil2.Tk(value))
			{
				try
				{
					if (ValueBuilder.D())
					{
						if (CurrentPath.t() == ValueBuilder.H().Length)
						{
							WriteKeyColumn();
						}
					}
					else
					{
						hitRowEnd = true;
					}
				}
				catch (System.Exception e)
				{
					ParseError = e;
				}
			}

			base.HandleEndElement(value);

			// Covers the case where the base handler has just started a row, so the key column is
			// still written for it.
			if(addKeys && hitRowEnd)
			{
				if (ValueBuilder.D() && StringUtil2.Tk(value))
				{
					if (CurrentPath.t() == ValueBuilder.H().Length)
					{
						try
						{
							WriteKeyColumn();
						}
						catch (System.Exception e)
						{
							ParseError = e;
						}
					}
				}
			}
		}

		/// <summary>
		/// In PARENTTABLES mode values are written with the CurrentPath2 prefix only while a row is
		/// active and StructureTracker.D() is true; otherwise the value is not stored.
		/// </summary>
		protected internal override void StoreCurrentValue(string val)
		{
			if (tableMode == 1)
			{
				if (ValueBuilder.D())
				{
					if (StructureTracker.D())
					{
						ValueBuilder.H(CurrentPath.ToString(), CurrentPath2.ToString(), null, CurrentValue);
					}
				}
			}
			else
			{
				base.StoreCurrentValue(val);
			}
		}

		protected internal override void EmitValue(string name, string val)
		{
			if (tableMode == 1)
			{
				ValueBuilder.H(name, CurrentPath2.ToString(), null, val);
			}
			else
			{
				base.EmitValue(name, val);
			}
		}

		private void WriteKeyColumn()
		{
			if (!addKeys)
			{
				return;
			}
			WriteKeyColumn(CurrentPath.ToString());
		}

		/// <summary>
		/// dataModel 0 writes no key column; dataModel 2 writes parentTableName + keyColumnName,
		/// e.g. "orders" + "_id" = "orders_id", and the plain key column; dataModel 1 writes one
		/// key column per path under a unique name.
		/// </summary>
		private void WriteKeyColumn(string path)
		{
			if (!addKeys)
			{
				return;
			}
			if (dataModel == 2)
			{
				if (!StringUtil2.Tk(parentTableName))
				{
					//add the alias proper to the index column (the join tables must be below the parenttable node)
					string parentIndex = parentTableName + keyColumnName;
					if (!keyColumnList.Contains(parentIndex))
					{
						keyColumnList.Add(parentIndex);
					}
					ValueBuilder.H(path + "/" + parentIndex, parentIndex, null);
				}
				ValueBuilder.H(path + "/" + keyColumnName, keyColumnName, null);
				if (!keyColumns.ContainsKey(keyColumnName))
				{
					keyColumns.S(keyColumnName, path);
				}
			}
			else if (dataModel == 1)
			{
				//collect this entity for the index column
				string s;
				// In PARENTTABLES mode the name is the stored local path plus the key column name,
				// e.g. "json:" + "_id" = "json:_id".
				if (tableMode == 1)
				{
					//in parenttable mode the local path of the entity is already temporarily stored in the path buffer
					s = CurrentPath2.ToString() + keyColumnName;
				}
				else
				{
					s = ColumnNamer.E(path, localDelimiter, HasElementNames) + localDelimiter + keyColumnName;
				}
				// A clash on a path ending with the percent marker, when element names are used,
				// gets a new name from ColumnNamer.D; any other clash goes through
				// ResolveUniqueKey with "_".
				if (!keyColumns.ContainsKey(s))
				{
					keyColumns.S(s, path);
				}
				else
				{
					//check for duplicates and update override
					if (HasElementNames && path.EndsWith(JsonStreamCore.PercentMarker))
					{
						if (tableMode == 1)
						{
							//in parenttable mode the local path of the entity is already temporarily stored in the path buffer
							s = CurrentPath2.ToString() + keyColumnName;
						}
						else
						{
							s = ColumnNamer.D(path, localDelimiter, HasElementNames, true) + localDelimiter + keyColumnName;
						}
						keyColumns.S(s, path);
					}
					else
					{
						s = ResolveUniqueKey(keyColumns, aliases, s, "_");
						keyColumns.S(s, path);
					}
				}
				ValueBuilder.H(path + "/" + keyColumnName, s, null);
			}
		}

		/// <summary>
		/// Renames while s is already mapped to a path other than the current one, moving the old
		/// entry to a longer name in a1, recording the alias in a2, and lengthening s from
		/// CurrentPath the same way until no clash is left.
		/// </summary>
		protected internal string ResolveUniqueKey(VariableDictionary<string, string> a1, VariableDictionary<string, string> a2, string s, string delimiter)
		{
			string first = s;
			while (a1.ContainsKey(first) && !((string)(a1.N(first))).Equals(ValueBuilder.H()))
			{
				//already have a terminal column with this name in there, so we need to start adding stuff to make the names unique
				int depth = 0;
				//getting the name with depth count appended
				var ix = first.IndexOf(delimiter);
				// Counts delimiters after position 0; e.g. "a:b:" with ":" finds index 1 and then
				// 3, so depth is 2.
				while (ix > 0)
				{
					depth++;
					ix = first.IndexOf(delimiter, ix + 1);
				}

				//getting the old path based upon what the name said we were (so that should catch the json that was originally at the path)
				string lastK = a1.N(first);
				//using the last path (to get the common parent), adding in the removed stuff to get the original path we are removing
				//substitue the local path delimiter into the local path
				//then add the unique terminal column name as termiated by the local path delimiter
				string val = ColumnNamer.E(ColumnNamer.P(lastK, depth), delimiter, HasElementNames) + delimiter + first;
				// The old entry keeps its path but moves to the longer name, and a2 records that
				// rename.
				a1.r(first);
				a1.S(val, lastK);
				a2.S(first, val);

				//using the current path
				first = ColumnNamer.E(ColumnNamer.P(CurrentPath.ToString(), depth), delimiter, HasElementNames) + delimiter + first;
			}
			return first;
		}

		/// <summary>
		/// Records CurrentPath2's length in pathLengths before appending, so PopPath can cut the
		/// buffer back to a recorded length.
		/// </summary>
		protected internal void PushPath(string val)
		{
			pathLengths.E(this.CurrentPath2.t());
			CurrentPath2.nwd(val);
		}

		protected internal void PopPath()
		{
			// With nothing recorded in pathLengths, PopPath leaves CurrentPath2 unchanged.
			if (pathLengths.j() == 0)
			{
				return;
			}
			CurrentPath2.t((int)pathLengths.E());
		}
	}

	/// <summary>
	/// Emits one single-column row per path it finds instead of values; SetStringValue and
	/// StoreCurrentValue ignore the values.
	/// </summary>
	internal class RowPushParser : JsonStream
	{
		private bool objectsMode = false;

		private bool objectsWithValues = false;

		private bool arraysMode = false;

		private HeaderCollection keyIndex = new HeaderCollection();

		private string lastPath = "";

		public RowPushParser(MIRORELContext context) : base(context)
		{
		}

		/// <summary>
		/// Every parse starts with no root paths and a new key index that maps "repeatelement" to
		/// column 0 for the path rows.
		/// </summary>
		public override void ParseFragment(ItemList<string> repeatElements)
		{
			base.ParseFragment(repeatElements);
			RootPaths.Clear();
			keyIndex = new HeaderCollection();
			keyIndex.t("repeatelement", 0);
		}

		/// <summary>
		/// Uses the same comma-list rules as DocumentFlattener.SetObjectMode.
		/// </summary>
		public void SetMarkup(string val)
		{
			objectsMode = false;
			objectsWithValues = false;
			arraysMode = false;
			if (val == null)
			{
				return;
			}
			string[] cruft = StringUtil2.LN(val.ToUpper(), ",");
			foreach (var s in cruft)
			{
				if (s.Equals("OBJECTS"))
				{
					objectsMode = true;
					objectsWithValues = false;
				}
				else if (s.Equals("OBJECTSWITHVALUES"))
				{
					objectsWithValues = true;
					objectsMode = false;
				}
				else if (s.Equals("ARRAYS"))
				{
					arraysMode = true;
				}
			}
		}

		public override void SetStringValue(string value)
		{

		}

		public override void HandleStartElement(string name)
		{
			if (ParseError != null)
			{
				return;
			}
			try
			{
				// After the base call, a path is emitted for the top level in JsonStreamCore.ico
				// mode, for any object directly inside an array, for other objects when
				// objectsMode is on, and for arrays when arraysMode is on.
				base.HandleStartElement(name);
				//object detection
				if (ParserMode == JsonStreamCore.ico && Reader.H() == 1)
				{
					PushCurrentPath();
				}
				else if (IsObjectStart)
				{
					int openBracketIndex = Reader.H() - 2;
					if (Reader.V(openBracketIndex).Equals("["))
					{
						PushCurrentPath();
					}
					else if (objectsMode)
					{
						PushCurrentPath();
					}
				}
				//array detection
				else if (IsArray && arraysMode)
				{
					PushCurrentPath();
				}
			}
			catch (System.Exception ex)
			{
				ParseError = ex;
			}
		}

		public override void HandleEndElement(string name)
		{
			if (ParseError != null)
			{
				return;
			}
			try
			{
				base.HandleEndElement(name);
				//object with values
				if (objectsWithValues)
				{

					// In objectsWithValues mode, an end event directly inside "[" or "{" emits the
					// current path.
					if (Reader.g() > 1)
					{
						int openBracketIndex = Reader.H() - 2;
						if (openBracketIndex >= 0)
						{
							if (Reader.V(openBracketIndex).Equals("[") || Reader.V(openBracketIndex).Equals("{"))
							{
								string currPath = CurrentPath.ToString();
								// Only an immediate repeat is suppressed, so two values ending at
								// the same path give one row, while a path seen again after
								// another path is emitted again.
								if (!lastPath.Equals(currPath))
								{
									PushPathRow(currPath);
								}
								lastPath = currPath;
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				ParseError = ex;
			}
		}

		protected internal override void StoreCurrentValue(string val)
		{
			//do nothing here because we are just streaming the names that are found
		}

		private void PushCurrentPath()
		{
			PushPathRow(CurrentPath.ToString());
		}

		/// <summary>
		/// Builds a one-value vector item using the shared keyIndex and passes it to ItemSink when
		/// one is set, otherwise pushes it straight to the context.
		/// </summary>
		private void PushPathRow(string local)
		{
			ItemList2 arrayList = new ItemList2();
			arrayList.Add(local);
			MIRORELItem ri = Context.GetOutputItem();
			ri.UseVectorItem(true);
			ri.SetValues(arrayList);
			ri.SetKeyIndex(keyIndex);
			if (ItemSink == null)
			{
				Context.PushItem();
			}
			else
			{
				ItemSink.SinkContext(Context);
			}
		}
	}
}
