/*
 * Turns a stream of XML handler events into rows of column values. Characters come in through
 * ParseChars or the ICharSink methods. StartElement, AppendCharacters, AppendRaw and EndElement
 * then build the current element path, pick a column for each attribute and each element's text,
 * and store the values in currentRecord. Closing a repeat element ends a record: it is merged with
 * any attribute-group records in pendingRecords and added to records. EmitRecords turns the stored
 * records into output rows, in batches once batchSize is passed and for the rest in Finish.
 * nameCounts is the shared map from column name to position in every record list, and exceptions
 * caught in StartElement, EndElement and AppendRaw are kept in failure until the next ParseChars
 * or Finish throws them.
 */
using System;

namespace DataAccess
{
	internal partial class XmlRecordParser : IXmlHandler, ICharSink
	{
		/// <summary>
		/// A failure stored by an earlier callback is thrown first, so no more input is parsed
		/// after it. A contentFormat that is set but does not contain "xml" is rejected before any
		/// parsing.
		/// </summary>
		public void ParseChars(char[] chars, int offset, int count)
		{
			ThrowIfFailed();
			if (this.contentFormat != null && !this.contentFormat.Contains("xml"))
			{
				throw JsonErrorFactory.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { this.contentFormat });
			}
			try
			{
				tokenizer.Y(chars, offset, count);
			}
			catch (Exception ex)
			{
				// Exceptions whose StringUtil.sw text contains "Invalid XML" become a code "500"
				// error from JsonErrorFactory. Any other exception becomes a ProviderException.
				if (StringUtil.sw(ex).Contains("Invalid XML"))
				{
					throw JsonErrorFactory.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[] { StringUtil.sw(ex) });
				}
				throw new ProviderException("500", StringUtil.sw(ex));
			}
		}

		/// <summary>
		/// Meant as the last call. A record that is still being filled is added to records, all
		/// remaining records are emitted with none held back, and the tokenizer is disposed.
		/// </summary>
		public void Finish()
		{
			ThrowIfFailed();
			if (currentRecord.f() > 0)
			{
				// The record added here is a separate list object from currentRecord, which is
				// cleared right after.
				ObjectList record = new ObjectList();
				record.b(currentRecord);
				records.Add(record);
				currentRecord.Clear();
			}
			EmitRecords(false);
			if (tokenizer != null)
			{
				tokenizer.Dispose();
				tokenizer = null;
			}
		}

		public bool IsJson()
		{
			return isJson;
		}

		private void ThrowIfFailed()
		{
			// A ProviderException is rethrown as it is; any other exception is wrapped in a new
			// ProviderException.
			if (failure != null)
			{
				if (failure is ProviderException)
				{
					throw (ProviderException)failure;
				}
				throw new ProviderException("XML parsing error.", StringUtil.sw(failure));
			}
		}

		/// <summary>
		/// For each key in nameCounts, the output name comes from the first map that holds the key:
		/// columnMap, then elementMap, then xmlColumnMap, then concatMap, and otherwise the key
		/// itself. Non-JSON names pass through StringUtil.aR, piece by piece around '@' when an '@'
		/// follows the first character. Example: key "/a/b@id" with no maps is split into "/a/b"
		/// and "id", each piece goes through aR, and the pieces are rejoined with "@". columnPrefix
		/// is added unless the name already has a ':'.
		/// </summary>
		private ColumnIndex BuildColumnIndex()
		{
			var entry = nameCounts.C();
			while (entry.XtN())
			{
				string key = (string)entry.XtX();
				int position = (int)nameCounts.T(key);
				string item;
				if (this.hasColumnMap && columnMap.ContainsKey(key))
				{
					item = (string)columnMap.T(key);
				}
				else if (this.hasElementMap && elementMap.ContainsKey(key))
				{
					item = (string)elementMap.T(key);
				}
				else if (this.hasXmlColumns && xmlColumnMap.ContainsKey(key))
				{
					item = (string)xmlColumnMap.T(key);
				}
				else if (hasConcatColumns && concatMap.ContainsKey(key))
				{
					item = (string)concatMap.T(key);
				}
				else
				{
					item = key;
				}
				if (!IsJson())
				{
					if (item.IndexOf('@') > 0)
					{
						string[] parts = StringUtil.Yd(item, "@");
						TextBuffer builder = new TextBuffer();
						for (int partIndex = 0; partIndex < parts.Length; partIndex++)
						{
							builder.Append(StringUtil.aR(parts[partIndex]));
							if (partIndex < parts.Length - 1)
							{
								builder.Append("@");
							}
						}
						item = builder.ToString();
					}
					else
					{
						item = StringUtil.aR(item);
					}
				}
				if (!StringUtil.IsNullOrEmpty(columnPrefix) && item.IndexOf(':') < 0)
				{
					item = columnPrefix + ":" + item;
				}
				if (lowerCaseNames && IsJson())
				{
					item = item.ToLower();
				}
				// columnIndex is a field, so when two keys give the same name the first position
				// stays, including across earlier batches.
				if (!columnIndex.ContainsKey(item))
				{
					columnIndex.Y(item, position);
				}
			}
			return columnIndex;
		}

		/// <summary>
		/// Adds top-level values that were captured outside any repeat to every record that has not
		/// received them yet. It runs at most once per batch, and EmitRecords resets the flag after
		/// each batch.
		/// </summary>
		private void ApplyStoredValues()
		{
			if (valuesApplied)
			{
				return;
			}
			// Starting at appliedRecords skips a record carried over from the previous batch,
			// because that record already received these values.
			for (int index = appliedRecords; index < records.f(); index++)
			{
				// pendingIndices is per-record state for StoreValue, so it is cleared before each
				// record is filled.
				pendingIndices.Clear();
				var enumerator = textValues.R();
				while (enumerator.XtN())
				{
					var key = (string)enumerator.XtX();
					var value = textValues.J(key);
					// Every stored value for the key is added. A key seen several times outside
					// any repeat therefore gives the record a list, unless keepFirstValue is set.
					foreach (string text in value)
					{
						StoreValue((ObjectList)records.f(index), key, text);
					}
				}
				if (hasConcatColumns)
				{
					enumerator = primaryValues.R();
					while (enumerator.XtN())
					{
						var key = (string)enumerator.XtX();
						var value = primaryValues.J(key);
						StoreValue((ObjectList)records.f(index), key, value.ToString());
					}
				}
			}
			valuesApplied = true;
		}

		/// <summary>
		/// Turns the lists in records into rows from elementFactory and hands them on in one of
		/// three ways. With no resultSink they go to elementFactory.Pu; without batching they go
		/// one at a time through WriteHeader; with batching they all go together through WriteRows.
		/// With keepLast the newest record is held back: it stays in records and is marked as
		/// already given the stored values.
		/// </summary>
		private void EmitRecords(bool keepLast)
		{
			bool batched;
			ApplyStoredValues();
			ColumnIndex columns = BuildColumnIndex();
			if (resultSink != null && batchSize > 0)
			{
				batched = true;
			}
			else
			{
				batched = false;
			}
			if (batched)
			{
				pendingElements = new ItemList2<ConnectionProperties2>();
			}
			object lastRecord = null;
			int count = records.f();
			// With no records, keepLast is dropped, so index -1 is never read.
			if (count == 0)
			{
				keepLast = false;
			}
			if (keepLast)
			{
				lastRecord = records.f(records.f() - 1);
				count--;
			}
			for (int index = 0; index < count; index++)
			{
				ConnectionProperties2 row;
				if (batched)
				{
					row = elementFactory.Pe();
				}
				else
				{
					row = elementFactory.Pr();
				}
				// JSON rows get the record list and the column index directly. Other rows get a
				// value set that is filled name by name.
				if (IsJson())
				{
					row.dm(true);
					row.dA((ObjectList)records.f(index));
					row.dF(columns);
				}
				else
				{
					row.dG("*");
					ConnectionProperties2 values = elementFactory.Pe();
					DictionaryEnumerator names = columns.C();
					ObjectList record = (ObjectList)records.f(index);
					int size = record.f();
					while (names.XtN())
					{
						string name = (string)names.XtX();
						int position = (int)columns.T(name);
						// A record may hold fewer cells than there are columns, so positions past
						// its last cell are skipped.
						if (position < size)
						{
							// List cells, which hold repeated values, go through cv; single
							// strings go through cH.
							if (record.f(position) is ObjectList)
							{
								values.cv(name, (ObjectList)record.f(position));
							}
							else
							{
								values.cH(name, (string)record.f(position));
							}
						}
					}
					row.dI(values);
				}
				if (resultSink == null)
				{
					elementFactory.Pu();
				}
				else if (!batched)
				{
					resultSink.WriteHeader(elementFactory);
				}
				else
				{
					pendingElements.Add(row);
				}
			}
			if (batched)
			{
				resultSink.WriteRows(pendingElements);
			}
			// Names in columns whose positions are not yet in nameCounts are added to nameCounts
			// at the same position.
			if (columns.b() > nameCounts.b())
			{
				DictionaryEnumerator columnNames = columns.C();
				while (columnNames.XtN())
				{
					string columnName = (string)columnNames.XtX();
					if (columns.T(columnName) != null)
					{
						int columnPosition = (int)columns.T(columnName);
						if (columnPosition >= nameCounts.b())
						{
							nameCounts.Y(columnName, columnPosition);
						}
					}
				}
			}
			// EndElement calls this method only when batchSize is above 0. Without a batch size it
			// runs just once, from Finish, and records are never cleared here.
			if (batchSize > 0)
			{
				records.Clear();
				valuesApplied = false;
				// A value of 1 makes the next ApplyStoredValues skip the carried-over record at
				// index 0.
				appliedRecords = keepLast ? 1 : 0;
				if (keepLast)
				{
					records.Add(lastRecord);
				}
			}
		}

		/// <summary>
		/// Counts how many earlier siblings under the same parent had this name and stores that
		/// count in repeatIndex, using one ColumnIndex per nesting level in levelCounts. A count of
		/// 1 or more is appended as "[n]" to namespacePath and, while capturing, to xmlCapturePath,
		/// so the current element's name must already be appended. Example: the third item under
		/// one parent gets index 2, and "/list/item" becomes "/list/item[2]".
		/// </summary>
		private void UpdateRepeatIndex(string name)
		{
			int index;
			level++;
			int num = levelCounts.tG();
			if (num < level)
			{
				levelCounts.Add(new ColumnIndex());
			}
			else if (level < num)
			{
				for (int i = level; i < num; i++)
				{
					levelCounts.yG(i).Clear();
				}
			}

			string path = pathResolver.Intern((trackNamespacePath ? namespacePath : elementPath));
			// The record root and array elements always get index 0 and no bracket.
			if (path.Equals(rootPath) || arrayElements.Contains(path))
			{
				repeatIndex = 0;
			}
			else
			{
				// With prefixes on, prefixed and unprefixed elements with the same local name are
				// counted separately.
				if (usePrefixes && !StringUtil.IsNullOrEmpty(this.currentPrefix))
				{
					name = this.currentPrefix + ":" + name;
				}
				index = 0;
				var counts = levelCounts.yG(level - 1);
				if (counts.ContainsKey(name))
				{
					index = (int)counts.T(name);
					index++;
					counts.Y(name, index);
				}
				else
				{
					counts.Y(name, index);
				}
				repeatIndex = index;

				if (repeatIndex >= 1)
				{
					if (trackNamespacePath)
					{
						namespacePath.Append("[").Append(repeatIndex).Append("]");
					}

					if (capturingXml)
					{
						xmlCapturePath.Append("[").Append(repeatIndex).Append("]");
					}
				}
			}
		}

		/// <summary>
		/// Builds a column name from the current path. Inside an attribute group it uses the part
		/// of elementPath after rootPath and its slash; inside a repeat it uses the part after
		/// rootPath, or after the leading slash when the root is "/". On the root itself the given
		/// "/" is kept, which yields a single separator. Slashes become columnSeparator and '.' is
		/// dropped. '[' becomes a separator and ']' is dropped, unless keepIndexBrackets. Example:
		/// rootPath "/r", path "/r/a/b[2]", separator '_' and brackets not kept turn "a/b[2]" into
		/// "a_b_2".
		/// </summary>
		private string BuildColumnName(string path)
		{
			if (inAttributeGroup)
			{
				if (arrayRootPath.Length <= elementPath.GetLength())
				{
					path = pathResolver.InternFrom(elementPath, (rootPath.Length + 1));
				}
			}
			else if (inRepeat)
			{
				int rootLength = rootPath.Length;
				if (rootLength == 1 && rootPath.Equals("/"))
				{
					path = pathResolver.InternFrom((trackNamespacePath ? namespacePath : elementPath), rootLength);
				}
				else if (rootLength < (trackNamespacePath ? namespacePath.GetLength() : elementPath.GetLength()))
				{
					path = pathResolver.InternFrom((trackNamespacePath ? namespacePath : elementPath), (rootLength + 1));
				}
			}
			// The output is never longer than the input, so a buffer of path.Length is enough.
			char[] chars = new char[path.Length];
			int length = 0;
			for (int i = 0; i < path.Length; i++)
			{
				char current = path[i];
				if (current == '/' || current == '[' && !keepIndexBrackets)
				{
					chars[length] = columnSeparator;
					length++;
				}
				else if (current != '.' && (current != ']' || keepIndexBrackets))
				{
					chars[length] = current;
					length++;
				}
			}
			return new string(chars, 0, length);
		}

		public void AppendRaw(string text)
		{
			if (failure != null)
			{
				return;
			}
			try
			{
				// An error while appending is kept in failure instead of being thrown.
				textBuffer.Append(text);
			}
			catch (Exception exception)
			{
				failure = exception;
			}
		}

		/// <summary>
		/// Saves each path buffer's current length for the new depth and appends the element's
		/// local name. It then decides whether this element opens a record, an attribute group or
		/// an XML capture, and routes each attribute to a column. Once a failure is stored it does
		/// nothing, and any exception inside is stored rather than thrown.
		/// </summary>
		public void StartElement(string uri, string localName, string qualifiedName, bool isNull)
		{
			if (failure != null)
			{
				return;
			}
			textIsNull = isNull;
			// The stacks grow before depth is incremented, so the slot for the new depth exists.
			if (depth == namespaceLengths.Length - 1)
			{
				GrowStacks();
			}
			if (usePrefixes)
			{
				int prefixEnd = qualifiedName.IndexOf(':');
				if (prefixEnd > 0)
				{
					currentPrefix = StringSlicer.T(qualifiedName, 0, prefixEnd);
				}
				else
				{
					currentPrefix = "";
				}
			}
			int separator = localName.IndexOf(':');
			if (separator > 0)
			{
				localName = StringSlicer.T(localName, (separator + 1));
			}
			try
			{
				// Records the path of every element that gets a child, so that EndElement can
				// leave such parent elements out of automatic columns.
				if (skipParentElements && autoColumns)
				{
					string parentPath = pathResolver.Intern((trackNamespacePath ? namespacePath : elementPath));
					if (!parentPaths.Contains(parentPath))
					{
						parentPaths.Y(parentPath, "");
					}
				}
				string wildcardPath = "";
				if (hasWildcardRepeats)
				{
					wildcardPath = pathResolver.Intern((trackNamespacePath ? namespacePath : elementPath)) + "/*";
				}
				depth++;
				attributeCount = tokenizer.n();
				// These saved lengths are what EndElement truncates back to.
				pathLengths[depth] = elementPath.GetLength();
				elementPath.Append("/").Append(localName);
				if (trackNamespacePath)
				{
					namespaceLengths[depth] = namespacePath.GetLength();
					namespacePath.Append("/").Append(localName);
				}
				if (hasWildcardRepeats)
				{
					repeatLengths[depth] = repeatPath.GetLength();
					repeatPath.Append("/").Append(localName);
				}
				if (capturingXml)
				{
					groupStarts.Add(xmlCapturePath.GetLength());
					xmlCapturePath.Append("/").Append((usePrefixes && !StringUtil.IsNullOrEmpty(currentPrefix) ? currentPrefix + ":" : "")).Append(localName);
				}
				if (hasConcatColumns)
				{
					currentConcatPath = pathResolver.Intern((trackNamespacePath ? namespacePath : elementPath));
				}
				// Repeat indices are counted only when namespace paths or XML capture need them.
				if (trackNamespacePath || capturingXml)
				{
					UpdateRepeatIndex(localName);
				}
				string path = pathResolver.Intern(elementPath);
				if (!inRepeat)
				{
					if (hasWildcardRepeats && wildcardRepeatElements.Contains(wildcardPath))
					{
						repeatPattern = wildcardPath;
						repeatPath.Truncate(0);
						repeatLengths = new int[namespaceLengths.Length];
						for (int i = 0; i <= depth; i++)
						{
							repeatLengths[i] = namespaceLengths[i];
						}
						repeatPath.Append(wildcardPath);
						rootPath = path;
						repeatIndex = 0;
						inRepeat = true;
						repeatElementName = localName;
					}
					else if (repeatElements.Contains(path) || trackNamespacePath && repeatElements.Contains(pathResolver.Intern(namespacePath)))
					{
						inRepeat = true;
						repeatElementName = localName;
						rootPath = path;
						// namespacePath restarts from the plain path, which drops any index
						// brackets gathered above the record root.
						namespacePath.Truncate(0);
						namespacePath.Append(path);
						repeatIndex = 0;
					}
				}
				if (hasArrayElements && arrayElements.Contains(path))
				{
					// An array element opens an attribute group, whose values go to
					// attributeRecord until the element closes.
					inAttributeGroup = true;
					arrayRootPath = path;
					repeatIndex = 0;
				}
				if (hasXmlColumns && !capturingXml && inRepeat)
				{
					if (xmlColumnMap.ContainsKey(path) || xmlColumnMap.ContainsKey(pathResolver.Intern(repeatPath)))
					{
						// XML capture starts only inside a repeat, at an element mapped in
						// xmlColumnMap, and the capture path restarts from this element.
						capturingXml = true;
						xmlCapturePath.Truncate(0);
						groupStarts.Clear();
						groupStarts.Add(xmlCapturePath.GetLength());
						xmlCapturePath.Append("/").Append((usePrefixes && !StringUtil.IsNullOrEmpty(currentPrefix) ? currentPrefix + ":" : "")).Append(localName);
						UpdateRepeatIndex(localName);
						if (outputMode == OutputModeXml)
						{
							if (xmlWriter == null)
							{
								xmlWriter = new XPathXmlWriter();
							}
							else
							{
								xmlWriter.Clear();
							}
							xmlWriter.SetDeclaration(false);
						}
					}
				}
				for (int index = 0; index < attributeCount; index++)
				{
					string column = null;
					string attributePath = (trackNamespacePath ? pathResolver.Intern(namespacePath) : path) + "@" + tokenizer.a(index);
					string plainPath = path + "@" + tokenizer.a(index);
					string concatPath = hasConcatColumns ? currentConcatPath + "@" + tokenizer.a(index) : "";
					if (hasColumnMap && columnMap.ContainsKey(attributePath))
					{
						// Outside a repeat, a mapped attribute value goes to textValues, to be
						// copied into every record later by ApplyStoredValues. Inside a repeat,
						// the raw attribute path is the column key, and BuildColumnIndex renames
						// it later.
						if (!inRepeat)
						{
							column = (string)columnMap.T(attributePath);
							if (!textValues.ContainsKey(column))
							{
								textValues.x(column, new ItemList<string>());
							}
							textValues.J(column).Add(tokenizer.w(index));
							column = null;
						}
						else
						{
							column = attributePath;
						}
					}
					else if (hasColumnMap && inAttributeGroup && columnMap.ContainsKey(path))
					{
						column = plainPath;
					}
					else if (hasConcatColumns && (concatMap.ContainsKey(concatPath) || concatMap.ContainsKey(plainPath) && !concatExclusions.ContainsKey(plainPath)))
					{
						// Concatenated values are joined with concatSeparator under one key in
						// attributeValues, repeatValues or primaryValues, depending on the scope.
						// When the concatMap entry is empty, the key falls back to the plain path.
						// Nothing is written yet, so column is cleared.
						column = concatPath;
						if (StringUtil.IsNullOrEmpty((string)concatMap.T(concatPath)))
						{
							column = plainPath;
						}
						if (inAttributeGroup)
						{
							if (attributeValues.ContainsKey(column))
							{
								attributeValues.J(column).Append(concatSeparator).Append(tokenizer.w(index));
							}
							else
							{
								attributeValues.x(column, new TextBuffer(tokenizer.w(index)));
							}
						}
						else if (inRepeat)
						{
							if (repeatValues.ContainsKey(column))
							{
								repeatValues.J(column).Append(concatSeparator).Append(tokenizer.w(index));
							}
							else
							{
								repeatValues.x(column, new TextBuffer(tokenizer.w(index)));
							}
						}
						else if (primaryValues.ContainsKey(column))
						{
							primaryValues.J(column).Append(concatSeparator).Append(tokenizer.w(index));
						}
						else
						{
							primaryValues.x(column, new TextBuffer(tokenizer.w(index)));
						}
						column = null;
					}
					else if ((autoColumns || capturingXml) && inRepeat)
					{
						// Automatic attribute column: the relative element name, then "@", then
						// tokenizer.a(index).
						column = BuildColumnName("/") + "@" + tokenizer.a(index);
						if (usePrefixes && !StringUtil.IsNullOrEmpty(currentPrefix))
						{
							column = currentPrefix + ":" + column;
						}
					}
					if (column != null)
					{
						// While capturing, attributes go only to the XML writer and only in XML
						// output mode; they are not stored as columns.
						if (capturingXml)
						{
							if (outputMode == OutputModeXml)
							{
								string xpath = xmlCapturePath.ToString() + "@";
								if (usePrefixes && !StringUtil.IsNullOrEmpty(tokenizer.S(index)))
								{
									xpath = xpath + tokenizer.S(index) + ":" + tokenizer.a(index);
								}
								else
								{
									xpath = xpath + tokenizer.a(index);
								}
								WriteCapturedXml(xpath, tokenizer.w(index));
							}
						}
						else
						{
							WriteValue(column, tokenizer.w(index));
						}
					}
					if (matchAttributePredicates)
					{
						// A "[@" + a + "=" + w + "]" predicate that is found in columnMap is kept,
						// so EndElement can look this element up with it.
						string predicate = "[@" + tokenizer.a(index) + "=" + tokenizer.w(index) + "]";
						attributePath = (trackNamespacePath ? pathResolver.Intern(namespacePath) : path) + predicate;
						plainPath = path + predicate;
						if (columnMap.ContainsKey(attributePath) || columnMap.ContainsKey(plainPath))
						{
							attributePredicate = predicate;
						}
					}
				}
				if (fieldSetter != null)
				{
					fieldSetter.SetField(namespacePath);
				}
			}
			catch (Exception exception)
			{
				failure = exception;
			}
			// Text gathered before this start tag is dropped, so an element's text is only what
			// follows its last start or end tag.
			textBuffer.Truncate(0);
		}

		/// <summary>
		/// Picks a column for the element's text and stores the text, trying in order: columnMap by
		/// full path, elementMap, concat columns, columnMap inside an attribute group, the wildcard
		/// repeatPath, attribute predicates, and last automatic columns. Closing the record root
		/// finishes a record, and closing an array element finishes an attribute-group record. In
		/// both cases the path buffers are then cut back to their saved lengths.
		/// </summary>
		public void EndElement(string uri, string localName, string qualifiedName, bool isNull)
		{
			if (failure != null) 
			{
				return;
			}
			if (fieldSetter != null)
			{
				fieldSetter.SetFieldValue(namespacePath, textBuffer.ToString());
			}
			if (trackNamespacePath || capturingXml)
			{
				level--;
			}
			if (localName.IndexOf(':') > 0)
			{
				localName = StringSlicer.T(localName, localName.IndexOf(':') + 1);
			}
			string path = pathResolver.Intern(elementPath);
			string fullPath = (trackNamespacePath ? pathResolver.Intern(namespacePath) : path);
			string order = "";
			try
			{
				string column = null;
				if (hasColumnMap && columnMap.ContainsKey(fullPath))
				{
					// Outside a repeat, ResolveMapped stores the text in textValues and returns
					// null, so nothing goes into the current record.
					column = ResolveMapped(columnMap, fullPath);
					if (trackElementOrder)
					{
						order = (string)columnMap.T(fullPath);
					}
				}
				else if (hasElementMap && elementMap.ContainsKey(path))
				{
					column = ResolveMapped(elementMap, path);
					if (trackElementOrder)
					{
						order = (string)elementMap.T(path);
					}
				}
				else if (hasConcatColumns && (concatMap.ContainsKey(currentConcatPath) || concatMap.ContainsKey(path) && !concatExclusions.ContainsKey(path)))
				{
					column = currentConcatPath;
					if (StringUtil.IsNullOrEmpty((string)concatMap.T(currentConcatPath)))
					{
						column = path;
					}
					if (inAttributeGroup)
					{
						if (attributeValues.ContainsKey(column))
						{
							// Null text is joined as "[null]", so its place in the concatenated
							// string is kept.
							attributeValues.J(column).Append(concatSeparator).Append((textIsNull ? "[null]" : textBuffer.ToString()));
						}
						else
						{
							attributeValues.x(column, new TextBuffer((textIsNull ? "[null]" : textBuffer.ToString())));
						}
					}
					else if (inRepeat)
					{
						if (repeatValues.ContainsKey(column))
						{
							repeatValues.J(column).Append(concatSeparator).Append((textIsNull ? "[null]" : textBuffer.ToString()));
						}
						else
						{
							repeatValues.x(column, new TextBuffer((textIsNull ? "[null]" : textBuffer.ToString())));
						}
					}
					else if (primaryValues.ContainsKey(column))
					{
						primaryValues.J(column).Append(concatSeparator).Append((textIsNull ? "[null]" : textBuffer.ToString()));
					}
					else
					{
						primaryValues.x(column, new TextBuffer((textIsNull ? "[null]" : textBuffer.ToString())));
					}
					column = null;
				}
				else if (hasColumnMap && inAttributeGroup && columnMap.ContainsKey(path))
				{
					column = path;
					if (trackElementOrder)
					{
						order = (string)columnMap.T(path);
					}
				}
				else if (hasColumnMap && inRepeat && !StringUtil.IsNullOrEmpty(repeatPattern) && columnMap.ContainsKey(pathResolver.Intern(repeatPath)))
				{
					column = pathResolver.Intern(repeatPath);
					if (trackElementOrder)
					{
						order = (string)columnMap.T(pathResolver.Intern(repeatPath));
					}
				}
				else if (matchAttributePredicates && (columnMap.ContainsKey(fullPath + attributePredicate) || columnMap.ContainsKey(path + attributePredicate)))
				{
					if (columnMap.ContainsKey(fullPath + attributePredicate))
					{
						column = ResolveMapped(columnMap, fullPath + attributePredicate);
						if (trackElementOrder)
						{
							order = (string)columnMap.T(fullPath + attributePredicate);
						}
					}
					else
					{
						column = ResolveMapped(columnMap, path + attributePredicate);
						if (trackElementOrder)
						{
							order = (string)columnMap.T(path + attributePredicate);
						}
					}
				}
				else if (autoColumns && inRepeat && (!skipParentElements || !parentPaths.ContainsKey(fullPath)))
				{
					// When skipParentElements is set, paths in parentPaths (elements that had
					// children) get no automatic column.
					column = BuildColumnName("/");
					if (textBuffer.GetLength() > 0)
					{
						// When the element had text and repeatIndex is above 0, a trailing "_"
						// plus StringUtil.ay(repeatIndex) is cut from the column name.
						string suffix = "_" + StringUtil.ay(repeatIndex);
						if (repeatIndex > 0 && column.EndsWith(suffix))
						{
							column = StringSlicer.T(column, 0, (column.Length - suffix.Length));
						}
					}
					if (usePrefixes && !StringUtil.IsNullOrEmpty(currentPrefix))
					{
						column = currentPrefix + ":" + column;
					}
					if (trackElementOrder)
					{
						order = column;
					}
				}
				if (capturingXml)
				{
					WriteCapturedXml(xmlCapturePath.ToString(), (textIsNull ? null : textBuffer.ToString()));
				}
				else if (column != null)
				{
					WriteValue(column, (textIsNull ? null : textBuffer.ToString()));
					if (trackElementOrder)
					{
						// The order value goes into its own xml:repeatElementOrder column, with
						// one entry for each written element.
						WriteValue("xml:repeatElementOrder", order);
					}
				}
				// On closing the record root, concatenated repeat values are written first. The
				// record is then added to records, either alone or merged with each pending
				// attribute-group record.
				if (inRepeat && path.Equals(rootPath))
				{
					var enumerator = repeatValues.R();
					while (enumerator.XtN())
					{
						string key = (string)enumerator.XtX();
						WriteValue(key, repeatValues.J(key).ToString());
					}
					repeatValues.Clear();
					inRepeat = false;
					if (pendingRecords.f() <= 0)
					{
						if (includeParentRows || !hasArrayElements)
						{
							// Without pending records, the record is kept unless array elements
							// exist and parent rows are not wanted, or the root is the parent in a
							// wildcard pattern.
							if (StringUtil.IsNullOrEmpty(repeatPattern) || !(rootPath + "/*").Equals(repeatPattern))
							{
								currentRecord.D(nameCounts.b());
								if (includeElementName)
								{
									WriteValue(elementNameColumn, repeatElementName);
								}
								records.Add(currentRecord);
							}
						}
					}
					else
					{
						currentRecord.D(nameCounts.b());
						if (includeElementName)
						{
							WriteValue(elementNameColumn, repeatElementName);
						}
						// Each pending attribute-group record gives one row: a copy of the current
						// record, combined with it cell by cell.
						for (int recordIndex = 0; recordIndex < pendingRecords.f(); recordIndex++)
						{
							ObjectList merged = new ObjectList();
							ObjectList pending = (ObjectList)pendingRecords.f(recordIndex);
							merged.b(currentRecord);
							for (int cell = 0; cell < merged.f(); cell++)
							{
								// List cells are replaced by new list objects, so appending
								// pending values changes only this row.
								if (merged.f(cell) is ObjectList)
								{
									ObjectList copy = new ObjectList();
									copy.b((ObjectList)merged.f(cell));
									merged.w(copy, cell);
								}
							}
							int size = pending.f();
							if (size > currentRecord.f())
							{
								merged.D(size);
							}
							// Empty cells take the pending value. Where both have a value they are
							// combined into a list with the current value first; for example,
							// current "x" and pending "y" give ["x", "y"].
							for (int position = 0; position < size; position++)
							{
								if (merged.f(position) == null)
								{
									merged.w(pending.f(position), position);
								}
								else if (pending.f(position) != null)
								{
									object existing = merged.f(position);
									if (existing is ObjectList)
									{
										if (pending.f(position) is ObjectList)
										{
											((ObjectList)existing).b((ObjectList)pending.f(position));
										}
										else
										{
											((ObjectList)existing).Add((string)pending.f(position));
										}
									}
									else
									{
										ObjectList combined = new ObjectList();
										combined.Add((string)existing);
										if (pending.f(position) is ObjectList)
										{
											combined.b((ObjectList)pending.f(position));
										}
										else
										{
											combined.Add((string)pending.f(position));
										}
										merged.w(combined, position);
									}
								}
							}
							records.Add(merged);
						}
						pendingRecords = new ObjectList();
					}
					// Records are emitted once their count passes batchSize, and the newest record
					// is carried into the next batch.
					if (batchSize > 0 && records.f() > batchSize)
					{
						EmitRecords(true);
					}
					currentRecord = new ObjectList();
					pendingIndices.Clear();
					hasPendingIndex = false;
					if (!StringUtil.IsNullOrEmpty(repeatPattern))
					{
						rootPath = StringSlicer.T(repeatPattern, 0, repeatPattern.Length - 2);
					}
				}
				else if (inAttributeGroup && path.Equals(arrayRootPath))
				{
					// Closing an array element writes its concatenated values, and the finished
					// attributeRecord waits in pendingRecords until the record root closes.
					var enumerator = attributeValues.R();
					while (enumerator.XtN())
					{
						var key = (string)enumerator.XtX();
						var value = attributeValues.J(key);
						WriteValue(key, value.ToString());
					}
					attributeValues.Clear();
					inAttributeGroup = false;
					arrayRootPath = "";
					pendingRecords.Add(attributeRecord);
					attributeRecord = new ObjectList();
					pendingIndices.Clear();
					hasPendingIndex = false;
				}
			}
			catch (Exception exception)
			{
				failure = exception;
			}
			// The last path segment must equal the closing local name; otherwise an "Unbalanced
			// element tag" failure is stored.
			if (!pathResolver.InternFrom(elementPath, (pathLengths[depth] + 1)).Equals(localName))
			{
				failure = new ProviderException("MIRORELXmlBaseFireEndElement", (("Unbalanced element tag: " + pathResolver.InternFrom(elementPath, (pathLengths[depth] + 1)))));
			}
			elementPath.Truncate(pathLengths[depth]);
			if (trackNamespacePath)
			{
				namespacePath.Truncate(namespaceLengths[depth]);
			}
			if (hasWildcardRepeats)
			{
				repeatPath.Truncate(repeatLengths[depth]);
			}
			depth--;
			if (capturingXml)
			{
				// groupStarts is a stack of capture-path lengths, and one entry is popped at each
				// end tag while capturing.
				int last = groupStarts.Y() - 1;
				if (last >= 0)
				{
					xmlCapturePath.Truncate(groupStarts.S(last));
					groupStarts.a(last);
				}
			}
			if (hasConcatColumns)
			{
				currentConcatPath = pathResolver.Intern((trackNamespacePath ? namespacePath : elementPath));
			}
			// The prefix and the null flag belong to a single element, so they are reset here.
			currentPrefix = "";
			textIsNull = false;
			textBuffer.Truncate(0);
		}

		public void AppendCharacters(string uri, string text)
		{
			if (failure != null)
			{
				return;
			}
			textBuffer.Append(text);
		}

		/// <summary>
		/// Document type, notation, attribute-list, document start and end, skipped entity,
		/// processing instruction and whitespace events are all ignored.
		/// </summary>
		public void OnDocumentType(string name)
		{
		}

		public void OnNotation(int kind, string name)
		{
		}

		public void OnAttributeList(string name, string[] attributes)
		{
		}

		public void OnStartDocument(string name)
		{
		}

		public void OnEndDocument(string name)
		{
		}

		public void OnSkippedEntity(string name)
		{
		}

		public void OnProcessingDirective(string target, string data)
		{
		}

		public void OnWhitespace(string text)
		{
		}

		/// <summary>
		/// Outside a repeat, the text is kept in textValues under the mapped column name and null
		/// is returned, so the caller writes nothing. Inside a repeat, the path itself is returned
		/// as the column key.
		/// </summary>
		private string ResolveMapped(ColumnIndex map, string path)
		{
			if (!inRepeat)
			{
				string column = (string)map.T(path);
				if (!textValues.ContainsKey(column))
				{
					textValues.x(column, new ItemList<string>());
				}
				textValues.J(column).Add((textIsNull ? null : textBuffer.ToString()));
				return null;
			}
			return path;
		}

		protected internal virtual void WriteValue(string name, string value)
		{
			// Values inside an attribute group go to attributeRecord; all other values go to
			// currentRecord.
			if (inAttributeGroup)
			{
				StoreValue(attributeRecord, name, value);
				return;
			}
			StoreValue(currentRecord, name, value);
		}

		/// <summary>
		/// Puts a value at the position that nameCounts gives its column name, and a new name gets
		/// the next position from nameCounts.b(). A second value for a cell turns the cell into a
		/// list, unless keepFirstValue is set, which keeps the first value and drops the rest.
		/// Example: texts "a" then "b" for one column give ["a", "b"].
		/// </summary>
		private void StoreValue(ObjectList record, string name, string value)
		{
			object existingPosition = nameCounts.T(name);
			int position;
			if (existingPosition == null)
			{
				position = nameCounts.b();
				nameCounts.Y(name, position);
			}
			else
			{
				position = (int)existingPosition;
			}
			if (position >= record.f())
			{
				record.D((position + 1));
			}
			object current = record.f(position);
			if (current == null)
			{
				// A null value leaves the cell looking empty, so its position is kept in
				// pendingIndices. The next value for that cell then becomes [null, value] instead
				// of replacing the null.
				int pendingIndex = (!hasPendingIndex ? -1 : pendingIndices.IndexOf(position));
				if (pendingIndex >= 0)
				{
					ObjectList values = new ObjectList();
					values.Add(null);
					values.Add(value);
					record.w(values, position);
					pendingIndices.a(pendingIndex);
					if (pendingIndices.Y() == 0)
					{
						hasPendingIndex = false;
					}
				}
				else
				{
					record.w(value, position);
					if (value == null)
					{
						pendingIndices.Add(position);
						hasPendingIndex = true;
					}
				}
			}
			else if (current is ObjectList)
			{
				((ObjectList)current).Add(value);
			}
			else if (!keepFirstValue)
			{
				ObjectList values = new ObjectList();
				values.Add((string)current);
				values.Add(value);
				record.w(values, position);
			}
		}

		private void WriteCapturedXml(string xpath, string value)
		{
			int bracket = xpath.IndexOf('[', 1);
			int slash = xpath.IndexOf('/', 1);
			int at = xpath.IndexOf('@', 1);
			if (bracket > 0)
			{
				if (slash < 0 || bracket < slash)
				{
					if (at > 0 && slash < 0)
					{
						xpath = StringSlicer.T(xpath, 0, bracket) + StringSlicer.T(xpath, at);
					}
					else
					{
						xpath = StringSlicer.T(xpath, 0, bracket) + ((slash > 0 ? StringSlicer.T(xpath, slash) : ""));
					}
				}
			}
			if (outputMode == OutputModeXml)
			{
				xmlWriter.WriteXPath(xpath, value);
			}
			string path = pathResolver.Intern(elementPath);
			string wildcardPath = pathResolver.Intern(repeatPath);
			if (inRepeat)
			{
				if (xmlColumnMap.ContainsKey(path) || xmlColumnMap.ContainsKey(wildcardPath))
				{
					if (at < 0)
					{
						if (outputMode == OutputModeXml)
						{
							if (xmlColumnMap.ContainsKey(path))
							{
								WriteValue((string)xmlColumnMap.T(path), xmlWriter.ToString());
							}
							else
							{
								WriteValue((string)xmlColumnMap.T(wildcardPath), xmlWriter.ToString());
							}
							xmlWriter.Clear();
						}
						capturingXml = false;
					}
				}
			}
		}

		/// <summary>
		/// Doubles all three length stacks together, copying the entries up to the current depth.
		/// </summary>
		private void GrowStacks()
		{
			int size = namespaceLengths.Length * 2;
			int[] newNamespaceLengths = new int[size];
			int[] newPathLengths = new int[size];
			int[] newRepeatLengths = new int[size];
			for (int index = 0; index <= depth; index++)
			{
				newNamespaceLengths[index] = namespaceLengths[index];
				newPathLengths[index] = pathLengths[index];
				newRepeatLengths[index] = repeatLengths[index];
			}
			namespaceLengths = newNamespaceLengths;
			pathLengths = newPathLengths;
			repeatLengths = newRepeatLengths;
		}

		/// <summary>
		/// The ICharSink methods pass their input to ParseChars, and CloseChars calls Finish.
		/// </summary>
		public void WriteChars(char[] chars)
		{
			ParseChars(chars, 0, chars.Length);
		}

		public void WriteCharRange(char[] chars, int offset, int count)
		{
			ParseChars(chars, offset, count);
		}

		public void FlushChars()
		{
		}

		public void CloseChars()
		{
			Finish();
		}

		public static string XmlTag = "xml";
		public static string JsonTag = "json";
		/// <summary>
		/// Values for outputMode; only OutputModeXml is tested here.
		/// </summary>
		private static int OutputModeXml = 0;
		private static int OutputModeText = 1;
		private string contentFormat;
		private ColumnIndex columnMap;
		private ColumnIndex elementMap;
		/// <summary>
		/// Values found outside any repeat, per column, which ApplyStoredValues later adds to every
		/// record.
		/// </summary>
		protected internal KeyValueMap<string, ItemList<string>> textValues;
		private ObjectList2 repeatElements;
		private ObjectList2 arrayElements;
		private ObjectList2 wildcardRepeatElements;
		private ColumnIndex concatMap;
		private string concatSeparator;
		private ColumnIndex xmlColumnMap;
		private int outputMode;
		private bool isJson;
		private bool autoColumns;
		private bool trackNamespacePath;
		private char columnSeparator;
		private string columnPrefix;
		private bool trackElementOrder;
		private bool includeElementName;
		private string elementNameColumn;
		private bool lowerCaseNames;
		private int batchSize;
		private bool keepIndexBrackets;
		private bool includeParentRows;
		private bool skipParentElements;
		private bool keepFirstValue;
		/// <summary>
		/// Maps each column name to its position in every record list; a new name gets the next
		/// position.
		/// </summary>
		protected internal ColumnIndex nameCounts;
		protected internal ObjectList records;
		/// <summary>
		/// Attribute-group records waiting to be merged with the record whose root is still open.
		/// </summary>
		protected internal ObjectList pendingRecords;
		protected internal ObjectList currentRecord;
		protected internal ObjectList attributeRecord;
		protected internal TextBuffer textBuffer;
		protected internal bool textIsNull;
		protected internal StringPool pathResolver;
		protected internal TextBuffer namespacePath;
		protected internal TextBuffer elementPath;
		protected internal TextBuffer repeatPath;
		/// <summary>
		/// Buffer lengths saved per depth, which EndElement uses to cut the paths back.
		/// </summary>
		protected internal int[] namespaceLengths;
		protected internal int[] pathLengths;
		protected internal int[] repeatLengths;
		private int depth;
		private ColumnIndex concatExclusions;
		protected internal string currentPrefix;
		private string currentConcatPath;
		protected internal string rootPath;
		protected internal string arrayRootPath;
		protected internal string repeatPattern;
		protected internal bool inRepeat;
		protected internal bool inAttributeGroup;
		/// <summary>
		/// Concatenation buffers for values outside a repeat, inside a repeat and inside an
		/// attribute group.
		/// </summary>
		internal KeyValueMap<string, TextBuffer> primaryValues;
		internal KeyValueMap<string, TextBuffer> repeatValues;
		internal KeyValueMap<string, TextBuffer> attributeValues;
		private string attributePredicate;
		private bool capturingXml;
		private XPathXmlWriter xmlWriter;
		private TextBuffer xmlCapturePath;
		protected internal ItemList<int> groupStarts;
		/// <summary>
		/// Sibling name counts, one per nesting level, used by UpdateRepeatIndex.
		/// </summary>
		protected internal ItemList2<ColumnIndex> levelCounts;
		protected internal int level;
		protected internal int attributeCount;
		protected internal int repeatIndex;
		protected internal bool usePrefixes;
		private string repeatElementName;
		private ColumnIndex parentPaths;
		private bool hasArrayElements;
		private bool hasWildcardRepeats;
		private bool hasColumnMap;
		private bool hasElementMap;
		private bool hasXmlColumns;
		private bool hasConcatColumns;
		private bool matchAttributePredicates;
		private bool valuesApplied;
		private int appliedRecords;
		private ColumnIndex columnIndex;
		private IFieldSetter fieldSetter;
		protected internal CacheContext elementFactory;
		internal ConnectionWrapper tokenizer;
		protected internal IReportWriter resultSink;
		/// <summary>
		/// First exception from a callback. Once it is set the callbacks do nothing, and the next
		/// ParseChars or Finish throws it.
		/// </summary>
		protected internal Exception failure;
		internal ItemList2<ConnectionProperties2> pendingElements;
		/// <summary>
		/// Positions in the current record that hold a null value, which a later value should join.
		/// </summary>
		internal ItemList<int> pendingIndices;
		internal bool hasPendingIndex;
	}
}
