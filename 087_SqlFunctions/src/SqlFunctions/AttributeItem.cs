/*
 * Holds named attribute values for one item in one of two backings: a HashAttributeStore keyed by
 * name, or a MirorelItem2 addressed by name or position. The isHashBased flag picks the backing,
 * and only SetHashBased switches it later. Nearly every public method checks that flag and
 * forwards to the matching store. Position-based methods throw a ProviderException on hash-backed
 * items, and table-based ones throw on vector-backed items. Lookups can fall back to a list of
 * parent items, while the searching flag stops a cycle in that parent graph from recursing
 * forever.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>This type provides the ability to store item metadata (name-value pairs), backed either by a hashtable or by a vector.</summary>

	internal partial class AttributeItem
	{
		
		/// <summary>
		/// Backing store when isHashBased is true. It is never set by the vector constructors and
		/// is set to null when SetHashBased switches to vector mode.
		/// </summary>
		private HashAttributeStore hashStore;
		
		/// <summary>
		/// Backing store when isHashBased is false. It is never set by the hash constructors and is
		/// set to null when SetHashBased switches to hash mode.
		/// </summary>
		private MirorelItem2 vectorItem;
		
		/// <summary>
		/// Re-entry guard shared by FindValues, FindValue and CollectMatches. While any of them
		/// runs on this item, a nested call on the same item returns null or adds nothing, which
		/// ends the recursion when parents form a cycle.
		/// </summary>
		private bool searching;
		
		/// <summary>
		/// Items consulted in turn when an inherited lookup finds nothing locally. AddParent,
		/// GetParents, EnsureParents and MergeFrom create it lazily.
		/// </summary>
		private ParentList parents = null;
		
		public string Name;
		
		/// <summary>
		/// Prefix-to-URI map whose prefixes pass through MirorelUtils.ToSafeLowerName. It stays
		/// null until a namespace is added or GetNamespaces is called.
		/// </summary>
		private SynchronizedHashtable namespaces = null;

		/// <summary>
		/// The default item is named "anonymous", case-insensitive and hash-backed.
		/// </summary>
		public AttributeItem () : this("anonymous", false, true)
		{
		}

		public AttributeItem(string name) : this(name, false, true)
		{
		}
		
		/// <summary>
		/// Selects the backing store every method uses. Each constructor overwrites this
		/// initializer.
		/// </summary>
		private bool isHashBased = true;

		/// <summary>
		/// Creates only the store that matches hashBased and leaves the other field null.
		/// </summary>
		public AttributeItem(string name, bool caseSensitive, bool hashBased)
		{
			Name = name;
			isHashBased = hashBased;
			if (hashBased)
			{
				this.hashStore = new HashAttributeStore(caseSensitive);
			}
			else
			{
				vectorItem = new MirorelItem2(caseSensitive);
			}
		}
		
		/// <summary>
		/// Adopts the given store as is, without copying it.
		/// </summary>
		public AttributeItem(string name, HashAttributeStore store)
		{
			Name = name;
			isHashBased = true;
			this.hashStore = store;
		}
		
		/// <summary>
		/// Adopts the given vector item as is, without copying it.
		/// </summary>
		public AttributeItem(string name, MirorelItem2 item)
		{
			Name = name;
			isHashBased = false;
			vectorItem = item;
		}
		
		/// <summary>
		/// Deep copy: the hash branch gives each key a new value list through
		/// HashAttributeStore.Clone, and the vector branch uses MirorelItem2.DeepCopy.
		/// </summary>
		public static AttributeItem Clone(AttributeItem source, bool withParents)
		{
			AttributeItem copy = null;
			
			if (source.IsHashBased())
			{
				copy = new AttributeItem(source.Name, HashAttributeStore.Clone(source.hashStore));
			}
			else
			{
				copy = new AttributeItem(source.Name, MirorelItem2.DeepCopy(source.vectorItem));
			}
			
			// The copy gets its own new ParentList object rather than the source's, so
			// ClearParents on one item does not empty the other's list.
			if (withParents && source.parents != null)
			{
				copy.parents = new ParentList();
				copy.parents.b(source.parents);
			}
			
			// Namespaces are re-added through AddNamespace, so prefixes are normalized again and
			// blank entries are skipped.
			if (source.namespaces != null)
			{
				ItemEnumerator keys = MirorelUtils.GetEntryEnumerator(source.namespaces);
				while (keys.lA())
				{
					string prefix = (string) keys.lV();
					copy.AddNamespace(prefix, (string) source.namespaces.GetValue(prefix));
				}
			}
			
			// Copies the value list into a new ObjectList so that a later AddValue on the copy
			// does not reach the source.
			ObjectList sourceValues = source.GetValues();
			copy.SetValues(sourceValues == null ? null : new ObjectList(sourceValues));
			
			return copy;
		}
		
		/// <summary>
		/// Shallower than Clone. For hash items the new store shares the source's attribute table
		/// and value list, because SetAttributes and SetValues keep the references. With
		/// withParents the parent list object is shared, and namespaces are never carried over.
		/// </summary>
		public static AttributeItem Duplicate(AttributeItem source, bool withParents)
		{
			string name = source.Name;
			bool hashBased = source.IsHashBased();
			AttributeItem result = null;
			if (hashBased)
			{
				// HasAttributes returns the source's case-sensitivity flag, so the new store keeps
				// the same key comparison.
				HashAttributeStore store = new HashAttributeStore(source.HasAttributes());
				try
				{
					store.SetAttributes(source.GetAttributeTable());
				}
				catch (ProviderException)
				{
				}
				result = new AttributeItem(name, store);
				result.SetValues(source.GetValues());
			}
			else
			{
				// The vector branch relies on MirorelItem2.Clone alone and does not call
				// SetValues.
				MirorelItem2 item = MirorelItem2.Clone(source.vectorItem);
				result = new AttributeItem(name, item);
			}
			
			if (withParents)
			{
				result.parents = source.parents;
			}
			
			return result;
		}
		
		/// <summary>
		/// Overwrites this item in place with the same sharing as Duplicate. Namespaces already on
		/// this item are kept, and parents change only when withParents is true.
		/// </summary>
		public void CopyFrom(AttributeItem source, bool withParents)
		{
			Name = source.Name;
			
			if (source.IsHashBased())
			{
				HashAttributeStore store = new HashAttributeStore(source.HasAttributes());
				try
				{
					store.SetAttributes(source.GetAttributeTable());
				}
				catch (ProviderException)
				{
				}
				isHashBased = true;
				this.hashStore = store;
			}
			else
			{
				MirorelItem2 item = MirorelItem2.Clone(source.vectorItem);
				Name = source.Name;
				isHashBased = false;
				vectorItem = item;
			}
			
			if (withParents)
			{
				parents = source.parents;
			}
			
			// Runs after the store is replaced, so the values land on the new backing. For a hash
			// source the list object itself is shared.
			SetValues(source.GetValues());
		}
		
		/// <summary>
		/// Builds a new item with the same name, case sensitivity and backing, holding only the
		/// keys that pattern matches; with inherit, keys from parents are included. Hash items copy
		/// each matched key's full value list into a new list, while vector items store one value
		/// per key taken from GetFirstValue.
		/// </summary>
		public virtual AttributeItem SelectAttributes(string pattern, bool inherit)
		{
			bool caseSensitive = false;
			if (isHashBased)
			{
				caseSensitive = this.hashStore.IsCaseSensitive();
			}
			else
			{
				caseSensitive = vectorItem.IsCaseSensitive();
			}
			
			AttributeItem result = new AttributeItem(Name, caseSensitive, isHashBased);
			
			ObjectList keys = this.MatchKeys(pattern, inherit);
			for (int i = 0; i < keys.GetCount(); i++)
			{
				string key = (string) keys.GetAt(i);
				if (isHashBased)
				{
					result.ReplaceAttributeValues(key, new ObjectList(this.FindValues(key, inherit)));
				}
				else
				{
					result.AddAttribute(key, this.GetFirstValue(key, inherit));
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns the backing store's case-sensitivity flag, not whether any attribute exists.
		/// </summary>
		public bool HasAttributes()
		{
			if (isHashBased)
			{
				return this.hashStore.IsCaseSensitive();
			}
			else
			{
				return vectorItem.IsCaseSensitive();
			}
		}
		
		public void SetCaseSensitive(bool caseSensitive)
		{
			if (isHashBased)
			{
				this.hashStore.SetCaseSensitive(caseSensitive);
			}
			else
			{
				vectorItem.SetCaseSensitive(caseSensitive);
			}
		}
		
		/// <summary>
		/// A parent already in the list, as decided by Contains, is ignored, so each parent is
		/// added once.
		/// </summary>
		public virtual void AddParent(AttributeItem parent)
		{
			if (parents == null)
			{
				parents = new ParentList();
			}
			else if (parents.Contains(parent))
			{
				return;
			}
			parents.Add(parent);
		}
		
		/// <summary>
		/// Never returns null, because it creates an empty list on first use, like EnsureParents.
		/// </summary>
		public virtual ParentList GetParents()
		{
			if (parents == null)
			{
				parents = new ParentList();
			}
			return parents;
		}
		
		public virtual void SetParents(ParentList list)
		{
			parents = list;
		}
		
		/// <summary>
		/// Empties the existing list object, which also affects any item sharing it through
		/// Duplicate, CopyFrom, SetParents or AssignParents.
		/// </summary>
		public virtual void ClearParents()
		{
			if (parents != null)
			{
				parents.Clear();
			}
		}
		
		/// <summary>
		/// Appends to the key's values instead of replacing them. In hash mode null values are
		/// ignored, and names with a version or wildcard throw.
		/// </summary>
		public virtual void SetAttribute(string name, string value)
		{
			if (isHashBased)
			{
				this.hashStore.AddValue(name, value);
			}
			else
			{
				vectorItem.AddValue(name, value);
			}
		}
		
		/// <summary>
		/// A null, "*" or "*:*" pattern passes null keys, which in hash mode replaces the whole
		/// table. Other patterns remove only keys matched on this item itself, never inherited
		/// ones.
		/// </summary>
		public virtual void RemoveAttributes(string pattern)
		{
			ObjectList keys = null;
			if (pattern != null && !pattern.Equals("*") && !pattern.Equals("*:*"))
			{
				keys = this.MatchKeys(pattern, false);
			}
			if (isHashBased)
			{
				this.hashStore.RemoveValues(keys);
			}
			else
			{
				vectorItem.ClearValues(keys);
			}
		}
		
		public SynchronizedHashtable GetAttributeTable()
		{
			if (isHashBased)
			{
				return this.hashStore.GetAttributes();
			}
			else
			{
				throw new ProviderException("mirorelVectorItem", "The attribute hash is not available for the Vector items.");
			}
		}
		
		/// <summary>
		/// In hash mode this is the store's prefix list, which HashAttributeStore.FindValues tries
		/// for names without a colon; the store creates it empty on first call.
		/// </summary>
		public ObjectList GetValues()
		{
			if (isHashBased)
			{
				return this.hashStore.GetValues();
			}
			else
			{
				return vectorItem.GetNamespaces();
			}
		}
		
		/// <summary>
		/// Appends to the live list, so every item sharing that list sees the new entry.
		/// </summary>
		public void AddValue(string value)
		{
			GetValues().Add(value);
		}
		
		public void SetValues(ObjectList values)
		{
			if (isHashBased)
			{
				this.hashStore.SetValues(values);
			}
			else
			{
				vectorItem.SetNamespaces(values);
			}
		}
		
		/// <summary>
		/// Merges the store of the same kind from other. A hash item given a vector item passes a
		/// null store, which HashAttributeStore.MergeFrom ignores. Namespaces and values are not
		/// merged.
		/// </summary>
		public virtual void MergeFrom(AttributeItem other, bool withParents)
		{
			if (isHashBased)
			{
				this.hashStore.MergeFrom(other.hashStore);
			}
			else
			{
				vectorItem.MergeFrom(other.vectorItem);
			}
			
			if (withParents && other.parents != null)
			{
				if (parents == null)
				{
					parents = new ParentList();
				}
				parents.b(other.parents);
			}
		}
		
		public int GetKeyIndex(string name)
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Using a key index is not applicable for a hashtable based item.");
			}
			
			return vectorItem.GetIndex(name);
		}
		
		/// <summary>
		/// Reads the first value with inheritance turned on.
		/// </summary>
		public string GetValue(string name)
		{
			return this.GetFirstValue(name, true);
		}
		
		public virtual string GetFirstValue(string name, bool inherit)
		{
			if (isHashBased)
			{
				// In hash mode a name that fails to parse yields null instead of throwing.
				ParsedItemName parsed = MirorelUtils.GetCachedItemName(name, this.hashStore.IsCaseSensitive());
				if (parsed == null)
				{
					return null;
				}
				else
				{
					return this.GetParsedValue(parsed, inherit);
				}
			}
			else
			{
				return (string) FindValue(name, inherit, - 1);
			}
		}
		
		/// <summary>
		/// Interprets a parsed name three ways: a wildcard counts matching keys, a version selects
		/// or counts values, and a plain name must have at most one value.
		/// </summary>
		public virtual string GetParsedValue(ParsedItemName parsed, bool inherit)
		{
			string result = null;
			ObjectList values = null;
			if (parsed.HasWildcard)
			{
				SynchronizedHashtable matches = new SynchronizedHashtable();
				CollectMatches(parsed, matches, inherit);
				// With a wildcard, the result is the number of distinct matching keys as a string,
				// such as "3", never a value.
				result = "" + matches.GetCount();
			}
			else
			{
				values = this.FindValues(parsed.QualifiedName, inherit);
				if (values != null)
				{
					if (parsed.HasVersion)
					{
						// Version -1 returns the value count as a string. A positive version n
						// returns the nth value, counting from 1, or null when fewer exist: for
						// ["a","b"], x#2 gives "b" and x#3 gives null.
						if (parsed.VersionNumber == - 1)
						{
							result = values.GetCount() + "";
						}
						else if (values.GetCount() >= parsed.VersionNumber)
						{
							result = (string) values.GetAt(parsed.VersionNumber - 1);
						}
					}
					else
					{
						// Without a version, two or more values throw, one value is returned, and
						// none gives null.
						if (values.GetCount() > 1)
						{
							throw new ProviderException("mirorel:item", "More than one value is available for the attribute '" + parsed.ItemName + "'. Please be explicit by using a name of the form attrname#1.");
						}
						if (values.GetCount() == 1)
						{
							result = (string) values.GetAt(0);
						}
					}
				}
			}
			
			return result;
		}
		
		public string GetValueAt(string name, int valueIndex)
		{
			return this.GetIndexedValue(name, true, valueIndex);
		}
		
		/// <summary>
		/// valueIndex counts from 1 for the caller and is made 0-based here, so passing 2 reads
		/// stored position 1. In hash mode, names with a version or wildcard are rejected.
		/// </summary>
		public virtual string GetIndexedValue(string name, bool inherit, int valueIndex)
		{
			if (valueIndex == 0)
			{
				throw new ProviderException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
			}
			valueIndex--;
			string result = null;
			if (isHashBased)
			{
				ParsedItemName parsed = MirorelUtils.GetCachedItemName(name, this.hashStore.IsCaseSensitive());
				if (parsed == null || parsed.HasVersion || parsed.HasWildcard)
				{
					throw new ProviderException("mirorel:item", "Invalid attribute name: '" + name + "'.");
				}
				result = (string) FindValue(parsed.QualifiedName, inherit, valueIndex);
			}
			else
			{
				result = (string) FindValue(name, inherit, valueIndex);
			}
			return result;
		}
		
		/// <summary>
		/// Vector-only read by position. Out-of-range positions and empty slots give null, a slot
		/// holding several values throws, and any slot type other than string or ObjectList throws.
		/// </summary>
		public virtual string GetValueByIndex(int index)
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			
			if (index < 0 || index >= vectorItem.GetValues().GetCount())
			{
				return null;
			}
			
			if (vectorItem.GetValueAt(index) is ObjectList)
			{
				throw new ProviderException("mirorel:item", "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");
			}
			else if (vectorItem.GetValueAt(index) is string)
			{
				return (string) vectorItem.GetValueAt(index);
			}
			else if (vectorItem.GetValueAt(index) == null)
			{
				return null;
			}
			else
			{
				throw new ProviderException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorItem.GetValueAt(index).GetType().Name);
			}
		}
		
		/// <summary>
		/// Vector-only read of one value inside a slot; hash items throw.
		/// </summary>
		public virtual string GetValueAtIndex(int index, int valueIndex)
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			
			return vectorItem.GetStringAt(index, valueIndex);
		}
		
		public int CountValues(string name)
		{
			return this.CountValuesIn(name, true);
		}
		
		/// <summary>
		/// In hash mode a versioned name counts 1 when that position exists and otherwise the full
		/// count: with three values, x#2 gives 1 and x#5 gives 3. Wildcard names throw here rather
		/// than being counted as in GetParsedValue.
		/// </summary>
		public virtual int CountValuesIn(string name, bool inherit)
		{
			int count = 0;
			ObjectList values = null;
			bool caseSensitive = isHashBased ? this.hashStore.IsCaseSensitive() : vectorItem.IsCaseSensitive();
			if (isHashBased)
			{
				ParsedItemName parsed = MirorelUtils.GetCachedItemName(name, caseSensitive);
				if (parsed == null || parsed.HasWildcard)
				{
					throw new ProviderException("mirorel:item", "Invalid attribute name: '" + name + "'.");
				}
				values = this.FindValues(parsed.QualifiedName, inherit);
				if (values != null)
				{
					if (parsed.HasVersion && values.GetCount() >= parsed.VersionNumber)
					{
						count = 1;
					}
					else
					{
						count = values.GetCount();
					}
				}
			}
			else
			{
				values = this.FindValues(name, inherit);
				if (values != null)
				{
					count = values.GetCount();
				}
			}
			return count;
		}
		
		/// <summary>
		/// Counts a vector slot: a list gives its size, a string 1, and null or out of range 0.
		/// </summary>
		public virtual int CountValuesAt(int index)
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			
			if (index < 0 || index >= vectorItem.GetValues().GetCount())
			{
				return 0;
			}
			
			if (vectorItem.GetValueAt(index) is ObjectList)
			{
				return ((ObjectList) vectorItem.GetValueAt(index)).GetCount();
			}
			else if (vectorItem.GetValueAt(index) is string)
			{
				return 1;
			}
			else if (vectorItem.GetValueAt(index) == null)
			{
				return 0;
			}
			else
			{
				throw new ProviderException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorItem.GetValueAt(index).GetType().Name);
			}
		}
		
		/// <summary>
		/// Reads position 0 and turns any ProviderException into null. In hash mode a key with
		/// several values therefore returns its first value instead of throwing.
		/// </summary>
		public virtual string TryGetValue(string name, bool inherit)
		{
			try
			{
				return (string) FindValue(name, inherit, 0);
			}
			catch (ProviderException)
			{
				return null;
			}
		}
		
		/// <summary>
		/// Looks locally first, then asks the parents in turn until one returns a list. A child's
		/// key hides the same key on its parents, and each parent searches its own parents before
		/// the next one is tried.
		/// </summary>
		public virtual ObjectList FindValues(string name, bool inherit)
		{
			ObjectList values = null;
			if (!this.searching)
			{
				this.searching = true;
				try
				{
					if (isHashBased)
					{
						values = this.hashStore.FindValues(name);
					}
					else
					{
						values = vectorItem.GetAllValues(name);
					}
					if (values == null & inherit && parents != null)
					{
						for (int i = 0; i < parents.X(); i++)
						{
							values = ((AttributeItem) parents.k(i)).FindValues(name, inherit);
							if (values != null)
							{
								break;
							}
						}
					}
				}
				finally
				{
					this.searching = false;
				}
			}
			return values;
		}
		
		/// <summary>
		/// Uses the same local-then-parents order as FindValues, but for one 0-based position. In
		/// hash mode -1 means the single value.
		/// </summary>
		public virtual object FindValue(string name, bool inherit, int valueIndex)
		{
			object value = null;
			if (!this.searching)
			{
				this.searching = true;
				try
				{
					if (isHashBased)
					{
						value = this.hashStore.GetValue(name, valueIndex);
					}
					else
					{
						value = vectorItem.GetAttributeValue(name, valueIndex);
					}
					if (value == null & inherit && parents != null)
					{
						for (int i = 0; i < parents.X(); i++)
						{
							value = ((AttributeItem) parents.k(i)).FindValue(name, inherit, valueIndex);
							if (value != null)
							{
								break;
							}
						}
					}
				}
				finally
				{
					this.searching = false;
				}
			}
			return value;
		}
		
		/// <summary>
		/// Same as GetParents: never returns null.
		/// </summary>
		public virtual ParentList EnsureParents()
		{
			if (parents == null)
			{
				parents = new ParentList();
			}
			return parents;
		}
		
		public ObjectList SelectValues(string pattern)
		{
			return this.MatchKeys(pattern, true);
		}
		
		/// <summary>
		/// Unlike FindValues, this visits every parent even after matches are found, so keys from
		/// the whole parent graph are collected. The hashtable keeps each key once.
		/// </summary>
		private void CollectMatches(ParsedItemName pattern, SynchronizedHashtable matches, bool inherit)
		{
			if (!this.searching)
			{
				this.searching = true;
				try
				{
					if (isHashBased)
					{
						this.hashStore.CollectMatchingKeys(pattern, matches, inherit);
					}
					else
					{
						vectorItem.CollectMatches(pattern, matches, inherit);
					}
					if (inherit && parents != null)
					{
						for (int i = 0; i < parents.X(); i++)
						{
							((AttributeItem) parents.k(i)).CollectMatches(pattern, matches, inherit);
						}
					}
				}
				finally
				{
					this.searching = false;
				}
			}
		}
		
		/// <summary>
		/// A null pattern means "*:*", and a pattern that fails to parse gives an empty list.
		/// Matches are gathered in a hashtable first, so a key found on several parents is returned
		/// once.
		/// </summary>
		public virtual ObjectList MatchKeys(string pattern, bool inherit)
		{
			if (pattern == null)
			{
				pattern = "*:*";
			}
			
			SynchronizedHashtable matches = new SynchronizedHashtable();
			bool caseSensitive = isHashBased ? this.hashStore.IsCaseSensitive() : vectorItem.IsCaseSensitive();
			
			ParsedItemName parsed = MirorelUtils.GetCachedItemName(pattern, caseSensitive);
			if (parsed == null)
			{
				return new ObjectList();
			}
			
			CollectMatches(parsed, matches, inherit);
			ObjectList keys = new ObjectList();
			ItemEnumerator entries = MirorelUtils.GetEntryEnumerator(matches);
			while (entries.lA())
			{
				keys.Add(entries.lV());
			}
			
			return keys;
		}
		
		/// <summary>
		/// Quiet write: invalid names return false instead of throwing, and any ProviderException
		/// raised anyway is also turned into false.
		/// </summary>
		public virtual bool TrySetAttribute(string name, string value)
		{
			try
			{
				return SetValueInternal(name, value, - 1, true);
			}
			catch (ProviderException)
			{
			}
			return false;
		}
		
		/// <summary>
		/// The index -1 reaches only the vector store; the hash store takes no index.
		/// </summary>
		public virtual void AddAttribute(string name, string value)
		{
			SetValueInternal(name, value, - 1, false);
		}
		
		public virtual void SetAttributeAt(string name, string value, int index)
		{
			SetValueInternal(name, value, index, false);
		}
		
		/// <summary>
		/// In hash mode the name is validated, then the given list is stored by reference under
		/// parsed.FullName.
		/// </summary>
		public void SetAttributeList(string name, ObjectList values)
		{
			if (isHashBased)
			{
				ParsedItemName parsed = MirorelUtils.GetCachedItemName(name, this.hashStore.IsCaseSensitive());
				if (parsed == null || parsed.HasVersion || parsed.HasWildcard)
				{
					throw new ProviderException("mirorel:item", "Invalid attribute name: '" + name + "'.");
				}
				this.ReplaceAttributeValues(parsed.FullName, values);
			}
			else
			{
				this.ReplaceAttributeValues(name, values);
			}
		}
		
		/// <summary>
		/// Only the vector store receives index; quiet decides whether a bad name returns false or
		/// throws.
		/// </summary>
		private bool SetValueInternal(string name, string value, int index, bool quiet)
		{
			if (isHashBased)
			{
				return this.hashStore.SetValue(name, value, quiet);
			}
			else
			{
				return vectorItem.SetNestedAt(name, value, index, quiet);
			}
		}
		
		/// <summary>
		/// Refuses slots that hold several values; SetValueByIndexAt writes inside such a slot.
		/// </summary>
		public virtual void SetValueByIndex(int index, string value)
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			else if (vectorItem.GetValueAt(index) is ObjectList)
			{
				throw new ProviderException("mirorel:item", "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the getAttr(index, arrayIndex, aval) method.");
			}
			
			vectorItem.SetValueAt(value, index);
		}
		
		public virtual void SetValueByIndexAt(int index, string value, int valueIndex)
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			
			vectorItem.AppendAt(value, index, valueIndex);
		}
		
		public virtual void AssignParents(ParentList list)
		{
			parents = list;
		}
		
		/// <summary>
		/// In hash mode this replaces all values with one, or removes the key when value is null.
		/// </summary>
		public virtual void ReplaceAttribute(string name, string value)
		{
			if (isHashBased)
			{
				this.hashStore.SetAttribute(name, value);
			}
			else
			{
				vectorItem.SetNestedValue(name, value, - 1);
			}
		}
		
		/// <summary>
		/// Does nothing on vector items.
		/// </summary>
		public virtual void SetHashAttribute(string name, string value)
		{
			if (isHashBased)
			{
				this.hashStore.SetAttribute(name, value);
			}
		}
		
		public virtual void ReplaceAttributeValues(string name, ObjectList values)
		{
			if (isHashBased)
			{
				this.hashStore.SetAttributeValues(name, values);
			}
			else
			{
				vectorItem.SetValueByName(name, values);
			}
		}
		
		/// <summary>
		/// Adopts the table by reference; vector items throw.
		/// </summary>
		public void SetAttributeTable(SynchronizedHashtable table)
		{
			if (isHashBased)
			{
				this.hashStore.SetAttributes(table);
			}
			else
			{
				throw new ProviderException("mirorelVectorItem", "Hashes are not supported in vector based items.");
			}
		}
		
		public override string ToString()
		{
			if (isHashBased)
			{
				return this.hashStore.ToString();
			}
			else
			{
				return vectorItem.ToString();
			}
		}
		
		/// <summary>
		/// The parameter is true for vector mode. An actual switch discards all attributes and
		/// creates an empty case-insensitive store, while parents, namespaces and Name are kept.
		/// </summary>
		public void SetHashBased(bool vectorBased)
		{
			if (isHashBased != !vectorBased)
			{
				isHashBased = !vectorBased;
				if (isHashBased)
				{
					this.hashStore = new HashAttributeStore(false);
					vectorItem = null;
				}
				else
				{
					this.hashStore = null;
					vectorItem = new MirorelItem2(false);
				}
			}
		}
		
		public SynchronizedHashtable GetKeyIndexes()
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Getting key index is not applicable for a hashtable based item.");
			}
			else
			{
				return vectorItem.GetAttributes();
			}
		}
		
		public void SetKeyIndexes(SynchronizedHashtable indexes)
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Setting key index is not applicable for a hashtable based item.");
			}
			else
			{
				vectorItem.SetAttributes(indexes);
			}
		}
		
		public bool IsVectorBased()
		{
			return !isHashBased;
		}
		
		public ObjectList GetVectorValues()
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Getting values is not applicable for a hashtable based item.");
			}
			else
			{
				return vectorItem.GetValues();
			}
		}
		
		public void SetVectorValues(ObjectList values)
		{
			if (isHashBased)
			{
				throw new ProviderException("mirorelHashItem", "Setting values is not applicable for a hashtable based item.");
			}
			else
			{
				vectorItem.SetValues(values);
			}
		}
		
		public bool IsHashBased()
		{
			return isHashBased;
		}
		
		/// <summary>
		/// Returns null when the prefix normalizes to null or no namespace has ever been added.
		/// </summary>
		public virtual string GetNamespaceUri(string prefix)
		{
			string key = null;
			if ((key = MirorelUtils.ToSafeLowerName(prefix)) == null)
			{
				return null;
			}
			if (namespaces == null)
			{
				return null;
			}
			return (string) namespaces.GetValue(key);
		}
		
		public virtual SynchronizedHashtable GetNamespaces()
		{
			if (namespaces == null)
			{
				namespaces = new SynchronizedHashtable();
			}
			return namespaces;
		}
		
		/// <summary>
		/// Blank prefixes or URIs are skipped without error. An existing prefix gets its URI
		/// replaced.
		/// </summary>
		public virtual void AddNamespace(string prefix, string uri)
		{
			if (!MirorelUtils.IsBlank(prefix) && !MirorelUtils.IsBlank(uri))
			{
				if ((prefix = MirorelUtils.ToSafeLowerName(prefix)) != null)
				{
					if (namespaces == null)
					{
						namespaces = new SynchronizedHashtable();
					}
					namespaces.Put(prefix, uri);
				}
			}
		}
		
		/// <summary>
		/// Removes the mapping only when its current URI equals uri exactly.
		/// </summary>
		public virtual void RemoveNamespace(string prefix, string uri)
		{
			if (namespaces != null && !MirorelUtils.IsBlank(prefix) && !MirorelUtils.IsBlank(uri))
			{
				if ((prefix = MirorelUtils.ToSafeLowerName(prefix)) != null)
				{
					string current = (string) namespaces.GetValue(prefix);
					if (current != null && current.Equals(uri))
					{
						namespaces.Remove(prefix);
					}
				}
			}
		}
		
	}
	
}
