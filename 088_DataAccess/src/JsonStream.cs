/*
 * Turns JSON text into rows. Text is scanned by a JsonDocument built over this object, and the
 * element callbacks (OpenElement, SetValue, CloseElement) read that writer's stack and current
 * event. They track the current path in pathStack, collect columns in valueBuffer and hand each
 * finished row to the CacheContext or to the item handler. InitializePaths must run before any
 * parsing, because it creates the writer and sorts the requested paths into exact and wildcard
 * lists. Callback errors are stored in pendingError instead of being thrown, so later callbacks do
 * nothing; the error is raised at the next ThrowPendingError, reached from ParseMarkup, WriteChars
 * or FlushBuffer.
 */
using System;

namespace DataAccess
{
	internal partial class JsonStream : JsonStreamCore, ICharSink, IChangeSink
	{
		/// <summary>
		/// Column names for explicitly named values, keyed by /json paths as converted by
		/// CopyNameMap; WriteNamedValue checks this map before the generic column path.
		/// </summary>
		protected internal ColumnIndex ValueNameMap;
		/// <summary>
		/// Maps a repeating path to the column that receives the name of an enclosing element for
		/// each row, written by EnterRepeatingElement and WriteNamedValue.
		/// </summary>
		protected internal ColumnIndex NameElementMap;
		/// <summary>
		/// When set, each row started by EnterRepeatingElement also gets a _repeatpath column, and
		/// wildcard rows also get _wildcardrepeatpath.
		/// </summary>
		private bool trackRepeatPath;
		protected internal int inputFormat;
		protected internal bool useRawValues;
		private IFieldSetter fieldSetter;
		protected internal bool escapeSpecialChars;
		protected internal bool emitOuterValue;
		protected internal string currentValue;
		/// <summary>
		/// Path of the element currently open, in /json form; rootPath is the buffer taken from it
		/// and is what fieldSetter receives.
		/// </summary>
		protected internal PathBuilder pathStack;
		protected internal TextBuffer rootPath;
		protected internal bool hasValueNames;
		protected internal bool hasNameElements;
		protected internal bool appendWildcard;
		private bool hasNameElementMap;
		/// <summary>
		/// True from an opening '[' until a value or another element arrives, so CloseElement can
		/// tell that an array closed with no items.
		/// </summary>
		protected internal bool arrayPending;
		/// <summary>
		/// Value captured at a page-key path; RequestPage reports it at most once and then sets
		/// pageEmitted.
		/// </summary>
		protected internal string pageValue;
		protected internal bool pageEmitted;
		/// <summary>
		/// Set when the outermost element closes; EmitPendingItems emits the outer-value row only
		/// after this.
		/// </summary>
		protected internal bool rootClosed;
		protected internal CacheContext streamContext;
		protected internal JsonDocument writer;
		protected internal IRowRemover itemHandler;
		protected internal bool isObjectOpen;
		protected internal bool arrayStarted;
		protected internal bool writeValues = true;
		/// <summary>
		/// Repeating paths without a wildcard, matched exactly against the current path; "/json" is
		/// used when no path is given.
		/// </summary>
		protected internal ObjectList2 topLevelNames = new ObjectList2();
		/// <summary>
		/// Repeating paths containing the wildcard symbol, matched by pattern in FindWildcardPath.
		/// </summary>
		protected internal ObjectList2 indexedPaths = new ObjectList2();
		protected internal ObjectList2 namedPaths = new ObjectList2();
		protected internal ObjectList2 pageKeys = new ObjectList2();
		protected internal string pageFormat = "{0}";
		protected internal bool pagingEnabled = true;
		protected internal bool flushOnClose = true;
		protected internal ColumnFlattener valueBuffer = new ColumnFlattener();
		protected internal StringPool pathOptions = new StringPool(2, 1);
		/// <summary>
		/// Remembers which wildcard pattern a concrete path resolved to; paths that match nothing
		/// are not cached and are rescanned each time.
		/// </summary>
		protected internal ColumnIndex resolvedPathCache = new ColumnIndex();
		protected internal string wildcardPrefix = "";

		public static int BufferMode = ColumnFlattener.NullKeep;

		public static int BufferSize = ColumnFlattener.NullAsText;

		public JsonStream(CacheContext context)
		{
			// The context is required because EmitPendingItems creates and pushes every row
			// through it.
			if (context == null)
			{
				throw new ProviderException("JsonStream", "The context must be specified for JsonStream to create items.");
			}
			streamContext = context;
			pathStack = new PathBuilder(pathOptions);
			// rootPath comes from pathStack, so it follows the path as segments are added and
			// removed.
			rootPath = pathStack.GetBuffer();
		}
		public void BeginStream(string location, string path)
		{
			ItemList2<string> elements = new ItemList2<string>();
			// An empty path adds nothing, which makes InitializePaths fall back to the "/json"
			// root.
			if (path.Length > 0)
			{
				elements.Add(path);
			}
			this.BeginStreamPaths(location, elements);
		}
		public void BeginStreamPaths(string location, ItemList2<string> paths)
		{
			// Paths and the writer must exist before ParseMarkup scans, and FlushBuffer afterwards
			// raises any error stored during the scan.
			InitializePaths(paths);
			ParseMarkup(location);
			this.FlushBuffer();
		}
		public void SetPath(string path)
		{
			ItemList2<string> elements = new ItemList2<string>();
			if (path.Length > 0)
			{
				elements.Add(path);
			}
			InitializePaths(elements);
		}
		public virtual void InitializePaths(ItemList2<string> paths)
		{
			// Each call builds a new writer, so parser state from an earlier stream is discarded.
			writer = new JsonDocument(this);
			ApplyOptions();
			if (paths.Size() == 0)
			{
				this.topLevelNames.Add("/json");
			}
			else
			{
				// Paths are added to the existing lists, which this method does not clear.
				using (ItemEnumerator<string> enumerator = paths.Iterator())
				{
					while (enumerator.MoveNext())
					{
						string repeatingElement = JsonStreamCore.ToJsonPath(enumerator.Current, escapeSpecialChars);
						if (repeatingElement.IndexOf(JsonStreamCore.WildcardSymbol) > 0)
						{
							indexedPaths.Add(repeatingElement);
						}
						else
						{
							this.topLevelNames.Add(repeatingElement);
						}
					}
				}
			}
			valueBuffer.Reset();
			// Recomputed here because the maps may have been set before this call.
			hasValueNames = ValueNameMap != null && ValueNameMap.Size() > 0;
			hasNameElements = indexedPaths != null && indexedPaths.Size() > 0;
		}
		private void ApplyOptions()
		{
			// Charset and inputFormat are read when this runs, so later changes apply only after
			// the next InitializePaths or ValidateMarkup.
			writer.SetEmptyElement(false);
			writer.SetOption("CacheContent=False");
			writer.SetOption("TrackNameStackIndexes=True");
			writer.SetOption("FireEndElementBeforeStackUpdate=True");
			writer.SetOption("Charset=" + base.Charset);
			writer.SetOption("InputFormat=" + inputFormat);
			writer.SetOption("FireEventsOnBrackets=True");
		}
		/// <summary>
		/// Hides the base check: this resets the writer and reapplies its options, and FlushChars
		/// calls it between documents.
		/// </summary>
		public new void ValidateMarkup()
		{
			writer.Reset();
			ApplyOptions();
		}
		///
		/// <param name="location"> </param>
		public void ParseMarkup(string location)
		{
			// A stored callback error is raised before scanning anything new; base.ValidateMarkup
			// then checks markupText and clears it.
			base.ThrowPendingError();
			base.ValidateMarkup();
			writer.SetLocation(location);
			if (base.markupText != null && !base.markupText.Contains(StringUtil.Substitute(base.markupPrefix, "json")))
			{
				throw JsonErrorFactory.CreateError("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { base.markupText });
			}
			try
			{
				writer.Scan();
			}
			catch (Exception e)
			{
				// Errors whose trace mentions "Invalid JSON" become JSON parse errors; any other
				// failure is wrapped in a ProviderException with code "500".
				if (StringUtil.StackTraceToString(e).Contains("Invalid JSON"))
				{
					throw JsonErrorFactory.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.StackTraceToString(e) });
				}
				throw new ProviderException("500", StringUtil.StackTraceToString(e));
			}
		}
		///
		/// <param name="cs"> </param>
		/// <param name="off"> </param>
		/// <param name="len"> </param>
		public void WriteChars(char[] cs, int off, int len)
		{
			// Same error handling as ParseMarkup, but scans one chunk; it can be called repeatedly
			// to feed a document in pieces.
			base.ThrowPendingError();
			base.ValidateMarkup();
			try
			{
				writer.Scan(cs, off, len);
			}
			catch (Exception e)
			{
				if (StringUtil.StackTraceToString(e).Contains("Invalid JSON"))
				{
					throw JsonErrorFactory.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.StackTraceToString(e) });
				}
				throw new ProviderException("500", StringUtil.StackTraceToString(e));
			}
		}
		public virtual void FlushBuffer()
		{
			// Buffered columns are dropped before any stored error is raised, so the buffer is
			// empty even when this throws.
			valueBuffer.Reset();
			base.ThrowPendingError();
		}

		public virtual KeyValueMap<string, string> GetFlatValues()
		{
			throw new ProviderException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}

		///
		/// <param name="handler"> </param>
		public void SetItemHandler(IRowRemover handler)
		{
			itemHandler = handler;
		}

		///
		/// <param name="names"> The value names to set. </param>
		public virtual void SetValueNames(ColumnIndex names)
		{
			// Keys are converted to /json paths, so call SetEscapeSpecial first if escaping
			// matters; values are lower-cased when lowerCaseNames is set.
			ValueNameMap = this.CopyNameMap(names, base.lowerCaseNames, escapeSpecialChars);
			hasValueNames = names != null && names.Size() > 0;
		}

		///
		/// <param name="c"> </param>
		public void AppendChar(char c)
		{
			valueBuffer.SetSeparator(c);
		}

		///
		/// <param name="c"> </param>
		public virtual void AppendText(string c)
		{
			valueBuffer.SetValueSeparator(c);
		}

		///
		/// <param name="names"> The name elements to set. </param>
		public virtual void SetNameElements(ColumnIndex names)
		{
			NameElementMap = this.CopyNameMap(names, base.lowerCaseNames, escapeSpecialChars);
			hasNameElementMap = names != null && names.Size() > 0;
		}

		///
		/// <param name="escape"> </param>
		public virtual void SetEscapeSpecial(bool escape)
		{
			// Also changes how later path conversions escape names, so it should come before
			// SetValueNames, SetNameElements and InitializePaths.
			escapeSpecialChars = escape;
			pathStack.SetEscaping(escape);
		}

		///
		/// <param name="enabled"> </param>
		public virtual void SetPagingEnabled(bool enabled)
		{
			pagingEnabled = enabled;
		}

		///
		/// <param name="value"> </param>
		public virtual void SetValue(string value)
		{
			// After a stored error, every callback returns at once so no further state changes.
			if (pendingError != null)
			{
				return;
			}
			try
			{
				// Event code 5 stores null, event code 2 stores the value passed through
				// StringUtil.Iv unless useRawValues is set, and any other event stores the value
				// as given.
				if (writer.GetCurrentEvent() == 5)
				{
					currentValue = null;
				}
				else if (writer.GetCurrentEvent() == 2)
				{
					if (useRawValues)
					{
						currentValue = value;
					}
					else
					{
						currentValue = StringUtil.Iv(value, true);
					}
				}
				else
				{
					currentValue = value;
				}
				// Any value means the open array is not empty.
				arrayPending = false;
			}
			catch (Exception e)
			{
				pendingError = e;
			}
		}
		///
		/// <param name="name"> </param>
		public virtual void OpenElement(string name)
		{
			if (pendingError != null)
			{
				return;
			}
			arrayPending = false;
			// An empty name is replaced by the segment the writer reports for the innermost stack
			// level.
			name = ResolveKey(name);
			try
			{
				// The wildcard prefix is taken from the parent path, before the new segment is
				// appended.
				if (appendWildcard)
				{
					wildcardPrefix = pathStack.ToString() + "/*";
				}
				isObjectOpen = false;
				arrayStarted = false;
				// Brackets never become path segments; only named keys extend pathStack.
				if (name.Equals("{"))
				{
					isObjectOpen = true;
				}
				else if (name.Equals("["))
				{
					arrayStarted = true;
					arrayPending = true;
				}
				else
				{
					pathStack.AppendSegment(name);
				}
				// Only an opening bracket can start a row, because that is when the path of its
				// owner is complete in pathStack.
				if (isObjectOpen || arrayStarted)
				{
					EnterRepeatingElement(name);
				}
				if (fieldSetter != null)
				{
					fieldSetter.SetField(rootPath);
				}
				currentValue = null;
			}
			catch (Exception e)
			{
				pendingError = e;
			}
		}
		///
		/// <param name="name"> </param>
		public virtual void CloseElement(string name)
		{
			if (pendingError != null)
			{
				return;
			}
			// The field setter receives the value while the path still names the closing element.
			if (fieldSetter != null)
			{
				fieldSetter.SetFieldValue(rootPath, currentValue);
			}
			name = ResolveKey(name);
			bool isArrayItem = false;
			// stackLevel 0 means the outermost element is closing.
			int stackLevel = writer.GetStackSize() - 1;
			// Closing brackets and the root close are handled here and return early; only the root
			// case removes a path segment.
			if (name.Equals("}") || name.Equals("]") || stackLevel == 0)
			{
				if (arrayPending)
				{
					// An array that closed with no items gets an empty value written, unless its
					// path is the current row path and its parent is not an array.
					if (!pathStack.MatchesBuffer(valueBuffer.CurrentPath()) || JsonStreamCore.IsArrayAt(writer, stackLevel))
					{
						try
						{
							WriteValue("");
						}
						catch (Exception e)
						{
							pendingError = e;
						}
					}
				}
				// Leaves the row node when the bracket closes at the row path; for ']' only when
				// the grandparent is not an array.
				if (valueBuffer.HasParent() && pathStack.MatchesBuffer(valueBuffer.CurrentPath()))
				{
					if (name.Equals("}") || !JsonStreamCore.IsArrayGrandparent(writer, stackLevel))
					{
						try
						{
							valueBuffer.LeaveNode();
							// The row taken here is not used.
							if (arrayPending && !valueBuffer.HasParent() && valueBuffer.HasRows() &&
								!JsonStreamCore.IsArrayAt(writer, stackLevel))
							{
								valueBuffer.TakeRow();
							}
						}
						catch (Exception e)
						{
							pendingError = e;
						}
					}
				}
				arrayPending = false;
				// On the root close, any open row node is ended and every completed row, or the
				// outer-value row, is emitted.
				if (stackLevel == 0)
				{
					try
					{
						rootClosed = true;
						if (valueBuffer.HasParent())
						{
							valueBuffer.LeaveNode();
						}
						this.EmitPendingItems();
						pathStack.EndSegment();
					}
					catch (Exception e)
					{
						pendingError = e;
					}
				}
				return;
			}
			// An empty name marks a scalar array item.
			if (StringUtil.IsNullOrEmpty(name))
			{
				isArrayItem = true;
			}
			try
			{
				if (!isArrayItem)
				{
					// For a named key, event codes 1 and 0 only pop the segment and write no
					// value.
					if (writer.GetCurrentEvent() == 1 || writer.GetCurrentEvent() == 0)
					{
						pathStack.EndSegment();
						return;
					}
				}
				// A named key with no scalar value whose path is a repeating path finishes that
				// row node.
				if (currentValue == null && !isArrayItem && EnterRepeatingElement(GetPathSegment(writer.GetStackSize() - 1, null)))
				{
					if (this.flushOnClose)
					{
						OnFlattenClose();
					}
					valueBuffer.LeaveNode();
					// Without flushOnClose, the row is taken once no parent node remains; the
					// returned row is not used.
					if (!this.flushOnClose && !valueBuffer.HasParent())
					{
						valueBuffer.TakeRow();
					}
					pathStack.EndSegment();
					return;
				}
				if (isArrayItem)
				{
					// For an array item, a row starts only when the parent is not an array or the
					// last started container at that level has size 0.
					if (!JsonStreamCore.IsArrayAt(writer, stackLevel) || writer.GetSizeOfLastStarted(stackLevel) == 0)
					{
						if (EnterRepeatingElement(name))
						{
							OnFlattenClose();
						}
					}
				}
				WriteValue(name);
			}
			catch (Exception e)
			{
				pendingError = e;
			}
			// A scalar array item whose path length equals the row path length, outside a nested
			// array, also ends the row node.
			if (isArrayItem && pathStack.GetLength() == valueBuffer.CurrentPath().Length && !JsonStreamCore.IsArrayAt(writer, stackLevel))
			{
				try
				{
					valueBuffer.LeaveNode();
				}
				catch (Exception e)
				{
					pendingError = e;
				}
			}
			currentValue = null;
			// For array items directly inside an array, the segment is kept for the next item.
			if (!isArrayItem || !writer.GetChildLocation(stackLevel).Equals("["))
			{
				pathStack.EndSegment();
			}
		}
		/// <summary>
		/// OnStart and OnFlattenClose are virtual for subclasses; these callbacks do nothing here.
		/// </summary>
		public virtual void OnStart()
		{
		}
		///
		/// <param name="index"> </param>
		/// <param name="path"> </param>
		public void OnIndexedPath(int index, string path)
		{
		}
		///
		/// <param name="value"> </param>
		public void OnTextValue(string value)
		{
		}
		///
		/// <param name="value"> </param>
		public void OnEntity(string value)
		{
		}
		public void OnEnd()
		{
		}

		/// <summary>
		/// Enforces Repeating Element path constraint.
		/// </summary>
		///
		/// <param name="name"> </param>
		/// <returns> true, if successful </returns>
		private bool EnterRepeatingElement(string name)
		{
			// Compares the whole current path, so callers must have updated pathStack first.
			string possibleRepeatingElement = pathStack.ToString();
			// Wildcard patterns are tried first, and exact top-level names only when no wildcard
			// paths exist or none match.
			string repeatingElement = hasNameElements ? FindWildcardPath(possibleRepeatingElement) : null;
			if (hasNameElements && !StringUtil.IsNullOrEmpty(repeatingElement))
			{
				// A new row node starts only when the buffer is not already at this pattern.
				if (!PathBuilder.SameText(valueBuffer.CurrentPath(), repeatingElement))
				{
					// At top level, completed rows are emitted before the next row begins.
					if (!valueBuffer.HasParent())
					{
						this.EmitPendingItems();
					}
					if (trackRepeatPath && !PathBuilder.SameText(valueBuffer.CurrentPath(), repeatingElement))
					{
						valueBuffer.PushPath(repeatingElement);
						TextBuffer repeatPath = new TextBuffer();
						// Built from each stack level, skipping bracket levels; keys "data" and
						// "items" give "/data/items".
						for (int i = 0; i < writer.GetStackSize(); i++)
						{
							string childElement = GetPathSegment(i, writer.GetChildLocation(i));
							if (!childElement.Equals("[") && !childElement.Equals("{"))
							{
								repeatPath.Append("/").Append(childElement);
							}
						}
						valueBuffer.AddPrefixedColumn(repeatingElement + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
						valueBuffer.AddPrefixedColumn(repeatingElement + "[_wildcardrepeatpath]", "_wildcardrepeatpath", repeatingElement);
					}
					else
					{
						valueBuffer.PushPath(repeatingElement);
					}
					// pathStack is replaced by the pattern, so value paths inside the row are
					// formed from the pattern rather than the concrete keys.
					pathStack.SetPath(repeatingElement);
					if (hasNameElementMap && NameElementMap.ContainsKey(repeatingElement))
					{
						// Walks up from the parent level past bracket levels to find the nearest
						// named ancestor for the nameElement column.
						int parentIndex = writer.GetStackSize() - 2;
						string parentElement = writer.GetChildLocation(parentIndex);
						while (parentElement.Equals("[") || parentElement.Equals("{"))
						{
							parentIndex--;
							parentElement = GetPathSegment(parentIndex, null);
						}
						valueBuffer.AddPrefixedColumn(repeatingElement + "[nameElement]", (string)NameElementMap.Get(repeatingElement), parentElement);
					}
					return true;
				}
			}
			else if (this.topLevelNames.Contains(possibleRepeatingElement))
			{
				if (!valueBuffer.HasParent())
				{
					this.EmitPendingItems();
				}
				if (trackRepeatPath && !PathBuilder.SameText(valueBuffer.CurrentPath(), possibleRepeatingElement))
				{
					valueBuffer.PushPath(possibleRepeatingElement);
					valueBuffer.AddPrefixedColumn(possibleRepeatingElement + "[_repeatpath]", "_repeatpath", possibleRepeatingElement);
				}
				else
				{
					valueBuffer.PushPath(possibleRepeatingElement);
				}
				if (hasNameElementMap && NameElementMap.ContainsKey(possibleRepeatingElement))
				{
					// The name-element column receives the name argument given to this call.
					valueBuffer.AddPrefixedColumn(possibleRepeatingElement, (string)NameElementMap.Get(possibleRepeatingElement), name);
				}
				return true;
			}
			return false;
		}

		///
		/// <param name="value"> </param>
		protected internal virtual void WriteValue(string value)
		{
			WriteNamedValue(value, false);
		}
		///
		/// <param name="value"> </param>
		/// <param name="setAsCurrentValue"> </param>
		protected internal virtual void WriteNamedValue(string value, bool setAsCurrentValue)
		{
			string xPath = pathStack.ToString();
			// A page key is captured only until a page has been emitted.
			if (!pageEmitted && pageKeys.Size() > 0 && PathBuilder.ContainsPath(pageKeys, xPath))
			{
				pageValue = currentValue;
			}
			// An explicitly named value takes priority and writes nothing else.
			if (hasValueNames && ValueNameMap.ContainsKey(xPath))
			{
				valueBuffer.AddPrefixedColumn(xPath, (string)ValueNameMap.Get(xPath), currentValue);
				return;
			}
			// When the row path is a root path and NameElementMap has a "row/%" entry, the key
			// goes to the nameElement column and any value mapped for "row/%" goes to its named
			// column.
			if (hasNameElementMap && PathBuilder.IsRootPath(valueBuffer.CurrentPath(), escapeSpecialChars) && NameElementMap.ContainsKey(valueBuffer.CurrentPath() + "/" + JsonStreamCore.WildcardSymbol))
			{
				xPath = valueBuffer.CurrentPath() + "/" + JsonStreamCore.WildcardSymbol;
				bool xPathRepeatingElement = false;
				// A matching wildcard row node is pushed for just these columns and left again
				// below.
				if (hasNameElements && indexedPaths.Contains(xPath))
				{
					valueBuffer.PushPath(xPath);
					xPathRepeatingElement = true;
				}
				valueBuffer.AddPrefixedColumn(xPath + "[nameElement]", (string)NameElementMap.Get(xPath), value);
				if (ValueNameMap != null && ValueNameMap.ContainsKey(xPath))
				{
					valueBuffer.AddPrefixedColumn(xPath, (string)ValueNameMap.Get(xPath), currentValue);
				}
				if (xPathRepeatingElement)
				{
					valueBuffer.LeaveNode();
					return;
				}
			}
			else if (writeValues && !setAsCurrentValue && valueBuffer.HasParent())
			{
				// Otherwise values become generic columns, but only inside a row.
				valueBuffer.AddColumn(xPath, currentValue);
			}
		}
		protected internal virtual void EmitPendingItems()
		{
			bool rowPushed = false;
			// Drains every completed row; RequestPage runs before each, so the page value is
			// reported ahead of the first row.
			while (valueBuffer.HasRows())
			{
				RequestPage();
				ConnectionProperties2 rowBean = streamContext.CreateRow();
				rowBean.SetInnerObject(true);
				rowBean.SetRow(valueBuffer.TakeRow());
				rowBean.SetColumnIndex(valueBuffer.GetColumnIndex());
				rowPushed = true;
				// An item handler, when set, takes the row instead of PushRow.
				if (itemHandler == null)
				{
					streamContext.PushRow();
				}
				else
				{
					itemHandler.RemoveRow(streamContext);
				}
			}
			//Fake out the row to be pushed to the stack. This makes the Path Information available to users.
			if (!rowPushed && rootClosed && emitOuterValue)
			{
				ConnectionProperties2 outerObjRow = streamContext.CreateRow();
				valueBuffer.AddPrefixedColumn("/json/@isoutervalue", "@isoutervalue", "true");
				valueBuffer.CompleteNode();
				outerObjRow.SetInnerObject(true);
				outerObjRow.SetColumnIndex(valueBuffer.GetColumnIndex());
				outerObjRow.SetRow(valueBuffer.TakeRow());
				if (itemHandler == null)
				{
					streamContext.PushRow();
					return;
				}
				itemHandler.RemoveRow(streamContext);
			}
		}
		///
		/// <param name="name"> </param>
		/// <returns> the name, or the resolved child element when the name is empty </returns>
		protected internal string ResolveKey(string name)
		{
			if (!StringUtil.IsNullOrEmpty(name))
			{
				return name;
			}
			// Under an object, an empty segment becomes JsonNode.EmptyMarker.
			return JsonStreamCore.GetSegment(writer, writer.GetStackSize() - 1, name);
		}

		///
		/// <param name="stackLevel"> </param>
		/// <returns> the child element </returns>
		protected internal string GetPathSegment(int stackLevel, string childElement)
		{
			return JsonStreamCore.GetSegment(writer, stackLevel, childElement);
		}
		protected internal virtual void RequestPage()
		{
			// Reported at most once per stream; with paging disabled it is still marked as
			// emitted, so it is never reported later.
			if (!pageEmitted && !StringUtil.IsNullOrEmpty(pageValue))
			{
				pageEmitted = true;
				if (pagingEnabled)
				{
					((IErrorNotifier)streamContext.GetService("PAGEPROVIDER")).NotifyError(StringUtil.Format(pageFormat, pageValue));
				}
			}
		}

		private string FindWildcardPath(string c)
		{
			// A cached hit skips the pattern scan.
			if (resolvedPathCache.ContainsKey(c))
			{
				return (string)resolvedPathCache.Get(c);
			}
			for (int i = 0; i < indexedPaths.Size(); i++)
			{
				if (StringUtil.MatchesPattern((string)indexedPaths.Get(i), c, true))
				{
					// Patterns ending in the wildcard also need the same segment count, so
					// "/json/items/a/b" is rejected for "/json/items/%" even if the pattern text
					// matches.
					if (!((string)indexedPaths.Get(i)).EndsWith(JsonStreamCore.WildcardSymbol) || PathBuilder.HasSameSegmentCount(c, (string)indexedPaths.Get(i), escapeSpecialChars))
					{
						resolvedPathCache.Put(c, indexedPaths.Get(i));
						return (string)indexedPaths.Get(i);
					}
				}
			}
			return null;
		}

		protected internal virtual void OnFlattenClose()
		{
		}
		public void WriteChars(char[] cs)
		{
			// Scans the whole array.
			WriteChars(cs, 0, cs.Length);
		}
		public void WriteCharRange(char[] cs, int off, int len)
		{
			WriteChars(cs, off, len);
		}
		public void FlushChars()
		{
			// Resets the writer and its options for the next document.
			this.ValidateMarkup();
		}
		public void CloseChars()
		{
			// Clears buffered columns and raises any stored error.
			this.FlushBuffer();
		}
	}

}
