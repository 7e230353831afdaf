using System;
using System.Collections;
using MelmeTro;

namespace OAuthClient {
	/// <summary>
	/// Exposes a stored record through the engine's item interface. Every write throws unless the
	/// wrapper was made writable.
	/// </summary>
	internal sealed class ItemWrapper : MIRORELItem
	{
		private string namespaceName;
		private string prefix;
		private Item record;
		private bool writable;
		private bool lenientLookup = true;
		
		public ItemWrapper (Item item) {
			this.record = item;
		}

		public ItemWrapper (Item item, bool isWritable) {
			this.record = item;
			this.writable = isWritable;
		}

		/// <summary>
		/// Adds an attribute with the name and value.  If there is already an attribute
		/// with this name, the value is appended.
		/// </summary>
		public void AppendAttr (string name, string value) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			// When a namespace is set, an unprefixed name gets this wrapper's prefix before it is
			// written. Reads do not add the prefix.
			if (this.namespaceName != null && name.IndexOf(":") == -1) {
				name = this.prefix + name;
			}
			this.record.AppendAttribute(name, value);
		}

		public void SetAttrItems (string name, ItemList2 values) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			if (this.namespaceName != null && name.IndexOf(":") == -1) {
				name = this.prefix + name;
			}
			this.record.SetAttributeList(name, values);
		}

		public void SetAttrValues (string name, ArrayList values) {
			if (values == null) {
				return;
			}
			ItemList2 list = null;
			if (values is ItemList2) {
				list = (ItemList2)values;
			}
			else {
				list = new ItemList2(values);
			}
			this.SetAttrItems(name, list);
		}

		/// <summary>
		/// Resets (removes) the values from the name attribute.
		/// </summary>
		public void ClearAttrs (string name) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			this.record.RemoveAttributes(name);
		}

		/// <summary>
		/// Copies all of the attributes and appends from the specified item.
		/// </summary>
		public void CopyFrom (MIRORELItem item) {
			ItemWrapper other = null;
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			if (item is ItemWrapper) {
				other = (ItemWrapper)item;
			}
			else {
				throw new MIRORELException("mirorel:item", "The item specified to copy the values from is not an MelmeTro item.");
			}
			Item source = other.GetRecord();
			// Vector-based and hash-based records store attributes differently, so a copy is
			// allowed only between the same kind.
			if (source.IsVectorBased() ^ this.record.IsVectorBased()) {
				throw new MIRORELException("mirorel:item", "You can only copy from similar items.");
			}
			if (source.IsVectorBased()) {
				// The source's map and values are set on this record, and its parents are appended
				// unless both records share one parent list.
				this.record.SetKeyIndex(source.GetKeyIndex());
				this.record.SetVectorValues(source.GetVectorValues());
				PathList targetParents = this.record.EnsureParents();
				PathList sourceParents = source.EnsureParents();
				if (targetParents != sourceParents) {
					int p = 0;
					while (p < sourceParents.Size()) {
						Item parent = (Item)sourceParents.Get(p);
						targetParents.Add(parent);
						p++;
					}
				}
			}
			else {
				this.record.SetAttributeHash(source.GetAttributeHash());
				PathList targetParents = this.record.EnsureParents();
				PathList sourceParents = source.EnsureParents();
				if (targetParents != sourceParents) {
					int r = 0;
					while (r < sourceParents.Size()) {
						Item parent = (Item)sourceParents.Get(r);
						targetParents.Add(parent);
						r++;
					}
				}
			}
		}

		/// <summary>
		/// Gets the index for the specified name.
		/// </summary>
		public int GetAttrIndex (string name) {
			return this.record.IndexOfKey(name);
		}

		/// <summary>
		/// Gets the first value of the specified attribute.
		/// </summary>
		public string GetAttr (string name) {
			return this.record.ResolveValue(name, this.lenientLookup);
		}

		/// <summary>
		/// Gets the specified value of the specified attribute.
		/// </summary>
		public string GetAttr (string name, int index) {
			// index counts from 0 here; the record's lookup is called with index + 1.
			return this.record.GetAttributeValue(name, this.lenientLookup, index + 1);
		}

		/// <summary>
		/// Gets the first value of the attribute at the specified position.
		/// </summary>
		public string GetAttr (int position) {
			return this.record.GetValueByIndex(position);
		}

		/// <summary>
		/// Gets the specified value of the specified attribute.
		/// </summary>
		public string GetAttr (int position, int index) {
			return this.record.GetVectorValue(position, index);
		}

		/// <summary>
		/// Gets the number of values of the specified attribute.
		/// </summary>
		public int GetAttrCount (string name) {
			return this.record.CountAttributeValues(name, this.lenientLookup);
		}

		/// <summary>
		/// Gets the number of values of the attribute at the specified position.
		/// </summary>
		public int GetAttrCount (int position) {
			return this.record.CountValuesAt(position);
		}

		public Item GetRecord () {
			return this.record;
		}

		/// <summary>
		/// Gets the namespace associated with the specified prefix.
		/// </summary>
		public string GetNamespace (string name) {
			return this.record.GetMetadata(name);
		}

		public bool IsWritable () {
			return this.writable;
		}

		/// <summary>
		/// Gets a list of the attribute names in the XML item.
		/// </summary>
		public string[] ListAttrs () {
			return this.ListAttrs(null);
		}

		/// <summary>
		/// Gets a list of the attribute names in the XML item with the specified
		/// namespace prefix.
		/// </summary>
		public string[] ListAttrs (string namespacePrefix) {
			ItemList2 names = this.record.FindAttributes(namespacePrefix, this.lenientLookup);
			string[] result = new string[names.Size()];
			for (int e = 0; e < names.Size(); e++) {
				result[e] = (string)names.Get(e);
			}
			return result;
		}
		
		/// <summary>
		/// Sets an attribute with the name and value.  If there is already an attribute
		/// with this name, the value is replaced.
		/// </summary>
		public void SetAttr (string name, string value) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			if (this.namespaceName != null && name.IndexOf(":") == -1) {
				name = this.prefix + name;
			}
			this.record.SetAttribute(name, value);
		}

		/// <summary>
		/// Sets the attribute value at the given position.  For single-row items the
		/// value is stored as the numbered value of the attribute.
		/// </summary>
		public void SetAttr (string name, string value, int index) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			if (this.namespaceName != null && name.IndexOf(":") == -1) {
				name = this.prefix + name;
			}
			if (this.record.IsVectorBased()) {
				this.record.SetAttributeAt(name, value, index);
				return;
			}
			else {
				// A record that is not vector-based has no value slots, so the index is written as
				// a numbered name. Index 0 becomes "name#1".
				this.record.SetAttribute(name + "#" + (index + 1), value);
			}
		}

		/// <summary>
		/// Sets the attribute value at the given position.
		/// </summary>
		public void SetAttr (int position, string value) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			this.record.SetVectorValue(position, value);
		}

		/// <summary>
		/// Sets the attribute value at the given position and index.
		/// </summary>
		public void SetAttr (int position, string value, int index) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			this.record.SetVectorValueAt(position, value, index);
		}

		public void SetNamespaceName (string name) {
			if (name != null) {
				this.namespaceName = name;
				// The prefix is stored with its colon, so later names are built by concatenation.
				// A null name leaves the namespace unchanged.
				this.prefix = name + ':';
			}
		}

		/// <summary>
		/// Sets the namespace at the given prefix.
		/// </summary>
		public void SetNamespace (string namespacePrefix, string uri) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			this.record.SetMetadata(namespacePrefix, uri);
		}

		public void SetWritable (bool value) {
			this.writable = value;
		}

		public override string ToString () {
			string html = "<table>";
			string[] names = this.ListAttrs();
			string value;
			int e = 0;
			while (e < names.Length) {
				// Attributes that fail to read are left out of the table instead of failing the
				// whole output.
				try {
					int count = this.GetAttrCount(names[e]);
					int j = 0;
					while (j < count) {
						string label = names[e];
						// The numbered form "name#n" is used only for attributes with more than
						// one value.
						if (count > 1) {
							label = label + "#" + (j + 1);
						}
						value = this.GetAttr(names[e], j);
						html += "<tr>";
						html = html + "<td>" + label + "</td>";
						html = html + "<td>" + value + "</td>";
						html += "</tr>";
						j++;
					}
				}
				catch (Exception) {
				}
				e++;
			}
			html += "</table>";
			return html;
		}

		public void UseVectorItem (bool value) {
			this.record.SetVectorBased(value);
		}

		public bool IsVectorItem () {
			return this.record.IsVectorBased();
		}

		public Hashtable GetKeyIndex () {
			return this.record.GetKeyIndex();
		}

		public void SetKeyIndex (Hashtable index) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			HeaderCollection map = null;
			if (index is HeaderCollection) {
				map = (HeaderCollection)index;
			}
			else {
				map = new HeaderCollection(index);
			}
			this.record.SetKeyIndex(map);
		}

		public ArrayList GetValues () {
			return this.record.GetVectorValues();
		}

		public void SetValues (ArrayList values) {
			if (!this.writable) {
				throw new ItemModifiedException();
			}
			ItemList2 list = null;
			if (values is ItemList2) {
				list = (ItemList2)values;
			}
			else {
				list = new ItemList2(values);
			}
			this.record.SetVectorValues(list);
		}
	}
}
