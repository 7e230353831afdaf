/*
 * Wraps an AttributeItem as a DataRow2 and forwards reads to the record. The string- and
 * index-keyed setters, DeleteAttribute, CopyFrom and SetRaw first check the writable flag and
 * throw MirorelAbortException when it is false. Once SetContext names a schema, the string-keyed
 * setters put "schema:" in front of any key that has no colon. Zero-based positions from callers
 * are turned into the record's one-based form where names are used.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
	/// <summary>MIRORELItem implementation.</summary>
	internal sealed class MirorelItemAdapter : DataRow2
	{
		private string schema;

		private string schemaPrefix;

		private AttributeItem record;

		/// <summary>
		/// False unless set by the two-argument constructor or SetWritable; MirorelIterator sets it
		/// to true on every row it hands out.
		/// </summary>
		private bool writable;

		/// <summary>
		/// Passed as the lookup flag to every name-based read; nothing shown changes it from true.
		/// </summary>
		private bool lookupOption = true;

		/// <summary>Constructor.</summary>
		public MirorelItemAdapter(AttributeItem item)
		{
			record = item;
		}

		/// <summary>Constructor.</summary>
		public MirorelItemAdapter(AttributeItem item, bool readWrite)
		{
			record = item;
			writable = readWrite;
		}

		public void SetAttribute(string key, string value)
		{
			if (!writable)
			{
				throw new MirorelAbortException();
			}
			// Example: after SetContext("ns"), key "title" becomes "ns:title", while "x:title" is
			// left alone.
			if (schema != null && key.IndexOf(':') == -1)
			{
				key = schemaPrefix + key;
			}
			record.SetAttribute(key, value);
		}

		public void SetValues(string key, ObjectList value)
		{
			if (!writable)
			{
				throw new MirorelAbortException();
			}
			if (schema != null && key.IndexOf(":") == -1)
			{
				key = schemaPrefix + key;
			}
			record.SetAttributeList(key, value);
		}

		public void SetValueList(string key, System.Collections.ArrayList value)
		{
			// A null list is ignored. Anything else goes through SetValues, so the writable check
			// and the schema prefix still apply.
			if (value == null)
			{
				return;
			}
			ObjectList list = null;
			if (value is ObjectList)
			{
				list = (ObjectList) value;
			}
			else
			{
				// An ArrayList that is not already an ObjectList is wrapped in a new ObjectList
				// first.
				list = new ObjectList(value);
			}
			this.SetValues(key, list);
		}

		public void DeleteAttribute(string key)
		{
			if (!writable)
			{
				throw new MirorelAbortException();
			}
			if (schema != null && key.IndexOf(':') == -1)
			{
				key = schemaPrefix + key;
			}
			record.RemoveAttributes(key);
		}

		public void CopyFrom(DataRow2 source)
		{
			MirorelItemAdapter adapter = null;
			if (!writable)
			{
				throw new MirorelAbortException();
			}
			if (source is MirorelItemAdapter)
			{
				adapter = (MirorelItemAdapter)source;
			}
			else
			{
				throw new ProviderException("mirorel:item", "The item specified to copy the values from is not an MelmeTro item.");
			}
			AttributeItem sourceRecord = adapter.GetRecord();
			// The XOR is true when exactly one side is vector-based, so copying is allowed only
			// between two vector-based or two table-based records.
			if (sourceRecord.IsVectorBased() ^ this.IsRecord())
			{
				throw new ProviderException("mirorel:item", "You can only copy from similar items.");
			}
			// Vector-based records keep a key-to-index table plus a value list, so both are
			// carried over; table-based ones carry a single attribute table.
			if (sourceRecord.IsVectorBased())
			{
				record.SetKeyIndexes(sourceRecord.GetKeyIndexes());
				record.SetVectorValues(sourceRecord.GetVectorValues());
				ParentList targetParents = record.EnsureParents();
				ParentList sourceParents = sourceRecord.EnsureParents();
				// When both records already hold the same parent list object, adding its entries
				// to itself would duplicate them, so this is skipped.
				if (targetParents != sourceParents)
				{
					for (int index = 0; index < sourceParents.X(); index++)
					{
						AttributeItem parent = (AttributeItem)sourceParents.k(index);
						targetParents.Add(parent);
					}
				}
			}
			else
			{
				record.SetAttributeTable(sourceRecord.GetAttributeTable());
				ParentList targetParents = record.EnsureParents();
				ParentList sourceParents = sourceRecord.EnsureParents();
				if (targetParents != sourceParents)
				{
					for (int index = 0; index < sourceParents.X(); index++)
					{
						AttributeItem parent = (AttributeItem)sourceParents.k(index);
						targetParents.Add(parent);
					}
				}
			}
		}

		public int GetIndex(string key)
		{
			return record.GetKeyIndex(key);
		}

		public string GetString(string key)
		{
			return record.GetFirstValue(key, lookupOption);
		}

		public string GetStringAt(string key, int position)
		{
			// Callers use zero-based positions while the record takes one-based ones, so position
			// 0 asks for value 1.
			return record.GetIndexedValue(key, lookupOption, position + 1);
		}

		public string GetString(int index)
		{
			return record.GetValueByIndex(index);
		}

		public string GetStringAt(int index, int position)
		{
			// Unlike the name-based overload, the position is passed through unchanged.
			return record.GetValueAtIndex(index, position);
		}

		public int GetCount(string key)
		{
			return record.CountValuesIn(key, lookupOption);
		}

		public int GetCount(int index)
		{
			return record.CountValuesAt(index);
		}

		public AttributeItem GetRecord()
		{
			return record;
		}

		public string GetNormalizedName(string name)
		{
			return record.GetNamespaceUri(name);
		}

		public bool IsWritable()
		{
			return writable;
		}

		public string[] GetNames()
		{
			return this.GetNames(null);
		}

		public string[] GetNames(string childTag)
		{
			// A null tag, as passed by GetNames(), asks for every name.
			ObjectList keys = record.MatchKeys(childTag, lookupOption);
			string[] names = new string[keys.GetCount()];
			for (int index = 0; index < keys.GetCount(); index++)
			{
				names[index] = (string) keys.GetAt(index);
			}
			return names;
		}

		public void SetText(string key, string value)
		{
			if (!writable)
			{
				throw new MirorelAbortException();
			}
			if (schema != null && key.IndexOf(':') == -1)
			{
				key = schemaPrefix + key;
			}
			record.AddAttribute(key, value);
		}

		public void SetTextAt(string key, string value, int position)
		{
			if (!writable)
			{
				throw new MirorelAbortException();
			}
			if (schema != null && key.IndexOf(':') == -1)
			{
				key = schemaPrefix + key;
			}
			// Vector-based records take the position directly.
			if (record.IsVectorBased())
			{
				record.SetAttributeAt(key, value, position);
				return;
			}
			// Table-based records store extra values under one-based "name#n" keys: position 0
			// becomes "title#1" and position 2 becomes "title#3".
			record.AddAttribute(key + "#" + (position + 1), value);
		}

		public void SetText(int index, string value)
		{
			if (!writable)
			{
				throw new MirorelAbortException();
			}
			record.SetValueByIndex(index, value);
		}

		public void SetTextAt(int index, string value, int position)
		{
			if (!writable)
			{
				throw new MirorelAbortException();
			}
			record.SetValueByIndexAt(index, value, position);
		}

		public void SetContext(string schemaName)
		{
			// A null name leaves any earlier schema in place rather than clearing it.
			if (schemaName != null)
			{
				schema = schemaName;
				schemaPrefix = schemaName + ":";
			}
		}

		public void SetRaw(string key, string value)
		{
			if (!writable)
			{
				throw new MirorelAbortException();
			}
			// Unlike the other setters, the key is passed without the schema prefix.
			record.AddNamespace(key, value);
		}

		public void SetWritable(bool value)
		{
			writable = value;
		}

		/// <returns> The item's values as an HTML table.
		/// </returns>
		public override string ToString()
		{
			string html = "<table>";
			string[] names = this.GetNames();
			// Builds one table row per value. A name with several values gets rows labelled
			// name#1, name#2 and so on, while a single-valued name keeps its plain label.
			for (int n = 0; n < names.Length; n++)
			{
				// An exception while reading one name is caught, and that name's remaining rows
				// are dropped, so a bad attribute does not make ToString throw.
				try
				{
					int count = this.GetCount(names[n]);
					for (int position = 0; position < count; position++)
					{
						string label = names[n];
						if (count > 1)
						{
							label = label + "#" + (position + 1);
						}
						string value = this.GetStringAt(names[n], position);
						html += "<tr>";
						html = html + "<td>" + label + "</td>";
						html = html + "<td>" + value + "</td>";
						html += "</tr>";
					}
				}
				catch (System.Exception)
				{
				}
			}
			html += "</table>";
			return html;
		}

		public void SetDirty(bool value)
		{
			// Forwards the flag as the record's hash-based setting.
			record.SetHashBased(value);
		}

		public bool IsRecord()
		{
			return record.IsVectorBased();
		}

		public System.Collections.Hashtable GetAttributes()
		{
			return record.GetKeyIndexes();
		}

		public void SetAttributes(System.Collections.Hashtable item)
		{
			SynchronizedHashtable table = null;
			// A plain Hashtable is wrapped in a new SynchronizedHashtable before it is handed to
			// the record. No writable check is made here.
			if (item is SynchronizedHashtable)
			{
				table = (SynchronizedHashtable) item;
			}
			else
			{
				table = new SynchronizedHashtable(item);
			}
			record.SetKeyIndexes(table);
		}

		public System.Collections.ArrayList GetValueList()
		{
			return record.GetVectorValues();
		}

		public void SetValues(System.Collections.ArrayList item)
		{
			ObjectList list = null;
			if (item is ObjectList)
			{
				list = (ObjectList) item;
			}
			else
			{
				list = new ObjectList(item);
			}
			record.SetVectorValues(list);
		}
	}
}
