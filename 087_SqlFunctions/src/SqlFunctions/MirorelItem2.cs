using System;

namespace SqlFunctions
{
	/// <summary>MIRORELItem implementation.</summary>
	internal sealed class MirorelItem2
	{
		/// <summary>
		/// Maps each attribute name to its slot in values; a name's slot is fixed once it is added.
		/// </summary>
		private SynchronizedHashtable attributes;

		/// <summary>
		/// Each slot holds null, a single string, or an ObjectList when the attribute has several
		/// values.
		/// </summary>
		private ObjectList values;

		/// <summary>
		/// Prefixes tried, in order, when a name without a colon is not found as given.
		/// </summary>
		private ObjectList namespaces;

		private bool caseSensitive;

		/// <summary>
		/// Slots whose first value was null, so a later AddValue keeps that null as position 0
		/// instead of overwriting it.
		/// </summary>
		internal TypedList<int> nullIndexes;

		internal bool hasNullIndexes;

		/// <summary>
		/// Creates an item that shares the storage of the given item.
		/// </summary>
		/// <param name="source"> the MIRORELItem to clone.
		/// </param>
		public static MirorelItem2 Clone(MirorelItem2 source)
		{
			// The copy shares the same table and lists, so changes through either item show up in
			// both.
			return new MirorelItem2(source.IsCaseSensitive(), source.attributes, source.values, source.GetNamespaces());
		}

		/// <summary>
		/// Creates an item with its own copy of the attribute keys and values.
		/// </summary>
		/// <param name="source"> the MIRORELItem to clone.
		/// </param>
		public static MirorelItem2 DeepCopy(MirorelItem2 source)
		{
			if (source == null)
			{
				return null;
			}
			MirorelItem2 copy = new MirorelItem2(source.IsCaseSensitive());
			if (source.namespaces != null)
			{
				copy.GetNamespaces().AppendAll(source.namespaces);
			}
			SynchronizedHashtable copyAttributes = copy.GetAttributes();
			{
				string name;
				// Names keep their source slot numbers, so the copied values line up with them.
				ItemEnumerator keys = MirorelUtils.GetEntryEnumerator(source.attributes);
				while (keys.lA())
				{
					name = (string)keys.lV();
					int position = (int)source.attributes.GetValue(name);
					copyAttributes.Put(name, position);
				}
			}
			ObjectList copyValues = copy.GetValues();
			// Values are copied by reference; a nested ObjectList is still shared with the source.
			copyValues.Resize(source.values.GetCount());
			for (int index = 0; index < source.values.GetCount(); index++)
			{
				copyValues.SetAt(source.values.GetAt(index), index);
			}
			return copy;
		}

		/// <summary>
		/// Copies the attributes and values of another item into this one.
		/// </summary>
		/// <param name="source"> the MIRORELItem to copy from.
		/// </param>
		public void MergeFrom(MirorelItem2 source)
		{
			if (source == null)
			{
				return;
			}
			if (source.attributes == null || source.attributes.GetCount() <= 0)
			{
				return;
			}
			// An empty target takes over the source layout as is, slot numbers included.
			if (attributes == null || attributes.GetCount() <= 0)
			{
				if (attributes == null)
				{
					attributes = new SynchronizedHashtable();
				}
				else
				{
					attributes.Clear();
				}
				ItemEnumerator keys = MirorelUtils.GetEntryEnumerator(source.attributes);
				while (keys.lA())
				{
					object key = keys.lV();
					object position = source.attributes.GetValue(key);
					attributes.Put(key, position);
				}
				if (source.values != null)
				{
					if (values == null)
					{
						values = new ObjectList();
					}
					else
					{
						values.Clear();
					}
					foreach(object value in source.values)
					{
						values.Add(value);
					}
				}
				if (source.namespaces != null)
				{
					if (namespaces == null)
					{
						namespaces = new ObjectList();
					}
					else
					{
						namespaces.Clear();
					}
					foreach(object prefix in source.namespaces)
					{
						namespaces.Add(prefix);
					}
				}
			}
			else
			{
				// The array is sized to the larger of the name count and the value count, so every
				// slot number a value can have fits in it.
				int count = source.attributes.GetCount();
				if (source.values != null && source.values.GetCount() > count)
				{
					count = source.values.GetCount();
				}
				ObjectList overflow = null;
				string[] names = new string[count];
				int valueCount;
				ItemEnumerator keys = MirorelUtils.GetEntryEnumerator(source.attributes);
				while (keys.lA())
				{
					string key = (string)keys.lV();
					if (key != null)
					{
						int position = (int)source.attributes.GetValue(key);
						// A name whose slot is past that size has no source value, so it is added
						// with null after the others.
						if (position < count)
						{
							names[position] = key;
						}
						else
						{
							if (overflow == null)
							{
								overflow = new ObjectList();
							}
							overflow.Add(key);
						}
					}
				}
				valueCount = ((source.values == null) ? 0 : source.values.GetCount());
				// Going in slot order means names new to this item get slots in the same relative
				// order as in the source.
				for (int index = 0; index < count; index++)
				{
					string name = names[index];
					if (name != null)
					{
						SetValueByName(name, (index < valueCount) ? source.values.GetAt(index):null);
					}
				}
				if (overflow != null)
				{
					for (int index = 0; index < overflow.GetCount(); index++)
					{
						SetValueByName((string)overflow.Fetch(index), null);
					}
				}
			}
		}

		/// <summary>Constructor.</summary>
		public MirorelItem2()
		{
			caseSensitive = false;
			namespaces = new ObjectList();
			attributes = new SynchronizedHashtable();
			values = new ObjectList();
		}

		/// <summary>Constructor.</summary>
		public MirorelItem2(bool caseSensitive)
		{
			this.caseSensitive = caseSensitive;
			namespaces = new ObjectList();
			attributes = new SynchronizedHashtable();
			values = new ObjectList();
		}

		/// <summary>Constructor that uses the given storage.</summary>
		public MirorelItem2(bool caseSensitive, SynchronizedHashtable attributes, ObjectList values, ObjectList namespaces)
		{
			this.caseSensitive = caseSensitive;
			this.namespaces = namespaces;
			this.attributes = attributes;
			this.values = values;
		}

		public bool IsCaseSensitive()
		{
			return caseSensitive;
		}

		public void SetCaseSensitive(bool value)
		{
			// Turning case sensitivity off later would leave names already stored without
			// normalization unreachable by lookups.
			if (!value && attributes.GetCount() > 0)
			{
				throw new ProviderException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
			}
			caseSensitive = value;
		}

		public SynchronizedHashtable GetAttributes()
		{
			return attributes;
		}

		public void SetAttributes(SynchronizedHashtable hashtable)
		{
			attributes = hashtable;
		}

		public int GetIndex(string attrName)
		{
			if (attributes.ContainsKey((object)attrName))
			{
				return (int) attributes.GetValue((object)attrName);
			}
			return - 1;
		}

		public ObjectList GetValues()
		{
			return values;
		}

		/// <summary>
		/// Sets the value at the given index.
		/// </summary>
		/// <param name="value"> The value.
		/// </param>
		/// <param name="index"> The value's index.
		/// </param>
		public void SetValueAt(string value, int index)
		{
			// Slot numbers above 4096 are rejected, so one bad index cannot grow the list without
			// limit.
			if (index < 0 || index > 4096)
				throw new ProviderException("mirorel:item", string.Concat((object)"Invalid index ", (object)index));
			this.PutValue((object) value, index);
		}

		/// <summary>
		/// Appends a value at the given position of the value at the given index.
		/// </summary>
		/// <param name="value"> The value.
		/// </param>
		/// <param name="index"> The value's index.
		/// </param>
		/// <param name="position"> The position within the value.
		/// </param>
		public void AppendAt(string value, int index, int position)
		{
			if (index < 0 || index > 4096)
				throw new ProviderException("mirorel:item", string.Concat((object)"Invalid index ", (object)index));
			object current = values.Fetch(index);
			if (current is string)
			{
				// Position 0 replaces a single value; any other position turns it into a list with
				// null gaps, e.g. position 3 gives [old, null, null, value].
				if (position == 0)
				{
					this.PutValue((object)value, index);
					return;
				}
				ObjectList list = new ObjectList();
				list.Add((object) (string) current);
				while (list.GetCount() < position)
					list.Add((object)null);
				list.Add((object)value);
				this.PutValue((object)list, index);
			}
			else
			{
				if (!(current is ObjectList))
					throw new ProviderException("mirorel:item", string.Concat((object)"Unknown data type at index: ", (object)index));
				ObjectList existing = (ObjectList) current;
				// Nulls pad the list until it has position entries, then the value is appended
				// after them, so an existing list only grows.
				while (existing.GetCount() < position)
					existing.Add((object)null);
				existing.Add((object)value);
				this.PutValue((object)existing, index);
			}
		}

		/// <summary>
		/// Stores a value object directly at the given index, growing the storage as needed.
		/// </summary>
		/// <param name="value"> The value at the spot.
		/// </param>
		/// <param name="index"> The value's index.
		/// </param>
		public void PutValue(object value, int index)
		{
			// PutValue drops an out-of-range slot without an error, unlike SetValueAt and
			// AppendAt.
			if (index < 0 || index > 4096)
				return;
			if (values.GetCount() < index + 1)
				values.Resize(index + 1);
			values.SetAt(value, index);
		}

		public object GetValue(string attrName)
		{
			int index = FindIndex(attrName);
			return GetValueAt(index);
		}

		/// <summary>
		/// Safe method for getting the value at the index given, or null if the offset doesn't
		/// exist.
		/// </summary>
		/// <param name="index"> The value's index.
		/// </param>
		/// <returns> The String value or list, or null.
		/// </returns>
		public object GetValueAt(int index)
		{
			if (index < 0 || (index + 1) > values.GetCount())
			{
				return null;
			}
			return values.Fetch(index);
		}

		/// <summary>
		/// Safe method for getting the value at the index and position given, or null if
		/// it doesn't exist.
		/// </summary>
		/// <param name="index"> The value's index.
		/// </param>
		/// <param name="position"> The value's position.
		/// </param>
		/// <returns> The String value, or null.
		/// </returns>
		public string GetStringAt(int index, int position)
		{
			string result = null;
			if (index < 0 || (index + 1) > values.GetCount())
				return null;
			object current = values.Fetch(index);
			if (current is string && position == 0)
			{
				result = (string) current;
			}
			else if (current is ObjectList && ((ObjectList) current).GetCount() > position)
			{
				result = (string) ((ObjectList) current).Fetch(position);
			}
			return result;
		}

		public ObjectList GetAllValues(string name)
		{
			ObjectList retVal = null;
			object o = GetValue(name);
			if (o is String)
			{
				retVal = new ObjectList();
				retVal.Add(o);
			}
			else if (o is ObjectList)
			{
				retVal = (ObjectList)o;
			}

			return retVal;
		}

		/// <summary>
		/// Gets the value of the attribute at the given position, or null if it doesn't exist.
		/// </summary>
		/// <param name="attrName"> The attribute name.
		/// </param>
		/// <param name="position"> The value's position.
		/// </param>
		public object GetAttributeValue(string attrName, int position)
		{
			object result = GetValue(attrName);
			if (result is ObjectList)
			{
				ObjectList list = (ObjectList) result;
				// A bare name with several values is ambiguous, so the caller must name one
				// position; a single-entry list answers with its first value.
				if (list.GetCount() > 1 && position < 0)
					throw new ProviderException("mirorel:item", "More than one value is available for the attribute '" + attrName + "'. Please be explicit by using a name of the form attrname#1.");
				if (position < 0)
				{
					position = 0;
				}
				result = position < list.GetCount() ? list.Fetch(position):null;
			}
			else if (position > 0)
			{
				result = null;
			}
			return result;
		}

		public void SetValues(ObjectList list)
		{
			values = list;
		}

		public ObjectList GetNamespaces()
		{
			return this.namespaces;
		}

		public void SetNamespaces(ObjectList list)
		{
			this.namespaces = list;
		}

		public void CollectMatches(ParsedItemName itemName, SynchronizedHashtable matches, bool includeTrackingColumns)
		{
			ItemEnumerator keys = MirorelUtils.GetEntryEnumerator(attributes);
			while (keys.lA()) 
			{
				int separator = 0;
				bool namespaceMatches = false;
				bool nameMatches = false;
				string key = (string) keys.lV();
				string prefix = "";
				string localName = "";
				separator = key.IndexOf(':');
				if (separator != - 1)
				{
					// A colon that comes after an '@' is not taken as a prefix separator.
					int at = key.IndexOf('@');
					if (at >= 0 && separator > at)
						separator = - 1;
				}
				if (separator != - 1)
				{
					prefix = StringHelper.e(key, 0, separator);
					localName = StringHelper.Y(key, separator + 1);
				}
				else
				{
					localName = key;
				}
				if (itemName.Namespace != null)
				{
					if (GlobMatcher.d(prefix, itemName.Namespace))
					{
						namespaceMatches = true;
					}
				}
				else
				{
					if (prefix.Equals(""))
					{
						namespaceMatches = true;
					}
					// With feature 5 on, a bare "*" also matches names in any namespace.
					if (FeatureGate.IsFeatureEnabled(5) && itemName.ItemName.Equals("*"))
					{
						namespaceMatches = true;
					}
				}
				if (itemName.ItemName != null)
				{
					if (itemName.HasWildcard)
					{
						if (GlobMatcher.d(localName, itemName.ItemName))
						{
							nameMatches = true;
						}
					}
					else if (itemName.ItemName.Equals(localName))
					{
						nameMatches = true;
					}
				}
				// Requests that carry a version never match here.
				if (namespaceMatches && nameMatches && !itemName.HasVersion)
				{
					matches.Put(key, "");
				}
			}
		}

		/// <summary>
		/// This will look for the key attrName, then for each namespace prefix followed by attrName.
		/// </summary>
		public int FindIndex(string attrName)
		{
			return LookupIndex(attrName, false);
		}

		public int LookupIndex(string attrName, bool checkRaw)
		{
			int index = - 1;
			if (attributes.GetCount() <= 0 || attrName == null || attrName.Length <= 0)
			{
				return index;
			}
			index = FindRawIndex(attrName);
			// The lookup is tried again with the normalized name only when the item is
			// case-insensitive and the raw check was not asked for.
			if (index == - 1 && !caseSensitive && !checkRaw)
			{
				string normalized = MirorelUtils.NormalizeText(attrName);
				if (!attrName.Equals(normalized))
				{
					index = FindRawIndex(normalized);
				}
			}
			return index;
		}

		private int FindRawIndex(string attrName)
		{
			object index = attributes.GetValue((object) attrName);
			// Only names without a colon fall back to the prefixes, and the first prefix that
			// matches wins.
			if (index == null && attrName.IndexOf(':') == - 1 && this.namespaces != null)
			{
				for (int n = 0; n < this.namespaces.GetCount(); n++)
				{
					string prefix = (string) this.namespaces.GetAt(n);
					index = attributes.GetValue((object) (prefix + ":" + attrName));
					if (index != null)
						break;
				}
			}
			if (index == null)
				return - 1;
			return (int) index;
		}

		public bool SetNestedAt(string attrName, string attrValue, int position, bool replace)
		{
			SetNestedValue(attrName, attrValue, position);
			return true;
		}

		/// <summary>
		/// Adds a value to the attribute. If the attribute already has a value, it is changed
		/// to a list; otherwise, the value is set.
		/// </summary>
		/// <param name="attrName"> The attribute name.
		/// </param>
		/// <param name="attrValue"> The value.
		/// </param>
		public void AddValue(string attrName, string attrValue)
		{
			if (nullIndexes == null)
				nullIndexes = new TypedList<int>();
			// Normalizing before the lookup means names that differ only by normalization always
			// share one slot.
			if (!caseSensitive)
				attrName = MirorelUtils.NormalizeText(attrName);
			int index = LookupIndex(attrName, !caseSensitive);
			if (index == - 1)
			{
				index = attributes.GetCount();
				attributes.Put(attrName, index);
				this.PutValue((object) attrValue, index);
				if (attrValue == null)
				{
					nullIndexes.Add((object) (index));
					hasNullIndexes = true;
				}
			}
			else
			{
				object current = null;
				if (values.GetCount() > index)
					current = values.Fetch(index);
				if (current == null)
				{
					// A slot marked null here already holds a null first value, so the new value
					// becomes the second entry: [null, value].
					int nullPosition = hasNullIndexes ? nullIndexes.IndexOf((object) (index)):- 1;
					if (nullPosition >= 0)
					{
						ObjectList list = new ObjectList();
						list.Add(null);
						list.Add(attrValue);
						this.PutValue((object) list, index);
						nullIndexes.TakeAt(nullPosition);
						if (nullIndexes.GetCount() == 0)
						{
							hasNullIndexes = false;
						}
					}
					else
					{
						// Slots that are null without a mark, such as ones cleared by ClearValues,
						// are overwritten rather than extended.
						this.PutValue((object) attrValue, index);
						if (attrValue == null)
						{
							nullIndexes.Add((object) (index));
							hasNullIndexes = true;
						}
					}
				}
				else
				{
					if (current is string)
					{
						ObjectList list = new ObjectList();
						list.Add(current);
						list.Add(attrValue);
						this.PutValue((object) list, index);
					}
					else if (current is ObjectList)
					{
						((ObjectList) current).Add(attrValue);
					}
				}
			}
		}

		/// <summary>
		/// Sets the value at the given position, adding nulls until it can fit the position.
		/// </summary>
		/// <param name="attrName"> The attribute name.
		/// </param>
		/// <param name="attrValue"> the value.
		/// </param>
		/// <param name="position"> The value's position.
		/// </param>
		public void SetNestedValue(string attrName, string attrValue, int position)
		{
			// Position -1 means the whole value is replaced.
			if (position == - 1)
			{
				SetValueByName(attrName, attrValue);
				return;
			}
			object current = null;
			int index = FindIndex(attrName);
			if (index == - 1 && position == 0)
			{
				SetValueByName(attrName, attrValue);
				return;
			}
			else if (index != - 1 && values.GetCount() > index)
			{
				current = values.Fetch(index);
			}
			// A single string at position > 0 becomes a list: the old value first, nulls, then the
			// new value at the position.
			if (current is ObjectList || position > 0)
			{
				ObjectList list = null;
				if (!(current is ObjectList))
				{
					list = new ObjectList();
					list.Add(current);
					while (list.GetCount() < position)
						list.Add(null);
					list.Add(attrValue);
					SetValueByName(attrName, list);
				}
				else
				{
					list = (ObjectList) current;
					// An existing list is padded until the position exists and then overwritten
					// there, not inserted into.
					while (list.GetCount() <= position)
						list.Add(null);
					list.ReplaceAt(position, attrValue);
				}
			}
			else
			{
				SetValueByName(attrName, attrValue);
			}
		}

		/// <summary>
		/// This will set the value at the key given, adding the key if it doesn't already
		/// exist.
		/// </summary>
		/// <param name="attrName"> The attribute name.
		/// </param>
		/// <param name="attrValue"> The value.
		/// </param>
		public void SetValueByName(string attrName, object attrValue)
		{
			if (!caseSensitive)
			{
				attrName = MirorelUtils.NormalizeText(attrName);
			}
			int index = FindIndex(attrName);
			if (index == - 1)
			{
				index = attributes.GetCount();
				attributes.Put(attrName, index);
			}
			this.PutValue(attrValue, index);
		}

		public void ClearValues(ObjectList names)
		{
			if (names == null)
			{
				// Passing null resets every value but keeps the names and their slots.
				values = new ObjectList();
				return;
			}
			for (int n = 0; n < names.GetCount(); n++)
			{
				string attrName = !caseSensitive ? MirorelUtils.NormalizeText((string) names.GetAt(n)):(string) names.GetAt(n);
				int index = LookupIndex(attrName, !caseSensitive);
				if (index != - 1 && values.GetCount() > index)
				{
					// Only the value is cleared; the name keeps its slot.
					values.SetAt(null, index);
				}
			}
		}

		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			for (int index = 0; index < values.GetCount(); index++)
			{
				// A slot may hold a string, a list or null; a list's values are joined by ", ", as
				// in HashAttributeStore.ToString.
				object value = values.GetAt(index);
				string text = value is ObjectList ? string.Join(", ", ((ObjectList) value).ToArray()) : (string) value;
				builder.oS("[").oS((object) index).oS("]").oS("=");
				builder.oS(text);
				builder.oS("\r\n");
			}
			return builder.ToString();
		}
	}
}
