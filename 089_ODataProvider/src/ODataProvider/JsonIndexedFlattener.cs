/*
 * Adds indexed column mapping to XML flattening. Alongside PathBuilder it keeps indexedPath, which
 * can carry the position of repeated elements, so mapped keys such as 'a/b[1]/c' can address one
 * occurrence. SetAttributeMap scans the mapped keys once to set hasTrailingIndex, hasIndexedPaths
 * and hasInnerIndexes and to fill indexAliases, and these flags gate the extra lookups in
 * SaveFlattenedValue and WriteElement. StartElement extends indexedPath before writing attributes,
 * which is why WriteAttributes checks attributesReady; EndElement calls indexedPath.m() after the
 * base handling.
 */
namespace ODataProvider
{
	using System;

	internal partial class JsonIndexedFlattener : XmlStream
	{
		public override void SetAttributeMap(ArgumentList map)
		{
			// The key scan mirrors SetAggregateMap in the aggregates subclass but sets the
			// attribute-map flags used by this class.
			this.ApplyAttributeMap(map, false);
			if (this.HasAttributes)
			{
				KeyEnumerator keys = this.AttributeMap.m();
				while (keys.OUI())
				{
					string path = (string)keys.OUL();
					string attribute = "";
					int at = path.IndexOf('@');
					if (at > 0)
					{
						attribute = StringUtil2.d(path, at);
						path = StringUtil2.d(path, 0, at);
					}
					if (!this.hasTrailingIndex && path.EndsWith("]"))
					{
						this.hasTrailingIndex = true;
					}
					if (path.IndexOf('[') > 0)
					{
						this.hasIndexedPaths = true;
						// For 'a[0]/b' (length 6) IndexOf gives 1, below 3, so it counts as an
						// inner index and gets an alias; 'a/b[0]' gives 3, not below 3, so it only
						// sets hasIndexedPaths and hasTrailingIndex.
						if (path.IndexOf("[0]") < path.Length - 3)
						{
							this.hasInnerIndexes = true;
							string alias = StringUtil.Ty(path, "[0]", "");
							if (path.EndsWith("[0]"))
							{
								path = StringUtil2.d(path, 0, path.Length - 3);
							}
							this.indexAliases.N(alias + attribute, path + attribute);
						}
					}
				}
			}
		}

		public override void StartElement(string uri, string name, string qName, bool isEmpty)
		{
			if (this.ParseError != null)
			{
				return;
			}
			// Cleared before the base call, so any WriteAttributes call made before indexedPath
			// includes this element returns at once; the real call follows further down.
			this.attributesReady = false;
			// The path builder's text before this element is added, read later by the aggregates
			// subclass and by the repeat test below.
			this.previousPath = this.PathBuilder.ToString();
			base.StartElement(uri, name, qName, isEmpty);
			if (!this.Store.N())
			{
				return;
			}
			try
			{
				if (this.indexedPath.j() > this.Store.R().Length)
				{
					// Below the store root, an element gets '[n]/name' passed to indexedPath.H
					// (for example '[2]/c') when the ElementStack value at K() - 2 is above zero,
					// the previous path lies below the root, and that path either has pending text
					// or was already emitted; otherwise only its name goes to indexedPath.l.
					if (this.ElementStack.K(this.ElementStack.K() - 2) > 0 && this.previousPath.Length > this.Store.R().Length && (base.PendingText != null || this.EmittedPaths.ContainsKey(this.previousPath)))
					{
						this.indexedPath.H("[" + this.ElementStack.K(this.ElementStack.K() - 2) + "]/" + this.ElementName);
					}
					else
					{
						this.indexedPath.l(this.ElementName);
					}
				}
				else
				{
					// At or above the store root, indexedPath is cleared and rebuilt from
					// PathBuilder, so indexes from the previous record do not carry over.
					this.indexedPath.C();
					this.indexedPath.H(this.PathBuilder.ToString());
				}
				this.attributesReady = true;
				this.WriteAttributes();
			}
			catch (Exception ex)
			{
				this.ParseError = ex;
			}
		}

		public override void EndElement(string uri, string name, string qName, bool isEmpty)
		{
			if (this.ParseError != null)
			{
				return;
			}
			try
			{
				base.EndElement(uri, name, qName, isEmpty);
				this.indexedPath.m();
			}
			catch (Exception ex)
			{
				this.ParseError = ex;
			}
		}

		protected internal override void WriteAttributes()
		{
			if (!this.Store.N())
			{
				base.WriteAttributes();
				return;
			}
			if (!this.attributesReady)
			{
				return;
			}
			int count = this.XmlWriter.H();
			int i = 0;
			while (i < count)
			{
				string path;
				// When ElementStack.u() is above zero, the path lies below the root and was
				// already emitted, the position is added to indexedPath before the attribute name
				// so the key carries the occurrence; m() is called once for each addition.
				if (this.ElementStack.u() > 0 && this.PathBuilder.j() > this.Store.R().Length && this.EmittedPaths.ContainsKey(this.PathBuilder.ToString()))
				{
					this.indexedPath.A(this.ElementStack.u());
					this.indexedPath.o(this.XmlWriter.A(i));
					path = this.indexedPath.ToString();
					this.indexedPath.m();
					this.indexedPath.m();
				}
				else
				{
					this.indexedPath.o(this.XmlWriter.A(i));
					path = this.indexedPath.ToString();
					this.indexedPath.m();
				}
				base.C(path, i);
				this.WriteElement(path, this.XmlWriter.A(i), this.XmlWriter.o(i));
				i++;
			}
		}

		protected internal override void SaveElementValue(string value)
		{
			// Element values take the full path, not the indexed-only path.
			this.SaveFlattenedValue(value, false);
		}

		protected internal override void SaveFlattenedValue(string value, bool indexedOnly)
		{
			string path = this.indexedPath.ToString();
			if (this.hasInnerIndexes && this.indexAliases.ContainsKey(path))
			{
				path = this.indexAliases.N(path);
			}
			// The key with ElementStack.u() in brackets is written first; in indexed-only mode the
			// method stops right after it.
			if (this.hasTrailingIndex)
			{
				string withIndex = path + "[" + this.ElementStack.u() + "]";
				if (this.AttributeMap.ContainsKey(withIndex))
				{
					// An empty element stores null rather than the buffer text.
					this.Store.l(withIndex, (string)this.AttributeMap.B(withIndex), this.IsEmptyElement ? null : this.ValueBuffer.ToString());
				}
			}
			if (indexedOnly)
			{
				return;
			}
			// A mapped indexed path is written with its column, and when it contains '[' the base
			// is also called in indexed-only mode.
			if (this.hasIndexedPaths && this.AttributeMap.ContainsKey(path))
			{
				this.Store.l(path, (string)this.AttributeMap.B(path), this.IsEmptyElement ? null : this.ValueBuffer.ToString());
				if (path.IndexOf('[') > 0)
				{
					base.SaveFlattenedValue(value, true);
				}
				return;
			}
			// With writing on, filtered paths and mapped plain paths go to the base, and any other
			// path is written through Store.Q; with writing off, only the base's indexed-only
			// handling runs.
			if (this.EnableWriting && this.Store.N())
			{
				if (this.HasFilters && this.PathBuilder.y())
				{
					base.SaveFlattenedValue(value, false);
					return;
				}
				if (!this.HasAttributes || !this.AttributeMap.ContainsKey(path))
				{
					this.Store.Q(path, this.IsEmptyElement ? null : this.ValueBuffer.ToString());
				}
				else
				{
					base.SaveFlattenedValue(value, false);
					return;
				}
			}
			base.SaveFlattenedValue(value, true);
		}

		protected internal override void WriteElement(string path, string name, string value)
		{
			if (this.hasInnerIndexes && this.indexAliases.ContainsKey(path))
			{
				path = this.indexAliases.N(path);
			}
			if (this.hasTrailingIndex)
			{
				// The key ends with '[' + ElementStack.u() + ']@' and the attribute name, placing
				// the position before the attribute.
				string withIndex = StringUtil2.d(path, 0, path.LastIndexOf('@')) + "[" + this.ElementStack.u() + "]@" + name;
				if (this.AttributeMap.ContainsKey(withIndex))
				{
					this.Store.l(withIndex, (string)this.AttributeMap.B(withIndex), value);
				}
			}
			if (this.hasIndexedPaths && this.AttributeMap.ContainsKey(path))
			{
				this.Store.l(path, (string)this.AttributeMap.B(path), value);
				if (path.IndexOf("[") > 0)
				{
					this.PathBuilder.o(name);
					string attributePath = this.PathBuilder.ToString();
					this.PathBuilder.m();
					base.WriteValue(attributePath, name, value, true);
				}
				return;
			}
			// Without a mapped indexed key, the value is written by path when writing is on;
			// otherwise, if an attribute map exists, it goes to base.WriteValue under
			// PathBuilder's path for the attribute.
			if (this.EnableWriting && this.Store.N())
			{
				this.Store.Q(path, value);
				return;
			}
			if (this.HasAttributes)
			{
				this.PathBuilder.o(name);
				string attributePath = this.PathBuilder.ToString();
				this.PathBuilder.m();
				base.WriteValue(attributePath, name, value, true);
			}
		}
	}
}
