/*
 * Stores attributes in a SynchronizedHashtable that maps each key to an ObjectList of string
 * values, plus a separate prefix list used to resolve names given without a namespace. Writes by
 * name are parsed by MirorelUtils.GetCachedItemName under the store's case sensitivity, so a #n
 * suffix selects a value position counted from 1 and wildcard names are refused. Reads return
 * either a whole value list or one position, and CollectMatchingKeys provides pattern matching for
 * AttributeItem. Clone copies each value list, while SetAttributes and SetValues adopt the given
 * objects by reference.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	/*
	 * Hashtable based attribute storage with optionally case-sensitive keys.
	 * See AttributeItem for details.
	 */
	internal sealed class HashAttributeStore
	{
		/// <summary>
		/// Prefixes tried in order by FindValues for names without a colon; AttributeItem exposes
		/// this list as its values.
		/// </summary>
		private ObjectList prefixes;
		private bool caseSensitive;
		/// <summary>
		/// Each value is an ObjectList of strings. SetValue and AddValue store keys under their
		/// parsed QualifiedName.
		/// </summary>
		private SynchronizedHashtable attributes = new SynchronizedHashtable();
		
		public HashAttributeStore(bool caseSensitive)
		{
			this.caseSensitive = caseSensitive;
		}
		
		/// <summary>
		/// Each key gets a new ObjectList, but the prefix list is not copied.
		/// </summary>
		public static HashAttributeStore Clone(HashAttributeStore source)
		{
			if (source == null)
			{
				return null;
			}
			HashAttributeStore copy = new HashAttributeStore(source.IsCaseSensitive());
			ItemEnumerator keys = MirorelUtils.GetEntryEnumerator(source.attributes);
			while (keys.lA())
			{
				string key = (string) keys.lV();
				ObjectList values = new ObjectList((ObjectList) source.attributes.GetValue(key));
				copy.SetAttributeValues(key, values);
			}
			return copy;
		}
		
		/// <summary>
		/// With equal case sensitivity, each source key replaces this key's list with a copy.
		/// Otherwise each value is written through SetValue as key#1, key#2 and so on, so it is
		/// parsed under this store's rules and overwrites only those positions: Color with [red,
		/// blue] becomes Color#1=red and Color#2=blue. Names that fail to parse are skipped
		/// quietly.
		/// </summary>
		public void MergeFrom(HashAttributeStore source)
		{
			if (source == null)
			{
				return;
			}
			
			ItemEnumerator keys = MirorelUtils.GetEntryEnumerator(source.attributes);
			while (keys.lA())
			{
				string key = (string) keys.lV();
				ObjectList values = new ObjectList((ObjectList) source.attributes.GetValue(key));
				if(source.IsCaseSensitive() == IsCaseSensitive())
				{
					this.SetAttributeValues(key, values);
				}
				else 
				{
					for(int i = 0; i< values.GetCount(); i++)
					{
						SetValue(key + "#" + (i+1), (string) values.GetAt(i), true);
					}
				}
			}
		}
		
		public bool IsCaseSensitive()
		{
			return this.caseSensitive;
		}
		
		/// <summary>
		/// Switching to case-sensitive is always allowed. Switching to case-insensitive is refused
		/// once any key exists.
		/// </summary>
		public void SetCaseSensitive(bool value)
		{
			if (!value && attributes.GetCount() > 0)
			{
				throw new ProviderException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
			}
			this.caseSensitive = value;
		}
		
		/// <summary>
		/// Returns the live table, not a copy.
		/// </summary>
		public SynchronizedHashtable GetAttributes()
		{
			return attributes;
		}
		
		/// <summary>
		/// Adopts the table by reference, so the caller and this store share it.
		/// </summary>
		public void SetAttributes(SynchronizedHashtable table)
		{
			attributes = table;
		}
		
		public ObjectList GetValues()
		{
			if (prefixes == null)
			{
				prefixes = new ObjectList();
			}
			return prefixes;
		}
		
		public void SetValues(ObjectList values)
		{
			prefixes = values;
		}
		
		/// <summary>
		/// Adds each matching key to matches with an empty value. Both the namespace part and the
		/// local name must match the pattern.
		/// </summary>
		public void CollectMatchingKeys(ParsedItemName pattern, SynchronizedHashtable matches, bool inherit)
		{
			ItemEnumerator keys = MirorelUtils.GetEntryEnumerator(attributes);
			while (keys.lA())
			{
				int colon = 0;
				bool namespaceMatches = false;
				bool nameMatches = false;
				string key = (string) keys.lV();
				string prefix = "";
				string localName = "";
				// A colon counts as the namespace separator only when no '@' comes before it:
				// ns:name splits into ns and name, while a@b:c is treated as unprefixed.
				colon = key.IndexOf(':');
				if (colon != - 1)
				{
					int at = key.IndexOf('@');
					if (at >= 0 && colon > at)
					{
						colon = - 1;
					}
				}
				if (colon != - 1)
				{
					prefix = StringHelper.e(key, 0, colon);
					localName = StringHelper.Y(key, colon + 1);
				}
				else
				{
					localName = key;
				}
				// A pattern without a namespace matches only unprefixed keys, unless feature flag
				// 5 is on and the item name is "*".
				if (pattern.Namespace != null)
				{
					if (GlobMatcher.d(prefix, pattern.Namespace))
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
					if (FeatureGate.IsFeatureEnabled(5) && pattern.ItemName.Equals("*"))
					{
						namespaceMatches = true;
					}
				}
				if (pattern.ItemName != null)
				{
					if (pattern.HasWildcard)
					{
						if (GlobMatcher.d(localName, pattern.ItemName))
						{
							nameMatches = true;
						}
					}
					else if (pattern.ItemName.Equals(localName))
					{
						nameMatches = true;
					}
				}
				if (namespaceMatches & nameMatches)
				{
					ObjectList values = (ObjectList) attributes.GetValue(key);
					// Version -1 adds one entry per value, key#1 to key#n, instead of the key
					// itself.
					if (pattern.HasVersion && pattern.VersionNumber == - 1)
					{
						for (int i = 0; i < values.GetCount(); i++)
						{
							matches.Put(key + "#" + (i + 1), "");
						}
					}
					else
					{
						matches.Put(key, "");
					}
				}
			}
		}
		
		/// <summary>
		/// Tries the exact key first. A name without a colon then tries prefix:name for each prefix
		/// in order, and the first hit wins.
		/// </summary>
		public ObjectList FindValues(string name)
		{
			ObjectList values = (ObjectList) attributes.GetValue(name);
			if (values == null && prefixes != null && name.IndexOf(':') == - 1)
			{
				for (int i = 0; i < prefixes.GetCount(); i++)
				{
					string prefix = (string) prefixes.GetAt(i);
					values = (ObjectList) attributes.GetValue(prefix + ":" + name);
					if (values != null)
					{
						break;
					}
				}
			}
			return values;
		}
		
		public object GetValue(string name, int valueIndex)
		{
			ObjectList values = FindValues(name);
			if (values == null)
			{
				return null;
			}
			// A negative valueIndex asks for the single value: several values throw, otherwise
			// position 0 is read. Positions past the end give null.
			if (values.GetCount() > 1 && valueIndex < 0)
			{
				throw new ProviderException("mirorel:item", "More than one value is available for the attribute '" + name + "'. Please be explicit by using a name of the form attrname#1.");
			}
			if (valueIndex < 0)
			{
				valueIndex = 0;
			}
			if (valueIndex >= values.GetCount())
			{
				return null;
			}
			else
			{
				return values.Fetch(valueIndex);
			}
		}
		
		/// <summary>
		/// Returns false only in quiet mode or when a versioned delete targets a missing key; other
		/// failures throw.
		/// </summary>
		public bool SetValue(string name, string value, bool quiet)
		{
			ParsedItemName parsed = MirorelUtils.GetCachedItemName(name, this.caseSensitive);
			if (parsed == null)
			{
				if (quiet)
				{
					return false;
				}
				else
				{
					throw new ProviderException("mirorel:item", "Invalid attribute name: '" + name + "'.");
				}
			}
			if (parsed.HasWildcard)
			{
				if (quiet)
				{
					return false;
				}
				else
				{
					throw new ProviderException("mirorel:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");
				}
			}
			
			name = parsed.QualifiedName;
			if (parsed.HasVersion)
			{
				ObjectList values = (ObjectList) attributes.GetValue(name);
				if (values == null)
				{
					if (value != null)
					{
						values = new ObjectList();
					}
					else
					{
						return false;
					}
				}
				if (value != null)
				{
					if (parsed.VersionNumber == - 1)
					{
						values.Add(value);
					}
					else
					{
						// Positions above 32768 are refused, which keeps the padding below
						// bounded.
						if (parsed.VersionNumber > 32768)
						{
							if (quiet)
							{
								return false;
							}
							else
							{
								throw new ProviderException("mirorel:item", "An attribute cannot hold more than " + 32768 + " values.");
							}
						}
						// Pads with empty strings up to the requested position: x#3 on [a] becomes
						// [a, "", ""] and then [a, "", v].
						for (int i = values.GetCount(); i < parsed.VersionNumber; i++)
						{
							values.InsertAt("", values.GetCount());
						}
						values.SetAt(value, parsed.VersionNumber - 1);
					}
					attributes.Put(name, values);
				}
				else if (values.GetCount() >= parsed.VersionNumber && parsed.VersionNumber > 0)
				{
					values.RemoveAtIndex(parsed.VersionNumber - 1);
					if (values.GetCount() == 0)
					{
						attributes.Remove(name);
					}
				}
			}
			else
			{
				// Without a version, the whole list is replaced by one value, or the key is
				// removed when value is null.
				this.SetAttribute(name, value);
			}
			return true;
		}
		
		public void SetAttribute(string name, string value)
		{
			if (value != null)
			{
				ObjectList values = new ObjectList();
				values.InsertAt(value, 0);
				attributes.Put(name, values);
			}
			else
			{
				attributes.Remove(name);
			}
		}
		
		public void SetAttributeValues(string name, ObjectList values)
		{
			if (values != null)
			{
				attributes.Put(name, values);
			}
			else
			{
				attributes.Remove(name);
			}
		}
		
		/// <summary>
		/// Appends under the parsed qualified name. Null values are ignored, and versioned or
		/// wildcard names throw.
		/// </summary>
		public void AddValue(string name, string value)
		{
			if (value == null)
			{
				return;
			}
			ParsedItemName parsed = MirorelUtils.GetCachedItemName(name, this.caseSensitive);
			if (parsed == null)
			{
				throw new ProviderException("mirorel:item", "Invalid attribute name: '" + name + "'.");
			}
			if (parsed.HasWildcard || parsed.HasVersion)
			{
				throw new ProviderException("mirorel:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");
			}
			
			name = parsed.QualifiedName;
			ObjectList values = (ObjectList) attributes.GetValue(name);
			if (values == null)
			{
				values = new ObjectList();
			}
			values.Add(value);
			attributes.Put(name, values);
		}
		
		/// <summary>
		/// Skips name parsing, so the key is used exactly as given.
		/// </summary>
		public void AppendValue(string name, string value)
		{
			if (value != null)
			{
				ObjectList values = (ObjectList) attributes.GetValue(name);
				if (values == null)
				{
					values = new ObjectList();
				}
				values.Add(value);
				attributes.Put(name, values);
			}
		}
		
		/// <summary>
		/// Null keys replace the table with a new empty one, which also detaches any table shared
		/// through SetAttributes.
		/// </summary>
		public void RemoveValues(ObjectList keys)
		{
			if (keys == null)
			{
				attributes = new SynchronizedHashtable();
				return;
			}
			for (int i = 0; i < keys.GetCount(); i++)
			{
				attributes.Remove(keys.GetAt(i));
			}
		}
		
		/// <summary>
		/// Writes one line per key in the form key=v1, v2, followed by a space and CRLF.
		/// </summary>
		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			ItemEnumerator keys = MirorelUtils.GetEntryEnumerator(attributes);
			while (keys.lA())
			{
				string key = (string) keys.lV();
				builder.oS(key).oS("=");
				ObjectList values = FindValues(key);
				for (int i = 0; i < values.GetCount(); i++)
				{
					string value = (string) values.Fetch(i);
					builder.oS(value);
					if (i != values.GetCount() - 1)
					{
						builder.oS(", ");
					}
				}
				builder.oS(" \r\n");
			}
			return builder.ToString();
		}
	}
}
