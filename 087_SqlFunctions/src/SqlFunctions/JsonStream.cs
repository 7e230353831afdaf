/*
 * Turns parser callbacks for a JSON stream into output rows. Write feeds character chunks to
 * Parser, which calls back ProcessStartElement, ProcessValue and ProcessEndElement. These keep
 * CurrentLocation as the path of the current element, and when a path matches ElementPaths or a
 * RepeatPaths pattern, BeginRow opens a row in ElementPath, WriteElementValue adds values to it,
 * and EmitPendingItems sends finished rows through Context or ItemSink. Parser is created only by
 * Initialize, so Initialize must run before Write, and SetLowerCase must run before Initialize.
 * Exceptions inside callbacks are parked in PendingError, which makes later callbacks return at
 * once and is rethrown by the next Write or by Finish.
 */
using System;

namespace SqlFunctions
{
	internal partial class JsonStream : JsonStreamBase, ITextWriter, IJsonHandler
	{
		public static int DefaultStartState = OutputNodeBuilder.MergeReplace;
		public static int DefaultEndState = OutputNodeBuilder.MergeConcat;

		/// <summary>
		/// Normalized path to column name, rebuilt by SetValueNames; WriteElementValue stores the
		/// value of an element whose current path is a key here under that column name.
		/// </summary>
		protected internal SynchronizedHashtable ValueNameMap;
		/// <summary>
		/// Normalized path to the column that receives an element's name rather than its value,
		/// used by BeginRow and by the wildcard branch of WriteElementValue.
		/// </summary>
		protected internal SynchronizedHashtable NameElementMap;
		private bool RepeatPathEnabled;
		protected internal int InputFormat;
		protected internal bool RawValues;
		private ISubscriptionHub SubscriptionHub;
		protected internal string FirstValuePath;
		protected internal bool LowerCaseNames;
		protected internal bool OuterValueEnabled;
		/// <summary>
		/// Exact row paths from Initialize; "/json" is the only entry when no paths are given.
		/// </summary>
		protected internal ParentList ElementPaths = new ParentList();
		/// <summary>
		/// Row patterns from Initialize whose normalized form contains "%", matched by
		/// FindRepeatPath.
		/// </summary>
		protected internal ParentList RepeatPaths = new ParentList();
		protected internal ParentList ArrayPaths = new ParentList();
		protected internal string PageKeyFormat = "{0}";
		protected internal string CurrentValue;
		protected internal bool UsePageProvider = true;
		protected internal bool FlushOnValue = true;
		/// <summary>
		/// Stack of open row paths plus the queue of finished rows waiting for EmitPendingItems.
		/// </summary>
		protected internal OutputNodeBuilder ElementPath = new OutputNodeBuilder();
		/// <summary>
		/// Path of the element being parsed: start events append to it, end events call
		/// TruncateToMark, and BeginRow may replace it with a matched repeat pattern.
		/// </summary>
		protected internal XPathBuilder CurrentLocation;
		protected internal StringPool2 Options = new StringPool2(2, 1);
		protected internal IPacketSink ItemSink;
		/// <summary>
		/// Fetched once from CurrentLocation in the constructor and handed to SubscriptionHub on
		/// each start and end event.
		/// </summary>
		protected internal TextBuilder CurrentPath;
		protected internal bool HasValueNames;
		protected internal bool HasRepeatingNames;
		protected internal bool WildcardPathEnabled;
		protected internal string WildcardPath = "";
		private bool HasNameElements;
		/// <summary>
		/// True only between a "[" start event and the next value or start event; if it is still
		/// true at the closing bracket, the array had no entries.
		/// </summary>
		protected internal bool PendingArrayStart;
		/// <summary>
		/// Cache from concrete path to matched repeat pattern, filled by FindRepeatPath; only hits
		/// are stored.
		/// </summary>
		protected internal SynchronizedHashtable ResolvedNames = new SynchronizedHashtable();
		/// <summary>
		/// Value seen at FirstValuePath before the first row goes out; EnsurePageRequested forwards
		/// it once and then sets FirstValueEmitted.
		/// </summary>
		protected internal string FirstValue;
		protected internal bool FirstValueEmitted;
		protected internal bool UseNestedElements = true;
		/// <summary>
		/// Set when the top-level value closes, which lets EmitPendingItems add the outer-value
		/// row.
		/// </summary>
		protected internal bool DocumentEnded;
		protected internal ConnectionProperties Context;
		protected internal IJsonNavigator Parser;
		protected internal bool IsObjectOpen, IsArrayOpen;

		/// <summary>
		/// Every emitted row is built through Context, so a null context fails here rather than at
		/// the first row.
		/// </summary>
		public JsonStream(ConnectionProperties context)
		{
			if (context == null)
			{
				throw new ProviderException(nameof(JsonStream), "The context must be specified for JsonStream to create items.");
			}
			Context = context;

			CurrentLocation = new XPathBuilder(Options);
			CurrentPath = CurrentLocation.GetPathBuffer();
		}



		public virtual void Initialize(ItemList<string> paths)
		{
			// ConfigureParser reads CharEncoding and InputFormat now, so those must be set before
			// this call.
			Parser = new IJsonNavigator(this);
			ConfigureParser();
			if (paths.CM() == 0)
			{
				ElementPaths.Add("/json");
			}
			else
			{
				using (var it = paths.i())
				{
					while (it.MoveNext())
					{
						string val = it.Current;
						string path = JsonStreamBase.NormalizePath(val, LowerCaseNames);
						// The check uses > 0, which still catches every wildcard, because
						// normalized paths begin with "/json".
						if (path.IndexOf(JsonStreamBase.WildcardReplacement) > 0)
						{
							this.RepeatPaths.Add(path);
						}
						else
						{
							ElementPaths.Add(path);
						}
					}
				}
			}

			ElementPath.Reset();
			// Recomputed from the maps so that SetValueNames calls made before Initialize still
			// count; HasNameElements keeps the value SetNameElements gave it.
			HasValueNames = ValueNameMap != null && ValueNameMap.GetCount() > 0;
			HasRepeatingNames = this.RepeatPaths != null && this.RepeatPaths.X() > 0;
		}

		/// <summary>
		/// Passes parser options as name=value strings. ProcessStartElement and ProcessEndElement
		/// expect bracket tokens as names, which goes with FireEventsOnBrackets=True.
		/// </summary>
		private void ConfigureParser()
		{
			Parser.e(false);
			Parser.m("CacheContent=False");
			Parser.m("TrackNameStackIndexes=True");
			Parser.m("FireEndElementBeforeStackUpdate=True");
			Parser.m("Charset=" + CharEncoding);
			Parser.m("InputFormat=" + InputFormat);
			Parser.m("FireEventsOnBrackets=True");
		}

		/// <summary>
		/// Calls Parser.k() and then re-applies the same options; ITextWriter.Flush lands here, so
		/// a flush does not emit rows.
		/// </summary>
		public void ValidateMarkup()
		{
			Parser.k();
			ConfigureParser();
		}

		/// <summary>
		/// Order matters: a parked PendingError is thrown first, then the base markup check runs,
		/// and only then is the chunk parsed. Parse failures whose message contains "Invalid JSON"
		/// become the "Expected json" error; any other failure becomes a ProviderException with
		/// code "500".
		/// </summary>
		public void Write(char[] buffer, int index, int length)
		{
			ThrowIfError();
			base.ValidateMarkup();
			try
			{
				Parser.L(buffer, index, length);
			}
			catch (Exception ex)
			{
				if (StringUtil2.QA(ex).Contains("Invalid JSON"))
				{
					throw ErrorMessageProvider.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil2.QA(ex) });
				}
				throw new ProviderException("500", StringUtil2.QA(ex));
			}
		}

		/// <summary>
		/// Resets ElementPath before surfacing any parked error; EmitPendingItems is not called
		/// here, since it runs only from BeginRow and from the top-level end event.
		/// </summary>
		public virtual void FlushPending()
		{
			ElementPath.Reset();
			ThrowIfError();
		}

		public virtual TypedHashtable<string, string> GetFlattenedMap()
		{
			throw new ProviderException(nameof(JsonStream), "Use JsonStreamFlatten for flattening functionality.");
		}

		/// <summary>
		/// Keys are normalized with LowerCaseNames as the escape flag, and names are lowercased
		/// when ToLowerValues is set.
		/// </summary>
		public virtual void SetValueNames(SynchronizedHashtable names)
		{
			ValueNameMap = base.BuildNameMap(names, base.ToLowerValues, LowerCaseNames);
			HasValueNames = names != null && names.GetCount() > 0;
		}

		public virtual void SetRootPath(string path)
		{
			ElementPath.SetValueSeparator(path);
		}

		public virtual void SetNameElements(SynchronizedHashtable names)
		{
			NameElementMap = base.BuildNameMap(names, base.ToLowerValues, LowerCaseNames);
			HasNameElements = names != null && names.GetCount() > 0;
		}

		/// <summary>
		/// Also sets CurrentLocation's escaping, so the location and the normalized keys share one
		/// flag; call this before Initialize and the Set*Names methods, which read LowerCaseNames.
		/// </summary>
		public virtual void SetLowerCase(bool lowerCase)
		{
			LowerCaseNames = lowerCase;
			CurrentLocation.SetEscaping(lowerCase);
		}

		/// <summary>
		/// Branches on Parser.s(): 5 stores null; 2 stores the value passed through StringUtil2.cX
		/// unless RawValues is set; any other code stores the value unchanged. Any value means the
		/// last "[" was not empty, so PendingArrayStart is cleared.
		/// </summary>
		public virtual void ProcessValue(string value)
		{
			if (this.PendingError != null)
			{
				return;
			}

			try
			{
				if (Parser.s() == 5)
				{
					CurrentValue = null;
				}
				else if (Parser.s() == 2)
				{
					if (this.RawValues)
					{
						CurrentValue = value;
					}
					else
					{
						CurrentValue = StringUtil2.cX(value, true);
					}
				}
				else
				{
					CurrentValue = value;
				}

				PendingArrayStart = false;
			}
			catch (Exception ex)
			{
				PendingError = ex;
			}
		}

		public virtual void ProcessStartElement(string name)
		{
			if (this.PendingError != null)
			{
				return;
			}

			PendingArrayStart = false;

			name = ResolveValue(name);
			try
			{
				if (WildcardPathEnabled)
				{
					WildcardPath = CurrentLocation.ToString() + "/*";
				}

				IsObjectOpen = false;
				IsArrayOpen = false;
				if (name.Equals("["))
				{
					IsArrayOpen = true;
					PendingArrayStart = true;
				}
				else if (name.Equals("{"))
				{
					IsObjectOpen = true;
				}
				else
				{
					CurrentLocation.AppendElement(name);
				}

				if (IsObjectOpen || IsArrayOpen)
				{
					BeginRow(name);
				}

				if (SubscriptionHub != null)
				{
					SubscriptionHub.Subscribe(CurrentPath);
				}

				// A new element has no value yet; ProcessEndElement relies on a null CurrentValue
				// to spot elements that are rows in their own right.
				CurrentValue = null;
			}
			catch (Exception ex)
			{
				PendingError = ex;
			}
		}

		/// <summary>
		/// Closing brackets and the top-level end take the first branch and return early. Other
		/// named ends either just trim CurrentLocation, open and close a value-less row, or write
		/// the element's value.
		/// </summary>
		public virtual void ProcessEndElement(string name)
		{
			if (this.PendingError != null)
			{
				return;
			}

			if (SubscriptionHub != null)
			{
				SubscriptionHub.Notify(CurrentPath, CurrentValue);
			}

			name = ResolveValue(name);
			bool isContentElement = false;
			// length is Parser.v() minus one, and length 0 marks the end of the top-level value.
			int length = Parser.v() - 1;
			if (name.Equals("}") || name.Equals("]") || length == 0)
			{
				// An array that got no value or child since its "[" still yields one empty value,
				// except when the location is the open row's own path and IsInsideArray is false.
				if (PendingArrayStart)
				{
					if (!CurrentLocation.EqualsPath(ElementPath.CurrentName()) || IsInsideArray(Parser, length))
					{
						try
						{
							this.WriteValue("");
						}
						catch (Exception ex)
						{
							this.PendingError = ex;
						}
					}
				}

				// Closing the open row's element pops it. For "]" the pop is skipped when
				// IsInsideNestedArray finds "[" two indexes back, so the outer array keeps the row
				// open.
				if (ElementPath.HasParentPath() && CurrentLocation.EqualsPath(ElementPath.CurrentName()))
				{
					if (name.Equals("}") || !IsInsideNestedArray(Parser, length))
					{
						try
						{
							ElementPath.PopPath();
							// After the row of an empty array is popped, with no outer row left
							// and outside an array, one queued row is dequeued and dropped rather
							// than emitted.
							if (PendingArrayStart && !ElementPath.HasParentPath() && ElementPath.HasPendingRows()
								&& !IsInsideArray(Parser, length))
							{
								ElementPath.DequeueRow();
							}
						}
						catch (Exception ex)
						{
							this.PendingError = ex;
						}
					}
				}

				PendingArrayStart = false;
				// Top-level end: any row still open is popped and every queued row goes out, plus
				// the outer-value row when enabled.
				if (length == 0)
				{
					try
					{
						DocumentEnded = true;
						if (ElementPath.HasParentPath())
						{
							ElementPath.PopPath();
						}
						this.EmitPendingItems();
						CurrentLocation.TruncateToMark();
					}
					catch (Exception ex)
					{
						this.PendingError = ex;
					}
				}
				return;
			}

			if (StringUtil2.ge(name))
			{	// the markup is an empty set of quotes. How terminating quotes are done with stream.
				isContentElement = true;
			}
			try
			{
				if (!isContentElement)
				{
					// Ends with code 0 or 1 from Parser.s() have no value to store, so only the
					// path is trimmed.
					if (Parser.s() == 1 || Parser.s() == 0)
				{
						CurrentLocation.TruncateToMark();
						return;
					}
				}

				// A named element without a value whose path starts a row is a complete row by
				// itself. It is closed at once, with OnElementCompleted first when FlushOnValue is
				// set, or with a dequeue when it is not set and no parent row remains.
				if (CurrentValue == null && !isContentElement && BeginRow(GetPathPart(Parser.v() - 1, null)))
				{
					if (FlushOnValue)
					{
						this.OnElementCompleted();
					}
					ElementPath.PopPath();
					if (!FlushOnValue && !ElementPath.HasParentPath())
					{
						ElementPath.DequeueRow();
					}
					CurrentLocation.TruncateToMark();
					return;
				}

				if (isContentElement)
				{
					// Inside an array, a content element opens a row only when Parser.f(length) is
					// 0; elsewhere BeginRow is tried for every one.
					if (!IsInsideArray(Parser, length) || Parser.f(length) == 0)
					{
						if (BeginRow(name))
						{
							this.OnElementCompleted();
						}
					}
				}

				this.WriteValue(name);
			}
			catch (Exception ex)
			{
				this.PendingError = ex;
			}
			// For arrays of primitives the end tag is never revisited,
			// so flush it out here:
			if (isContentElement
				&& CurrentLocation.GetLength() == ElementPath.CurrentName().Length
				&& !IsInsideArray(Parser, length))
			{
				try
				{
					ElementPath.PopPath();
				}
				catch (Exception ex)
				{
					this.PendingError = ex;
				}
			}

			CurrentValue = null;
			if (!isContentElement || !Parser.L(length).Equals("["))
			{
				// flush dataBuilder, don't flush tag builder.
				CurrentLocation.TruncateToMark();
			}
		}

		/// <summary>
		/// Parser events this handler ignores.
		/// </summary>
		public void OnNamespaceEvent(int code, string text)
		{
		}
		public void OnComment(string text)
		{
		}
		public void OnWhitespace(string text)
		{
		}
		public void OnStartDocument()
		{
		}
		public void OnEndDocument()
		{
		}

		/// <summary>
		/// Returns true only when it opens a row. A RepeatPaths match takes priority: when a
		/// pattern matches but that row is already open, false is returned without checking
		/// ElementPaths. Opening a row with none open first emits the queued rows, so each new
		/// sibling row releases the previous ones.
		/// </summary>
		private bool BeginRow(string name)
		{
			string path = CurrentLocation.ToString();
			string nestedRows = HasRepeatingNames ? FindRepeatPath(path) : null;

			if (HasRepeatingNames && !StringUtil2.ge(nestedRows))
			{
				// Check if we're still within a repeated set for this list.
				if (!XPathBuilder.IsSamePath(ElementPath.CurrentName(), nestedRows))
				{
					if (!ElementPath.HasParentPath())
					{
						this.EmitPendingItems();
					}
					if (RepeatPathEnabled && !XPathBuilder.IsSamePath(ElementPath.CurrentName(), nestedRows))
					{
						ElementPath.EnterPath(nestedRows);
						ElementPath.AddColumnValue(nestedRows + "[_repeatpath]", "_repeatpath", nestedRows);
					}
					else
					{
						ElementPath.EnterPath(nestedRows);
					}
					// CurrentLocation becomes the pattern itself, so value lookups in
					// WriteElementValue use pattern-based keys while inside this row.
					CurrentLocation.SetPath(nestedRows);
					if (HasNameElements && NameElementMap.ContainsKey(nestedRows))
					{
						// get the attribute name of the last element on the stack before the list
						int tokenIndex = Parser.v() - 2;
						string prevToken = Parser.L(tokenIndex);
						// Steps back one index while the text found is "[" or "{", so the column
						// gets the first non-bracket text before the list.
						while (prevToken.Equals("[") || prevToken.Equals("{"))
						{
							tokenIndex--;
							prevToken = GetPathPart(tokenIndex, null);
						}
						ElementPath.AddColumnValue(nestedRows + "[nameElement]", (string)NameElementMap.GetValue(nestedRows), prevToken);
					}
					return true;
				}
			}
			else if (ElementPaths.Contains(path))
			{
				if (!ElementPath.HasParentPath())
				{
					this.EmitPendingItems();
				}
				if (RepeatPathEnabled && !XPathBuilder.IsSamePath(ElementPath.CurrentName(), path))
				{
					ElementPath.EnterPath(path);
					ElementPath.AddColumnValue(path + "[_repeatpath]", "_repeatpath", path);
				}
				else
				{
					ElementPath.EnterPath(path);
				}
				// This branch stores the name argument under the path itself rather than under
				// path + "[nameElement]".
				if (HasNameElements && NameElementMap.ContainsKey(path))
				{
					ElementPath.AddColumnValue(path, (string)NameElementMap.GetValue(path), name);
				}
				return true;
			}
			return false;
		}

		protected internal virtual void WriteValue(string name)
		{
			WriteElementValue(name, false);
		}

		/// <summary>
		/// Each value goes to at most one place, checked in this order: a ValueNameMap column for
		/// its exact path; a name-element column when the open row path is a wildcard pattern with
		/// a "/%" entry in NameElementMap; otherwise a nested value of the open row when
		/// UseNestedElements is set and isAttribute is false. A value that matches none of these,
		/// for example one outside any row with no mapping, is not stored.
		/// </summary>
		protected internal virtual void WriteElementValue(string name, bool isAttribute)
		{
			string path = CurrentLocation.ToString();

			// Captures the value at FirstValuePath for the page request, only until the first row
			// has gone out.
			if (!FirstValueEmitted && !StringUtil2.ge(FirstValuePath) && XPathBuilder.IsSamePath(FirstValuePath, path))
			{
				FirstValue = CurrentValue;
			}

			if (HasValueNames && ValueNameMap.ContainsKey(path))
			{
				ElementPath.AddColumnValue(path, (string)ValueNameMap.GetValue(path), CurrentValue);
			}
			else if (HasNameElements && XPathBuilder.IsWildcardPath(ElementPath.CurrentName(), LowerCaseNames) && NameElementMap.ContainsKey(ElementPath.CurrentName() + "/" + JsonStreamBase.WildcardReplacement))
			{
				// add the nameElement markup as an element of this JSON object
				path = ElementPath.CurrentName() + "/" + JsonStreamBase.WildcardReplacement;
				bool isPath = false;
				// When that wildcard path is also a repeat pattern, it is entered just for these
				// columns and popped again.
				if (HasRepeatingNames && this.RepeatPaths.Contains(path))
				{
					ElementPath.EnterPath(path);
					isPath = true;
				}
				ElementPath.AddColumnValue(path + "[nameElement]", (string)NameElementMap.GetValue(path), name);
				if (ValueNameMap != null && ValueNameMap.ContainsKey(path))
				{
					ElementPath.AddColumnValue(path, (string)ValueNameMap.GetValue(path), CurrentValue);
				}
				if (isPath)
				{
					ElementPath.PopPath();
				}
			}
			else if (UseNestedElements && !isAttribute && ElementPath.HasParentPath())
			{
				ElementPath.AddValue(path, CurrentValue);
			}
		}

		/// <summary>
		/// Drains the queue. Each DataRow2 from Context.Bg() is marked dirty, gets the dequeued
		/// values and the current column map, then goes to Context.BW() or ItemSink.Send.
		/// EnsurePageRequested runs before each row, so the page key goes out ahead of the first
		/// one.
		/// </summary>
		protected internal virtual void EmitPendingItems()
		{
			bool used = false;
			while (ElementPath.HasPendingRows())
			{
				EnsurePageRequested();
				DataRow2 row = Context.Bg();
				row.SetDirty(true);
				row.SetValues(ElementPath.DequeueRow());
				row.SetAttributes(ElementPath.GetColumnMap());
				used = true;
				if (ItemSink == null)
				{
					Context.BW();
				}
				else
				{
					ItemSink.Send(Context);
				}
			}

			// If this call emitted no row, the document has ended and OuterValueEnabled is set, a
			// single row carrying an "@isoutervalue" column of "true" is emitted after
			// ForcePopPath.
			if (!used && DocumentEnded && OuterValueEnabled)
			{
				// attach an output parameter for the root
				DataRow2 row = Context.Bg();
				ElementPath.AddColumnValue("/json/@isoutervalue", "@isoutervalue", "true");
				ElementPath.ForcePopPath();
				row.SetDirty(true);
				row.SetAttributes(ElementPath.GetColumnMap());
				row.SetValues(ElementPath.DequeueRow());
				if (ItemSink == null)
				{
					Context.BW();
					return;
				}
				else
				{
					ItemSink.Send(Context);
					return;
				}
			}
		}


		/// <summary>
		/// Names that StringUtil2.ge rejects pass through unchanged; the rest go through
		/// ResolveElementName at index Parser.v() - 1.
		/// </summary>
		protected internal string ResolveValue(string name)
		{
			if (!StringUtil2.ge(name))
			{
				return name;
			}
			return JsonStreamBase.ResolveElementName(Parser, Parser.v() - 1, name);
		}

		protected internal string GetPathPart(int index, string name)
		{
			return ResolveElementName(Parser, index, name);
		}

		/// <summary>
		/// The body runs at most once: FirstValueEmitted latches on the first call that finds a
		/// usable FirstValue. The PAGEPROVIDER object from Context.UR gets
		/// StringUtil2.Qc(PageKeyFormat, FirstValue) only when UsePageProvider is set.
		/// </summary>
		protected internal void EnsurePageRequested()
		{
			if (!FirstValueEmitted && !StringUtil2.ge(FirstValue))
			{
				FirstValueEmitted = true;
				if (UsePageProvider)
				{
					((IIdentifierSink)Context.UR("PAGEPROVIDER")).Accept(StringUtil2.Qc(PageKeyFormat, FirstValue));
				}
			}
		}

		/// <summary>
		/// Scans RepeatPaths in order. The first pattern that StringUtil2.os accepts against the
		/// path, and that either lacks a trailing "%" or passes XPathBuilder.HasSameDepth, wins and
		/// is cached. A miss returns null and is not cached, so the next call scans again.
		/// </summary>
		private string FindRepeatPath(string path)
		{
			// are any of the columns rowset definers?
			if (ResolvedNames.ContainsKey(path))
			{
				return (string)ResolvedNames.GetValue(path);
			}

			// Check list of known occurrences (special column paths ending in "*")
			// that match rest of the path
			for (int i=0;i< RepeatPaths.X();i++)
			{
				if (StringUtil2.os((string)RepeatPaths.k(i), path, true))
				{
					if (!((string)RepeatPaths.k(i)).EndsWith(JsonStreamBase.WildcardReplacement) || XPathBuilder.HasSameDepth(path, (string)RepeatPaths.k(i), LowerCaseNames))
					{
						ResolvedNames.Put(path, RepeatPaths.k(i));
						return (string)RepeatPaths.k(i);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Hook called from ProcessEndElement around row handling; empty in this class.
		/// </summary>
		protected internal virtual void OnElementCompleted()
		{
		}

		/// <summary>
		/// ITextWriter adapters: both writes go to Write, Flush re-runs ValidateMarkup, and Finish
		/// runs FlushPending.
		/// </summary>
		public void WriteBuffer(char[] buffer)
		{
			Write(buffer, 0, buffer.Length);
		}

		public void WriteCharRange(char[] buffer, int index, int length)
		{
			Write(buffer, index, length);
		}

		public void Flush()
		{
			ValidateMarkup();
		}

		public void Finish()
		{
			FlushPending();
		}
	}

}
