/*
 * Turns the parser's start-element, end-element and value events into named fields and data rows.
 * Each element event updates a primary path and an optional secondary path, kept in step with the
 * parser's nesting. StoreValue looks up those path strings in ElementMap and adds the values to
 * elementStack under mapped or raw names. EmitPendingItems moves the finished rows to the context
 * or to itemSink. When counting is on, EmitUniqueNames adds numbered id columns built from
 * IdColumnSuffix. A handler that catches an exception stores it in pendingError, and from then on
 * all three handlers return at once.
 */
using System;

namespace ODataProvider {
	internal class ColumnNameWriter : JsonStream {
		/// <summary>
		/// Set only by SetElementMap: true once any ElementMap key has '[' after its first
		/// character, which turns on the indexed-name lookups in StoreValue.
		/// </summary>
		protected internal bool hasIndexedNames = false;
		/// <summary>
		/// Set only by SetElementMap: true once any key ends in ']'; StoreValue then also tries
		/// path keys built with the parser's current index.
		/// </summary>
		protected internal bool hasClosingIndex = false;
		protected internal PathBuilder PrimaryPath;
		protected internal SqlStringBuilder PrimaryBuilder = null;
		protected internal PathBuilder SecondaryPath;
		protected internal SqlStringBuilder SecondaryBuilder = null;
		protected internal bool countEnabled = false;
		protected internal bool useSecondaryPath = false;
		private string idPrefix;
		/// <summary>
		/// 0 turns off EmitUniqueNames; 1 keeps one counter per element path; 2 uses counters[0]
		/// for the idPrefix column and counters[1] for the plain id column.
		/// </summary>
		protected internal int nameMode;
		protected internal string IdColumnSuffix = "_id";
		private string suffixText = "";
		private int countPathLength = -1;
		private string nameSeparator = ":";
		/// <summary>
		/// counters and counterNames are parallel arrays indexed by the slot that counterIndex
		/// gives each path; GrowCounters enlarges both together.
		/// </summary>
		private int[] counters = new int[12];
		private string[] counterNames = new string[12];
		private KeyValueMap<string, int> counterIndex = new KeyValueMap<string, int>();
		/// <summary>
		/// Column position of the generated id column, found on first use in EmitUniqueNames; -1
		/// until then. EmitPendingItems checks it to skip rows that have no id value.
		/// </summary>
		private int idColumnIndex = -1;

		/// <summary>
		/// Both builders are created with the base class's nestingCounter, so they follow the same
		/// depth as the base path.
		/// </summary>
		public ColumnNameWriter(IStreamContext streamContext) : base(streamContext) {
			PrimaryPath = new PathBuilder(nestingCounter);
			PrimaryBuilder = PrimaryPath.H();
			SecondaryPath = new PathBuilder(nestingCounter);
			SecondaryBuilder = SecondaryPath.H();
		}
 
		/// <summary>
		/// Scans each key once, so StoreValue only does the costlier indexed lookups when the map
		/// actually contains indexed keys.
		/// </summary>
		public override void SetElementMap(ArgumentList map)  {
			base.SetElementMap(map);
        
			if (HasElementMap) {
				KeyEnumerator keys = ElementMap.m();
				while (keys.OUI()) {
					string key = (string)keys.OUL();
					if (!hasClosingIndex && (key.EndsWith("]"))) {
						hasClosingIndex = true;
					}
					if (!hasIndexedNames && (key.IndexOf('[') > 0)) {
						hasIndexedNames = true;
					}
				}
			}
		}

		/// <summary>
		/// Both builders get the same case rule as the base, so their path strings match ElementMap
		/// keys copied under that rule.
		/// </summary>
		public override void SetCaseInsensitive(bool value) {
			base.SetCaseInsensitive(value);
			PrimaryPath.j(value);
			SecondaryPath.j(value);
		}

	    /// <summary>
	    /// The base handler runs first, so inArray2 and inObject describe the element just started.
	    /// The secondary path is updated even when elementStack has no current node; the primary
	    /// path is not.
	    /// </summary>
	    public override void HandleStartElement(string name) {
			if (pendingError != null) return;
			base.HandleStartElement(name);
			name = NormalizeName(name);

			if (useSecondaryPath) {
				try {
					UpdateSecondaryPath(name, inArray2, inObject);
				}catch(System.Exception e)  {
					pendingError = e;
					return;
				}
			}

			if (!(elementStack.HasCurrentNode())) return;
			try {
				UpdatePrimaryPath(name, inArray2, inObject);
				// Item counting happens only for object starts, so an array start adds no id
				// column.
				if (countEnabled && inObject) {
					OnItemEmitted();
				}
			}catch(System.Exception e) {
				pendingError = e;
			}
        }

		/// <summary>
		/// The primary path is updated before base.HandleEndElement changes the element stack,
		/// because UpdatePrimaryPath compares its length with the stack's current path.
		/// </summary>
		public override void HandleEndElement(string name) {
			if (pendingError != null) return;
 
			string stringbuilder = NormalizeName(name);
			try {
				if (StringUtil.Nm(stringbuilder) && (PrimaryPath.j() <= elementStack.GetCurrentPath().Length)) {
					UpdatePrimaryPath(stringbuilder, false, false);
				}
				base.HandleEndElement(name);
				if (!StringUtil.Nm(stringbuilder)) {
					PrimaryPath.m();
					if (useSecondaryPath) {
					  SecondaryPath.m();
					}
				}
			}catch(System.Exception e) {
				pendingError = e;
			}
		}
  
		/// <summary>
		/// Works in up to three stages: keys with a closing index, keys with indexed names, then
		/// plain capture. A mapped match in the second stage returns before the later stages.
		/// </summary>
		protected internal override void StoreValue(string value)  {
			if (hasClosingIndex && StringUtil.Nm(value)) {
				// Position just below the parser's top, whose index value completes the key;
				// PrimaryPath.m() is called before the map lookup.
				int i = parser.m() - 1;
				PrimaryPath.A(parser.v(i));
				string s = PrimaryPath.ToString();
				PrimaryPath.m();
				if (ElementMap.ContainsKey((object)s)) {
					elementStack.AddFieldWithPrefix(s, (string)ElementMap.B(s), currentValue);
				}
				if (useSecondaryPath) {
					SecondaryPath.A(parser.v(i));
					string h = SecondaryPath.ToString();
					SecondaryPath.m();
					if (ElementMap.ContainsKey((object)h)) {
						elementStack.AddFieldWithPrefix(h, (string)ElementMap.B(h), currentValue);
					}
				}
			}
			// A primary-path match takes priority; the secondary path is tried only when the
			// primary one has no entry.
			if (hasIndexedNames) {
				string u = PrimaryPath.ToString();
				if (ElementMap.ContainsKey((object)u)) {
					elementStack.AddFieldWithPrefix(u, (string)ElementMap.B(u), currentValue);
					if (PrimaryPath.A() && u.Length != pathBuilder.j()) {
						base.StoreNamedValue(value, true);
					}
					return;
				}
				if (useSecondaryPath) {
					string n = SecondaryPath.ToString();
					if (ElementMap.ContainsKey((object)n)) {
						elementStack.AddFieldWithPrefix(n, (string)ElementMap.B(n), currentValue);
						if (SecondaryPath.A() && (n.Length != pathBuilder.j())) {
							base.StoreNamedValue(value, true);
						}
						return;
					}
				}
			}
			if (EnableValueCapture && elementStack.HasCurrentNode()) {
				// Values on wildcard paths are left entirely to the base StoreValue, and
				// StoreNamedValue is skipped.
				if (HasWildcardNames && WildcardPaths.Contains((object)elementStack.GetCurrentPath())) {
					base.StoreValue(value);
					return;
				}
				string a2 = PrimaryPath.ToString();
				// Paths that ElementMap maps were handled above by name, so only unmapped paths
				// are added under their raw text.
				if (!HasElementMap || !ElementMap.ContainsKey((object)a2)) {
					elementStack.AddField(a2, currentValue);
				}
			}
			base.StoreNamedValue(value, true);
		}

		protected internal override void EmitPendingItems()  {
			bool bAdded = false;
			ObjectList ListSnapshot = null;
			
			while (elementStack.HasRows()) {
				PublishMatchedValue();

				DataRow2 Row = context.ph();
				Row.DI(true);
				Row.Dn(elementStack.TakeRow());
				Row.DY(elementStack.GetColumnMap());
				
				// A row is skipped when the id column has not been located yet or its cell fails
				// StringUtil.Nm; bAdded stays false for it.
				if (nameMode == 2 && !StringUtil.Nm(idPrefix)) {
					if (idColumnIndex < 0 || StringUtil.Nm(Row.Dq(idColumnIndex))) {
						ListSnapshot = Row.pp() as ObjectList;
						continue;
					}
				}

				bAdded = true;
				// With no itemSink the row goes straight to the context; otherwise the sink
				// receives the context.
				if (itemSink == null) {
					context.pY();
				} else {
					itemSink.zz(this.context);
				}
			}

			if (!bAdded && RootClosed && emitOuterValue) {
				DataRow2 emptyRow = context.ph();
				emptyRow.DI(true);
				if (ListSnapshot != null) {
					ArgumentList param = elementStack.GetColumnMap();
					int curSize;
					// The "@isoutervalue" column keeps the position recorded on first use, so
					// repeated outer rows write to the same slot.
					if (param.ContainsKey((object)"@isoutervalue")) {
						curSize = (int)param.B("@isoutervalue");
					} else {
						curSize = param.W();
						param.S("@isoutervalue", (object)param.W());
					}
					// The last skipped row's list is padded with null entries before "true" is
					// written at curSize.
					while (ListSnapshot.W() <= curSize) {
						ListSnapshot.Add(null);               
					}
					ListSnapshot.K(curSize, "true");
					emptyRow.Dn(ListSnapshot);
				} else {
					// With no skipped row, the marker goes through elementStack, and ForceExitPath
					// runs before TakeRow.
					elementStack.AddFieldWithPrefix("/json/@isoutervalue", "@isoutervalue", "true");
					elementStack.ForceExitPath();
					emptyRow.Dn(elementStack.TakeRow());
				}
				emptyRow.DY(elementStack.GetColumnMap());
				if (itemSink == null) {
					context.pY();
				} else {
					itemSink.zz(this.context);
				}
			}
		}

		/// <summary>
		/// When PrimaryPath has moved past the element stack's current path, it is adjusted from
		/// parser state alone. Otherwise it is cleared and reloaded from the base pathBuilder,
		/// except at the end of an array inside a nested array.
		/// </summary>
		private void UpdatePrimaryPath(string name, bool endArray, bool endObject)  {
			if (PrimaryPath.j() > elementStack.GetCurrentPath().Length) {
				if (endArray | endObject) {
					int i = parser.m() - 2;
					// The entry one level below the top decides how to adjust: an open "["
					// contributes its index through A, any other token calls f().
					if ((parser.l(i)).Equals("[")) {
						PrimaryPath.A(parser.v((i)));
					} else {
						PrimaryPath.f();
					}
				} else {
					PrimaryPath.l(name);
				}
				return;
			}
			if(endArray && JsonPathUtil.IsInsideNestedArray(parser, parser.m() - 1)) {
				int i = parser.m() - 2;
				if ((parser.l(i)).Equals("[")) {
					PrimaryPath.A(parser.v((i)));
				} else  {
					PrimaryPath.f();
				}
			} else {
				PrimaryPath.C();
				PrimaryPath.H(pathBuilder.ToString());
			}
		}

		/// <summary>
		/// Unlike UpdatePrimaryPath, this never reloads from pathBuilder, so the secondary path
		/// reflects only parser nesting and element names.
		/// </summary>
		private void UpdateSecondaryPath(string name, bool endArray, bool endObject) {
			if (endArray && JsonPathUtil.IsInsideNestedArray(parser, parser.m() - 1)) {
				int i = parser.m() - 2;
				if ((parser.l(i)).Equals("[")) {
					SecondaryPath.A(parser.v((i)));
				} else {
					SecondaryPath.f();
				}
			} else if (endArray | endObject) {
				int i = parser.m() - 2;
				if ((parser.l(i)).Equals("[")) {
					SecondaryPath.A(parser.v((i)));
				} else {
					SecondaryPath.f();
				}
			} else {
				SecondaryPath.l(name);
			}
		}

		/// <summary>
		/// Passes closing = false, so the +2 length allowance in EmitUniqueNames is not applied.
		/// </summary>
		protected internal override void OnItemEmitted() {
			this.EmitUniqueNames(false);
		}

		/// <summary>
		/// Does nothing unless countEnabled and nameMode is non-zero, and then only when the
		/// current stack path length equals PrimaryPath.j() or the path is a wildcard path.
		/// </summary>
		protected internal void EmitUniqueNames(bool closing)  {
			if (!countEnabled || nameMode == 0) {
				return;
			}
			 
			if (elementStack.GetCurrentPath().Length == PrimaryPath.j() || (HasWildcardNames && WildcardPaths.Contains((object)elementStack.GetCurrentPath()))) { 
				if (nameMode == 2) {
					// At the top level with wildcard names the base pathBuilder gives the path,
					// because PrimaryPath has no length yet.
					PathBuilder builder = (PrimaryPath.j() == 0 && HasWildcardNames) ? pathBuilder : PrimaryPath;
					string path = builder.ToString();
					int length = path.Length;
					if (length >= countPathLength) {
						if (length == countPathLength) {
							counters[0]++;
						} else if (path.Length + (closing ? 2 : 0) == elementStack.GetCurrentPath().Length) {
							string v, r;
							if (!(StringUtil.Nm(idPrefix))) {
								builder.l((idPrefix + this.IdColumnSuffix));
								string n = builder.ToString();
								builder.m();
								if (ElementMap.ContainsKey((object)n)) {
									elementStack.AddFieldWithPrefix(n, (string)ElementMap.B(n), StringUtil.NO((counters[0])));
								} else {
									elementStack.AddFieldWithPrefix(n, (idPrefix + this.IdColumnSuffix), StringUtil.NO((counters[0])));
								}
							}
							counters[1]++;
							builder.l((this.IdColumnSuffix));
							v = builder.ToString();
							builder.m();
							if (ElementMap.ContainsKey((object)v)) {
								r = (string)ElementMap.B(v);
								elementStack.AddFieldWithPrefix(v, r, StringUtil.NO((counters[1])));
								// Cached only once, the first time the id column shows up in the
								// column map.
								if (idColumnIndex < 0 && elementStack.GetColumnMap().ContainsKey((object)r)) {
									idColumnIndex = (int)elementStack.GetColumnMap().B(r);
								}
							} else {
								elementStack.AddFieldWithPrefix(v, this.IdColumnSuffix, StringUtil.NO((counters[1])));
								if (idColumnIndex < 0 && elementStack.GetColumnMap().ContainsKey((object)this.IdColumnSuffix)) {
									idColumnIndex = (int)elementStack.GetColumnMap().B(this.IdColumnSuffix);
								}
							}
						} else {
							// Otherwise the ids go under the parent path, written only when
							// PathBuilder.S matches it to the current stack path.
							string parentPath = PathBuilder.W(path, caseInsensitive);
							if (PathBuilder.S(elementStack.GetCurrentPath(), parentPath)) {
								string j;
								if (!(StringUtil.Nm(idPrefix))) {
									string i2 = elementStack.GetCurrentPath() + "/" + PathBuilder.A((idPrefix + this.IdColumnSuffix), caseInsensitive);
									if (ElementMap.ContainsKey((object)i2)) {
										elementStack.AddFieldWithPrefix(i2, (string)ElementMap.B(i2), StringUtil.NO((counters[0])));
									} else {
										elementStack.AddFieldWithPrefix(i2, (idPrefix + this.IdColumnSuffix), StringUtil.NO((counters[0])));
									}
								}
								counters[1]++;
								j = (parentPath) + "/" + PathBuilder.A(this.IdColumnSuffix, caseInsensitive);
								if (ElementMap.ContainsKey((object)j)) {
									string columnName = (string)ElementMap.B(j);
									elementStack.AddFieldWithPrefix(j, columnName, StringUtil.NO((counters[1])));
									if (idColumnIndex < 0 && elementStack.GetColumnMap().ContainsKey((object)columnName)) {
										idColumnIndex = (int)elementStack.GetColumnMap().B(columnName);
									}
								} else {
									elementStack.AddFieldWithPrefix(j, this.IdColumnSuffix, StringUtil.NO((counters[1])));
									if (idColumnIndex < 0 && elementStack.GetColumnMap().ContainsKey((object)this.IdColumnSuffix)) {
										idColumnIndex = (int)elementStack.GetColumnMap().B(this.IdColumnSuffix);
									}
								}
							}
						}
					}
				} else if (nameMode == 1) {
					// A path seen for the first time gets a new slot, a zeroed counter and a
					// default name; for example, if GetNodeName returns "items" with ":" as
					// separator, the name is "items:_id".
					int slot;
					string columnPath;
					if (!(counterIndex.ContainsKey((object)elementStack.GetCurrentPath()))) {
						slot = counterIndex.B();
						if (slot >= counters.Length) {
							GrowCounters();
						}
					    counterIndex.N(elementStack.GetCurrentPath(), slot);
					    counters[slot] = 0;
					    counterNames[slot] = NodeNameHelper.GetNodeName(elementStack.GetCurrentPath(), nameSeparator, HasWildcardNames) + nameSeparator + this.IdColumnSuffix;
					    // Under wildcard names, a default name that repeats an earlier slot's is
					    // replaced with the GetSuffixedName form, keeping the generated column
					    // names apart.
					    if (HasWildcardNames) {
							for (int j = slot - 1; j >= 0; j--) {
							   if (counterNames[slot].Equals(counterNames[j])) {
								  counterNames[slot] = NodeNameHelper.GetSuffixedName(elementStack.GetCurrentPath(), nameSeparator, HasWildcardNames, true) + nameSeparator + this.IdColumnSuffix;
								  break;
							   }
							}
					    }
					} else {
						  slot = counterIndex.N(elementStack.GetCurrentPath());
					}
					// The counter starts at 0 and is incremented before use, so the first item on
					// a path gets 1.
					counters[slot]++;
					if (HasWildcardNames && WildcardPaths.Contains((object)elementStack.GetCurrentPath())) {
						columnPath = elementStack.GetCurrentPath() + "/" + this.IdColumnSuffix;
					} else {
						PrimaryPath.l(this.IdColumnSuffix);
						columnPath = PrimaryPath.ToString();
						PrimaryPath.m();
					}
					if (ElementMap.ContainsKey((object)columnPath)) {
						elementStack.AddFieldWithPrefix(columnPath, (string)ElementMap.B(columnPath), StringUtil.NO((counters[slot])));
					} else {
						elementStack.AddFieldWithPrefix(columnPath, counterNames[slot], StringUtil.NO((counters[slot])));
					}
				}
			}
		}
		 
		/// <summary>
		/// Called when a new slot would reach counters.Length; doubles both arrays together, for
		/// example 12 to 24, keeping the entries below counterIndex.B().
		/// </summary>
		private void GrowCounters() {
			int size = counters.Length * 2;
			int[] grownCounters = new int[size];
			string[] grownNames = new string[size];
			for (int n = 0; n < counterIndex.B(); n++) {
			   grownCounters[n] = counters[n];
			   grownNames[n] = counterNames[n];
			}
			counters = grownCounters;
			counterNames = grownNames;
		}
    }

}
