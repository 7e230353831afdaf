/*
 * Extends the indexed flattener so that values under mapped aggregate paths are gathered into
 * per-path lists and written to the store as one concatenated text per path, not one value per
 * element. SetAggregateMap and SetAttributeMap scan the mapped keys once to set the index flags
 * and fill indexAliases. StartElement then matches each element against aggregateMap through
 * aggregateBuilder. EndElement moves the builder's finished entries into aggregateValues.
 * FlushAggregates writes them out from EndElement, EmitItems and Finish. In aggregate mode,
 * pendingKeys, aggregateRoots, currentFrame and the saved attribute lists also track mapped
 * elements that repeat, so their markup can be joined into one column. Exceptions in the element
 * handlers go into ParseError, and later StartElement and EndElement calls return at once while it
 * is set.
 */
namespace ODataProvider
{
	using System;
	using System.Collections.Generic;

	internal partial class JsonAggregatesFlattener : JsonIndexedFlattener
	{
		/// <summary>
		/// Reads the aggregate flag, so SetAggregate must run before Initialize for its value to
		/// count here; with aggregate mode off, pending-key tracking is cleared and dropped so
		/// UpdatePendingKeys and SaveElementValue skip their pending-key branches.
		/// </summary>
		public override void Initialize(ItemList2<string> paths)
		{
			base.Initialize(paths);
			if (!this.aggregate)
			{
				this.hasPendingKeys = false;
				if (this.pendingKeys != null)
				{
					this.pendingKeys.Clear();
				}
				this.pendingKeys = null;
			}
		}

		public override void Finish()
		{
			// Aggregate values gathered since the last flush are written before the base finishing
			// runs, while the store is still in use.
			if (this.hasAggregates)
			{
				this.FlushAggregates();
			}
			base.Finish();
		}

		public override void SetAggregate(bool value)
		{
			// Only stores the flag; it is read by Initialize and by StartElement, which calls
			// CloseFinishedFrame and TrackAggregateStart only when it is set.
			this.aggregate = value;
		}

		public override void SetAttributeMap(ArgumentList map)
		{
			base.SetAttributeMap(map);
			if (this.HasAttributes)
			{
				// Every mapped key starts as a pending key with an empty value; UpdatePendingKeys
				// removes each key as its path is met and switches tracking off once none remain.
				this.pendingKeys = new ArgumentList(this.AttributeMap.W());
				KeyEnumerator keys = this.AttributeMap.m();
				while (keys.OUI())
				{
					this.pendingKeys.S((string)keys.OUL(), "");
				}
				this.hasPendingKeys = true;
			}
			else
			{
				this.hasPendingKeys = false;
			}
		}

		public override void SetAggregateMap(ArgumentList map)
		{
			// Keys are converted with the same LowerCaseNames rule used for element names, so the
			// later lookups by PathBuilder and indexedPath text can match; a null or empty result
			// leaves hasAggregates false and the rest of the aggregate handling idle.
			this.aggregateMap = this.ConvertMap(map, this.LowerCaseNames, false);
			this.hasAggregates = this.aggregateMap != null && this.aggregateMap.W() > 0;
			if (this.hasAggregates)
			{
				KeyEnumerator keys = this.aggregateMap.m();
				while (keys.OUI())
				{
					string path = (string)keys.OUL();
					string attribute = "";
					// Only an '@' past the first character splits off an attribute part, so a key
					// that starts with '@' is treated as a plain path.
					int at = path.IndexOf('@');
					if (at > 0)
					{
						attribute = StringUtil2.d(path, at);
						path = StringUtil2.d(path, 0, at);
					}
					// Any mapped path ending in ']' turns on the extra lookup with the parent
					// position appended in StartElement.
					if (!this.aggregateTrailingIndex && path.EndsWith("]"))
					{
						this.aggregateTrailingIndex = true;
					}
					if (path.IndexOf('[') > 0)
					{
						this.hasIndexedAggregates = true;
						// Decides whether '[0]' sits before the end: for 'a[0]/b' (length 6)
						// IndexOf gives 1, below 3, so it counts as an inner index; for 'a/b[0]'
						// it gives 3, not below 3, so it is only trailing. A bracketed path with
						// no '[0]' at all also counts, because IndexOf then returns -1.
						if (path.IndexOf("[0]") < path.Length - 3)
						{
							this.hasInnerAggregateIndexes = true;
							string alias = StringUtil.Ty(path, "[0]", "");
							if (path.EndsWith("[0]"))
							{
								path = StringUtil2.d(path, 0, path.Length - 3);
							}
							// The split-off attribute text is appended to both the alias and the
							// mapped form, so an indexedPath text that includes an attribute still
							// finds its aggregateMap key.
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
			// Captured before the base call, which can change indexedPath for the new element,
			// because TrackAggregateStart needs the indexed path as it stood before this element.
			string previousIndexedPath = this.indexedPath.ToString();
			try
			{
				// CloseFinishedFrame runs before the base call, while the path builders still hold
				// the state from before this element, and builds the new element's path by adding
				// only its name.
				if (this.aggregate)
				{
					this.CloseFinishedFrame(uri, name, qName, isEmpty);
				}
			}
			catch (Exception ex)
			{
				this.ParseError = ex;
				return;
			}
			base.StartElement(uri, name, qName, isEmpty);
			// Aggregate matching is skipped when Store.N() is false, the same test that ends the
			// base StartElement early.
			if (!this.Store.N())
			{
				return;
			}
			try
			{
				if (this.hasAggregates)
				{
					string path = this.PathBuilder.ToString();
					// The element is tested against aggregateMap in up to three forms: the plain
					// path, the indexed path after alias lookup, and the indexed path with the
					// ElementStack value at K() - 2 appended; each match goes to
					// aggregateBuilder.R unless the builder's i() is false and its S check already
					// accepts that path.
					if (this.aggregateMap.ContainsKey(path))
					{
						if (this.aggregateBuilder.i() || !this.aggregateBuilder.S(path))
						{
							this.aggregateBuilder.R(path);
						}
					}
					if (this.hasIndexedAggregates)
					{
						string indexed = this.indexedPath.ToString();
						if (this.hasInnerAggregateIndexes && this.indexAliases.ContainsKey(indexed))
						{
							indexed = this.indexAliases.N(indexed);
						}
						if (this.aggregateMap.ContainsKey(indexed))
						{
							if (this.aggregateBuilder.i() || !this.aggregateBuilder.S(indexed))
							{
								this.aggregateBuilder.R(indexed);
							}
						}
						if (this.aggregateTrailingIndex)
						{
							// The extra index is added only long enough to read withIndex, and
							// indexedPath.m() follows straight away, before TrackAggregateStart
							// receives the path.
							this.indexedPath.A(this.ElementStack.K(this.ElementStack.K() - 2));
							string withIndex = this.indexedPath.ToString();
							this.indexedPath.m();
							if (this.aggregateMap.ContainsKey(withIndex))
							{
								if (this.aggregateBuilder.i() || !this.aggregateBuilder.S(withIndex))
								{
									this.aggregateBuilder.R(withIndex);
								}
							}
						}
					}
					// While aggregateBuilder.i() is false, every element started is passed to the
					// builder by name, with each XmlWriter attribute name and value when
					// CopyAttributes is set, so nested markup becomes part of the aggregated text.
					if (!this.aggregateBuilder.i())
					{
						this.aggregateBuilder.m(name);
						if (this.CopyAttributes)
						{
							int count = this.XmlWriter.H();
							int i = 0;
							while (i < count)
							{
								this.aggregateBuilder.S(this.XmlWriter.A(i), this.XmlWriter.o(i));
								i++;
							}
						}
					}
				}
				// Receives the indexed path captured before the base call, not the one the base
				// has just changed.
				if (this.aggregate)
				{
					this.TrackAggregateStart(previousIndexedPath, uri, name, qName, isEmpty);
				}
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
				if (!this.aggregateBuilder.i())
				{
					// The element's text goes to the builder first, then each finished entry is
					// appended to the aggregateValues list under its C() key, creating the list on
					// first use, so values for the same path accumulate in document order.
					this.aggregateBuilder.g(this.ValueBuffer.ToString());
					this.aggregateBuilder.X();
					while (this.aggregateBuilder.E())
					{
						if (this.aggregateValues.ContainsKey(this.aggregateBuilder.C()))
						{
							this.aggregateValues.N(this.aggregateBuilder.C()).Add(this.aggregateBuilder.A());
						}
						else
						{
							ItemList<string> values = new ItemList<string>();
							values.Add(this.aggregateBuilder.A());
							this.aggregateValues.N(this.aggregateBuilder.C(), values);
						}
						this.aggregateBuilder.K();
					}
				}
				// An open frame takes the element's text and Ascend is called; its string form
				// joins an existing list for its name, or starts a new list only when the name is
				// a registered aggregate root.
				if (this.currentFrame != null)
				{
					this.currentFrame.SetText(this.ValueBuffer.ToString());
					this.currentFrame.Ascend();
					if (this.aggregateValues.ContainsKey(this.currentFrame.GetName()))
					{
						this.aggregateValues.N(this.currentFrame.GetName()).Add(this.currentFrame.ToString());
					}
					else if (this.aggregateRoots.ContainsKey(this.currentFrame.GetName()))
					{
						ItemList<string> values = new ItemList<string>();
						values.Add(this.currentFrame.ToString());
						this.aggregateValues.N(this.currentFrame.GetName(), values);
					}
				}
				// The flush comes after the value handling above, so the text of the element now
				// ending is included in what gets written.
				if (this.Store.N() && this.aggregateValues.B() > 0 && this.PathBuilder.E(this.Store.R()))
				{
					this.FlushAggregates();
				}
				base.EndElement(uri, name, qName, isEmpty);
			}
			catch (Exception ex)
			{
				this.ParseError = ex;
			}
		}

		protected internal override void EmitItems()
		{
			// Pending aggregates are written before the base EmitItems runs, so they are already
			// in the store when it emits.
			if (this.Store.N() && this.aggregateValues.B() > 0)
			{
				this.FlushAggregates();
			}
			base.EmitItems();
		}

		protected internal override void SaveElementValue(string value)
		{
			// Pending keys are updated first, so a key met by this element no longer counts for
			// the test below.
			this.UpdatePendingKeys();
			if (this.hasPendingKeys)
			{
				string path = this.indexedPath.ToString();
				if (this.indexAliases.ContainsKey(path))
				{
					path = this.indexAliases.N(path);
				}
				// For an aggregate root while keys are still pending, only the trailing-index form
				// is saved through SaveFlattenedValue with indexedOnly true; the element's markup
				// reaches the store through the frame collected by TrackAggregateStart.
				if (this.aggregateRoots.ContainsKey(path))
				{
					base.SaveFlattenedValue(value, true);
					return;
				}
			}
			base.SaveElementValue(value);
		}

		private void FlushAggregates()
		{
			// Each path's values are joined in order and wrapped when
			// StringUtil.Nm(wrapperElement) is false; for example, with wrapper 'list' and values
			// '<a>1</a>' and '<a>2</a>' the text is '<list><a>1</a><a>2</a></list>'.
			KeyEnumerator keys = this.aggregateValues.v();
			while (keys.OUI())
			{
				string path = (string)keys.OUL();
				ItemList<string> values = this.aggregateValues.N(path);
				SqlStringBuilder text = new SqlStringBuilder();
				bool wrap = !StringUtil.Nm(this.wrapperElement);
				if (wrap)
				{
					text.OGI("<").OGI(this.wrapperElement).OGI(">");
				}
				foreach (string value in values)
				{
					text.OGI(value);
				}
				if (wrap)
				{
					text.OGI("</").OGI(this.wrapperElement).OGI(">");
				}
				string column = null;
				// The column comes from aggregateMap when preferAggregateMap is set and the path
				// is there, otherwise from AttributeMap.
				if (this.preferAggregateMap && this.aggregateMap.ContainsKey(path))
				{
					column = (string)this.aggregateMap.B(path);
				}
				else
				{
					column = (string)this.AttributeMap.B(path);
				}
				this.Store.l(path, column, text.ToString());
			}
			// Clearing after the loop stops a later flush from writing the same values again.
			this.aggregateValues.Clear();
		}

		private void UpdatePendingKeys()
		{
			// Removes every form of the current path that has now been met: the plain path, the
			// indexed path followed by '[' + ElementStack.u() + ']' when trailing indexes exist,
			// and the aliased indexed path.
			if (this.hasPendingKeys && this.pendingKeys != null)
			{
				string path = this.PathBuilder.ToString();
				if (this.pendingKeys.ContainsKey(path))
				{
					this.pendingKeys.Remove(path);
				}
				string indexed = this.indexedPath.ToString();
				if (this.hasInnerIndexes && this.indexAliases.ContainsKey(indexed))
				{
					indexed = this.indexAliases.N(indexed);
				}
				if (this.hasTrailingIndex)
				{
					string withIndex = indexed + "[" + this.ElementStack.u() + "]";
					if (this.pendingKeys.ContainsKey(withIndex))
					{
						this.pendingKeys.Remove(withIndex);
					}
				}
				if (this.hasIndexedPaths && this.pendingKeys.ContainsKey(indexed))
				{
					this.pendingKeys.Remove(indexed);
				}
				// Once the last key is gone, tracking stays off until SetAttributeMap fills
				// pendingKeys again.
				if (this.pendingKeys.W() == 0)
				{
					this.pendingKeys = null;
					this.hasPendingKeys = false;
				}
			}
		}

		private void CloseFinishedFrame(string uri, string name, string qName, bool isEmpty)
		{
			// Acts only while a frame is open and has a value list; the new element's path is
			// built on indexedPath when it is non-empty (adding ElementStack.u() first when above
			// zero), otherwise on PathBuilder.
			if (this.hasPendingKeys && this.aggregateRoots.B() > 0 && this.currentFrame != null && this.aggregateValues.ContainsKey(this.currentFrame.GetName()))
			{
				string path;
				if (this.indexedPath.j() > 0)
				{
					if (this.ElementStack.u() > 0)
					{
						this.indexedPath.A(this.ElementStack.u());
					}
					this.indexedPath.l(name);
					path = this.indexedPath.ToString();
					this.indexedPath.m();
					if (this.ElementStack.u() > 0)
					{
						this.indexedPath.m();
					}
				}
				else
				{
					this.PathBuilder.l(name);
					path = this.PathBuilder.ToString();
					this.PathBuilder.m();
				}
				// When PathBuilder.S does not accept the new path against the frame name, the
				// frame's values are joined and written under the frame name with its AttributeMap
				// column, with no wrapper element, unlike FlushAggregates; the list and frame are
				// then dropped so TrackAggregateStart can open a new one.
				if (!ODataProvider.PathBuilder.S(this.currentFrame.GetName(), path) && this.aggregateValues.ContainsKey(this.currentFrame.GetName()))
				{
					ItemList<string> values = this.aggregateValues.N(this.currentFrame.GetName());
					SqlStringBuilder text = new SqlStringBuilder();
					foreach (string value in values)
					{
						text.OGI(value);
					}
					this.Store.l(this.currentFrame.GetName(), (string)this.AttributeMap.B(this.currentFrame.GetName()), text.ToString());
					this.aggregateValues.C(this.currentFrame.GetName());
					this.currentFrame.Clear();
					this.currentFrame = null;
				}
			}
		}

		private void TrackAggregateStart(string previousIndexedPath, string uri, string name, string qName, bool isEmpty)
		{
			if (this.hasPendingKeys)
			{
				bool started = false;
				// The repeat checks apply only when the previous element path is longer than the
				// store's R() path and was already emitted, that is, a mapped element appears
				// again in the same record.
				if (this.previousPath.Length > this.Store.R().Length)
				{
					if (this.EmittedPaths.ContainsKey(this.previousPath))
					{
						if (this.AttributeMap.ContainsKey(this.previousPath))
						{
							// For each matching form (plain, aliased indexed, indexed with the
							// ElementStack value at K() - 2), the builder receives the key and a
							// name taken from previousPath after its last '/', both at the
							// builder's last position, and pendingKeys is dropped.
							if (this.aggregateBuilder.i() || !this.aggregateBuilder.S(this.previousPath))
							{
								this.aggregateBuilder.R(this.previousPath);
								this.aggregateBuilder.R(StringUtil2.d(this.previousPath, this.previousPath.LastIndexOf('/') + 1), this.aggregateBuilder.t() - 1);
								// Attributes saved when the previous element started are replayed
								// onto the same builder entry, since that element's start event
								// has already passed.
								if (this.savedAttributeNames.y() > 0)
								{
									int i = 0;
									while (i < this.savedAttributeNames.y())
									{
										this.aggregateBuilder.W(this.savedAttributeNames.C(i), this.savedAttributeValues.C(i), this.aggregateBuilder.t() - 1);
										i++;
									}
								}
								this.pendingKeys = null;
								started = true;
							}
						}
						if (this.hasIndexedPaths)
						{
							if (this.hasInnerIndexes && this.indexAliases.ContainsKey(previousIndexedPath))
							{
								previousIndexedPath = this.indexAliases.N(previousIndexedPath);
							}
							if (this.AttributeMap.ContainsKey(previousIndexedPath))
							{
								if (this.aggregateBuilder.i() || !this.aggregateBuilder.S(previousIndexedPath))
								{
									this.aggregateBuilder.R(previousIndexedPath);
									this.aggregateBuilder.R(StringUtil2.d(this.previousPath, this.previousPath.LastIndexOf('/') + 1), this.aggregateBuilder.t() - 1);
									if (this.savedAttributeNames.y() > 0)
									{
										int i = 0;
										while (i < this.savedAttributeNames.y())
										{
											this.aggregateBuilder.W(this.savedAttributeNames.C(i), this.savedAttributeValues.C(i), this.aggregateBuilder.t() - 1);
											i++;
										}
									}
									this.pendingKeys = null;
									started = true;
								}
							}
							if (this.hasTrailingIndex)
							{
								string withIndex = previousIndexedPath + "[" + this.ElementStack.K(this.ElementStack.K() - 2) + "]";
								if (this.AttributeMap.ContainsKey(withIndex))
								{
									if (this.aggregateBuilder.i() || !this.aggregateBuilder.S(withIndex))
									{
										this.aggregateBuilder.R(withIndex);
										this.aggregateBuilder.R(StringUtil2.d(this.previousPath, this.previousPath.LastIndexOf('/') + 1), this.aggregateBuilder.t() - 1);
										if (this.savedAttributeNames.y() > 0)
										{
											int i = 0;
											while (i < this.savedAttributeNames.y())
											{
												this.aggregateBuilder.W(this.savedAttributeNames.C(i), this.savedAttributeValues.C(i), this.aggregateBuilder.t() - 1);
												i++;
											}
										}
										this.pendingKeys = null;
										started = true;
									}
								}
							}
						}
					}
					// The current element's attributes are saved here so that, if the next element
					// repeats it, the branches above can replay them.
					if (this.CopyAttributes)
					{
						this.savedAttributeNames.Clear();
						this.savedAttributeValues.Clear();
						int count = this.XmlWriter.H();
						int i = 0;
						while (i < count)
						{
							this.savedAttributeNames.Add(this.XmlWriter.A(i));
							this.savedAttributeValues.Add(this.XmlWriter.o(i));
							i++;
						}
					}
					// Once the builder has taken over the repeat, the open frame is reset and
					// dropped so the builder alone carries the element from here.
					if (started && this.currentFrame != null)
					{
						this.currentFrame.Reset();
						this.currentFrame = null;
					}
				}
				// With no repeat found, a mapped indexed path whose plain path has not been
				// emitted opens a new ElementFrame for this element.
				if (!started)
				{
					string path = this.indexedPath.ToString();
					if (this.indexAliases.ContainsKey(path))
					{
						path = this.indexAliases.N(path);
					}
					if (this.AttributeMap.ContainsKey(path) && !this.EmittedPaths.ContainsKey(this.PathBuilder.ToString()))
					{
						// When ElementStack.u() is above zero and the path is not yet a root, it
						// is registered in aggregateRoots with the store's R() value and passed to
						// Store.S, and the text of any open frame starts that frame name's value
						// list.
						if (this.ElementStack.u() > 0 && !this.aggregateRoots.ContainsKey(path))
						{
							this.aggregateRoots.N(path, this.Store.R());
							this.Store.S(path);
							if (this.currentFrame != null)
							{
								ItemList<string> values = new ItemList<string>();
								values.Add(this.currentFrame.ToString());
								this.aggregateValues.N(this.currentFrame.GetName(), values);
								this.currentFrame.Reset();
							}
							this.pendingKeys = null;
						}
						// The new frame replaces currentFrame; with CopyAttributes each attribute
						// goes both into the frame and into the saved lists used for later replay.
						this.currentFrame = new ElementFrame(path, this.frameOptions);
						this.currentFrame.AddElement(name);
						if (this.CopyAttributes)
						{
							this.savedAttributeNames.Clear();
							this.savedAttributeValues.Clear();
							int count = this.XmlWriter.H();
							int i = 0;
							while (i < count)
							{
								this.currentFrame.AddAttribute(this.XmlWriter.A(i), this.XmlWriter.o(i));
								this.savedAttributeNames.Add(this.XmlWriter.A(i));
								this.savedAttributeValues.Add(this.XmlWriter.o(i));
								i++;
							}
						}
					}
					else if (this.AttributeMap.ContainsKey(this.PathBuilder.ToString()) && this.CopyAttributes)
					{
						this.savedAttributeNames.Clear();
						this.savedAttributeValues.Clear();
						int count = this.XmlWriter.H();
						int i = 0;
						while (i < count)
						{
							this.savedAttributeNames.Add(this.XmlWriter.A(i));
							this.savedAttributeValues.Add(this.XmlWriter.o(i));
							i++;
						}
					}
				}
				// Same recording as in StartElement, so elements nested inside an open builder
				// entry keep their names and attributes.
				if (!this.aggregateBuilder.i())
				{
					this.aggregateBuilder.m(name);
					if (this.CopyAttributes)
					{
						int count = this.XmlWriter.H();
						int i = 0;
						while (i < count)
						{
							this.aggregateBuilder.S(this.XmlWriter.A(i), this.XmlWriter.o(i));
							i++;
						}
					}
				}
			}
		}
	}
}
