/*
 * Two ChangeLogParser implementations decode logical change output into ChangeRecord objects whose
 * values array lines up with columns. TestDecodingParser scans one text line of the form OP:
 * name[type]:value character by character. Wal2JsonParser receives JsonReader callbacks, tracks
 * nesting depth and builds a record each time a change object closes. Operations are coded 0
 * insert, 1 update, 2 delete and 4 commit. Both convert each raw value with ConvertValue, which
 * picks a valueConverter call from the code that TypeNames.a gives for the type name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess {
	internal class TestDecodingParser : ChangeLogParser
	{
		/// <summary>
		/// Passed to StringSlicer.T with every line other than COMMIT before the operation prefix
		/// is matched.
		/// </summary>
		private int prefixLength;

		public TestDecodingParser(int prefixLength)
		{
			this.prefixLength = prefixLength;
		}

		private void AppendTo(bool toName, char ch, TextBuffer name, TextBuffer value)
		{
			if (toName)
			{
				name.Append(ch);
				return;
			}
			value.Append(ch);
		}

		public override Queue<ChangeRecord> ParseLog(string data)
		{
			Queue<ChangeRecord> queue = new Queue<ChangeRecord>();
			ChangeRecord record = new ChangeRecord();
			int start;
			bool noTupleData = false;
			string insertPrefix = "INSERT: ";
			string updatePrefix = "UPDATE: ";
			string deletePrefix = "DELETE: ";
			string commitPrefix = "COMMIT";
			// A COMMIT line skips the column scan and yields a single record with operation 4 and
			// every value null.
			if (data.StartsWith(commitPrefix))
			{
				start = updatePrefix.Length;
				record.operation = 4;
			}
			else
			{
				data = StringSlicer.T(data, this.prefixLength);
				if (data.StartsWith(insertPrefix))
				{
					start = insertPrefix.Length;
					record.operation = 0;
				}
				else if (data.StartsWith(updatePrefix))
				{
					start = updatePrefix.Length;
					record.operation = 1;
				}
				else
				{
					if (!data.StartsWith(deletePrefix))
					{
						throw new Exception("Unknown operation type, data: " + data);
					}
					// updatePrefix is as long as deletePrefix, so the scan starts just after
					// "DELETE: ".
					start = updatePrefix.Length;
					record.operation = 2;
				}
			}
			// Sized to columns, so the slots of columns the line does not name stay null.
			record.values = new object[this.columns.Length];
			KeyValueMap<string, int> columnIndex = new KeyValueMap<string, int>();
			if (record.operation == 0 || record.operation == 1 || record.operation == 2)
			{
				bool inSingleQuote = false;
				bool inDoubleQuote = false;
				bool inBrackets = false;
				TextBuffer name = new TextBuffer();
				TextBuffer value = new TextBuffer();
				TextBuffer typeName = new TextBuffer();
				bool readingName = true;
				bool inOldKey = false;
				bool typeRead = false;
				bool valueQuoted = false;
				for (int i = 0; i < this.columns.Length; i++)
				{
					columnIndex.x(this.columns[i].GetColumnName(), i);
				}
				try
				{
					int index;
					// Runs one position past the end and reads a space there, so the last
					// name[type]:value pair is flushed like the others.
					for (int pos = start; pos < data.Length + 1; pos++)
					{
						char ch = (pos < data.Length) ? data[pos] : ' ';
						if (ch == '\'')
						{
							if (!inDoubleQuote && !inBrackets)
							{
								if (inSingleQuote)
								{
									// Inside a quoted value, two single quotes stand for one; for
									// example, 'it''s' gives it's.
									if (pos + 1 < data.Length && data[pos + 1] == '\'')
									{
										value.Append(ch);
										pos++;
									}
									else
									{
										inSingleQuote = !inSingleQuote;
									}
								}
								else
								{
									inSingleQuote = !inSingleQuote;
								}
								// valueQuoted lets a quoted 'null' stay text, while a bare null
								// becomes null.
								if (!readingName && inSingleQuote)
								{
									valueQuoted = true;
								}
							}
							else if (inDoubleQuote && !inBrackets)
							{
								this.AppendTo(readingName, '\'', name, value);
							}
						}
						else if (ch == '"')
						{
							if (!inSingleQuote)
							{
								if (!inBrackets)
								{
									inDoubleQuote = !inDoubleQuote;
								}
							}
							else if (!inBrackets)
							{
								this.AppendTo(readingName, '"', name, value);
							}
						}
						else if (ch == '[')
						{
							if (!inDoubleQuote && !inSingleQuote)
							{
								// A '[' already inside brackets is kept as part of the type name.
								if (inBrackets)
								{
									typeName.Append(ch);
								}
								else
								{
									inBrackets = true;
								}
							}
							else
							{
								this.AppendTo(readingName, '[', name, value);
							}
						}
						else if (ch == ']')
						{
							if (!inDoubleQuote && !inSingleQuote)
							{
								inBrackets = false;
								// typeRead keeps a typed column named old-key or new-tuple from
								// being taken as a section label.
								if (readingName)
								{
									typeRead = true;
								}
							}
							else
							{
								this.AppendTo(readingName, ']', name, value);
							}
						}
						else if (ch == ' ')
						{
							// An unquoted, unbracketed space ends one pair; for example,
							// id[integer]:5 stores ConvertValue("5", "integer") in the slot of
							// column id, and then all buffers and flags reset for the next name.
							if (!inDoubleQuote && !inSingleQuote && !inBrackets)
							{
								string columnName = name.ToString();
								// A line reading (no-tuple-data) stops the scan and returns an
								// empty queue.
								if (!typeRead && columnName.Equals("(no-tuple-data)"))
								{
									noTupleData = true;
									break;
								}
								string columnValue = value.ToString();
								string columnType = typeName.ToString();
								if (!valueQuoted && columnValue.Equals("null"))
								{
									columnValue = null;
								}
								// Values read in the old-key section, null values and names not in
								// columns are not stored.
								if (columnValue != null && !inOldKey && columnIndex.ContainsKey(columnName))
								{
									index = columnIndex.J(columnName);
									if (index == -1)
									{
										continue;
									}
									record.values[index] = this.ConvertValue(columnValue, columnType);
								}
								name.Truncate(0);
								value.Truncate(0);
								typeName.Truncate(0);
								readingName = true;
								typeRead = false;
								valueQuoted = false;
							}
							else if (!inBrackets)
							{
								this.AppendTo(readingName, ' ', name, value);
							}
						}
						else if (ch == ':')
						{
							if (!inDoubleQuote && !inSingleQuote && !inBrackets)
							{
								// The labels old-key: and new-tuple: switch sections, and pos++
								// skips the space after the colon; for example, old-key:
								// id[integer]:1 new-tuple: id[integer]:2 stores only 2.
								if (!typeRead && name.ToString().Equals("old-key"))
								{
									inOldKey = true;
									name.Truncate(0);
									pos++;
								}
								else if (inOldKey && !typeRead && name.ToString().Equals("new-tuple"))
								{
									inOldKey = false;
									name.Truncate(0);
									pos++;
								}
								else
								{
									// Any other colon ends the name, so the characters after it go
									// to the value.
									readingName = false;
								}
							}
							else if (!inBrackets)
							{
								this.AppendTo(readingName, ':', name, value);
							}
						}
						else if (inBrackets)
						{
							typeName.Append(ch);
						}
						else if (readingName)
						{
							name.Append(ch);
						}
						else
						{
							value.Append(ch);
						}
					}
				}
				catch (Exception ex)
				{
					// Any exception during the scan is rethrown as a ProviderException carrying
					// the raw line.
					throw new ProviderException("[TestDecoding]", "Failed to parse log data, raw value: " + data, ex);
				}
				if (!noTupleData)
				{
					queue.Enqueue(record);
				}
				return queue;
			}
			if (!noTupleData)
			{
				queue.Enqueue(record);
			}
			return queue;
		}

		/// <summary>
		/// Converts text by the code TypeNames.a returns for typeName; for example, code 11 goes
		/// through GetValueAsInt, and codes 7 and 21 go through TrimToNumeric and then
		/// GetValueAsDecimal. Null text gives null, and codes without a case return the text
		/// unchanged.
		/// </summary>
		public override object ConvertValue(string text, string typeName)
		{
			int dataType = TypeNames.a(typeName);
			object obj = text;
			if (obj == null)
			{
				return null;
			}
			switch (dataType)
			{
			case 3:
				return this.valueConverter.GetValueAsBoolean(obj, false);
			case 5:
			case 6:
				return this.valueConverter.GetValueAsMIRORELDateTime(obj, null);
			case 7:
			case 21:
				if (obj is string)
				{
					obj = SyncResultSet2.TrimToNumeric((string)obj);
				}
				return this.valueConverter.GetValueAsDecimal(obj, decimal.Zero);
			case 8:
				return this.valueConverter.GetValueAsDouble(obj, 0.0);
			case 9:
				return this.valueConverter.Y(obj);
			case 10:
				return (short)this.valueConverter.GetValueAsInt(obj, 0);
			case 11:
				return this.valueConverter.GetValueAsInt(obj, 0);
			case 12:
				return this.valueConverter.GetValueAsLong(obj, 0L);
			case 15:
				return this.valueConverter.GetValueAsFloat(obj, 0f);
			case 16:
				return this.valueConverter.GetValueAsString(obj, null);
			case 17:
				return this.valueConverter.U(obj, null);
			default:
				return obj;
			}
		}
	}

	internal partial class Wal2JsonParser : ChangeLogParser, IJsonHandler, IChangeSink
	{
		public string commitTimestamp;

		/// <summary>
		/// Created once and returned by every ParseLog call, so records that a caller has not
		/// dequeued stay in it.
		/// </summary>
		private Queue<ChangeRecord> changes;

		private ChangeRecord current;

		/// <summary>
		/// Raised by OnPropertyStart and lowered by OnPropertyEnd; the ends use 2 for the
		/// timestamp, 3 for a whole change, 4 for kind, 5 for column array entries and 6 for key
		/// array entries.
		/// </summary>
		private int depth;

		/// <summary>
		/// Collects the text passed to AppendText and is emptied after every property end.
		/// </summary>
		private TextBuffer text;

		/// <summary>
		/// Name of the array whose entries are being read; it is set at depth 4 and, for key
		/// arrays, at depth 5.
		/// </summary>
		private string currentArray;

		private string kind;

		private ItemList2<string> columnNames = new ItemList2<string>();

		private ItemList2<string> columnValues;

		private ItemList2<string> columnTypes;

		private ItemList2<string> keyNames = new ItemList2<string>();

		private ItemList2<string> keyValues;

		private ItemList2<string> keyTypes;

		public Wal2JsonParser()
		{
			this.changes = new Queue<ChangeRecord>();
			this.depth = 0;
			this.columnValues = new ItemList2<string>();
			this.columnTypes = new ItemList2<string>();
			this.keyValues = new ItemList2<string>();
			this.keyTypes = new ItemList2<string>();
			this.text = new TextBuffer();
		}

		/// <summary>
		/// The JsonReader built on this parser calls back into the handler methods below, and the
		/// records come out through changes.
		/// </summary>
		public override Queue<ChangeRecord> ParseLog(string data)
		{
			JsonReader reader = new JsonReader((IJsonHandler)this);
			reader.R(data);
			reader.J();
			return this.changes;
		}

		public void AppendText(string data)
		{
			this.text.Append(data);
		}

		public void OnStreamEnd()
		{
		}

		public void OnPropertyEnd(string rootName)
		{
			int level = this.depth;
			if (level == 2)
			{
				if (StringUtil.Iq(rootName, "timestamp"))
				{
					this.commitTimestamp = this.ReadText(this.text);
				}
			}
			else if (level != 3)
			{
				if (level != 4)
				{
					if (level == 5)
					{
						if (StringUtil.Iq(this.currentArray, "columnnames"))
						{
							this.columnNames.Add(this.ReadText(this.text));
						}
						else if (StringUtil.Iq(this.currentArray, "columnvalues"))
						{
							this.columnValues.Add(this.ReadText(this.text));
						}
						else if (StringUtil.Iq(this.currentArray, "columntypes"))
						{
							this.columnTypes.Add(this.ReadText(this.text));
						}
					}
					else if (level == 6)
					{
						if (StringUtil.Iq(this.currentArray, "keynames"))
						{
							this.keyNames.Add(this.ReadText(this.text));
						}
						else if (StringUtil.Iq(this.currentArray, "keyvalues"))
						{
							this.keyValues.Add(this.ReadText(this.text));
						}
						else if (StringUtil.Iq(this.currentArray, "keytypes"))
						{
							this.keyTypes.Add(this.ReadText(this.text));
						}
					}
				}
				else if (StringUtil.Iq(rootName, "kind"))
				{
					this.kind = this.ReadText(this.text);
				}
			}
			else
			{
				try
				{
					// When a change object closes, its collected lists become one record; the
					// lists are then cleared for the next change, and a null record is dropped.
					this.current = this.CreateRecord(this.columns, this.kind, this.columnNames, this.columnTypes, this.columnValues, this.keyTypes, this.keyValues);
				}
				catch (Exception inner)
				{
					throw new Exception("Failed to parse log data, raw value: ", inner);
				}
				this.columnValues.Clear();
				this.columnNames.Clear();
				this.columnTypes.Clear();
				this.keyNames.Clear();
				this.keyValues.Clear();
				this.keyTypes.Clear();
				if (this.current != null)
				{
					this.changes.Enqueue(this.current);
				}
				this.current = null;
			}
			this.depth--;
			this.text.Truncate(0);
		}

		public void OnNumberValue(int p, string data)
		{
		}

		public void OnLiteral(string evdefen)
		{
		}

		public void OnComment(string comment)
		{
		}

		public void OnNull()
		{
		}

		public void OnPropertyStart(string tag)
		{
			this.depth++;
			switch (this.depth)
			{
			case 3:
				this.current = new ChangeRecord();
				break;
			case 4:
				this.currentArray = tag;
				break;
			case 5:
				// Only key arrays reset currentArray at depth 5, so column arrays keep the name
				// set at depth 4.
				if (StringUtil.Iq(tag, "keynames") || StringUtil.Iq(tag, "keyvalues") || StringUtil.Iq(tag, "keytypes"))
				{
					this.currentArray = tag;
				}
				break;
			}
		}

		/// <summary>
		/// Deletes take their values from the key lists, matched to columns through the keyNames
		/// field. Other kinds take each column's value from the same position in names; for
		/// example, names [id, name] with values [1, x] put x in the slot of column name. Empty
		/// value lists give null, so no record is queued.
		/// </summary>
		private ChangeRecord CreateRecord(ColumnInfo[] tableColumns, string kindName, ItemList2<string> names, ItemList2<string> types, ItemList2<string> values, ItemList2<string> keyTypeList, ItemList2<string> keyValueList)
		{
			ChangeRecord record = new ChangeRecord();
			KeyValueMap<string, int> indexByName = new KeyValueMap<string, int>();
			record.values = new object[tableColumns.Length];
			for (int i = 0; i < tableColumns.Length; i++)
			{
				indexByName.x(tableColumns[i].GetColumnName(), i);
			}
			if (StringUtil.Iq(kindName, "insert"))
			{
				record.operation = 0;
			}
			else if (StringUtil.Iq(kindName, "update"))
			{
				record.operation = 1;
			}
			else if (StringUtil.Iq(kindName, "delete"))
			{
				record.operation = 2;
			}
			object value;
			if (record.operation == 2)
			{
				if (keyValueList.tG() == 0)
				{
					return null;
				}
				// Key values are placed in the slot of the column named at the same position in the
				// key name list.
				for (int j = 0; j < keyValueList.tG(); j++)
				{
					string keyName = this.keyNames.yG(j);
					if (indexByName.ContainsKey(keyName))
					{
						value = this.ConvertValue(keyValueList.yG(j), keyTypeList.yG(j));
						record.values[indexByName.J(keyName)] = value;
					}
				}
			}
			else
			{
				int index = 0;
				int position = 0;
				ColumnInfo[] array = tableColumns;
				for (int k = 0; k < array.Length; k++)
				{
					ColumnInfo columnInfo = array[k];
					if (values.tG() == 0)
					{
						return null;
					}
					index = indexByName.J(columnInfo.GetColumnName());
					if (index != -1 && names.Contains(columnInfo.GetColumnName()))
					{
						position = names.IndexOf(columnInfo.GetColumnName());
						value = this.ConvertValue(values.yG(position), types.yG(position));
						record.values[index] = value;
					}
				}
			}
			return record;
		}

		/// <summary>
		/// Same type-code conversion as TestDecodingParser.ConvertValue.
		/// </summary>
		public override object ConvertValue(string text, string typeName)
		{
			int dataType = TypeNames.a(typeName);
			object obj = text;
			if (obj == null)
			{
				return null;
			}
			switch (dataType)
			{
			case 3:
				return this.valueConverter.GetValueAsBoolean(obj, false);
			case 5:
			case 6:
				return this.valueConverter.GetValueAsMIRORELDateTime(obj, null);
			case 7:
			case 21:
				if (obj is string)
				{
					obj = SyncResultSet2.TrimToNumeric((string)obj);
				}
				return this.valueConverter.GetValueAsDecimal(obj, decimal.Zero);
			case 8:
				return this.valueConverter.GetValueAsDouble(obj, 0.0);
			case 9:
				return this.valueConverter.Y(obj);
			case 10:
				return (short)this.valueConverter.GetValueAsInt(obj, 0);
			case 11:
				return this.valueConverter.GetValueAsInt(obj, 0);
			case 12:
				return this.valueConverter.GetValueAsLong(obj, 0L);
			case 15:
				return this.valueConverter.GetValueAsFloat(obj, 0f);
			case 16:
				return this.valueConverter.GetValueAsString(obj, null);
			case 17:
				return this.valueConverter.U(obj, null);
			default:
				return obj;
			}
		}

		/// <summary>
		/// Empty text and the literal null give null, and text starting with a quote goes through
		/// StringUtil.Iv.
		/// </summary>
		private string ReadText(TextBuffer buffer)
		{
			if (buffer == null || buffer.GetLength() == 0)
			{
				return null;
			}
			string value = buffer.ToString();
			if (value.StartsWith("\""))
			{
				return StringUtil.Iv(value, true);
			}
			if (StringUtil.Iq("null", value))
			{
				return null;
			}
			return value;
		}
	}
}
