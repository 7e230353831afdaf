/*
 * Turns JSON parser events into DataRow2 rows. It keeps two path builders, valuePath and
 * alternatePath, in step with start and end events so that values and array positions can be
 * matched against the names requested in ValueNameMap. SetValueNames scans the requested names
 * once and sets the flags that enable index matching in WriteValue. TrackArrayIndex adds index
 * columns and saves an ordinal that EmitPendingItems later reads to hold back or emit rows. An
 * exception in any event handler is stored in PendingError, and every later start or end event
 * then returns at once.
 */
using System;

namespace SqlFunctions
{
	internal partial class JsonNestedRowReader : JsonStream
	{
		/// <summary>
		/// Sets hasTrailingIndex when a requested name ends with "]", and hasInnerIndex when "["
		/// appears after the first character. For example, "/json/a[1]" sets both flags, while
		/// "/json/a[1]/b" sets only hasInnerIndex. This method only ever sets the flags to true.
		/// </summary>
		public override void SetValueNames(SynchronizedHashtable names)
		{
			base.SetValueNames(names);
			if (base.HasValueNames)
			{
				ItemEnumerator keys = this.ValueNameMap.GetKeyReader();
				while (keys.lA())
				{
					string key = (string)keys.lV();
					if (!this.hasTrailingIndex && key.EndsWith("]"))
					{
						this.hasTrailingIndex = true;
					}
					if (!this.hasInnerIndex && key.IndexOf('[') > 0)
					{
						this.hasInnerIndex = true;
					}
				}
			}
		}

		/// <summary>
		/// Both path builders get the same flag through SetEscaping, so the keys they build follow
		/// the base lower-case setting.
		/// </summary>
		public override void SetLowerCase(bool lowerCase)
		{
			base.SetLowerCase(lowerCase);
			this.valuePath.SetEscaping(lowerCase);
			this.alternatePath.SetEscaping(lowerCase);
		}

		/// <summary>
		/// Exceptions are caught and stored in PendingError, so they don't leave the event
		/// callback. Once one is stored, later events do nothing.
		/// </summary>
		public override void ProcessStartElement(string name)
		{
			if (base.PendingError != null)
			{
				return;
			}
			base.ProcessStartElement(name);
			// The base call above got the raw name; the path builders below use the resolved one.
			name = this.ResolveValue(name);
			// When value names exist, the alternate path follows every start event. The value path
			// below moves only while ElementPath.T() returns true.
			if (this.HasValueNames)
			{
				try
				{
					this.UpdateAlternatePath(name, this.IsArrayOpen, this.IsObjectOpen);
				}
				catch (Exception ex)
				{
					base.PendingError = ex;
					return;
				}
			}
			if (!this.ElementPath.T())
			{
				return;
			}
			try
			{
				this.UpdateValuePath(name, this.IsArrayOpen, this.IsObjectOpen);
				// With trackIndexes on, an opening object runs OnElementCompleted, which is
				// TrackArrayIndex(false).
				if (this.trackIndexes && this.IsObjectOpen)
				{
					this.OnElementCompleted();
				}
			}
			catch (Exception ex2)
			{
				base.PendingError = ex2;
			}
		}

		public override void ProcessEndElement(string name)
		{
			if (base.PendingError != null)
			{
				return;
			}
			string text = this.ResolveValue(name);
			try
			{
				// When StringUtil2.ge holds for the resolved name and the value path is no longer
				// than ElementPath.P(), the name is added as a plain element before the base
				// handles the end event.
				if (StringUtil2.ge(text) && this.valuePath.GetLength() <= this.ElementPath.P().Length)
				{
					this.UpdateValuePath(text, false, false);
				}
				base.ProcessEndElement(name);
				// For other names, both builders go back to their last mark. The alternate path is
				// only touched when value names exist, matching the start handler.
				if (!StringUtil2.ge(text))
				{
					this.valuePath.TruncateToMark();
					if (this.HasValueNames)
					{
						this.alternatePath.TruncateToMark();
					}
				}
			}
			catch (Exception ex)
			{
				base.PendingError = ex;
			}
		}

		protected internal override void WriteValue(string value)
		{
			// Trailing-index match. The parser index at v() - 1 is appended to each path, the key
			// is read, and the path is truncated back, so a requested name such as "/json/a[1]"
			// can match. Each hit is recorded through ElementPath.i with its mapped column name.
			if (this.hasTrailingIndex && StringUtil2.ge(value))
			{
				int num = this.Parser.v() - 1;
				this.valuePath.AppendIndex(this.Parser.f(num));
				string text = this.valuePath.ToString();
				this.valuePath.TruncateToMark();
				if (this.ValueNameMap.ContainsKey(text))
				{
					this.ElementPath.i(text, (string)this.ValueNameMap.GetValue(text), this.CurrentValue);
				}
				if (this.HasValueNames)
				{
					this.alternatePath.AppendIndex(this.Parser.f(num));
					string alternateKey = this.alternatePath.ToString();
					this.alternatePath.TruncateToMark();
					if (this.ValueNameMap.ContainsKey(alternateKey))
					{
						this.ElementPath.i(alternateKey, (string)this.ValueNameMap.GetValue(alternateKey), this.CurrentValue);
					}
				}
			}
			// Inner-index match. The value path is looked up first and the alternate path second.
			// On a hit the value is recorded and the method returns, so the nested-element step
			// and the final WriteElementValue are skipped.
			if (this.hasInnerIndex)
			{
				string key = this.valuePath.ToString();
				if (this.ValueNameMap.ContainsKey(key))
				{
					this.ElementPath.i(key, (string)this.ValueNameMap.GetValue(key), this.CurrentValue);
					// WriteElementValue is also called only when the path holds an index and the
					// key length differs from the length of CurrentLocation.
					if (this.valuePath.HasIndex() && key.Length != this.CurrentLocation.GetLength())
					{
						base.WriteElementValue(value, true);
					}
					return;
				}
				if (this.HasValueNames)
				{
					string alternateKey2 = this.alternatePath.ToString();
					if (this.ValueNameMap.ContainsKey(alternateKey2))
					{
						this.ElementPath.i(alternateKey2, (string)this.ValueNameMap.GetValue(alternateKey2), this.CurrentValue);
						if (this.alternatePath.HasIndex() && alternateKey2.Length != this.CurrentLocation.GetLength())
						{
							base.WriteElementValue(value, true);
						}
						return;
					}
				}
			}
			// In nested-element mode, a repeating path hands the value to the base WriteValue
			// instead. Otherwise the value path is recorded through MJ, unless ValueNameMap
			// already contains it.
			if (this.UseNestedElements && this.ElementPath.T())
			{
				if (this.HasRepeatingNames && this.RepeatPaths.Contains(this.ElementPath.P()))
				{
					base.WriteValue(value);
					return;
				}
				string text2 = this.valuePath.ToString();
				if (!base.HasValueNames || !this.ValueNameMap.ContainsKey(text2))
				{
					this.ElementPath.MJ(text2, this.CurrentValue);
				}
			}
			// Every branch that did not return early ends here with WriteElementValue(value,
			// true).
			base.WriteElementValue(value, true);
		}

		protected internal override void EmitPendingItems()
		{
			bool emitted = false;
			ObjectList outerValues = null;
			while (this.ElementPath.Q())
			{
				this.EnsurePageRequested();
				DataRow2 row = base.Context.Bg();
				row.SetDirty(true);
				row.SetValues(this.ElementPath.a());
				row.SetAttributes(this.ElementPath.w());
				// In indexMode 2 with an outer prefix, a row is held back while outerValueOrdinal
				// is still negative, or while ge holds for the value at that ordinal. Only the
				// value list of the last held row is kept, in outerValues.
				if (this.indexMode == 2 && !StringUtil2.ge(this.outerPrefix) && (this.outerValueOrdinal < 0 || StringUtil2.ge(row.UM(this.outerValueOrdinal))))
				{
					outerValues = (row.gR() as ObjectList);
				}
				else
				{
					emitted = true;
					if (this.ItemSink == null)
					{
						base.Context.BW();
					}
					else
					{
						this.ItemSink.E(base.Context);
					}
				}
			}
			// The closing outer row appears only if no row was emitted in this call, DocumentEnded
			// is true and OuterValueEnabled is on.
			if (!emitted && this.DocumentEnded && this.OuterValueEnabled)
			{
				DataRow2 outerRow = base.Context.Bg();
				outerRow.SetDirty(true);
				if (outerValues != null)
				{
					// "@isoutervalue" takes the next attribute ordinal the first time it is seen.
					// For example, with 4 existing columns it gets ordinal 4. The held value list
					// is padded with nulls until index 4 exists, and that slot is then set to
					// "true".
					SynchronizedHashtable columns = this.ElementPath.w();
					int num;
					if (columns.ContainsKey("@isoutervalue"))
					{
						num = (int)columns.GetValue("@isoutervalue");
					}
					else
					{
						num = columns.GetCount();
						columns.Put("@isoutervalue", columns.GetCount());
					}
					while (outerValues.GetCount() <= num)
					{
						outerValues.Add(null);
					}
					outerValues.ReplaceAt(num, "true");
					outerRow.SetValues(outerValues);
				}
				else
				{
					// With no held row, the flag is added at "/json/@isoutervalue", and
					// ElementPath.L() runs before the values are read.
					this.ElementPath.i("/json/@isoutervalue", "@isoutervalue", "true");
					this.ElementPath.L();
					outerRow.SetValues(this.ElementPath.a());
				}
				outerRow.SetAttributes(this.ElementPath.w());
				if (this.ItemSink == null)
				{
					base.Context.BW();
					return;
				}
				this.ItemSink.E(base.Context);
			}
		}

		/// <summary>
		/// Updates valuePath for a start event in one of three ways: extend it when it is deeper
		/// than ElementPath.P(), add an index or mark inside a nested array, or otherwise rebuild
		/// it from CurrentLocation.
		/// </summary>
		private void UpdateValuePath(string name, bool arrayOpen, bool objectOpen)
		{
			if (this.valuePath.GetLength() > this.ElementPath.P().Length)
			{
				if (arrayOpen | objectOpen)
				{
					// When an array or object has just opened and the parser entry at v() - 2 is
					// "[", the index from f at that position is appended. Otherwise only a mark is
					// pushed, which TruncateToMark in ProcessEndElement goes back to.
					int num = this.Parser.v() - 2;
					if (this.Parser.L(num).Equals("["))
					{
						this.valuePath.AppendIndex(this.Parser.f(num));
						return;
					}
					this.valuePath.PushMark();
					return;
				}
				else
				{
					this.valuePath.AppendElement(name);
				}
			}
			else if (arrayOpen && JsonStreamBase.IsInsideNestedArray(this.Parser, this.Parser.v() - 1))
			{
				// Same index-or-mark step as above, used when the path is not deeper than
				// ElementPath.P() but IsInsideNestedArray holds for position v() - 1.
				int num2 = this.Parser.v() - 2;
				if (this.Parser.L(num2).Equals("["))
				{
					this.valuePath.AppendIndex(this.Parser.f(num2));
					return;
				}
				this.valuePath.PushMark();
				return;
			}
			else
			{
				// The path is reset and filled again from CurrentLocation, so it is never shorter
				// than the element root in this case.
				this.valuePath.Reset();
				this.valuePath.AppendText(this.CurrentLocation.ToString());
			}
		}

		/// <summary>
		/// Unlike UpdateValuePath, there is no length check against ElementPath.P() and no reset.
		/// Both branches run the same index-or-mark step, so the result depends only on whether an
		/// array or object is open; a plain name is appended.
		/// </summary>
		private void UpdateAlternatePath(string name, bool arrayOpen, bool objectOpen)
		{
			if (arrayOpen && JsonStreamBase.IsInsideNestedArray(this.Parser, this.Parser.v() - 1))
			{
				int num = this.Parser.v() - 2;
				if (this.Parser.L(num).Equals("["))
				{
					this.alternatePath.AppendIndex(this.Parser.f(num));
					return;
				}
				this.alternatePath.PushMark();
				return;
			}
			else
			{
				if (arrayOpen | objectOpen)
				{
					int num2 = this.Parser.v() - 2;
					if (this.Parser.L(num2).Equals("["))
					{
						this.alternatePath.AppendIndex(this.Parser.f(num2));
						return;
					}
					this.alternatePath.PushMark();
					return;
				}
				else
				{
					this.alternatePath.AppendElement(name);
				}
			}
		}

		protected internal override void OnElementCompleted()
		{
			this.TrackArrayIndex(false);
		}

		protected internal void TrackArrayIndex(bool arrayClosed)
		{
			// indexMode 0 turns tracking off. Mode 2 writes an outer and an inner index, judged
			// against rootLength. Mode 1 keeps one counter per element path.
			if (!this.trackIndexes || this.indexMode == 0)
			{
				return;
			}
			// Runs only when the value path is exactly as long as ElementPath.P(), or when
			// ElementPath.P() is one of the repeating paths.
			if (this.valuePath.GetLength() == this.ElementPath.P().Length || (this.HasRepeatingNames && this.RepeatPaths.Contains(this.ElementPath.P())))
			{
				if (this.indexMode == 2)
				{
					// For repeating names with an empty value path, CurrentLocation is used as the
					// path to extend.
					XPathBuilder path = (this.valuePath.GetLength() == 0 && this.HasRepeatingNames) ? this.CurrentLocation : this.valuePath;
					string text = path.ToString();
					int num = text.Length;
					if (num >= this.rootLength)
					{
						// A path exactly rootLength long starts a new outer item. indexCounters[0]
						// goes up and no column is written; shorter paths do nothing.
						if (num == this.rootLength)
						{
							this.indexCounters[0]++;
							return;
						}
						// An array that just closed adds 2 to the length compared. When
						// outerPrefix is set, the column outerPrefix + indexName gets
						// indexCounters[0]; indexName then gets the incremented indexCounters[1].
						// For example, with outerPrefix "o" and indexName "_i", "o_i" holds the
						// outer count and "_i" the inner count. Mapped names from ValueNameMap are
						// used when the key is requested.
						if (text.Length + (arrayClosed ? 2 : 0) == this.ElementPath.P().Length)
						{
							if (!StringUtil2.ge(this.outerPrefix))
							{
								path.AppendElement(this.outerPrefix + this.indexName);
								string text2 = path.ToString();
								path.TruncateToMark();
								if (this.ValueNameMap.ContainsKey(text2))
								{
									this.ElementPath.i(text2, (string)this.ValueNameMap.GetValue(text2), StringUtil2.gN(this.indexCounters[0]));
								}
								else
								{
									this.ElementPath.i(text2, this.outerPrefix + this.indexName, StringUtil2.gN(this.indexCounters[0]));
								}
							}
							this.indexCounters[1]++;
							path.AppendElement(this.indexName);
							string text3 = path.ToString();
							path.TruncateToMark();
							if (this.ValueNameMap.ContainsKey(text3))
							{
								string text4 = (string)this.ValueNameMap.GetValue(text3);
								this.ElementPath.i(text3, text4, StringUtil2.gN(this.indexCounters[1]));
								// The first time the index column is found among the
								// ElementPath.w() entries, its ordinal is saved. EmitPendingItems
								// reads that ordinal to decide which rows to hold back.
								if (this.outerValueOrdinal < 0 && this.ElementPath.w().ContainsKey(text4))
								{
									this.outerValueOrdinal = (int)this.ElementPath.w().GetValue(text4);
									return;
								}
							}
							else
							{
								this.ElementPath.i(text3, this.indexName, StringUtil2.gN(this.indexCounters[1]));
								if (this.outerValueOrdinal < 0 && this.ElementPath.w().ContainsKey(this.indexName))
								{
									this.outerValueOrdinal = (int)this.ElementPath.w().GetValue(this.indexName);
									return;
								}
							}
						}
						else
						{
							// Otherwise the parent of the path must equal ElementPath.P(). The
							// same two columns are then keyed by the parent path joined with the
							// escaped column names.
							string text5 = XPathBuilder.GetParentPath(text, this.LowerCaseNames);
							if (XPathBuilder.IsSamePath(this.ElementPath.P(), text5))
							{
								if (!StringUtil2.ge(this.outerPrefix))
								{
									string text6 = this.ElementPath.P() + "/" + XPathBuilder.EscapePath(this.outerPrefix + this.indexName, this.LowerCaseNames);
									if (this.ValueNameMap.ContainsKey(text6))
									{
										this.ElementPath.i(text6, (string)this.ValueNameMap.GetValue(text6), StringUtil2.gN(this.indexCounters[0]));
									}
									else
									{
										this.ElementPath.i(text6, this.outerPrefix + this.indexName, StringUtil2.gN(this.indexCounters[0]));
									}
								}
								this.indexCounters[1]++;
								string text7 = text5 + "/" + XPathBuilder.EscapePath(this.indexName, this.LowerCaseNames);
								if (this.ValueNameMap.ContainsKey(text7))
								{
									string text8 = (string)this.ValueNameMap.GetValue(text7);
									this.ElementPath.i(text7, text8, StringUtil2.gN(this.indexCounters[1]));
									if (this.outerValueOrdinal < 0 && this.ElementPath.w().ContainsKey(text8))
									{
										this.outerValueOrdinal = (int)this.ElementPath.w().GetValue(text8);
										return;
									}
								}
								else
								{
									this.ElementPath.i(text7, this.indexName, StringUtil2.gN(this.indexCounters[1]));
									if (this.outerValueOrdinal < 0 && this.ElementPath.w().ContainsKey(this.indexName))
									{
										this.outerValueOrdinal = (int)this.ElementPath.w().GetValue(this.indexName);
										return;
									}
								}
							}
						}
					}
					return;
				}
				if (this.indexMode == 1)
				{
					int num2;
					// Each new ElementPath.P() gets the next slot number. For example, the third
					// distinct path gets slot 2, its counter starts at 0, and its column name is
					// the local name, the separator and indexName.
					if (!this.pathSlots.ContainsKey(this.ElementPath.P()))
					{
						num2 = this.pathSlots.GetCount();
						if (num2 >= this.indexCounters.Length)
						{
							this.GrowIndexArrays();
						}
						this.pathSlots.Put(this.ElementPath.P(), num2);
						this.indexCounters[num2] = 0;
						this.indexColumnNames[num2] = PathHelper.GetLocalName(this.ElementPath.P(), this.pathSeparator, this.HasRepeatingNames) + this.pathSeparator + this.indexName;
						// With repeating names, if an earlier slot already has the same column
						// name, the name is rebuilt from GetLocalNameWithSuffix(..., true) to tell
						// the two slots apart.
						if (this.HasRepeatingNames)
						{
							for (int i = num2 - 1; i >= 0; i--)
							{
								if (this.indexColumnNames[num2].Equals(this.indexColumnNames[i]))
								{
									this.indexColumnNames[num2] = PathHelper.GetLocalNameWithSuffix(this.ElementPath.P(), this.pathSeparator, this.HasRepeatingNames, true) + this.pathSeparator + this.indexName;
									break;
								}
							}
						}
					}
					else
					{
						num2 = this.pathSlots.Get(this.ElementPath.P());
					}
					// The counter is increased before it is written, so the first element of a
					// path gets index 1.
					this.indexCounters[num2]++;
					string key;
					// Repeating paths key the index by ElementPath.P(). Other paths append
					// indexName to the value path, read the key and truncate back.
					if (this.HasRepeatingNames && this.RepeatPaths.Contains(this.ElementPath.P()))
					{
						key = this.ElementPath.P() + "/" + this.indexName;
					}
					else
					{
						this.valuePath.AppendElement(this.indexName);
						key = this.valuePath.ToString();
						this.valuePath.TruncateToMark();
					}
					if (this.ValueNameMap.ContainsKey(key))
					{
						this.ElementPath.i(key, (string)this.ValueNameMap.GetValue(key), StringUtil2.gN(this.indexCounters[num2]));
						return;
					}
					this.ElementPath.i(key, this.indexColumnNames[num2], StringUtil2.gN(this.indexCounters[num2]));
				}
			}
		}

		private void GrowIndexArrays()
		{
			// Doubles both arrays together, for example from 4 slots to 8. It copies one entry per
			// registered path, so the counters and the column names always stay the same length.
			int num = this.indexCounters.Length * 2;
			int[] array = new int[num];
			string[] array2 = new string[num];
			for (int i = 0; i < this.pathSlots.GetCount(); i++)
			{
				array[i] = this.indexCounters[i];
				array2[i] = this.indexColumnNames[i];
			}
			this.indexCounters = array;
			this.indexColumnNames = array2;
		}
	}
}
