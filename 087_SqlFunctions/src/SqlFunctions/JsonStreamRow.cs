/*
 * Builds rows for a layout where column names come from the data itself. While a row at RowPath is
 * open in RowStack, values at ColumnRootPath are collected into Columns and sent by EmitRows. Then
 * UseColumnIndex switches on, and each object at RepeatPath opens a row in ColumnStack whose
 * values are assigned to those names by ColumnIndex and sent by EmitColumnRows. Nested objects and
 * arrays inside such a row are gathered in OpenElements and written as one column once closed.
 * Callback errors are parked in PendingError and rethrown by the next Write or by Finish.
 */
using System;

namespace SqlFunctions
{
	internal partial class JsonStreamRow : JsonStreamBase, ITextWriter, IJsonHandler
	{
		public static string ColumnNameKey = "columnname";
		public static int RowStartState = 0;
		public static int RowEndState = 1;
		/// <summary>
		/// Column names in discovery order; in column-index mode ColumnIndex picks one, and an
		/// index outside 0 to count - 1 throws.
		/// </summary>
		protected internal TypedList<string> Columns;
		protected internal string RowPath;
		protected internal string ColumnRootPath;
		protected internal string RepeatPath;
		protected internal string ItemElement;
		/// <summary>
		/// Normalized path to fixed column name, from SetColumnNames; TryWriteColumn checks it
		/// before positional assignment.
		/// </summary>
		protected internal SynchronizedHashtable ColumnNameMap;
		/// <summary>
		/// Maps a discovered column value to a replacement name when UseColumnNameMap is set.
		/// </summary>
		protected internal SynchronizedHashtable NameElementMap;
		private string ColumnAttributeName;
		private string ColumnPrefix;
		protected internal bool LowercaseValues;
		/// <summary>
		/// Open rows at RowPath and their queued results, drained by EmitRows.
		/// </summary>
		protected internal OutputNodeBuilder RowStack;
		/// <summary>
		/// Open rows at RepeatPath and their queued results, drained by EmitColumnRows only in
		/// column-index mode.
		/// </summary>
		protected internal OutputNodeBuilder ColumnStack;
		protected internal string CurrentValue;
		/// <summary>
		/// Capture of nested content inside a repeat row, written as a single rendered column when
		/// its top entry closes.
		/// </summary>
		private ElementStack OpenElements;
		/// <summary>
		/// Unconverted text of the last value, kept only while OpenElements is non-empty and
		/// cleared after every end event.
		/// </summary>
		private string PendingValue;
		protected internal XPathBuilder Location;
		protected internal bool HasColumnMap;
		protected internal bool UseColumnNameMap;
		/// <summary>
		/// Set to RowEndState when a repeat row opens outside column-index mode; EmitColumnRows
		/// then rebuilds the column map from Columns.
		/// </summary>
		private int RowState;
		internal bool UseColumnIndex;
		/// <summary>
		/// Position of the current value within a repeat row; set to -1 when a repeat row closes
		/// and advanced by content and item elements.
		/// </summary>
		internal int ColumnIndex;
		/// <summary>
		/// Taken from Parser.v() - 1 when a repeat row starts, one less for "{", and later passed
		/// to Parser.f to bound item writes. Example: Parser.v() of 4 at a "{" gives 2.
		/// </summary>
		internal int ColumnDepth;
		internal bool ResolveColumnNames;
		/// <summary>
		/// Cache for ResolveColumnPath; only matches are stored.
		/// </summary>
		protected internal SynchronizedHashtable NameCache;
		/// <summary>
		/// True right after a "[" start; cleared by the next value or start, and at the end of each
		/// bracket event.
		/// </summary>
		protected internal bool InArray;
		protected internal ConnectionProperties Context;
		protected internal IJsonNavigator Parser;
		protected internal IPacketStream RowSink;
		protected internal bool IsObjectOpen;
		protected internal bool IsArrayOpen;

		/// <summary>
		/// base.ValidateMarkup is named explicitly because this class declares its own
		/// ValidateMarkup, which writes a column instead of checking markup.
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
		/// Resets ColumnStack, then raises any parked error; EmitColumnRows is not called here.
		/// </summary>
		public void Finish4()
		{
			ColumnStack.Reset();
			ThrowIfError();
		}

		/// <summary>
		/// Keys are normalized with LowercaseValues as the escape flag, and names are lowercased
		/// when ToLowerValues is set.
		/// </summary>
		public virtual void SetColumnNames(SynchronizedHashtable names)
		{
			ColumnNameMap = BuildNameMap(names, ToLowerValues, LowercaseValues);
			HasColumnMap = names != null && names.GetCount() > 0;
		}

		/// <summary>
		/// Code 2 from Parser.s() always goes through StringUtil2.cX here, and 5 stores null. The
		/// unconverted text also goes to PendingValue while OpenElements is capturing.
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
					this.CurrentValue = null;
				}
				else if (Parser.s() == 2)
				{
					this.CurrentValue = StringUtil2.cX(value, true);
				}
				else
				{
					this.CurrentValue = value;
				}

				if (!this.OpenElements.IsEmpty())
				{
					this.PendingValue = value;
				}

				InArray = false;
			}
			catch (Exception ex)
			{
				PendingError = ex;
			}
		}

		/// <summary>
		/// Only brackets drive row logic. Finished rows are sent first: RowStack rows when no row
		/// is open there and column-index mode is off, otherwise ColumnStack rows when none is
		/// open. Then a bracket at RowPath opens a header row, and one at RepeatPath opens a column
		/// row.
		/// </summary>
		public virtual void ProcessStartElement(string name)
		{
			if (this.PendingError != null)
			{
				return;
			}

			InArray = false;
			try
			{

				IsObjectOpen = false;
				IsArrayOpen = false;
				if (name.Equals("{"))
				{
					IsObjectOpen = true;
				}
				else if (name.Equals("["))
				{
					IsArrayOpen = true;
				}
				else
				{
					Location.AppendElement(name);
				}

				if (IsObjectOpen || IsArrayOpen)
				{
					// Keep track of the current outer row level by pushing
					// the path for the current json element.
					// Check whether rows are in a list.
					if (!RowStack.HasParentPath() && !UseColumnIndex)
					{
						EmitRows();
					}
					else if (!ColumnStack.HasParentPath())
					{
						EmitColumnRows();
					}
					string path = Location.ToString();
					if (!UseColumnIndex && XPathBuilder.IsSamePath(RowPath, path))
					{
						RowStack.EnterPath(path);
					}
					else
					{
						if (ResolveColumnNames)
						{
							// Due to some path matching complexity, discover possible column name matches
							path = ResolveColumnPath(path);
						}
						if (XPathBuilder.IsSamePath(RepeatPath, path))
						{
							// Start a new row element
							ColumnStack.EnterPath(path);
							ColumnDepth = Parser.v() - 1;
							// this json row can be within array. skip it, if so.
							if (IsObjectOpen)
							{
								ColumnDepth--;
							}
							// A repeat row whose text two indexes back is "[" starts a capture:
							// its path is pushed on OpenElements and ColumnIndex advances.
							if (OpenElements.IsEmpty() && IsInsideNestedArray(Parser, Parser.v() - 1))
							{
								OpenElements.Push(path);
								this.ColumnIndex++;
							}
							if (!UseColumnIndex)
							{
								this.RowState = RowEndState;
							}
						}
					}
					if (IsArrayOpen)
					{
						InArray = true;
					}

					// While capturing, every open entry is told about the new bracket, named by
					// ResolveElementName two indexes back: arrays through AppendTextToAll, objects
					// through OpenAll.
					if (!OpenElements.IsEmpty())
					{
						if (IsArrayOpen)
						{
							OpenElements.AppendTextToAll(ResolveElementName(Parser, Parser.v() - 2, null));
						}
						else if (IsObjectOpen)
						{
							OpenElements.OpenAll(ResolveElementName(Parser, Parser.v() - 2, null));
						}
					}
				}
				CurrentValue = null;
			}
			catch (Exception ex)
			{
				PendingError = ex;
			}
		}

		/// <summary>
		/// Works in three stages. First comes the OpenElements capture, which may write a finished
		/// capture and return. Then comes the bracket and top-level branch, which closes rows and
		/// returns without trimming Location except at the top level. Other ends advance
		/// ColumnIndex and write the value through ValidateMarkup.
		/// </summary>
		public virtual void ProcessEndElement(string name)
		{
			if (this.PendingError != null)
			{
				return;
			}

			bool isContentElement = false;

			int length = Parser.v() - 1;

			try
			{
				// A "]" or "}" that completes the top capture writes its rendered text under
				// TopValue's path and returns early, skipping the row logic for this event.
				if (!this.OpenElements.IsEmpty())
				{
					if (name.Equals("]"))
					{
						OpenElements.FinishAll();
						if (OpenElements.IsTopClosed())
						{
							TryWriteColumn(OpenElements.TopValue(), OpenElements.RenderTop());
							OpenElements.Pop();
							return;
						}
					}
					else if (name.Equals("}"))
					{
						OpenElements.CloseAll();
						if (OpenElements.IsTopClosed())
						{
							TryWriteColumn(OpenElements.TopValue(), OpenElements.RenderTop());
							OpenElements.Pop();
							return;
						}
					}
					else if (StringUtil2.ge(name) || (Parser.s() != 0 && Parser.s() != 1))
					{
						// Inside an unfinished capture, each such end adds its name and
						// PendingValue as an attribute to every open entry.
						if (!this.OpenElements.IsTopClosed())
						{
							this.OpenElements.AddAttributeToAll(name, this.PendingValue);
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.PendingError = ex;
			}
			finally
			{
				// Cleared in every case, so a value is never attached to two elements.
				this.PendingValue = null;
			}

			string path = Location.ToString();
			if (name.Equals("}") || name.Equals("]") || length == 0)
			{

				// Accept the row element
				try
				{
					// Closing the header row pops it and sends it. Column-index mode then starts
					// when StringUtil2.ge accepts ColumnRootPath or ColumnRootPath equals RowPath.
					if (this.RowStack.HasParentPath() && XPathBuilder.IsSamePath(path, RowStack.CurrentName()))
					{
						RowStack.PopPath();
						// An array header with no outer row, outside an array, drops one queued
						// row and switches to column-index mode.
						if (InArray && !RowStack.HasParentPath() && RowStack.HasPendingRows() && !JsonStreamBase.IsInsideArray(Parser, length))
						{
							UseColumnIndex = true;
							RowStack.DequeueRow();
						}
						EmitRows();
						if (StringUtil2.ge(ColumnRootPath) || XPathBuilder.IsSamePath(ColumnRootPath, RowPath))
						{
							UseColumnIndex = true;
						}
					}
					else
					{
						// Closing a repeat row: a "}" for which StringUtil2.ge rejects ItemElement
						// only advances ColumnIndex and writes an ItemElement column with a null
						// value, and only while ColumnIndex is below Parser.f(ColumnDepth). Any
						// other close pops the row and resets ColumnIndex to -1.
						if (ColumnStack.HasParentPath() && (ResolveColumnNames && StringUtil2.os(ColumnStack.CurrentName(), path + "/" + JsonStreamBase.WildcardReplacement, true) || XPathBuilder.IsSamePath(ColumnStack.CurrentName(), path)))
						{
							if (StringUtil2.ge(ItemElement) || !name.Equals("}"))
							{
								ColumnStack.PopPath();
								this.ColumnIndex = -1;
								if (InArray && !ColumnStack.HasParentPath() && ColumnStack.HasPendingRows()
									&& !IsInsideArray(Parser, length))
								{
									ColumnStack.DequeueRow();
								}
							}
							else if (this.ColumnIndex < Parser.f(ColumnDepth) && !StringUtil2.ge(ItemElement))
							{
								this.ColumnIndex++;
								TryWriteColumn(ItemElement, null);
							}
						}
						else if (RowStack.HasPendingRows())
						{
							EmitRows();
						}
					}

					InArray = false;
					// Top-level end: remaining column rows are sent and Location is trimmed.
					if (length == 0)
					{
						EmitColumnRows();
						Location.TruncateToMark();
					}
				}
				catch (Exception ex)
				{
					this.PendingError = ex;
				}

				// Don't flush the StringBuilder if tag is starting
				return;
			}

			else if (StringUtil2.ge(name))
			{	// the markup is an empty set of quotes. How terminating quotes are done with stream.
				isContentElement = true;
				// A scalar at the row path closes the current header row, sends it and reopens one
				// at the same path, so each such scalar yields its own row.
				if (RowStack.HasParentPath() && XPathBuilder.IsSamePath(path, RowStack.CurrentName()))
				{
					try
					{
						RowStack.PopPath();
						EmitRows();
						RowStack.EnterPath(path);
					}
					catch (Exception ex)
					{
						this.PendingError = ex;
					}
				}
				else if (ColumnStack.HasParentPath())
				{
					this.ColumnIndex++;
				}
			}
			else if (ColumnStack.HasParentPath() && !StringUtil2.ge(ItemElement))
			{
				// When StringUtil2.ge rejects ItemElement inside a repeat row, only ends matching
				// ItemElement advance ColumnIndex; any other end just trims Location.
				if (ResolveColumnNames && StringUtil2.os(ItemElement, path, true))
				{
					this.ColumnIndex++;
				}
				else if (XPathBuilder.IsSamePath(ItemElement, path))
				{
					this.ColumnIndex++;
				}
				else
				{
					Location.TruncateToMark();
					return;
				}
			}

			// An end at RowPath with no header row open and no columns found rebuilds RowPath with
			// StringHelper.e up to its last '/' and opens a row there; otherwise column-index mode
			// starts.
			if (!UseColumnIndex && !isContentElement && XPathBuilder.IsSamePath(path, RowPath))
			{
				if (!RowStack.HasParentPath() && Columns.GetCount() == 0)
				{
					RowPath = StringHelper.e(RowPath, 0, RowPath.LastIndexOf('/'));
					RowStack.EnterPath(RowPath);
				}
				else
				{
					UseColumnIndex = true;
				}
			}

			if (!isContentElement)
			{
				if (Parser.s() == 1 || Parser.s() == 0)
				{
					Location.TruncateToMark();
					return;
				}
			}
			try
			{
				// A successful column write ends one capture level.
				if (ValidateMarkup() && !OpenElements.IsEmpty())
				{
					OpenElements.Pop();
				}
			}
			catch (Exception ex)
			{
				this.PendingError = ex;
			}
			CurrentValue = null;
			if (!isContentElement || !this.Parser.L(length).Equals("["))
			{
				// flush the stringbuilder unless we're starting a tag
				Location.TruncateToMark();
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
		/// Writes Location and CurrentValue through TryWriteColumn and returns whether a target
		/// took them.
		/// </summary>
		protected internal virtual bool ValidateMarkup()
		{
			return TryWriteColumn(Location.ToString(), this.CurrentValue);
		}

		/// <summary>
		/// Targets in order: the header row, a fixed name from ColumnNameMap, then a positional
		/// column in an open repeat row when no capture is in progress. In non-index mode,
		/// ColumnIndex 2 keys the value as path + "[2]". In index mode, ColumnIndex 2 with Columns
		/// id, name, price writes column "price", and ColumnIndex 3 throws the "size = 3" error.
		/// </summary>
		protected internal virtual bool TryWriteColumn(string path, string value)
		{

			if (RowStack.HasParentPath())
			{
				if (XPathBuilder.IsSamePath(ColumnRootPath, path))
				{
					// Uses CurrentValue, not the value argument. A NameElementMap hit wins over
					// ColumnPrefix, which is joined with ":", so "x" with prefix "p" becomes
					// "p:x".
					string columnName = this.CurrentValue;
					if (UseColumnNameMap && this.NameElementMap.ContainsKey(columnName))
					{
						columnName = (string)this.NameElementMap.GetValue(columnName);
					}
					else if (!StringUtil2.ge(ColumnPrefix))
					{
						columnName = ColumnPrefix + ":" + columnName;
					}
					Columns.Add(columnName);
					RowStack.AddColumnValue(path, ColumnAttributeName, columnName);
					return true;
				}
				else
				{
					RowStack.AddValue(path, value);
					return true;
				}
			}
			else if (HasColumnMap && ColumnNameMap.ContainsKey(path))
			{
				ColumnStack.AddColumnValue(path, (string)ColumnNameMap.GetValue(path), value);
				return true;
			}
			else if (ColumnStack.HasParentPath() && (this.OpenElements.IsEmpty() || this.OpenElements.IsTopClosed()))
			{
				if (!UseColumnIndex)
				{
					ColumnStack.AddValue(path + "[" + this.ColumnIndex + "]", value);
				}
				else
				{
					if (this.ColumnIndex < 0 || this.ColumnIndex >= Columns.GetCount())
					{
						throw new ProviderException("JsonStreamRow", "Invalid column index (" + this.ColumnIndex + ") for the identified columns (size = " + Columns.GetCount() + ").");
					}
					if (ResolveColumnNames && !StringUtil2.ge(ItemElement))
					{
						ColumnStack.AddColumnValue(ItemElement + "[" + this.ColumnIndex + "]", Columns.ItemAt(this.ColumnIndex), value);
					}
					else
					{
						ColumnStack.AddColumnValue(path + "[" + this.ColumnIndex + "]", Columns.ItemAt(this.ColumnIndex), value);
					}
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Drains RowStack: each DataRow2 from Context.Bg() is marked dirty, gets the dequeued
		/// values and the row's column map, then goes to Context.BW() or RowSink.Push.
		/// </summary>
		private void EmitRows()
		{
			while (RowStack.HasPendingRows())
			{
				DataRow2 row = Context.Bg();
				row.SetDirty(true);
				row.SetValues(RowStack.DequeueRow());
				row.SetAttributes(RowStack.GetColumnMap());
				if (RowSink == null)
				{
					Context.BW();
				}
				else
				{
					RowSink.Push(Context);
				}
			}
		}

		/// <summary>
		/// Does nothing until column-index mode is on, so column rows stay queued until then. With
		/// RowState at RowEndState, the attribute map is rebuilt as name to position from Columns,
		/// such as id to 0 and name to 1. If ColumnStack's map holds more entries than Columns,
		/// each ColumnNameMap name found there, lowercased when ToLowerValues is set, is added with
		/// its recorded index, and the new map replaces ColumnStack's map.
		/// </summary>
		private void EmitColumnRows()
		{
			if (UseColumnIndex)
			{
				while (ColumnStack.HasPendingRows())
				{
					DataRow2 row = Context.Bg();
					row.SetDirty(true);
					row.SetValues(ColumnStack.DequeueRow());

					if (this.RowState == RowEndState)
					{
						// Gradually update the columns present in every row
						SynchronizedHashtable cols = new SynchronizedHashtable();
						for (int i = 0; i < Columns.GetCount(); i++)
						{
							cols.Put(Columns.ItemAt(i), i);
						}

						// Reuse the existing column list for later rows with sparse
						// columns if the last row included all of the columns.
						if (this.HasColumnMap)
						{
							if (ColumnStack.GetColumnMap().GetCount() > Columns.GetCount())
							{
								ItemEnumerator iter = ColumnNameMap.GetKeyReader();
								while (iter.lA())
								{
									string val = (string)iter.lV();
									string val2 = ToLowerValues ? ((string)ColumnNameMap.GetValue(val)).ToLower() : (string)ColumnNameMap.GetValue(val);
									if (ColumnStack.GetColumnMap().ContainsKey(val2))
									{
										cols.Put(val2, (int)ColumnStack.GetColumnMap().GetValue(val2));
									}
								}
							}
						}

						row.SetAttributes(cols);
						ColumnStack.SetColumnMap(cols);
					}

					row.SetAttributes(ColumnStack.GetColumnMap());

					if (RowSink == null)
					{
						Context.BW();
					}
					else
					{
						RowSink.Push(Context);
					}
				}
			}

		}

		/// <summary>
		/// Matches against the single RepeatPath: StringUtil2.os must accept it, and a trailing "%"
		/// also needs XPathBuilder.HasSameDepth. A miss returns "" and is not cached.
		/// </summary>
		private string ResolveColumnPath(string path)
		{
			if (NameCache.ContainsKey(path))
			{
				return (string)NameCache.GetValue(path);
			}
			if (StringUtil2.os(RepeatPath, path, true))
			{
				if (!RepeatPath.EndsWith(JsonStreamBase.WildcardReplacement) || XPathBuilder.HasSameDepth(path, RepeatPath, LowercaseValues))
				{
					NameCache.Put(path, RepeatPath);
					return RepeatPath;
				}
			}
			return "";
		}


		/// <summary>
		/// ITextWriter adapters: both writes go to Write, Flush does nothing, and Finish runs
		/// Finish4.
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
		}

		public void Finish()
		{
			Finish4();
		}
	}

}
