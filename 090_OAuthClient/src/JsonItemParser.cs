/*
 * Turns JSON text into rows of named values and hands them out as MIRORELItem objects obtained
 * from the context. ConfigureParser must run first: it builds a new FormattedFileParser with this
 * object as its handler, normalizes the record, wildcard and map paths, and resets the collected
 * rows. OpenToken, AppendText and CloseToken keep three path buffers (indexed, index-free and
 * wildcard) with matching depth stacks. They decide where records and repeats start and end, and
 * store values into CurrentRow or CurrentRepeatRow at positions allotted by NameIndex.
 * FlushPending or GetItems turn Rows into items, and errors caught in the handlers wait in
 * PendingError until the next ParseText, ParseChars or FlushPending throws them.
 */
using MelmeTro;
namespace OAuthClient
{
	internal partial class JsonItemParser : IJsonHandler2, ITextWriter
	{
		/// <summary>
		/// The context is required because PushRows and GetItems create or fetch every output item
		/// through it; a null context fails here with a MIRORELException rather than later during
		/// output.
		/// </summary>
		public JsonItemParser(MIRORELContext context)
		{
			if (context == null)
			{
				throw new MIRORELException("JsonBase", "The context must be specified for JsonBase to create items.");
			}
			Context = context;
		}

		/// <summary>
		/// Parses a whole document with no column template, "/json" as the single record path and
		/// auto naming on, so column names come from each value's path below the record.
		/// </summary>
		public void ParseJson(string text)
		{
			ParseWithTemplate(text, null, "/json", true);
		}

		public void ParseAtPath(string text, string path)
		{
			ParseWithTemplate(text, null, path, true);
		}

		/// <summary>
		/// Wraps the single path in a list and runs the configure, parse and flush sequence of
		/// ParseWithPaths.
		/// </summary>
		public void ParseWithTemplate(string text, HeaderCollection columns, string path, bool autoName)
		{
			ItemList<string> paths = new ItemList<string>();
			paths.Add(path);
			ParseWithPaths(text, columns, paths, autoName);
		}

		/// <summary>
		/// The order matters: ConfigureParser replaces the parser and clears Rows and Items,
		/// ParseText feeds the whole text, and FlushPending closes any unfinished CurrentRow and
		/// pushes all rows out.
		/// </summary>
		public void ParseWithPaths(string text, HeaderCollection columns, ItemList<string> paths, bool autoName)
		{
			ConfigureParser(columns, paths, autoName);
			ParseText(text);
			FlushPending();
		}

		/// <summary>
		/// Only configures; nothing is parsed or flushed. The caller feeds text through ParseText,
		/// ParseChars or the ITextWriter methods and ends with FlushPending or CloseText. An empty
		/// path adds no entry, so ConfigureParser gets an empty list.
		/// </summary>
		public void ApplySchemaPath(HeaderCollection columns, string path, bool autoName)
		{
			ItemList<string> paths = new ItemList<string>();
			if (path.Length > 0)
			{
				paths.Add(path);
			}
			ConfigureParser(columns, paths, autoName);
		}

		public void ConfigureParser(HeaderCollection columns, ItemList<string> paths, bool autoName)
		{
			// A new FormattedFileParser bound to this handler is built on each call, so parser
			// state from an earlier run does not carry over.
			Parser = new FormattedFileParser(this);
			Parser.u(false);
			Parser.B("CacheContent=False");
			Parser.B("TrackNameStackIndexes=True");
			Parser.B("FireEndElementBeforeStackUpdate=True");
			Parser.B("Charset=" + charset);
			// autoNameMap is only created when auto naming is on; BuildKeyIndex and CloseToken
			// read it only behind the autoNames flag, so the two must stay in step.
			autoNames = autoName;
			if (autoName)
			{
				autoNameMap = new HeaderCollection();
			}
			// Column map keys are normalized with keepTrailingIndex set, so a path ending in "[0]"
			// keeps that index and can match the indexed lookups in CloseToken. Values are lowered
			// only when both useVectorItems and includeIndex are set, so those setters must be
			// called before this method to take effect.
			columnMap = RemapKeys(columns, true, null, useVectorItems && includeIndex);
			recordPaths = new PathList();
			wildcardPaths = new PathList();
			if (paths.yC() == 0)
			{
				recordPaths.Add("/json");
			}
			else
			{
				using (ItemEnumerator<string> enumerator = paths.a())
				{
					while (enumerator.MoveNext())
					{
						string normalized = NormalizePath(enumerator.Current);
						if (normalized.EndsWith("/*"))
						{
							wildcardPaths.Add(normalized);
						}
						else
						{
							recordPaths.Add(normalized);
						}
					}
				}
			}
			// Collected rows, cached items and the linked-values flag are reset, but NameIndex,
			// keyIndex and CurrentRow are left as they are, so column positions from an earlier
			// run carry into this one.
			Rows.Clear();
			RepeatRows.Clear();
			Items = null;
			linkedValuesApplied = false;
			Parser.B("FireEventsOnBrackets=True");
			// The handlers read these cached flags instead of the collections. Repeat paths and
			// the name, value and link maps must therefore be set before this call; AddRepeatPath
			// or SetLinkMap afterwards does not change the flags. The one exception is OpenToken,
			// which turns hasValueMap on when nestingLevel adds value map entries.
			hasRepeatPaths = repeatPaths.q() > 0;
			hasWildcardPaths = wildcardPaths.q() > 0;
			hasColumnMap = columnMap != null && columnMap.c() > 0;
			hasNameMap = nameMap != null && nameMap.c() > 0;
			hasValueMap = valueMap != null && valueMap.c() > 0;
			hasLinkMap = linkMap != null && linkMap.c() > 0;
			// This option string is passed only when raw strings are off and either no value map
			// is active or the format is XML. OpenToken later passes "StringProcessingOptions=0"
			// when it adds value map entries for nestingLevel.
			if (!hasValueMap || format == XmlFormatId)
			{
				if (!rawStrings)
				{
					Parser.B("StringProcessingOptions=3");
				}
			}
		}

		public void ParseText(string text)
		{
			// Any error held from earlier handler calls is thrown before more text is fed, so a
			// failed run does not continue.
			ThrowPendingError();
			Parser.E(text);
			// The root check runs before Parser.x and only when an expected root was set. It uses
			// a case-sensitive Contains, so "application/json" passes while "text/xml" or "JSON"
			// throws.
			if (expectedRoot != null && !expectedRoot.Contains("json"))
			{
				throw MessageLocalizer.CreateException("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[]
				{
					expectedRoot
				});
			}
			try
			{
				Parser.x();
			}
			catch (System.Exception ex)
			{
				// Parser errors are wrapped into MIRORELException. Invalid JSON errors get an added
				// explanation.
				if (StringUtil2.wZ(ex).Contains("Invalid JSON"))
				{
					throw MessageLocalizer.CreateException("500", "{0} Expected json, but could not parse the response.", new object[]
					{
						StringUtil2.wZ(ex)
					});
				}
				throw new MIRORELException("500", StringUtil2.wZ(ex));
			}
		}

		/// <summary>
		/// Feeds a slice of a character buffer, so text can arrive in pieces. Unlike ParseText it
		/// makes no root check; errors get the same wrapping. Nothing is pushed until FlushPending
		/// or CloseText runs.
		/// </summary>
		public void ParseChars(char[] buffer, int offset, int count)
		{
			ThrowPendingError();
			try
			{
				Parser.c(buffer, offset, count);
			}
			catch (System.Exception ex)
			{
				if (StringUtil2.wZ(ex).Contains("Invalid JSON"))
				{
					throw MessageLocalizer.CreateException("500", "{0} Expected json, but could not parse the response.", new object[]
					{
						StringUtil2.wZ(ex)
					});
				}
				throw new MIRORELException("500", StringUtil2.wZ(ex));
			}
		}

		public void FlushPending()
		{
			ThrowPendingError();
			// When CurrentRow.D() is above 0, a new ItemList2 filled by row.S(CurrentRow) is added
			// to Rows and CurrentRow is cleared. Values in a record that never reached EndRecord
			// still form a row; PushRows then sends everything out.
			if (CurrentRow.D() > 0)
			{
				ItemList2 row = new ItemList2();
				row.S(CurrentRow);
				Rows.Add(row);
				CurrentRow.Clear();
			}
			PushRows();
		}

		public void SetUseVectorItems(bool value)
		{
			useVectorItems = value;
		}

		public bool UseVectorItems()
		{
			return useVectorItems;
		}

		public void SetExpectedRoot(string value)
		{
			expectedRoot = value;
		}

		public void SetCallback(IJoinSink value)
		{
			callback = value;
		}

		public void SetIncludeIndex(bool value)
		{
			includeIndex = value;
		}

		public void SetKeepAttributes(bool value)
		{
			keepAttributes = value;
		}

		public void SetKeyPrefix(string value)
		{
			keyPrefix = value;
		}

		public void SetTrimValues(bool value)
		{
			trimValues = value;
		}

		public void SetRawStrings(bool value)
		{
			rawStrings = value;
		}

		/// <summary>
		/// The mode is lowered before comparison, so "PushAsDelimited" selects ModeDelimited and
		/// "pushWithIndex" selects ModeWithIndex. Any other text, an empty string included, falls
		/// back to ModeEachEntry.
		/// </summary>
		public void SetPushMode(string mode)
		{
			if (mode.ToLower().Equals(PushAsDelimited))
			{
				pushMode = ModeDelimited;
				return;
			}
			if (mode.ToLower().Equals(PushWithIndex))
			{
				pushMode = ModeWithIndex;
				return;
			}
			pushMode = ModeEachEntry;
		}

		/// <summary>
		/// maxDepth is -1 by default, which turns off the depth-limit checks in OpenToken and
		/// CloseToken.
		/// </summary>
		public void SetMaxDepth(int value)
		{
			maxDepth = value;
		}

		/// <summary>
		/// Paths are normalized on entry. hasRepeatPaths is recomputed only by ConfigureParser, so
		/// repeat paths must be added before it.
		/// </summary>
		public void AddRepeatPath(string path)
		{
			repeatPaths.Add(NormalizePath(path));
		}

		public void AddRepeatPaths(ItemList<string> paths)
		{
			using (ItemEnumerator<string> enumerator = paths.a())
			{
				while (enumerator.MoveNext())
				{
					repeatPaths.Add(NormalizePath(enumerator.Current));
				}
			}
		}

		/// <summary>
		/// The map is normalized at call time, so SetIndexBase, SetUseVectorItems and
		/// SetIncludeIndex must come first to affect its keys and values.
		/// </summary>
		public void SetNameMap(HeaderCollection map)
		{
			nameMap = ConvertMap(map);
		}

		public string NormalizePath(string path)
		{
			return NormalizePathPattern(path, false);
		}

		/// <summary>
		/// Brings a user path into the form the path buffers build. An optional '$' syntax first
		/// goes through NormalizeSegments. A character pass then handles brackets and separators,
		/// unneeded "[0]" indexes are removed, and adjacent bracket groups are split with '/'. The
		/// work uses the instance builders pathBuilder and segmentBuilder, which are emptied again
		/// before returning.
		/// </summary>
		public string NormalizePathPattern(string path, bool keepTrailingIndex)
		{
			// An empty path returns "" at once, without the "/json" prefix every other path gets.
			if (path.Length <= 0)
			{
				return "";
			}
			// A failure inside NormalizeSegments is swallowed, and the path goes on unchanged into
			// the character pass.
			try
			{
				path = NormalizeSegments(path, true);
			}
			catch (System.Exception)
			{
			}
			// Inside brackets the characters gather in segmentBuilder. A quote right after '[' or
			// right before ']' is left out. On ']' a segment that ended with a quote is written
			// bare. A segment that passes StringUtil2.cp, or equals "i" in any case, is written
			// back in brackets; any other segment is written bare.
			bool inBracket = false;
			for (int pos = 0; pos < path.Length; pos++)
			{
				if (path[pos] == '[')
				{
					inBracket = true;
					segmentBuilder.t(0);
				}
				else
				{
					if (path[pos] == ']')
					{
						inBracket = false;
						if (path[pos - 1] == '\'')
						{
							pathBuilder.nwd(segmentBuilder.ToString());
						}
						else
						{
							if (StringUtil2.cp(segmentBuilder.ToString()) || segmentBuilder.ToString().ToLower().Equals("i"))
							{
								pathBuilder.nwd("[").nwd(segmentBuilder.ToString()).nwd("]");
							}
							else
							{
								pathBuilder.nwd(segmentBuilder.ToString());
							}
						}
						segmentBuilder.t(0);
					}
					else
					{
						if (inBracket)
						{
							if (path[pos] != '\'' || (path[pos - 1] != '[' && path[pos + 1] != ']'))
							{
								segmentBuilder.nwd(path[pos]);
							}
						}
						else
						{
							// Outside brackets '\' and '.' become '/', and a '/' that directly
							// follows another '/' is dropped. Both "a.b" and "a//b" give "a/b"
							// here and "/json/a/b" after prefixing.
							if (path[pos] == '\\' || path[pos] == '.')
							{
								pathBuilder.nwd("/");
							}
							else
							{
								if (pos <= 0 || path[pos] != '/' || path[pos - 1] != '/')
								{
									pathBuilder.nwd(path[pos]);
								}
							}
						}
					}
				}
			}
			path = pathBuilder.ToString();
			if (!path.StartsWith("/"))
			{
				path = "/" + path;
			}
			// The "/json" check ignores case, so "/JSON/x" is not prefixed a second time.
			if (!path.ToLower().StartsWith("/json"))
			{
				path = "/json" + path;
			}
			if (path.EndsWith("/"))
			{
				path = StringHelper.S(path, 0, path.Length - 1);
			}
			int start = 0;
			// A "[0]" is written back only in four cases: keepTrailingIndex is set and it ends the
			// path; a '[' follows within the next two characters; a ']' sits in the two characters
			// before it; or indexBase is 0. Otherwise it is dropped. With indexBase 1,
			// "/json/items[0]/id" becomes "/json/items/id" while "/json/m[0][1]" keeps its "[0]".
			int index = path.IndexOf("[0]");
			pathBuilder.t(0);
			while (index > 0)
			{
				pathBuilder.nwd(StringHelper.S(path, start, index));
				if ((keepTrailingIndex && path.Length == index + 3) || (index + 4 < path.Length && (path[index + 3] == '[' || path[index + 4] == '[')) || (index >= 2 && (path[index - 1] == ']' || path[index - 2] == ']')) || indexBase == 0)
				{
					pathBuilder.nwd("[0]");
				}
				start = index + 3;
				index = path.IndexOf("[0]", start);
				if (index < 0)
				{
					pathBuilder.nwd(StringHelper.S(path, start));
				}
			}
			if (pathBuilder.t() > 0)
			{
				path = pathBuilder.ToString();
			}
			pathBuilder.t(0);
			// Before the last '/', each "][" becomes "]/[", so "/json/a[1][2]/b" gives
			// "/json/a[1]/[2]/b". Bracket groups in the final segment stay joined.
			int lastSlash = path.LastIndexOf('/');
			pathBuilder.nwd(StringHelper.S(path, 0, lastSlash).Replace("][", "]/["));
			pathBuilder.nwd(StringHelper.S(path, lastSlash));
			path = pathBuilder.ToString();
			pathBuilder.t(0);
			segmentBuilder.t(0);
			return path;
		}

		/// <summary>
		/// Normalizes map keys without keeping a trailing "[0]"; the name and value maps are
		/// converted here.
		/// </summary>
		public HeaderCollection ConvertMap(HeaderCollection map)
		{
			return RemapKeys(map, false, null, useVectorItems && includeIndex);
		}

		/// <summary>
		/// Builds a new map with normalized keys, and a null map gives an empty one. When originals
		/// is given, each key containing "[0]" after its first character is recorded there under
		/// its normalized form. SetLinkMap uses this to fill linkSourceMap, which CloseToken
		/// consults.
		/// </summary>
		public HeaderCollection RemapKeys(HeaderCollection map, bool keepTrailingIndex, HeaderCollection originals, bool lowerValues)
		{
			if (map == null)
			{
				return new HeaderCollection(1);
			}
			// The starting capacity is twice map.c(), raised to the first PrimeSizes entry above
			// it. A map.c() of 15 gives 30 and then 31; 250 gives 500, which no entry exceeds, so
			// 500 is kept.
			int capacity = map.c() * 2;
			for (int n = 0; n < PrimeSizes.Length; n++)
			{
				if (PrimeSizes[n] > capacity)
				{
					capacity = PrimeSizes[n];
					break;
				}
			}
			HeaderCollection result = new HeaderCollection(capacity);
			AttributeEnumerator keys = map.E();
			while (keys.nwb())
			{
				string key = (string)keys.nwm();
				string value = (string)map.k(key);
				string normalized = NormalizePathPattern(key, keepTrailingIndex);
				result.t(normalized, (lowerValues ? value.ToLower() : value));
				if (originals != null && key.IndexOf("[0]") > 0)
				{
					originals.t(normalized, key);
				}
			}
			return result;
		}

		public void SetItemSink(IItemReceiver value)
		{
			Sink = value;
		}

		public void SetSkipCount(int value)
		{
			skipCount = value;
		}

		public void SetNestingLevel(int value)
		{
			nestingLevel = value;
		}

		public void SetValueMap(HeaderCollection map)
		{
			valueMap = ConvertMap(map);
		}

		public void SetLinkMap(HeaderCollection map)
		{
			linkMap = RemapKeys(map, false, linkSourceMap, useVectorItems && includeIndex);
		}

		public void SetFormat(string value)
		{
			value = value.ToLower();
			if (value.Equals("json"))
			{
				format = JsonFormatId;
				return;
			}
			if (value.Equals("xml"))
			{
				format = XmlFormatId;
			}
		}

		public void SetIncludeEmpty(bool value)
		{
			includeEmpty = value;
		}

		public void SetSeparator(string value)
		{
			separator = value;
		}

		public void SetElementName(bool add, string name)
		{
			addElementName = add;
			elementName = name;
		}

		public void SetRepeatOrder(bool value)
		{
			repeatOrder = value;
		}

		public void SetFlattenArrays(bool value)
		{
			flattenArrays = value;
		}

		public void SetStrictPaths(bool value)
		{
			strictPaths = value;
		}

		public void SetAutoSplit(bool value)
		{
			autoSplit = value;
		}

		public void SetSeparatorChar(char value)
		{
			separatorChar = value;
		}

		public void SetDropPrefix(bool value)
		{
			dropPrefix = value;
		}

		public void SetIndexBase(bool zeroBased)
		{
			if (zeroBased)
			{
				indexBase = 0;
				return;
			}
			indexBase = 1;
		}

		/// <summary>
		/// PendingError is not cleared here, so once set, the same error is thrown on each later
		/// call. A MIRORELException is rethrown as it is; any other exception is wrapped with its
		/// text.
		/// </summary>
		private void ThrowPendingError()
		{
			if (PendingError != null)
			{
				if (PendingError is MIRORELException)
				{
					throw ((MIRORELException)PendingError);
				}
				throw new MIRORELException("JSON parsing error.", StringUtil2.wZ(PendingError));
			}
		}

		/// <summary>
		/// Builds the key-to-position index that PushRows and GetItems use. For each NameIndex
		/// name, the key comes from the first map holding it: column, name, value, link, then auto
		/// name, with the name itself as fallback. Prefix and lowering rules follow. keyIndex is a
		/// field kept across calls, so keys from earlier runs stay in it.
		/// </summary>
		private HeaderCollection BuildKeyIndex()
		{
			AttributeEnumerator names = NameIndex.E();
			while (names.nwb())
			{
				string name = (string)names.nwm();
				int position = (int)NameIndex.k(name);
				string key;
				if (hasColumnMap && columnMap.ContainsKey(name))
				{
					key = (string)columnMap.k(name);
				}
				else
				{
					if (hasNameMap && nameMap.ContainsKey(name))
					{
						key = (string)nameMap.k(name);
					}
					else
					{
						if (hasValueMap && valueMap.ContainsKey(name))
						{
							key = (string)valueMap.k(name);
						}
						else
						{
							if (hasLinkMap && linkMap.ContainsKey(name))
							{
								key = (string)linkMap.k(name);
							}
							else
							{
								if (autoNames && autoNameMap.ContainsKey(name))
								{
									key = (string)autoNameMap.k(name);
								}
								else
								{
									key = name;
								}
							}
						}
					}
				}
				if (!UseVectorItems())
				{
					key = StringUtil2.Ed(key);
				}
				// A prefix is added only when StringUtil2.Tk(keyPrefix) is false and the key has
				// no ':' yet, so a key such as "json:repeatElementOrder" keeps its own prefix.
				if (!StringUtil2.Tk(keyPrefix) && key.IndexOf(':') < 0)
				{
					key = keyPrefix + ":" + key;
				}
				if (includeIndex && UseVectorItems())
				{
					key = key.ToLower();
				}
				lock (keyIndex)
				{
					// When two names map to the same key at different positions, the later one
					// gets a single "dupe:" prefix; the loop stops once the key starts with
					// "dupe:". If that key is also taken at another position, nothing is added,
					// and that column has no key. Positions 0 and 1 both mapped to "id" give "id"
					// and "dupe:id".
					while (!key.StartsWith("dupe:") && keyIndex.ContainsKey(key) && position != (int)keyIndex.k(key))
					{
						key = "dupe:" + key;
					}
					if (!keyIndex.ContainsKey(key))
					{
						keyIndex.t(key, position);
					}
				}
			}
			return keyIndex;
		}

		/// <summary>
		/// Values queued in recordMap while outside records, and PlainValues when a link map is
		/// set, are written into every collected row through SetValue. The flag stops a second pass
		/// over the same rows; ConfigureParser and the batch branch of PushRows reset it when Rows
		/// is emptied.
		/// </summary>
		private void ApplyRecordValues()
		{
			if (linkedValuesApplied)
			{
				return;
			}
			for (int rowIndex = 0; rowIndex < Rows.D(); rowIndex++)
			{
				AttributeEnumerator keys = recordMap.W();
				while (keys.nwb())
				{
					string key = (string)keys.nwm();
					foreach (string value in recordMap.N(key))
					{
						SetValue((ItemList2)Rows.q(rowIndex), key, value);
					}
				}
				if (hasLinkMap)
				{
					keys = PlainValues.W();
					while (keys.nwb())
					{
						string linkKey = (string)keys.nwm();
						SetValue((ItemList2)Rows.q(rowIndex), linkKey, PlainValues.N(linkKey).ToString());
					}
				}
			}
			linkedValuesApplied = true;
		}

		private void PushRows()
		{
			// Batch mode needs both a Sink and a positive skipCount. Each row then gets a fresh
			// item from Context.CreateItem, and the whole list goes to Sink.SinkItems at the end.
			// Otherwise each row fills the item from Context.GetOutputItem, which is handed on by
			// Context.PushItem when there is no Sink, or else by Sink.SinkContext.
			bool batch = Sink != null && skipCount > 0;
			ApplyRecordValues();
			HeaderCollection keys = BuildKeyIndex();
			if (batch)
			{
				Items = new ItemList<MIRORELItem>();
			}
			for (int rowIndex = 0; rowIndex < Rows.D(); rowIndex++)
			{
				MIRORELItem item;
				if (batch)
				{
					item = Context.CreateItem();
				}
				else
				{
					item = Context.GetOutputItem();
				}
				// Vector items take the row list and the shared key index directly. Otherwise the
				// output item's attributes are cleared, values are gathered by name in a temporary
				// item and copied across with CopyFrom, and a list value becomes a multi-valued
				// attribute.
				if (UseVectorItems())
				{
					item.UseVectorItem(true);
					item.SetValues((ItemList2)Rows.q(rowIndex));
					item.SetKeyIndex(keys);
				}
				else
				{
					item.ClearAttrs("*");
					MIRORELItem values = Context.CreateItem();
					AttributeEnumerator names = keys.E();
					ItemList2 row = (ItemList2)Rows.q(rowIndex);
					int count = row.D();
					while (names.nwb())
					{
						string name = (string)names.nwm();
						int position = (int)keys.k(name);
						// A row can be shorter than the key index, because names first seen after
						// the row closed get higher positions. Such positions are skipped, leaving
						// those attributes unset for that row.
						if (position < count)
						{
							if (row.q(position) is ItemList2)
							{
								values.SetAttrValues(name, (ItemList2)row.q(position));
							}
							else
							{
								values.SetAttr(name, (string)row.q(position));
							}
						}
					}
					item.CopyFrom(values);
				}
				if (Sink == null)
				{
					Context.PushItem();
				}
				else
				{
					if (!batch)
					{
						Sink.SinkContext(Context);
					}
					else
					{
						Items.Add(item);
					}
				}
			}
			if (batch)
			{
				Sink.SinkItems(Items);
			}
			// With batches, the rows are cleared after pushing so the next batch starts empty, and
			// the linked-values flag is reset so recordMap values apply to the new rows. Without
			// batches, Rows is kept for GetRowCount and GetItems.
			if (skipCount > 0)
			{
				Rows.Clear();
				linkedValuesApplied = false;
			}
		}

		/// <summary>
		/// Returns the cached list when it holds items; later rows are then not reflected and no
		/// pending error is thrown. Otherwise it closes an open CurrentRow as FlushPending does and
		/// builds one new item per row, without pushing anything.
		/// </summary>
		public ItemList<MIRORELItem> GetItems()
		{
			if (Items != null && Items.yC() > 0)
			{
				return Items;
			}
			ThrowPendingError();
			if (CurrentRow.D() > 0)
			{
				ItemList2 row = new ItemList2();
				row.S(CurrentRow);
				Rows.Add(row);
				CurrentRow.Clear();
			}
			ApplyRecordValues();
			HeaderCollection keys = BuildKeyIndex();
			Items = new ItemList<MIRORELItem>();
			for (int rowIndex = 0; rowIndex < Rows.D(); rowIndex++)
			{
				MIRORELItem item = Context.CreateItem();
				if (UseVectorItems())
				{
					item.UseVectorItem(true);
					item.SetValues((ItemList2)Rows.q(rowIndex));
					item.SetKeyIndex(keys);
				}
				else
				{
					AttributeEnumerator names = keys.E();
					ItemList2 row = (ItemList2)Rows.q(rowIndex);
					int count = row.D();
					while (names.nwb())
					{
						string name = (string)names.nwm();
						int position = (int)keys.k(name);
						if (position < count)
						{
							if (row.q(position) is ItemList2)
							{
								item.SetAttrValues(name, (ItemList2)row.q(position));
							}
							else
							{
								item.SetAttr(name, (string)row.q(position));
							}
						}
					}
				}
				Items.Add(item);
			}
			return Items;
		}

		public int GetRowCount()
		{
			return Rows.D();
		}

		/// <summary>
		/// Builds the column name of the current value relative to the record. Inside a repeat it
		/// takes the raw path after RecordPath and its '/'. Inside a record it takes the path after
		/// the record element, dropping leading bracket groups when dropPrefix is set. Otherwise
		/// the name is "/". With RecordPath "/json/items" and path "/json/items/a[2]/b", the name
		/// is "a[2]/b" before mapping and "a_2_b" after.
		/// </summary>
		private string GetRelativeName()
		{
			string name = "/";
			if (inRepeat)
			{
				if (RepeatPath.Length <= RawPathBuffer.t())
				{
					name = StringHelper.g(RawPathBuffer, RecordPath.Length + 1);
				}
			}
			else
			{
				if (inRecord)
				{
					string current = (keepAttributes ? PathBuffer.ToString() : RawPathBuffer.ToString());
					int recordSlash = RecordPath.LastIndexOf('/');
					int lastSlash = current.LastIndexOf('/');
					if (lastSlash > recordSlash && lastSlash != current.Length - 1)
					{
						name = StringHelper.S(current, recordSlash + 1);
						name = StringHelper.S(name, name.IndexOf('/') + 1);
						if (dropPrefix)
						{
							while (name.IndexOf('[') == 0)
							{
								name = StringHelper.S(name, name.IndexOf(']') + 1);
								if (name.IndexOf('/') == 0)
								{
									name = StringHelper.S(name, 1);
								}
							}
						}
					}
				}
			}
			// '/' becomes separatorChar and '\' is kept. Unless trimValues is set, '[' becomes
			// separatorChar and ']' is dropped; with it both are copied. A '/' or '\' right after
			// a written '\' replaces it, so "a\/b" yields "a/b" rather than "a_b". The plain "/"
			// becomes one separatorChar, which OpenToken keeps out of arrayPaths.
			char[] chars = new char[name.Length];
			int length = 0;
			for (int pos = 0; pos < name.Length; pos++)
			{
				char c = name[pos];
				if (c == '/' || c == '\\')
				{
					if (length == 0 || chars[length - 1] != '\\')
					{
						chars[length] = ((c == '\\') ? '\\' : separatorChar);
						length++;
					}
					else
					{
						length--;
						chars[length] = c;
						length++;
					}
				}
				else
				{
					if (c == '[' && !trimValues)
					{
						chars[length] = separatorChar;
						length++;
					}
					else
					{
						if (c != ']' || trimValues)
						{
							chars[length] = c;
							length++;
						}
					}
				}
			}
			return new string(chars, 0, length);
		}

		/// <summary>
		/// Adds one piece of text to ValueBuffer, after the separator when the buffer already holds
		/// text: "a" then "b" give "a,b" with the default. When Parser.g() is 5, no text is added
		/// and BufferEmpty is set, which CloseToken reads as a null value. During raw JSON capture
		/// the text goes in unchanged. Outside it, StringUtil2.LV is applied only for JSON with an
		/// active value map and raw strings off.
		/// </summary>
		public void AppendText(string text)
		{
			if (PendingError != null)
			{
				return;
			}
			try
			{
				string value = "";
				if (!inRawValue || format == XmlFormatId)
				{
					if (Parser.g() == 5)
					{
						value = null;
						BufferEmpty = true;
					}
					else
					{
						if (!hasValueMap || format == XmlFormatId || rawStrings)
						{
							value = text;
						}
						else
						{
							value = StringUtil2.LV(text, true);
						}
						BufferEmpty = false;
					}
				}
				else
				{
					if (format == JsonFormatId)
					{
						value = text;
					}
				}
				if (ValueBuffer.t() > 0)
				{
					ValueBuffer.nwd(separator);
				}
				if (value != null)
				{
					ValueBuffer.nwd(value);
				}
			}
			catch (System.Exception ex)
			{
				PendingError = ex;
			}
		}

		/// <summary>
		/// Handles an opening key, '{' or '[' at parser level Parser.H() - 1. Pushes update the
		/// path buffers and save buffer lengths in the depth stacks so PopPath can undo them. The
		/// method then checks whether a record, wildcard record, repeat or raw capture starts, and
		/// flushes text collected before a new container.
		/// </summary>
		public void OpenToken(string token)
		{
			if (PendingError != null)
			{
				return;
			}
			try
			{
				// In batch mode, rows are pushed when Rows.D() equals skipCount at an opening
				// inside a record, so output is sent in groups while parsing continues.
				if (inRecord && skipCount > 0 && Rows.D() == skipCount)
				{
					PushRows();
				}
				string wildcardPath = "";
				// The stacks are doubled before depth can step past their last slot, so the pushes
				// below have room.
				if (depth == PathDepths.Length - 1)
				{
					GrowStacks();
				}
				int level = Parser.H() - 1;
				// Inside an array, PathBuffer gets "[n]" from Parser.q(level - 1), while
				// RawPathBuffer and TypePathBuffer get "[i]". One raw path such as "/json/a[i]"
				// then stands for every element and matches normalized patterns that keep "[i]".
				if (IsInArray(level))
				{
					int arrayIndex = Parser.q(level - 1);
					if (keepAttributes)
					{
						if (token.Equals("["))
						{
							depth++;
							PathDepths[depth] = PathBuffer.t();
							RawPathDepths[depth] = RawPathBuffer.t();
							if (hasWildcardPaths)
							{
								TypePathDepths[depth] = TypePathBuffer.t();
							}
							if (IsInNestedArray(level))
							{
								PathBuffer.nwd("/");
								RawPathBuffer.nwd("/");
								if (hasWildcardPaths)
								{
									TypePathBuffer.nwd("/");
								}
							}
							PathBuffer.nwd("[").nwd(arrayIndex).nwd("]");
							RawPathBuffer.nwd("[i]");
							if (hasWildcardPaths)
							{
								TypePathBuffer.nwd("[i]");
							}
						}
						else
						{
							if (IsInNestedArray(level))
							{
								depth++;
								PathDepths[depth] = PathBuffer.t();
								PathBuffer.nwd("/").nwd("[").nwd(arrayIndex).nwd("]");
								RawPathDepths[depth] = RawPathBuffer.t();
								RawPathBuffer.nwd("/[i]");
								if (hasWildcardPaths)
								{
									TypePathDepths[depth] = TypePathBuffer.t();
									TypePathBuffer.nwd("/[i]");
								}
							}
							else
							{
								// For an element directly in an array, the depth is pushed only
								// when the index is at least indexBase and PathBuffer is not the
								// record path itself. At the repeat path no index is written, so
								// record and repeat names stay index-free.
								if (arrayIndex >= indexBase && !PathBuffer.ToString().Equals(RecordPath))
								{
									depth++;
									PathDepths[depth] = PathBuffer.t();
									if (!PathBuffer.ToString().Equals(RepeatPath))
									{
										PathBuffer.nwd("[").nwd(arrayIndex).nwd("]");
									}
									RawPathDepths[depth] = RawPathBuffer.t();
									if (hasWildcardPaths)
									{
										TypePathDepths[depth] = TypePathBuffer.t();
									}
								}
							}
						}
					}
					if (inRecord && token.Equals("["))
					{
						recordLevel++;
					}
					// With a depth limit, an array opening inside a record below its own path sets
					// depthLimitIndex. That is the parser level whose Parser.q value CloseToken
					// compares with maxDepth before dropping values.
					if (maxDepth >= 0 && inRecord && !RecordPath.Equals(RawPathBuffer.ToString()))
					{
						depthLimitIndex = level - 1;
						if (Parser.q(depthLimitIndex) < maxDepth && token.Equals("["))
						{
							depthLimitIndex = level;
						}
					}
				}
				else
				{
					if (!token.Equals("{") && !token.Equals("["))
					{
						if (hasWildcardPaths)
						{
							wildcardPath = (keepAttributes ? PathBuffer : RawPathBuffer) + "/*";
						}
						depth++;
						RawPathDepths[depth] = RawPathBuffer.t();
						RawPathBuffer.nwd("/").nwd(token);
						if (keepAttributes)
						{
							PathDepths[depth] = PathBuffer.t();
							PathBuffer.nwd("/").nwd(token);
						}
						if (hasWildcardPaths)
						{
							TypePathDepths[depth] = TypePathBuffer.t();
							TypePathBuffer.nwd("/").nwd(token);
						}
						if (hasLinkMap)
						{
							currentLinkPath = (keepAttributes ? PathBuffer.ToString() : RawPathBuffer.ToString());
						}
					}
					else
					{
						if (token.Equals("["))
						{
							if (maxDepth >= 0 && inRecord && (depthLimitIndex < 0 || Parser.q(depthLimitIndex) < maxDepth) && !RecordPath.Equals(RawPathBuffer.ToString()))
							{
								depthLimitIndex = level;
							}
							if (collectArrayPaths)
							{
								string arrayPath = GetRelativeName();
								if (!arrayPaths.ContainsKey(arrayPath) && (arrayPath.Length != 1 || arrayPath[0] != separatorChar))
								{
									arrayPaths.S(arrayPath, inRecord);
								}
							}
						}
						if (inRecord && RawPathBuffer.t() >= RecordPath.Length)
						{
							recordLevel++;
						}
					}
				}
				// Records are only detected while outside one, so a record path matched again
				// inside a record is ignored. A wildcard match starts a record at the new key and
				// resets TypePathBuffer to the wildcard path, so children of every matched key
				// share one type path for column and link lookups.
				if (!inRecord)
				{
					if (hasWildcardPaths && wildcardPaths.Contains(wildcardPath))
					{
						RepeatKey = wildcardPath;
						TypePathBuffer.t(0);
						TypePathDepths = new int[PathDepths.Length];
						for (int n = 0; n <= depth; n++)
						{
							TypePathDepths[n] = PathDepths[n];
						}
						TypePathBuffer.nwd(wildcardPath);
						RecordPath = RawPathBuffer.ToString();
						inRecord = true;
						recordName = token;
						recordLevel = 0;
					}
					else
					{
						// An exact match may come from the raw path or, with attributes kept, from
						// the indexed path. PathBuffer is then reset to the raw path and its depth
						// stack copied from the raw one, so indexes above the record do not appear
						// in names inside it.
						if (recordPaths.Contains(RawPathBuffer.ToString()) || (keepAttributes && recordPaths.Contains(PathBuffer.ToString())))
						{
							inRecord = true;
							recordName = (token.Equals("[") ? GetArrayName() : token);
							recordLevel = 0;
							RecordPath = RawPathBuffer.ToString();
							if (keepAttributes)
							{
								PathBuffer.t(0);
								PathBuffer.nwd(RawPathBuffer);
								PathDepths = new int[RawPathDepths.Length];
								for (int n = 0; n <= depth; n++)
								{
									PathDepths[n] = RawPathDepths[n];
								}
							}
						}
					}
				}
				// A repeat path sends AddValue to CurrentRepeatRow until EndRecord reaches that
				// path again.
				if (hasRepeatPaths && repeatPaths.Contains(RawPathBuffer.ToString()))
				{
					inRepeat = true;
					RepeatPath = RawPathBuffer.ToString();
				}
				// With nestingLevel set, each path reached at record level nestingLevel + 1 is
				// added to valueMap under its relative name. Its whole subtree is then captured as
				// raw text rather than split into columns, and hasValueMap is forced on even if
				// ConfigureParser left it off.
				if (nestingLevel >= 0 && recordLevel == nestingLevel + 1 && !inRawValue)
				{
					if (valueMap == null)
					{
						valueMap = new HeaderCollection();
					}
					if (!valueMap.ContainsKey(RawPathBuffer.ToString()))
					{
						hasValueMap = true;
						Parser.B("StringProcessingOptions=0");
						valueMap.t(RawPathBuffer.ToString(), GetRelativeName());
					}
				}
				// Raw capture starts when the raw or wildcard type path is in valueMap.
				// rawStartDepth fixes the parser level from which WriteRaw builds row paths, and
				// the JSON writer is created on first use or cleared for reuse.
				if (hasValueMap && !inRawValue && inRecord && (valueMap.ContainsKey(RawPathBuffer.ToString()) || valueMap.ContainsKey(TypePathBuffer.ToString())))
				{
					inRawValue = true;
					rawStartDepth = level;
					// At the automatic nesting level, when one is set, capture starts one level
					// higher so the element's own key is part of the raw output.
					if (nestingLevel >= 0 && recordLevel == nestingLevel + 1)
					{
						rawStartDepth--;
					}
					if (format == XmlFormatId)
					{
						if (xmlWriter == null)
						{
							xmlWriter = new XmlItemWriter();
						}
						else
						{
							xmlWriter.Y();
						}
						xmlWriter.j(false);
						xmlWriter.o(true);
					}
					else
					{
						if (format == JsonFormatId)
						{
							if (jsonWriter == null)
							{
								jsonWriter = new JsonPathWriter();
							}
							else
							{
								jsonWriter.Clear();
							}
							jsonWriter.SetRowWrapper(true);
							jsonWriter.SetKeepEmpty(includeEmpty);
						}
					}
				}
				if (callback != null)
				{
					callback.SinkJoin(PathBuffer);
				}
				// Text collected before a '{' or '[' belongs to the enclosing key, so it is stored
				// now under the relative name, before the container's values arrive. With kept
				// attributes and PathBuffer ending in ']', the part after the last separatorChar
				// is cut from that name.
				if (ValueBuffer.t() > 0 && (token.Equals("{") || token.Equals("[")))
				{
					string name = GetRelativeName();
					if (keepAttributes && PathBuffer.D(PathBuffer.t() - 1) == ']')
					{
						name = StringHelper.S(name, 0, name.LastIndexOf(separatorChar));
					}
					AddValue(name, ValueBuffer.ToString());
				}
				BufferEmpty = true;
			}
			catch (System.Exception ex)
			{
				PendingError = ex;
			}
		}

		private string GetArrayName()
		{
			return StringHelper.g(PathBuffer, PathBuffer.S("/") + 1, PathBuffer.S("["));
		}

		/// <summary>
		/// Handles the end of a key, a value or a container. Container tokens ("]", "}" and "json")
		/// update array and record state and return early. Any other token ends a value, which the
		/// map checks route into AddValue, the link buffers, recordMap or the raw writer.
		/// lastToken, lastDepth and lastClosing keep the previous close, so a second close of the
		/// same key at the same level can be told apart.
		/// </summary>
		public void CloseToken(string token)
		{
			if (PendingError != null)
			{
				return;
			}
			if (callback != null)
			{
				callback.SinkJoinNamed(PathBuffer, ValueBuffer.ToString());
			}
			int level = Parser.H() - 1;
			bool limited = false;
			// Once the value at depthLimitIndex reaches maxDepth, collected text is discarded. A
			// "]" at that same level lifts the limit.
			if (depthLimitIndex >= 0)
			{
				if (Parser.q(depthLimitIndex) >= maxDepth)
				{
					limited = true;
					ValueBuffer.t(0);
					BufferEmpty = true;
				}
				if (token.Equals("]") && level == depthLimitIndex)
				{
					depthLimitIndex = -1;
				}
			}
			if (token.Equals("]") || token.Equals("}") || token.Equals("json"))
			{
				if (IsInArray(level))
				{
					try
					{
						// With strictPaths, an object closing with "}" while lastToken is "["
						// still adds a null value. Its name is also added under
						// "json:repeatElementOrder" when repeatOrder is on. A MIRORELException
						// from this is ignored.
						if (strictPaths && !limited && token.Equals("}") && lastToken.Equals("["))
						{
							string name = GetRelativeName();
							AddValue(name, null);
							if (repeatOrder)
							{
								AddValue("json:repeatElementOrder", name);
							}
						}
					}
					catch (MIRORELException)
					{
					}
					if (keepAttributes && IsInNestedArray(level))
					{
						if (inRawValue)
						{
							try
							{
								WriteRaw(null, false);
							}
							catch (System.Exception ex)
							{
								PendingError = ex;
							}
						}
						PopPath();
					}
					else
					{
						if (token.Equals("]"))
						{
							// In delimited mode, an array's text is stored once at its "]",
							// subject to StringUtil2.Tk(lastClosing). Empty-token closes leave
							// ValueBuffer in place, so ["a","b"] becomes the single value "a,b"
							// with the default separator.
							if (pushMode == ModeDelimited && StringUtil2.Tk(lastClosing))
							{
								try
								{
									AddValue(GetRelativeName(), ValueBuffer.ToString());
								}
								catch (System.Exception ex)
								{
									PendingError = ex;
								}
							}
							if (inRawValue && keepAttributes)
							{
								try
								{
									WriteRaw(null, false);
								}
								catch (System.Exception ex)
								{
									PendingError = ex;
								}
							}
						}
						if (!inRawValue)
						{
							try
							{
								if (EndRecord(token))
								{
									BufferEmpty = true;
								}
							}
							catch (System.Exception ex)
							{
								PendingError = ex;
							}
						}
						if (keepAttributes && (token.Equals("]") || (Parser.q(level - 1) >= indexBase && !PathBuffer.ToString().Equals(RecordPath))))
						{
							PopPath();
						}
					}
				}
				else
				{
					// A container closing at level 0 finishes raw capture, ends the record, pushes
					// a batch when skipCount is positive and pops the outermost path.
					if (level == 0)
					{
						try
						{
							if (inRawValue)
							{
								try
								{
									WriteRaw(null, false);
								}
								catch (System.Exception innerEx)
								{
									PendingError = innerEx;
								}
							}
							if (EndRecord(token))
							{
								BufferEmpty = true;
							}
							if (skipCount > 0)
							{
								PushRows();
							}
							PopPath();
						}
						catch (System.Exception ex)
						{
							PendingError = ex;
						}
					}
				}
				// recordLevel counts container depth below the record. It drops on container
				// closes at or below the record path, except for an object closing inside an
				// array, and is -1 while no record is open.
				if (inRecord)
				{
					if (RawPathBuffer.t() >= RecordPath.Length && (!token.Equals("}") || !IsInArray(level)))
					{
						recordLevel--;
					}
				}
				else
				{
					recordLevel = -1;
				}
				// lastToken takes the parent level's token. lastIndex is the array position after
				// a "]" and -1 otherwise; WriteRaw reads it to decide whether to write again.
				lastToken = ((level > 0) ? Parser.V(level - 1) : "");
				lastDepth = level - 1;
				lastClosing = token;
				if (token.Equals("]"))
				{
					lastIndex = Parser.q(level);
					return;
				}
				lastIndex = -1;
				return;
			}
			// An empty token closes an array element. actualToken then takes that level's token
			// from Parser.V, and closesArray is true when it is "[".
			string actualToken = StringUtil2.Tk(token) ? Parser.V(level) : token;
			bool closesArray = StringUtil2.Tk(token) && actualToken.Equals("[");
			string rawPath = RawPathBuffer.ToString();
			string path = keepAttributes ? PathBuffer.ToString() : rawPath;
			string orderName = "";
			// Under the depth limit the value is neither mapped nor stored. A key's path is
			// popped; an array element only updates the last-close state.
			if (limited)
			{
				if (!closesArray)
				{
					PopPath();
					lastToken = actualToken;
					lastDepth = level;
				}
				else
				{
					lastToken = ((level > 0) ? Parser.V(level - 1) : "");
					lastDepth = level - 1;
				}
				lastClosing = token;
				return;
			}
			try
			{
				string key = null;
				// The first rule that applies chooses the key: column map by path, name map by raw
				// path, link map, column map with the element index added to the path or raw path,
				// column map inside a repeat, column map by wildcard type path, then auto naming.
				// When repeatOrder is on, orderName follows the chosen key.
				if (hasColumnMap && columnMap.ContainsKey(path))
				{
					if (pushMode != ModeDelimited || !StringUtil2.Tk(token))
					{
						key = MapOrCollect(columnMap, path, closesArray);
						if (repeatOrder)
						{
							orderName = (string)columnMap.k(path);
						}
					}
				}
				else
				{
					if (hasNameMap && nameMap.ContainsKey(rawPath))
					{
						// A name map hit is skipped when the previous close had the same token at
						// the same level.
						if (lastDepth != level || !lastToken.Equals(token))
						{
							key = MapOrCollect(nameMap, rawPath, closesArray);
							if (repeatOrder)
							{
								orderName = (string)nameMap.k(rawPath);
							}
						}
					}
					else
					{
						// Link values are not stored in the row here. They are appended by key,
						// joined with separator, to RepeatValues, RecordValues or PlainValues, and
						// key is then set to null. EndRecord moves the repeat and record buffers
						// into rows, and ApplyRecordValues copies PlainValues into every row.
						if (hasLinkMap && (linkMap.ContainsKey(currentLinkPath) || (linkMap.ContainsKey(rawPath) && !linkSourceMap.ContainsKey(rawPath)) || (!StringUtil2.Tk(RepeatKey) && linkMap.ContainsKey(TypePathBuffer.ToString()))))
						{
							if (lastDepth != level || !lastToken.Equals(token) || (pushMode == ModeDelimited && lastClosing.Equals("]")))
							{
								key = currentLinkPath;
								// For wildcard records, the link map's value for the type path
								// becomes the key. Otherwise the current link path is the key,
								// unless its mapped value passes StringUtil2.Tk, in which case the
								// raw path is used.
								if (!StringUtil2.Tk(RepeatKey) && linkMap.ContainsKey(TypePathBuffer.ToString()))
								{
									key = ((string)linkMap.k(TypePathBuffer.ToString()));
								}
								else
								{
									if (StringUtil2.Tk((string)linkMap.k(currentLinkPath)))
									{
										key = rawPath;
									}
								}
								if (!closesArray || pushMode != ModeDelimited)
								{
									if (inRepeat)
									{
										if (RepeatValues.ContainsKey(key))
										{
											RepeatValues.N(key).nwd(separator).nwd(ValueBuffer.ToString());
										}
										else
										{
											RepeatValues.S(key, new TextBuilder2(ValueBuffer.ToString()));
										}
									}
									else
									{
										if (inRecord)
										{
											if (RecordValues.ContainsKey(key))
											{
												RecordValues.N(key).nwd(separator).nwd(ValueBuffer.ToString());
											}
											else
											{
												RecordValues.S(key, new TextBuilder2(ValueBuffer.ToString()));
											}
										}
										else
										{
											if (PlainValues.ContainsKey(key))
											{
												PlainValues.N(key).nwd(separator).nwd(ValueBuffer.ToString());
											}
											else
											{
												PlainValues.S(key, new TextBuilder2(ValueBuffer.ToString()));
											}
										}
									}
								}
							}
							key = null;
						}
						else
						{
							if (closesArray && hasColumnMap && columnMap.ContainsKey(path + "[" + Parser.q(level) + "]"))
							{
								key = MapOrCollect(columnMap, path + "[" + Parser.q(level) + "]", closesArray);
								if (repeatOrder)
								{
									orderName = (string)columnMap.k(path + "[" + Parser.q(level) + "]");
								}
							}
							else
							{
								if (closesArray && hasColumnMap && columnMap.ContainsKey(rawPath + "[" + Parser.q(level) + "]"))
								{
									key = MapOrCollect(columnMap, rawPath + "[" + Parser.q(level) + "]", closesArray);
									if (repeatOrder)
									{
										orderName = (string)columnMap.k(rawPath + "[" + Parser.q(level) + "]");
									}
								}
								else
								{
									if (inRepeat && hasColumnMap && columnMap.ContainsKey(rawPath))
									{
										key = rawPath;
										if (repeatOrder)
										{
											orderName = (string)columnMap.k(rawPath);
										}
									}
									else
									{
										if (inRecord && hasColumnMap && !StringUtil2.Tk(RepeatKey) && columnMap.ContainsKey(TypePathBuffer.ToString()))
										{
											key = TypePathBuffer.ToString();
											if (repeatOrder)
											{
												orderName = ((string)columnMap.k(TypePathBuffer.ToString()));
											}
										}
										else
										{
											// With one record path, auto names are cached per key
											// in autoNameMap. The key is the indexed path when
											// attributes are kept and dropPrefix is off, and the
											// raw path otherwise. A name is computed again only
											// for a new key, or for an array element in
											// ModeWithIndex.
											if (autoNames && inRecord && !inRawValue && (!lastClosing.Equals("}") || lastToken.Equals("[")) && recordPaths.q() == 1)
											{
												if (keepAttributes && !dropPrefix)
												{
													key = path;
												}
												else
												{
													key = rawPath;
												}
												if (!autoNameMap.ContainsKey(key) || (closesArray && pushMode == ModeWithIndex))
												{
													string relativeName = "";
													relativeName = GetRelativeName();
													if (!actualToken.Equals("["))
													{
														// When the value is not an array element and
														// Parser.q(level - 1) is above 0, that number and
														// the separatorChar before it are cut from the end
														// of the name: with '_' and 3, "x_3" becomes "x".
														int parentIndex = Parser.q(level - 1);
														if (parentIndex > 0)
														{
															ScratchBuilder.t(0);
															ScratchBuilder.nwd(separatorChar).nwd(parentIndex);
															relativeName = StringHelper.S(relativeName, 0, relativeName.Length - ScratchBuilder.t());
														}
													}
													if (!UseVectorItems())
													{
														relativeName = StringUtil2.Ed(relativeName);
													}
													// In ModeWithIndex, both the autoNameMap key and the
													// name get separatorChar and the element index, so
													// elements 0 and 1 of "tags" get their own columns
													// "tags_0" and "tags_1".
													if (closesArray && pushMode == ModeWithIndex)
													{
														autoNameMap.t(key + separatorChar.ToString() + Parser.q(level), relativeName + separatorChar.ToString() + Parser.q(level));
													}
													else
													{
														autoNameMap.t(key, relativeName);
													}
												}
												if (repeatOrder)
												{
													orderName = GetRelativeName();
													if (!UseVectorItems())
													{
														orderName = StringUtil2.Ed(orderName);
													}
												}
											}
											else
											{
												// With several record paths the name is not cached;
												// it is rebuilt on each close from the relative name
												// with the same index cut.
												if (autoNames && inRecord && !inRawValue && (!lastClosing.Equals("}") || lastToken.Equals("[")))
												{
													key = GetRelativeName();
													if (!actualToken.Equals("["))
													{
														int parentIndex = Parser.q(level - 1);
														if (parentIndex > 0)
														{
															ScratchBuilder.t(0);
															ScratchBuilder.nwd(separatorChar).nwd(parentIndex);
															key = StringHelper.S(key, 0, key.Length - ScratchBuilder.t());
														}
													}
													if (!UseVectorItems())
													{
														key = StringUtil2.Ed(key);
													}
													if (repeatOrder)
													{
														orderName = key;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// During raw capture the value goes to WriteRaw rather than the row, whatever key
				// was chosen.
				if (inRawValue)
				{
					WriteRaw(token, closesArray);
				}
				else
				{
					if (!StringUtil2.Tk(key))
					{
						// In delimited mode, closes with an empty token store nothing here, so
						// array elements stay in ValueBuffer until the "]" stores them together.
						// Named keys are stored subject to the repeat-close checks.
						if (pushMode == ModeDelimited)
						{
							if (!StringUtil2.Tk(token) && (!BufferEmpty || lastDepth != level || !lastToken.Equals(token) || !lastClosing.Equals("]")) && (!inRepeat || !BufferEmpty || !rawPath.Equals(RepeatPath) || !rawPath.EndsWith(token)))
							{
								AddValue(key, BufferEmpty ? null : ValueBuffer.ToString());
								if (repeatOrder)
								{
									AddValue("json:repeatElementOrder", orderName);
								}
							}
						}
						else
						{
							if (closesArray && pushMode == ModeWithIndex)
							{
								// In ModeWithIndex each array element gets separatorChar and its
								// index added, so element 3 of key "tags" is stored under
								// "tags_3".
								key += separatorChar.ToString() + Parser.q(level);
								if (repeatOrder)
								{
									orderName += separatorChar.ToString() + Parser.q(level);
								}
							}
							if (closesArray || lastDepth != level || !lastToken.Equals(token) || actualToken.Equals(lastClosing))
							{
								string pendingValue = BufferEmpty ? null : ValueBuffer.ToString();
								// An empty value closing at the repeat path itself, with the token
								// ending that path, is not stored, so the repeat element adds no
								// null.
								if (!inRepeat || pendingValue != null || !rawPath.Equals(RepeatPath) || !rawPath.EndsWith(token))
								{
									AddValue(key, BufferEmpty ? null : ValueBuffer.ToString());
									if (repeatOrder)
									{
										AddValue("json:repeatElementOrder", orderName);
									}
								}
							}
						}
					}
				}
				// Only named closes can end a record or repeat; array element closes, whose
				// actualToken came from the parser, skip EndRecord.
				if (actualToken.Equals(token))
				{
					EndRecord(token);
				}
			}
			catch (System.Exception ex)
			{
				PendingError = ex;
			}
			// Outside raw capture and ModeEachEntry, the buffer is kept across empty-token closes;
			// in delimited mode this lets array element text build up until the "]".
			if (!token.Equals("") || inRawValue || pushMode == ModeEachEntry)
			{
				ValueBuffer.t(0);
				BufferEmpty = true;
			}
			// A named close pops its path and becomes the last close; an array element close
			// leaves the path alone and records the parent's token and level instead.
			if (!closesArray)
			{
				PopPath();
				lastToken = actualToken;
				lastDepth = level;
			}
			else
			{
				lastToken = ((level > 0) ? Parser.V(level - 1) : "");
				lastDepth = level - 1;
			}
			lastClosing = token;
		}

		/// <summary>
		/// Outside a record a mapped value belongs to no row yet. It is queued in recordMap under
		/// the mapped name and null is returned, and ApplyRecordValues later writes the queue into
		/// every row. A delimited array close clears an existing queue first, so only its joined
		/// text remains. Inside a record the path itself is returned as the key.
		/// </summary>
		private string MapOrCollect(HeaderCollection map, string path, bool closesArray)
		{
			if (!inRecord)
			{
				string name = (string)map.k(path);
				if (!recordMap.ContainsKey(name))
				{
					recordMap.S(name, new ItemQueue<string>());
				}
				else
				{
					if (closesArray && pushMode == ModeDelimited)
					{
						recordMap.N(name).Clear();
					}
				}
				recordMap.N(name).Add(ValueBuffer.ToString());
				return null;
			}
			return path;
		}

		/// <summary>
		/// True when Parser.V(level - 1) is "["; levels below 1 have no parent and give false.
		/// </summary>
		private bool IsInArray(int level)
		{
			if (level < 1)
			{
				return false;
			}
			if (Parser.V(level - 1).Equals("["))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The same test two levels up; OpenToken and CloseToken use it to spot an array inside
		/// another array.
		/// </summary>
		private bool IsInNestedArray(int level)
		{
			if (level < 2)
			{
				return false;
			}
			if (Parser.V(level - 2).Equals("["))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// While a repeat is open, values go to the repeat row, which EndRecord later merges with
		/// the record's row.
		/// </summary>
		private void AddValue(string name, string value)
		{
			if (inRepeat)
			{
				SetValue(CurrentRepeatRow, name, value);
				return;
			}
			SetValue(CurrentRow, name, value);
		}

		/// <summary>
		/// A new name gets NameIndex.c() as its position, so positions follow first appearance and
		/// are shared by every row. The rest of the method decides how the value joins whatever the
		/// row already holds there.
		/// </summary>
		private void SetValue(ItemList2 row, string name, string value)
		{
			object existing = NameIndex.k(name);
			int position;
			if (existing == null)
			{
				position = NameIndex.c();
				NameIndex.t(name, position);
			}
			else
			{
				position = (int)existing;
			}
			if (position >= row.D())
			{
				row.H(position + 1);
			}
			object current = row.q(position);
			// With autoSplit, a value that is not a direct child of the record or repeat, and
			// whose parent is an object inside an array, is placed in a list grown to
			// Parser.q(parentLevel - 1). Values from separate array elements then line up by
			// position.
			if (autoSplit)
			{
				bool split = true;
				string relative = name;
				if (autoNames && name[0] == '/')
				{
					relative = GetRelativeName();
				}
				if (inRepeat)
				{
					if (RawPathBuffer.ToString().Equals(RepeatPath + "/" + StringHelper.S(relative, relative.IndexOf(separatorChar) + 1)))
					{
						split = false;
					}
				}
				else
				{
					if (RawPathBuffer.ToString().Equals(RecordPath + "/" + relative))
					{
						split = false;
					}
				}
				if (split)
				{
					int parentLevel = Parser.H() - 2;
					if (parentLevel >= 0 && Parser.V(parentLevel).Equals("{") && IsInArray(parentLevel))
					{
						int count = Parser.q(parentLevel - 1);
						if (current == null)
						{
							if (count > 0)
							{
								ItemList2 sized = new ItemList2();
								sized.H(count);
								row.i(sized, position);
								current = sized;
							}
						}
						else
						{
							if (current is ItemList2)
							{
								ItemList2 existingList = (ItemList2)current;
								if (count > existingList.D())
								{
									existingList.H(count);
								}
							}
							else
							{
								ItemList2 wrapped = new ItemList2();
								wrapped.Add((string)current);
								if (count > wrapped.D())
								{
									wrapped.H(count);
								}
								row.i(wrapped, position);
								current = wrapped;
							}
						}
					}
				}
			}
			// A null value marks its position in PendingIndexes. The next value for that position
			// becomes the list [null, value] instead of filling the slot, so "a": null followed by
			// "a": "x" keeps both. Existing lists get the value added, and a single value becomes
			// a two-item list unless ignoreDuplicates is set.
			if (current == null)
			{
				int pending = (HasPendingNull ? PendingIndexes.IndexOf(position) : -1);
				if (pending >= 0)
				{
					ItemList2 pair = new ItemList2();
					pair.Add(null);
					pair.Add(value);
					row.i(pair, position);
					PendingIndexes.B(pending);
					if (PendingIndexes.H() == 0)
					{
						HasPendingNull = false;
					}
				}
				else
				{
					row.i(value, position);
					if (value == null)
					{
						PendingIndexes.Add(position);
						HasPendingNull = true;
					}
				}
			}
			else
			{
				if (current is ItemList2)
				{
					((ItemList2)current).Add(value);
				}
				else
				{
					if (ignoreDuplicates)
					{
						return;
					}
					ItemList2 combined = new ItemList2();
					combined.Add((string)current);
					combined.Add(value);
					row.i(combined, position);
				}
			}
			// Storing a value clears the buffer, so the same text is not stored again by a later
			// close.
			ValueBuffer.t(0);
			BufferEmpty = true;
		}

		/// <summary>
		/// Returns true and closes the record or repeat when the raw path equals RecordPath or
		/// RepeatPath; otherwise returns false. A record close flushes link values, merges repeat
		/// rows or adds CurrentRow to Rows, then starts a fresh row and resets the pending null
		/// markers.
		/// </summary>
		private bool EndRecord(string token)
		{
			if (!inRecord)
			{
				return false;
			}
			string path = RawPathBuffer.ToString();
			if (path.Equals(RecordPath))
			{
				if (hasLinkMap)
				{
					AttributeEnumerator keys = RecordValues.W();
					while (keys.nwb())
					{
						string key = (string)keys.nwm();
						AddValue(key, RecordValues.N(key).ToString());
					}
					RecordValues.Clear();
				}
				// The record ends only on a named close whose token ends the record path. A close
				// with an empty token at the record path keeps the record open, so later elements
				// still count as inside it.
				if (path.EndsWith(token) && !StringUtil2.Tk(token))
				{
					inRecord = false;
				}
				// Each repeat row becomes one output row that starts from the record's values.
				// Empty columns are filled from the repeat row, and columns set in both become
				// lists. Record "id"="1" with repeat rows "x"="a" and "x"="b" gives two rows, each
				// with id 1.
				if (RepeatRows.D() > 0)
				{
					CurrentRow.H(NameIndex.c());
					if (addElementName)
					{
						AddValue(elementName, recordName);
					}
					for (int rowIndex = 0; rowIndex < RepeatRows.D(); rowIndex++)
					{
						ItemList2 merged = new ItemList2();
						ItemList2 repeatRow = (ItemList2)RepeatRows.q(rowIndex);
						merged.S(CurrentRow);
						int count = repeatRow.D();
						if (count > CurrentRow.D())
						{
							merged.H(count);
						}
						for (int col = 0; col < count; col++)
						{
							if (merged.q(col) == null)
							{
								merged.i(repeatRow.q(col), col);
							}
							else
							{
								if (repeatRow.q(col) != null)
								{
									object existing = merged.q(col);
									if (existing is ItemList2)
									{
										// The record's list is copied, so each merged row adds to its own.
										existing = new ItemList2((ItemList2)existing);
										merged.i(existing, col);
										if (repeatRow.q(col) is ItemList2)
										{
											((ItemList2)existing).S((ItemList2)repeatRow.q(col));
										}
										else
										{
											((ItemList2)existing).Add((string)repeatRow.q(col));
										}
									}
									else
									{
										ItemList2 combined = new ItemList2();
										combined.Add((string)existing);
										if (repeatRow.q(col) is ItemList2)
										{
											combined.S((ItemList2)repeatRow.q(col));
										}
										else
										{
											combined.Add((string)repeatRow.q(col));
										}
										merged.i(combined, col);
									}
								}
							}
						}
						Rows.Add(merged);
					}
					RepeatRows = new ItemList2();
				}
				else
				{
					if (flattenArrays || !hasRepeatPaths)
					{
						if (inRecord || CurrentRow.D() > 0 || token.Equals("]"))
						{
							if (StringUtil2.Tk(RepeatKey) || !(RecordPath + "/*").Equals(RepeatKey))
							{
								CurrentRow.H(NameIndex.c());
								if (addElementName)
								{
									AddValue(elementName, recordName);
								}
								Rows.Add(CurrentRow);
							}
						}
					}
				}
				CurrentRow = new ItemList2();
				PendingIndexes.Clear();
				HasPendingNull = false;
				return true;
			}
			// A repeat close flushes link values into the repeat row and queues it in RepeatRows
			// for the enclosing record. The repeat ends only when the path ends with the token,
			// and an empty repeat row is queued only while the repeat is still open.
			if (path.Equals(RepeatPath))
			{
				if (hasLinkMap)
				{
					AttributeEnumerator repeatKeys = RepeatValues.W();
					while (repeatKeys.nwb())
					{
						string repeatKey = (string)repeatKeys.nwm();
						AddValue(repeatKey, RepeatValues.N(repeatKey).ToString());
					}
					RepeatValues.Clear();
				}
				if (path.EndsWith(token))
				{
					inRepeat = false;
					RepeatPath = "";
				}
				if (inRepeat || CurrentRepeatRow.D() > 0)
				{
					RepeatRows.Add(CurrentRepeatRow);
					CurrentRepeatRow = new ItemList2();
					PendingIndexes.Clear();
					HasPendingNull = false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Writes the current value into the raw writer under a row path built from parser levels
		/// rawStartDepth to the current one. Object levels add nothing, array levels add "/Row",
		/// keys add "/key", and a positive Parser.q adds "[n]". It then ends capture if the closing
		/// path is the value map entry. With a null token only that end check runs.
		/// </summary>
		private void WriteRaw(string token, bool indexed)
		{
			int level = Parser.H() - 1;
			if (token != null)
			{
				// Writing is skipped when lastDepth, lastToken and lastIndex show a close of the
				// same token at this level straight after a "]".
				if (lastDepth != level || !lastToken.Equals(token) || lastIndex < 0)
				{
					RowPathBuilder.t(0);
					for (int n = rawStartDepth; n <= level; n++)
					{
						if (!Parser.V(n).Equals("{"))
						{
							if (Parser.V(n).Equals("["))
							{
								if (n != level || Parser.V(n - 1).Equals("["))
								{
									RowPathBuilder.nwd("/Row");
								}
							}
							else
							{
								RowPathBuilder.nwd("/");
								if (StringUtil2.Tk(Parser.V(n)))
								{
									RowPathBuilder.nwd(EmptyMarker.Q);
								}
								else
								{
									RowPathBuilder.nwd(Parser.V(n));
								}
							}
							if (Parser.q(n) > 0)
							{
								RowPathBuilder.nwd("[").nwd(Parser.q(n)).nwd("]");
							}
						}
					}
					if (format == XmlFormatId)
					{
						xmlWriter.r(RowPathBuilder.ToString(), ValueBuffer.ToString());
					}
					else
					{
						if (format == JsonFormatId)
						{
							// For JSON, an array element path gets "[0]" when it has no index yet.
							// After a close of the same token, the value goes under "[0]"
							// following a "]" or under the plain path following a "}". In those
							// two cases an empty buffer is written as null only when the path has
							// a second '/'.
							if (indexed)
							{
								if (!RowPathBuilder.ToString().EndsWith("]"))
								{
									RowPathBuilder.nwd("[0]");
								}
								jsonWriter.AddPath(RowPathBuilder.ToString(), ValueBuffer.ToString());
							}
							else
							{
								if (lastClosing.Equals("]") && lastToken.Equals(token))
								{
									if (!BufferEmpty || RowPathBuilder.ToString().IndexOf('/', 1) > 0)
									{
										jsonWriter.AddPath(RowPathBuilder.ToString() + "[0]", BufferEmpty ? null : ValueBuffer.ToString());
									}
								}
								else
								{
									if (lastClosing.Equals("}") && lastToken.Equals(token))
									{
										if (!BufferEmpty || RowPathBuilder.ToString().IndexOf('/', 1) > 0)
										{
											jsonWriter.AddPath(RowPathBuilder.ToString(), BufferEmpty ? null : ValueBuffer.ToString());
										}
									}
									else
									{
										jsonWriter.AddPath(RowPathBuilder.ToString(), ValueBuffer.ToString());
									}
								}
							}
						}
					}
				}
			}
			string rawPath = RawPathBuffer.ToString();
			string typePath = TypePathBuffer.ToString();
			// When the closing raw or type path is the value map entry, the writer text becomes
			// the column value, with "null" text giving a null value, and capture ends. Indexed
			// writes skip this step, so capture lasts until the entry's own close.
			if (inRecord && !indexed)
			{
				if (format == XmlFormatId)
				{
					if (valueMap.ContainsKey(rawPath))
					{
						string xml = xmlWriter.ToString();
						xmlWriter.Y();
						AddValue(rawPath, xml.Equals("null") ? null : xml);
						inRawValue = false;
						return;
					}
					if (valueMap.ContainsKey(typePath))
					{
						string xml = xmlWriter.ToString();
						xmlWriter.Y();
						AddValue(typePath, xml.Equals("null") ? null : xml);
						inRawValue = false;
						return;
					}
				}
				else
				{
					if (format == JsonFormatId)
					{
						if (valueMap.ContainsKey(rawPath))
						{
							string json = jsonWriter.ToString();
							jsonWriter.Clear();
							AddValue(rawPath, json.Equals("null") ? null : json);
							inRawValue = false;
							return;
						}
						if (valueMap.ContainsKey(typePath))
						{
							string json = jsonWriter.ToString();
							jsonWriter.Clear();
							AddValue(typePath, json.Equals("null") ? null : json);
							inRawValue = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Restores each path buffer to the length saved for the current depth and steps depth
		/// down, undoing the matching push in OpenToken. The link path is refreshed because
		/// CloseToken reads it for the next value.
		/// </summary>
		private void PopPath()
		{
			RawPathBuffer.t(RawPathDepths[depth]);
			if (keepAttributes)
			{
				PathBuffer.t(PathDepths[depth]);
			}
			if (hasWildcardPaths)
			{
				TypePathBuffer.t(TypePathDepths[depth]);
			}
			depth--;
			if (hasLinkMap)
			{
				currentLinkPath = (keepAttributes ? PathBuffer.ToString() : RawPathBuffer.ToString());
			}
		}

		/// <summary>
		/// Doubles the three depth stacks, 64 to 128 and so on, copying entries 0 through depth.
		/// TypePathDepths grows with the others even without wildcard paths, so all three stay the
		/// same size.
		/// </summary>
		private void GrowStacks()
		{
			int size = PathDepths.Length * 2;
			int[] pathDepths = new int[size];
			int[] rawPathDepths = new int[size];
			int[] typePathDepths = new int[size];
			for (int n = 0; n <= depth; n++)
			{
				pathDepths[n] = PathDepths[n];
				rawPathDepths[n] = RawPathDepths[n];
				typePathDepths[n] = TypePathDepths[n];
			}
			PathDepths = pathDepths;
			RawPathDepths = rawPathDepths;
			TypePathDepths = typePathDepths;
		}

		/// <summary>
		/// Normalizes a '$' path without keeping quoted brackets, so quoted bracket keys become
		/// plain segments.
		/// </summary>
		public static string NormalizeRootPath(string path)
		{
			return NormalizeSegments(path, false);
		}

		/// <summary>
		/// Turns a '$' path in dot and bracket style into a slash path starting with "/"; any other
		/// path is returned unchanged. Quotes toggle a quoted state and are dropped, and a '.'
		/// inside quotes stays a dot. With keepQuotedBrackets a quoted bracket keeps its '[' and
		/// ']' for NormalizePathPattern, which then writes the segment bare; without it, a quoted
		/// bracket starts a new segment.
		/// </summary>
		public static string NormalizeSegments(string path, bool keepQuotedBrackets)
		{
			if (path.IndexOf('$') == 0)
			{
				path = StringHelper.S(path, 1);
				TextBuilder2 builder = new TextBuilder2("/");
				bool quoted = false;
				char previous = '/';
				for (int pos = 0; pos < path.Length; pos++)
				{
					if (path[pos] == '.')
					{
						if (quoted)
						{
							builder.nwd(".");
						}
						else
						{
							if (builder.D(builder.t() - 1) != '/')
							{
								builder.nwd("/");
							}
						}
					}
					else
					{
						if (path[pos] == '[')
						{
							if (path[pos + 1] != '\'')
							{
								builder.nwd("[");
							}
							else
							{
								if (keepQuotedBrackets)
								{
									if (pos > 1 && path[pos - 1] == ']')
									{
										builder.nwd("/");
									}
									builder.nwd("[");
								}
								else
								{
									if (builder.D(builder.t() - 1) != '/')
									{
										builder.nwd("/");
									}
								}
							}
						}
						else
						{
							if (path[pos] == '\'')
							{
								if (quoted)
								{
									quoted = false;
								}
								else
								{
									quoted = true;
								}
							}
							else
							{
								if (path[pos] == ']')
								{
									if (previous != '\'' || keepQuotedBrackets)
									{
										builder.nwd(']');
									}
								}
								else
								{
									builder.nwd(path[pos]);
								}
							}
						}
					}
					previous = path[pos];
				}
				return builder.ToString();
			}
			return path;
		}

		/// <summary>
		/// The markup, comment, processing-instruction and document callbacks do nothing; rows are
		/// built only from the token and text handlers.
		/// </summary>
		public void OnMarkup(int type, string text)
		{
		}

		public void OnComment(string text)
		{
		}

		public void OnProcessingInstruction(string text)
		{
		}

		public void OnDocumentStart()
		{
		}

		public void OnDocumentEnd()
		{
		}

		/// <summary>
		/// Exposes the queues that MapOrCollect fills with values found outside records, keyed by
		/// mapped name.
		/// </summary>
		public VariableDictionary<string, ItemQueue<string>> GetRecordMap()
		{
			return recordMap;
		}

		/// <summary>
		/// The ITextWriter methods feed text straight into ParseChars, so written text is parsed as
		/// it arrives; CloseText finishes with FlushPending, and FlushText does nothing.
		/// </summary>
		public void WriteCharBuffer(char[] buffer)
		{
			ParseChars(buffer, 0, buffer.Length);
		}

		public void WriteCharRange(char[] buffer, int offset, int count)
		{
			ParseChars(buffer, offset, count);
		}

		public void FlushText()
		{
		}

		public void CloseText()
		{
			FlushPending();
		}

		private string charset = "utf-8";

		/// <summary>
		/// ModeEachEntry stores each value as it closes; SetPushMode changes this.
		/// </summary>
		private int pushMode = ModeEachEntry;

		private VariableDictionary<string, ItemQueue<string>> recordMap = new VariableDictionary<string, ItemQueue<string>>();

		private PathList recordPaths = new PathList();

		private PathList repeatPaths = new PathList();

		private PathList wildcardPaths = new PathList();

		private string expectedRoot;

		private HeaderCollection columnMap;

		/// <summary>
		/// Joins texts in ValueBuffer and link values; two pieces "a" and "b" become "a,b".
		/// </summary>
		private string separator = ",";

		private int format = JsonFormatId;

		private bool includeEmpty = true;

		private bool autoNames = true;

		private HeaderCollection nameMap;

		private HeaderCollection linkMap;

		/// <summary>
		/// With attributes kept, PathBuffer holds real indexes beside the index-free RawPathBuffer,
		/// and names are taken from the indexed path.
		/// </summary>
		protected internal bool keepAttributes = true;

		/// <summary>
		/// Replaces '/' and '[' in relative names and comes before index suffixes, so "a/b" becomes
		/// "a_b".
		/// </summary>
		private char separatorChar = '_';

		private HeaderCollection valueMap;

		private bool useVectorItems;

		private string keyPrefix;

		private bool repeatOrder = true;

		private bool dropPrefix;

		private bool strictPaths;

		private bool autoSplit;

		private bool collectArrayPaths;

		private bool addElementName;

		private string elementName = "json:repeatElementName";

		/// <summary>
		/// -1 turns off the automatic value map entries that OpenToken adds at a fixed record
		/// level.
		/// </summary>
		private int nestingLevel = -1;

		private int maxDepth = -1;

		private bool includeIndex = true;

		/// <summary>
		/// -1 turns off batches; a positive value makes PushRows send rows in groups and clear
		/// them.
		/// </summary>
		private int skipCount = -1;

		private bool trimValues;

		private bool flattenArrays = true;

		private bool ignoreDuplicates;

		private bool rawStrings;

		/// <summary>
		/// Maps each value name to its column position; positions are shared by every row and never
		/// reused within this index.
		/// </summary>
		protected internal HeaderCollection NameIndex = new HeaderCollection();

		protected internal ItemList2 Rows = new ItemList2();

		protected internal ItemList2 RepeatRows = new ItemList2();

		protected internal ItemList2 CurrentRow = new ItemList2();

		protected internal ItemList2 CurrentRepeatRow = new ItemList2();

		protected internal TextBuilder2 ValueBuffer = new TextBuilder2();

		protected internal bool BufferEmpty = true;

		protected internal TextBuilder2 PathBuffer = new TextBuilder2(1024);

		protected internal TextBuilder2 RawPathBuffer = new TextBuilder2(1024);

		protected internal TextBuilder2 TypePathBuffer = new TextBuilder2(1024);

		protected internal string RecordPath;

		protected internal string RepeatPath;

		protected internal string RepeatKey;

		protected internal bool inRecord;

		protected internal bool inRepeat;

		/// <summary>
		/// Buffer lengths saved per depth, used by PopPath to cut the buffers back; 64 slots at
		/// first, doubled by GrowStacks.
		/// </summary>
		protected internal int[] PathDepths = new int[64];

		protected internal int[] RawPathDepths = new int[64];

		protected internal int[] TypePathDepths = new int[64];

		private bool inRawValue;

		private int depth = -1;

		private int rawStartDepth;

		private XmlItemWriter xmlWriter;

		private JsonPathWriter jsonWriter;

		/// <summary>
		/// Normalized link keys whose original form held "[0]"; CloseToken skips raw-path link
		/// matches listed here.
		/// </summary>
		private HeaderCollection linkSourceMap = new HeaderCollection();

		private string currentLinkPath = "";

		internal VariableDictionary<string, TextBuilder2> PlainValues = new VariableDictionary<string, TextBuilder2>();

		internal VariableDictionary<string, TextBuilder2> RecordValues = new VariableDictionary<string, TextBuilder2>();

		internal VariableDictionary<string, TextBuilder2> RepeatValues = new VariableDictionary<string, TextBuilder2>();

		/// <summary>
		/// Starts as "~", so an empty token on the first close does not match it.
		/// </summary>
		private string lastToken = "~";

		private string lastClosing = "~";

		private int lastDepth = -1;

		private int lastIndex = -1;

		/// <summary>
		/// With 1, NormalizePathPattern drops a "[0]" that no neighbouring bracket requires, and
		/// array elements at index 0 get no "[0]" in PathBuffer.
		/// </summary>
		private int indexBase = 1;

		private VariableDictionary<string, bool> arrayPaths = new VariableDictionary<string, bool>();

		private HeaderCollection autoNameMap;

		private bool hasRepeatPaths;

		private bool hasWildcardPaths;

		private bool hasColumnMap;

		private bool hasNameMap;

		private bool hasValueMap;

		private bool hasLinkMap;

		private int recordLevel = -1;

		private string recordName = "";

		private int depthLimitIndex = -1;

		private bool linkedValuesApplied;

		private IJoinSink callback;

		/// <summary>
		/// Output key to row position, built up across calls by BuildKeyIndex and locked while it
		/// is updated.
		/// </summary>
		private HeaderCollection keyIndex = new HeaderCollection();

		protected internal MIRORELContext Context;

		internal FormattedFileParser Parser;

		protected internal IItemReceiver Sink;

		/// <summary>
		/// Set by a failing handler; the handlers return early while it is set, and
		/// ThrowPendingError raises it.
		/// </summary>
		protected internal System.Exception PendingError;

		internal ItemList<MIRORELItem> Items;

		internal bool HasPendingNull;

		private TextBuilder2 pathBuilder = new TextBuilder2(1024);

		private TextBuilder2 segmentBuilder = new TextBuilder2(1024);

		internal TextBuilder2 ScratchBuilder = new TextBuilder2();

		/// <summary>
		/// Row positions holding a null value that the next value should pair with rather than
		/// replace.
		/// </summary>
		internal ItemQueue<int> PendingIndexes = new ItemQueue<int>();

		internal TextBuilder2 RowPathBuilder = new TextBuilder2();

		public static string XmlFormat = "xml";

		public static string JsonFormat = "json";

		private static int XmlFormatId = 0;

		private static int JsonFormatId = 1;

		public static string PushEachEntry = "pusheachentry";

		public static string PushAsDelimited = "pushasdelimited";

		public static string PushWithIndex = "pushwithindex";

		private static int ModeEachEntry = 0;

		private static int ModeDelimited = 1;

		private static int ModeWithIndex = 2;

		/// <summary>
		/// Ascending thresholds for the capacity RemapKeys passes to HeaderCollection.
		/// </summary>
		internal static int[] PrimeSizes = new int[]
		{
			11,
			23,
			31,
			43,
			61,
			83,
			101,
			127,
			149,
			163,
			181,
			211,
			233,
			251,
			271,
			293,
			313,
			347,
			373,
			401
		};
	}
}
