namespace DataAccess
{
	/// <summary>
	/// An item of the script engine: a name, its attributes and values (a MirorelItem) and the items under it
	/// (o). The value methods that AttributeAdapter overrides read and write the MirorelItem; names take the
	/// form "namespace:name#n" (AttributeKeys.oY), where #n is the n-th value (from 1). MirorelItemView and the
	/// script elements call them by short names (jO, rI, sZ, jy, jX, E, sd, ...), mapped one line each.
	/// </summary>
	internal partial class DataItem
	{
		private string name;
		private MirorelItem item;
		private ObjectList2 children = new ObjectList2();

		public DataItem() : this("", new MirorelItem())
		{
		}

		public DataItem(string name, MirorelItem item)
		{
			this.name = name;
			this.item = item ?? new MirorelItem();
		}

		public string GetName() { return name; }

		// The flag that the copies and CopyFrom take is not shown by their callers and is not used.

		/// <summary>A copy of the item with its own name map, value list (its list values shared) and namespace declarations, and its items.</summary>
		public static DataItem Y(DataItem source, bool flag)
		{
			DataItem copy = new DataItem(source.name, MirorelItem.Copy(source.item));
			copy.children.AddRange(source.children);
			if (source.namespaces != null)
				copy.namespaces = new System.Collections.Hashtable(source.namespaces);
			return copy;
		}

		/// <summary>A new item over the same attributes, values, namespace declarations and items as the source.</summary>
		public static DataItem i(DataItem source, bool flag)
		{
			DataItem copy = new DataItem(source.name, MirorelItem.ShallowCopy(source.item));
			copy.children = source.children;
			copy.namespaces = source.namespaces;
			return copy;
		}

		/// <summary>Adds the values of the source item by attribute name (all of them when this item is empty) and its items.</summary>
		public virtual void CopyFrom(DataItem source, bool flag)
		{
			item.MergeFrom(source.item);
			if (source.children != children)
				children.AddRange(source.children);
		}

		/// <summary>The n-th value (from 1) of the attribute, or null.</summary>
		public virtual string GetNthValue(string attribute, bool lookup, int n)
		{
			if (n <= 0)
				throw new ProviderException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
			return (string)item.GetValueAt(attribute, n - 1);
		}

		public virtual int CountValues(string attribute, bool lookup)
		{
			ObjectList values = item.GetValueList(attribute);
			return values == null ? 0 : values.f();
		}

		/// <summary>The value of the attribute; "name#n" is its n-th value; several values need the #n form.</summary>
		public virtual string GetValue(string attribute, bool lookup)
		{
			AttributeFilter spec = AttributeKeys.oY(attribute);
			if (spec != null && spec.X && spec.o > 0)
				return GetNthValue(spec.D, lookup, spec.o);
			return (string)item.GetValueAt(attribute, -1);
		}

		public virtual ObjectList GetList(string attribute, bool lookup)
		{
			return item.GetValueList(attribute);
		}

		public virtual void SetList(string attribute, ObjectList values)
		{
			item.SetValueByName(attribute, values);
		}

		/// <summary>Sets the value in place of the attribute's values; "name#n" sets the n-th value.</summary>
		public virtual void SetValue(string attribute, string value)
		{
			AttributeFilter spec = AttributeKeys.oY(attribute);
			if (spec != null && spec.X && spec.o > 0)
				item.SetIndexedValue(spec.D, value, spec.o - 1);
			else
				item.SetValueByName(attribute, value);
		}

		/// <summary>The attribute names that match the pattern ("namespace:name", wildcards allowed; null is all).</summary>
		public virtual ObjectList GetNames(string pattern, bool lookup)
		{
			ColumnIndex found = new ColumnIndex();
			AttributeFilter spec = AttributeKeys.oY(pattern ?? "*");
			if (spec != null)
				item.ApplyFilter(spec, found, lookup);
			ObjectList names = new ObjectList();
			DictionaryEnumerator keys = found.GetCursor();
			while (keys.HasValue())
				names.Add(keys.GetValue());
			return names;
		}

		/// <summary>Sets the value only when the item has no attribute of that name.</summary>
		public virtual void Touch(string attribute, string value)
		{
			if (item.IndexOfName(attribute) == -1)
				SetValue(attribute, value);
		}

		/// <summary>Sets the attribute back to the one value given.</summary>
		public virtual void ResetValue(string attribute, string value)
		{
			item.SetValueByName(attribute, value);
		}

		public virtual bool TrySetValue(string attribute, string value)
		{
			try
			{
				SetValue(attribute, value);
				return true;
			}
			catch (ProviderException)
			{
				return false;
			}
		}

		public virtual void SetValueOrThrow(string attribute, string value)
		{
			SetValue(attribute, value);
		}

		/// <summary>Adds the value to the attribute's values.</summary>
		public virtual void AppendValue(string attribute, string value)
		{
			item.SetValue(attribute, value);
		}

		/// <summary>The value as stored when it is one text, else null.</summary>
		public virtual string GetRawValue(string attribute)
		{
			return item.GetValue(attribute) as string;
		}

		public virtual void RemoveValue(string attribute)
		{
			item.SetValueByName(attribute, null);
		}

		public virtual ColumnIndex CreateCollection()
		{
			return new ColumnIndex();
		}

		// The item's parts as MirorelItemView and the iterators reach them.
		public MirorelItem w() { return item; }
		public void IT(MirorelItem value) { item = value; }
		public bool l() { return item.IsCaseSensitive(); }
		public void Ia(bool caseSensitive) { item.SetCaseSensitive(caseSensitive); }
		public ColumnIndex n() { return item.GetAttributes(); }
		public void ID(ColumnIndex names) { item.SetAttributes(names); }
		public ObjectList R() { return item.GetValues(); }
		public void IC(ObjectList values) { item.SetValues(values); }
		public ObjectList2 o() { return children; }
		public string E(int index) { return item.GetValueByIndex(index) as string; }
		public string jO(int index, int valueIndex) { return item.GetStringAt(index, valueIndex); }

		// The value methods under the names of their callers, one line each.
		public string jO(string attribute, bool lookup) { return GetValue(attribute, lookup); }
		public string rI(string attribute, bool lookup, int n) { return GetNthValue(attribute, lookup, n); }
		public int sZ(string attribute, bool lookup) { return CountValues(attribute, lookup); }
		public int x(string attribute) { return CountValues(attribute, true); }
		public int g(string attribute) { return CountValues(attribute, true); }
		public string U(string attribute) { return GetValue(attribute, true); }
		public string U(string attribute, bool lookup) { return GetValue(attribute, lookup); }

		/// <summary>The number of values at an attribute index (a slot holds one text, a list or nothing).</summary>
		public int J(int index)
		{
			object slot = item.GetValueByIndex(index);
			return slot is ObjectList ? ((ObjectList)slot).f() : slot == null ? 0 : 1;
		}
		public ObjectList jy(string pattern, bool lookup) { return GetNames(pattern, lookup); }
		public ObjectList jX(string attribute, bool lookup) { return GetList(attribute, lookup); }
		public void E(string attribute, ObjectList values) { SetList(attribute, values); }
		public void jH(string attribute, string value) { SetValue(attribute, value); }
		public void sd(DataItem source, bool flag) { CopyFrom(source, flag); }
		public void jQ(string attribute, string value) { SetValueOrThrow(attribute, value); }
		public void rm(string attribute, string value, int index) { item.SetIndexedValue(attribute, value, index); }
		public void jQ(int index, string value) { item.SetValueAt(value, index); }

		/// <summary>Removes the attributes whose names match the pattern (all of them for null).</summary>
		public void XtL(string pattern)
		{
			ObjectList names = GetNames(pattern, true);
			for (int k = 0; k < names.f(); k++)
				RemoveValue((string)names.h(k));
		}
	}
}
