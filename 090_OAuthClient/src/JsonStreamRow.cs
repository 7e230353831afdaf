/*
 * Reads JSON from FormattedFileParser callbacks into two kinds of output rows. RowBuilder collects
 * rows under RowElement, where values at ColumnNameVector become column names; ValueBuilder
 * collects values under ValuePath, named by those columns or by their index. Initialize must run
 * after the setters and before ParseText or ParseChars, since it creates the parser and fills
 * defaults. Element starts extend ElementPath and enter a scope; element ends store text through
 * EmitCurrent and AddColumnValue, and finished rows are flushed as MIRORELItem outputs. nodeStack
 * captures a nested array or object inside a value row as one column value, and errors inside the
 * text and element callbacks are kept in ParseError, which makes those callbacks return at once.
 */
using System;

using MelmeTro;


namespace OAuthClient
{ // OAuthClient.JsonStreamRow

	internal partial class JsonStreamRow : JsonStreamCore, ITextWriter, IJsonHandler2
	{
		protected internal string RowElement;

		protected internal string ColumnNameVector;

		protected internal string ValuePath;

		protected internal string ColumnRepeatElement;

		/// <summary>
		/// Maps value paths to output column names; AddColumnValue checks it before index-based
		/// naming.
		/// </summary>
		protected internal HeaderCollection ColumnMap;

		protected internal HeaderCollection ColumnAliases;

		private string columnPrefix;

		protected internal int InputFormat;

		protected internal bool IgnoreCase;

		protected internal string CurrentText;

		private string lastText;

		protected internal XPathBuilder ElementPath;

		protected internal TextBuilder2 ElementKeys;

		protected internal bool HasColumnMap;

		protected internal bool HasAliases;

		/// <summary>
		/// True when ValuePath equals RowElement. In that case a row scope closed inside an array
		/// is reopened at once.
		/// </summary>
		private bool rowIsValuePath;

		/// <summary>
		/// Becomes true once column names are known, either from a preset Columns list or learned
		/// from a finished row scope. FlushValues outputs nothing before that.
		/// </summary>
		internal bool HasColumnNames;

		/// <summary>
		/// Set from Parser.H() when the value scope is entered, one lower for an object start.
		/// OnElementEnd passes it to Parser.q to bound ColumnIndex.
		/// </summary>
		internal int ValueStackIndex;

		internal bool ValueIsVector;

		/// <summary>
		/// Set on '[' and cleared by any text or other start, so it is still true at the end of an
		/// array that received neither.
		/// </summary>
		protected internal bool ArrayPending;

		protected internal MelmeTro.MIRORELContext Context;

		protected internal FormattedFileParser Parser;

		protected internal IOperationSink ItemHandler;

		protected internal bool InObject;

		protected internal bool ArrayStarted;

		protected internal ItemQueue<string> Columns = new ItemQueue<string>();

		private string columnNameKey = DefaultColumnName;

		protected internal OutputFlattener RowBuilder = new OutputFlattener();

		protected internal OutputFlattener ValueBuilder = new OutputFlattener();

		private NodeStack nodeStack = new NodeStack();

		protected internal StringInterner PathSeparators = new StringInterner(2, 1);

		private int mode = ModeDefault;

		/// <summary>
		/// Position of the current value among Columns; it returns to -1 whenever the value scope
		/// closes.
		/// </summary>
		internal int ColumnIndex = -1;

		/// <summary>
		/// Cache for ResolvePath; only matching paths are stored in it.
		/// </summary>
		protected internal HeaderCollection ResolvedPaths = new HeaderCollection();

		public JsonStreamRow(MelmeTro.MIRORELContext context)
		{
			if (context == null)
			{
				throw new MIRORELException("JsonStreamRow", "The context must be specified for JsonStreamRow to create items.");
			}
			Context = context;
			ElementPath = new XPathBuilder(PathSeparators);
			ElementKeys = ElementPath.GetBuilder();
		}

		public void Initialize()
		{
			Parser = new FormattedFileParser(this);
			Parser.u(false);
			Parser.B("CacheContent=False");
			Parser.B("TrackNameStackIndexes=True");
			Parser.B("FireEndElementBeforeStackUpdate=True");
			Parser.B("Charset=" + Charset);
			Parser.B("InputFormat=" + InputFormat);
			// Without a RowElement, column names must be supplied up front.
			if (StringUtil2.Tk(RowElement))
			{
				if (Columns.H() == 0)
				{
					throw new MIRORELException("JsonStreamRow", "Either a ColumnRepeatElement or the Column Name Vector must be specified.");
				}
			}
			else if (StringUtil2.Tk(ColumnNameVector))
			{
				// Otherwise an unset ColumnNameVector falls back to RowElement.
				ColumnNameVector = RowElement;
			}
			if (StringUtil2.Tk(ValuePath))
			{
				ValuePath = "/json";
			}
			RowBuilder.Reset();
			ValueBuilder.Reset();
			if (Columns.H() > 0)
			{
				HasColumnNames = true;
			}
			Parser.B("FireEventsOnBrackets=True");
			HasColumnMap = ColumnMap != null && ColumnMap.c() > 0;
			rowIsValuePath = ValuePath.Equals(RowElement);
		}

		public void ParseText(string text)
		{
			ThrowIfError();
			ValidateMarkup();
			Parser.E(text);
			try
			{
				Parser.x();
			}
			catch (Exception e)
			{
				// Messages containing 'Invalid JSON' are rethrown as the localized '500' message;
				// other errors keep their text under code '500'.
				if (StringUtil2.wZ(e).Contains("Invalid JSON"))
				{
					throw MessageLocalizer.CreateException("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil2.wZ(e) });
				}
				throw new MIRORELException("500", StringUtil2.wZ(e));
			}
		}

		public void ParseChars(char[] buffer, int offset, int count)
		{
			ThrowIfError();
			ValidateMarkup();
			try
			{
				Parser.c(buffer, offset, count);
			}
			catch (Exception ex)
			{
				if (StringUtil2.wZ(ex).Contains("Invalid JSON"))
				{
					throw MessageLocalizer.CreateException("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil2.wZ(ex) });
				}
				throw new MIRORELException("500", StringUtil2.wZ(ex));
			}
		}

		/// <summary>
		/// Clears pending values and then calls ThrowIfError; CloseText calls this method.
		/// </summary>
		public void ResetValues()
		{
			ValueBuilder.Reset();
			ThrowIfError();
		}

		public void SetItemHandler(IOperationSink handler)
		{
			ItemHandler = handler;
		}

		public void SetRowElement(string path)
		{
			RowElement = ToPathKeyEscaped(path, IgnoreCase);
		}

		public void SetColumnNameVector(string path)
		{
			ColumnNameVector = ToPathKeyEscaped(path, IgnoreCase);
		}

		public void SetColumnAliases(HeaderCollection aliases)
		{
			ColumnAliases = aliases;
			HasAliases = ColumnAliases != null && ColumnAliases.c() > 0;
		}

		public void SetValuePath(string path)
		{
			ValuePath = ToPathKeyEscaped(path, IgnoreCase);
			// A PercentMarker after the first character marks a vector path. The full path becomes
			// ColumnRepeatElement, and ValuePath is set from StringHelper.S with the end position
			// just past its last PercentMarker.
			if (ValuePath.IndexOf(PercentMarker) > 0)
			{
				SetColumnRepeatElement(ValuePath);
				ValuePath = StringHelper.S(ValuePath, 0, ValuePath.LastIndexOf(PercentMarker) + 1);
				ValueIsVector = true;
				return;
			}
			ValueIsVector = false;
		}

		public void SetColumnRepeatElement(string path)
		{
			ColumnRepeatElement = ToPathKeyEscaped(path, IgnoreCase);
		}

		public virtual void SetColumnMap(HeaderCollection map)
		{
			ColumnMap = ConvertMap(map, LowerCaseValues, IgnoreCase);
			HasColumnMap = map != null && map.c() > 0;
		}

		public void AddValueKey(string key)
		{
			ValueBuilder.SetFlattenMode(key);
		}

		public void AddValueIndex(int index)
		{
			ValueBuilder.SetMaxDepth(index);
		}

		public void SetValueLevel(int level)
		{
			ValueBuilder.SetFlattenRowLimit(level);
		}

		public void SetObjectFlag(bool flag)
		{
			nodeStack.SetEscapeValues(flag);
		}

		public virtual void OnText(string text)
		{
			if (ParseError != null)
			{
				return;
			}
			try
			{
				// The Parser.g() result picks how text is stored: CurrentText is null for 5,
				// passed through StringUtil2.LV for 2, and kept as it is otherwise.
				if (Parser.g() == 5)
				{
					CurrentText = null;
				}
				else if (Parser.g() == 2)
				{
					CurrentText = StringUtil2.LV(text, true);
				}
				else
				{
					CurrentText = text;
				}
				// lastText is kept only while nodeStack holds a structure; OnElementEnd adds it as
				// a pair and then clears it.
				if (!nodeStack.IsRoot())
				{
					lastText = text;
				}
				ArrayPending = false;
			}
			catch (Exception e)
			{
				ParseError = e;
			}
		}

		public virtual void OnElementStart(string name)
		{
			if (ParseError != null)
			{
				return;
			}
			ArrayPending = false;
			try
			{
				InObject = false;
				ArrayStarted = false;
				if (name.Equals("{"))
				{
					InObject = true;
				}
				else
				{
					if (name.Equals("["))
					{
						ArrayStarted = true;
					}
					else
					{
						ElementPath.AppendName(name);
					}
				}
				// Before a new scope opens, earlier rows are flushed. Row output is flushed while
				// no row scope is open and no column names exist yet; otherwise value output is
				// flushed when no value scope is open.
				if (InObject || ArrayStarted)
				{
					if (!RowBuilder.HasParent() && !HasColumnNames)
					{
						FlushRows();
					}
					else
					{
						if (!ValueBuilder.HasParent())
						{
							FlushValues();
						}
					}
					string path = ElementPath.ToString();
					// The row scope takes priority. The value scope is tried once column names
					// exist or XPathBuilder.i rejects the path for RowElement.
					if (!HasColumnNames && XPathBuilder.i(RowElement, path))
					{
						RowBuilder.EnterPath(path);
					}
					else
					{
						// Vector value paths go through ResolvePath, which returns ValuePath for a
						// matching path and "" otherwise.
						if (ValueIsVector)
						{
							path = ResolvePath(path);
						}
						if (XPathBuilder.i(ValuePath, path))
						{
							ValueBuilder.EnterPath(path);
							ValueStackIndex = Parser.H() - 1;
							if (InObject)
							{
								ValueStackIndex--;
							}
							// The first structure opening inside an array in the value scope is
							// pushed on nodeStack, and ColumnIndex advances so the whole structure
							// fills one column.
							if (nodeStack.IsRoot() && JsonStreamCore.IsInArrayParent(Parser, Parser.H() - 1))
							{
								nodeStack.Push(path);
								ColumnIndex++;
							}
							// Without known column names, value rows use keyed mode, which makes
							// FlushValues build its own key index.
							if (!HasColumnNames)
							{
								mode = ModeKeyed;
							}
						}
					}
					if (ArrayStarted)
					{
						ArrayPending = true;
					}
					// Each open capture records the start under the name from
					// ElementNameAt(Parser, Parser.H() - 2, null).
					if (!nodeStack.IsRoot())
					{
						if (ArrayStarted)
						{
							nodeStack.AppendKeyToAll(JsonStreamCore.ElementNameAt(Parser, Parser.H() - 2, null));
						}
						else if (InObject)
						{
							nodeStack.SetValueAll(JsonStreamCore.ElementNameAt(Parser, Parser.H() - 2, null));
						}
					}
				}
				CurrentText = null;
			}
			catch (Exception ex)
			{
				ParseError = ex;
			}
		}

		public virtual void OnElementEnd(string name)
		{
			if (ParseError != null)
			{
				return;
			}
			bool isValue = false;
			int depth = Parser.H() - 1;
			string path;
			try
			{
				// Inside a capture, a closing bracket or brace that completes the top structure
				// adds its text as one column value, pops the structure and ends the event.
				if (!nodeStack.IsRoot())
				{
					if (name.Equals("]"))
					{
						nodeStack.CloseAll();
						if (nodeStack.IsTopClosed())
						{
							this.AddColumnValue(nodeStack.TopName(), nodeStack.TopText());
							nodeStack.Pop();
							return;
						}
					}
					else if (name.Equals("}"))
					{
						nodeStack.AscendAll();
						if (nodeStack.IsTopClosed())
						{
							this.AddColumnValue(nodeStack.TopName(), nodeStack.TopText());
							nodeStack.Pop();
							return;
						}
					}
					else if (StringUtil2.Tk(name) || (Parser.g() != 0 && Parser.g() != 1))
					{
						// Other ends add the name and lastText to every open capture, unless the
						// top capture has closed.
						if (!nodeStack.IsTopClosed())
						{
							nodeStack.AddPairToAll(name, lastText);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ParseError = ex;
			}
			finally
			{
				// lastText is dropped after each end so it cannot be paired with a later element.
				lastText = null;
			}
			path = ElementPath.ToString();
			// Bracket ends, and any end at depth 0, close scopes; all other ends continue below as
			// value ends.
			if (name.Equals("}") || name.Equals("]") || depth == 0)
			{
				try
				{
					// Leaving a row scope flushes its rows. If ArrayPending is still set and
					// IsInArrayAt does not hold at this depth, the pending row is dropped and the
					// column names are taken as known.
					if (RowBuilder.HasParent() && XPathBuilder.i(path, RowBuilder.CurrentPath()))
					{
						RowBuilder.ExitPath();
						if (ArrayPending && !RowBuilder.HasParent() && RowBuilder.HasPendingRows() && !JsonStreamCore.IsInArrayAt(Parser, depth))
						{
							HasColumnNames = true;
							RowBuilder.DequeueRow();
						}
						FlushRows();
						// When rows and values share one path, the row scope is reopened for the
						// next array item; outside an array the column names become final.
						if (rowIsValuePath)
						{
							if (JsonStreamCore.IsInArrayParent(Parser, depth))
							{
								RowBuilder.EnterPath(path);
							}
							else
							{
								HasColumnNames = true;
							}
						}
					}
					else if (ValueBuilder.HasParent() && ((ValueIsVector && StringUtil2.JB(ValueBuilder.CurrentPath(), path + "/" + PercentMarker, true)) || XPathBuilder.i(ValueBuilder.CurrentPath(), path)))
					{
						// Without a repeat element, or on any end other than '}', the value scope
						// closes and ColumnIndex returns to -1.
						if (StringUtil2.Tk(ColumnRepeatElement) || !name.Equals("}"))
						{
							ValueBuilder.ExitPath();
							ColumnIndex = -1;
							if (ArrayPending && !ValueBuilder.HasParent() && ValueBuilder.HasPendingRows() && !JsonStreamCore.IsInArrayAt(Parser, depth))
							{
								ValueBuilder.DequeueRow();
							}
						}
						else if (ColumnIndex < Parser.q(ValueStackIndex))
						{
							ColumnIndex++;
							this.AddColumnValue(ColumnRepeatElement, null);
						}
					}
					else if (RowBuilder.HasPendingRows())
					{
						FlushRows();
					}
					ArrayPending = false;
					// At depth 0 the remaining value rows are flushed and ElementPath is unwound.
					if (depth == 0)
					{
						FlushValues();
						ElementPath.RollbackSeparator();
					}
				}
				catch (Exception ex)
				{
					ParseError = ex;
				}
				return;
			}
			if (StringUtil2.Tk(name))
			{
				isValue = true;
				// A value at the row path flushes the current row and opens a new one at the same
				// path, so each such value becomes its own row.
				if (RowBuilder.HasParent() && XPathBuilder.i(path, RowBuilder.CurrentPath()))
				{
					try
					{
						RowBuilder.ExitPath();
						FlushRows();
						RowBuilder.EnterPath(path);
					}
					catch (Exception ex)
					{
						ParseError = ex;
					}
				}
				else if (ValueBuilder.HasParent() && (nodeStack.IsRoot() || nodeStack.IsTopClosed()))
				{
					ColumnIndex++;
				}
			}
			else if (ValueBuilder.HasParent() && !StringUtil2.Tk(ColumnRepeatElement))
			{
				if (ValueIsVector && StringUtil2.JB(ColumnRepeatElement, path, true))
				{
					ColumnIndex++;
				}
				else if (XPathBuilder.i(ColumnRepeatElement, path))
				{
					ColumnIndex++;
				}
				else
				{
					ElementPath.RollbackSeparator();
					return;
				}
			}
			// If the end matches RowElement before any row scope or columns exist, RowElement is
			// replaced using its last '/' position and entered as a row scope; otherwise the
			// column names are treated as known.
			if (!HasColumnNames && !isValue && XPathBuilder.i(path, RowElement))
			{
				if (!RowBuilder.HasParent() && Columns.H() == 0)
				{
					RowElement = StringHelper.S(RowElement, 0, RowElement.LastIndexOf('/'));
					RowBuilder.EnterPath(RowElement);
				}
				else
				{
					HasColumnNames = true;
				}
			}
			if (!isValue)
			{
				// Ends for which Parser.g() is 0 or 1 store nothing here and only unwind
				// ElementPath.
				if (Parser.g() == 1 || Parser.g() == 0)
				{
					ElementPath.RollbackSeparator();
					return;
				}
			}
			try
			{
				// When EmitCurrent stores the value while a capture is open, the top capture is
				// popped.
				if (EmitCurrent() && !nodeStack.IsRoot())
				{
					nodeStack.Pop();
				}
			}
			catch (Exception ex)
			{
				ParseError = ex;
			}
			CurrentText = null;
			// ElementPath is kept only for a value end whose Parser.V(depth) entry is '['; every
			// other end removes one segment.
			if (!isValue || !Parser.V(depth).Equals("["))
			{
				ElementPath.RollbackSeparator();
			}
		}

		public void OnEntity(int code, string name)
		{
		}

		public void OnComment(string text)
		{
		}

		public void OnEvdefen(string text)
		{
		}

		public void OnStartDocument()
		{
		}

		public void OnEndDocument()
		{
		}

		protected internal virtual bool EmitCurrent()
		{
			return this.AddColumnValue(ElementPath.ToString(), CurrentText);
		}

		protected internal virtual bool AddColumnValue(string path, string value)
		{
			if (RowBuilder.HasParent())
			{
				// Inside a row scope, text at ColumnNameVector becomes a new column name, after
				// alias lookup or with columnPrefix and ':' in front. The name is recorded both in
				// Columns and in the row.
				if (XPathBuilder.i(ColumnNameVector, path))
				{
					string columnName = CurrentText;
					if (HasAliases && ColumnAliases.ContainsKey(columnName))
					{
						columnName = (string)ColumnAliases.k(columnName);
					}
					else if (!StringUtil2.Tk(columnPrefix))
					{
						columnName = columnPrefix + ":" + columnName;
					}
					Columns.Add(columnName);
					RowBuilder.AddNamedValue(path, columnNameKey, columnName);
				}
				else
				{
					RowBuilder.AddValue(path, value);
				}
				return true;
			}
			// Column map entries take precedence over index-based names in value scopes.
			if (HasColumnMap && ColumnMap.ContainsKey(path))
			{
				ValueBuilder.AddNamedValue(path, (string)ColumnMap.k(path), value);
				return true;
			}
			if (ValueBuilder.HasParent() && (nodeStack.IsRoot() || nodeStack.IsTopClosed()))
			{
				// Example without column names: ColumnIndex 2 at path /json/row stores the key
				// /json/row[2]. With column names, ColumnIndex must lie within Columns, so an
				// index of 3 with three columns throws.
				if (!HasColumnNames)
				{
					ValueBuilder.AddValue(path + "[" + ColumnIndex + "]", value);
				}
				else
				{
					if (ColumnIndex < 0 || ColumnIndex >= Columns.H())
					{
						throw new MIRORELException("JsonStreamRow", "Invalid column index (" + ColumnIndex + ") for the identified columns (size = " + Columns.H() + ").");
					}
					if (ValueIsVector && !StringUtil2.Tk(ColumnRepeatElement))
					{
						ValueBuilder.AddNamedValue(ColumnRepeatElement + "[" + ColumnIndex + "]", (string)Columns.P(ColumnIndex), value);
					}
					else
					{
						ValueBuilder.AddNamedValue(path + "[" + ColumnIndex + "]", (string)Columns.P(ColumnIndex), value);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Row items go to ItemHandler.StartOperation when a handler is set, else to
		/// Context.PushItem; FlushValues uses EndOperation instead.
		/// </summary>
		private void FlushRows()
		{
			while (RowBuilder.HasPendingRows())
			{
				MIRORELItem outputItem = Context.GetOutputItem();
				outputItem.UseVectorItem(true);
				outputItem.SetValues(RowBuilder.DequeueRow());
				outputItem.SetKeyIndex(RowBuilder.GetColumnIndex());
				if (ItemHandler == null)
				{
					Context.PushItem();
				}
				else
				{
					ItemHandler.StartOperation(Context);
				}
			}
		}

		private void FlushValues()
		{
			if (!HasColumnNames)
			{
				return;
			}
			while (ValueBuilder.HasPendingRows())
			{
				MIRORELItem outputItem = Context.GetOutputItem();
				outputItem.UseVectorItem(true);
				outputItem.SetValues(ValueBuilder.DequeueRow());
				// Keyed mode builds a key index from the positions in Columns. When ValueBuilder's
				// index holds more columns than Columns, it also adds the ColumnMap names found
				// there, and then makes ValueBuilder use this index.
				if (mode == ModeKeyed)
				{
					HeaderCollection keyIndex = new HeaderCollection();
					for (int i = 0; i < Columns.H(); i++)
					{
						keyIndex.t((string)Columns.P(i), i);
					}
					if (HasColumnMap && ValueBuilder.GetColumnIndex().c() > Columns.H())
					{
						AttributeEnumerator keys = ColumnMap.E();
						while (keys.nwb())
						{
							string key = (string)keys.nwm();
							string columnName = (LowerCaseValues ? ((string)ColumnMap.k(key)).ToLower() : ((string)ColumnMap.k(key)));
							if (ValueBuilder.GetColumnIndex().ContainsKey(columnName))
							{
								keyIndex.t(columnName, (int)ValueBuilder.GetColumnIndex().k(columnName));
							}
						}
					}
					outputItem.SetKeyIndex(keyIndex);
					ValueBuilder.UseColumnIndex(keyIndex);
				}
				// This second SetKeyIndex call reads ValueBuilder.GetColumnIndex() after
				// UseColumnIndex has run in keyed mode.
				outputItem.SetKeyIndex(ValueBuilder.GetColumnIndex());
				if (ItemHandler == null)
				{
					Context.PushItem();
				}
				else
				{
					ItemHandler.EndOperation(Context);
				}
			}
		}

		private string ResolvePath(string path)
		{
			if (ResolvedPaths.ContainsKey(path))
			{
				return (string)ResolvedPaths.k(path);
			}
			// Only matches are cached; a non-matching path returns "" and is checked again on its
			// next visit.
			if (StringUtil2.JB(ValuePath, path, true) && (!ValuePath.EndsWith(PercentMarker) || XPathBuilder.g(path, ValuePath, IgnoreCase)))
			{
				ResolvedPaths.t(path, ValuePath);
				return ValuePath;
			}
			return "";
		}

		public void WriteCharBuffer(char[] buffer)
		{
			ParseChars(buffer, 0, buffer.Length);
		}

		public void WriteCharRange(char[] buffer, int offset, int count)
		{
			ParseChars(buffer, offset, count);
		}

		public void FlushText()
		{
		}

		public void CloseText()
		{
			ResetValues();
		}

		/// <summary>
		/// Static and writable, so a change affects instances created afterwards; columnNameKey
		/// takes this value when an instance is created.
		/// </summary>
		public static string DefaultColumnName = "columnname";

		public static int ModeDefault = 0;

		public static int ModeKeyed = 1;
	} // OAuthClient.JsonStreamRow


} // OAuthClient
