/*
 * Turns parsed JSON into flattened rows. Characters written to the sink are fed to a JsonDocument
 * parser, which calls back HandleStartToken, SetValue and HandleEndToken while currentPath follows
 * the position. One flattener collects column names under ColumnPath into ColumnNames; another
 * collects row values under RowPath; scopes gather nested values below a row into a single column.
 * Finished rows leave through FlushSchemaRows and FlushRows, either via the context or the row
 * mover. Errors in the callbacks are stored in pendingError and thrown at the next write or at
 * Finish.
 */
using System;

namespace DataAccess
{
	internal partial class JsonXmlWriter:JsonStreamCore, ICharSink, IChangeSink
	{
		private const int ObjectToken = 0;
		private const int ArrayToken = 1;
		private const int StringToken = 2;
		private const int NullToken = 5;
		/// <summary>
		/// Filled by EmitColumn while the schema flattener is at RootPath; in table-list mode
		/// rowIndex selects a name from it.
		/// </summary>
		protected internal ItemList<string> ColumnNames;
		/// <summary>
		/// A stored error is thrown before any input is parsed. A parse failure whose text contains
		/// "Invalid JSON" becomes a 500 "Expected json" error; any other failure is wrapped as a
		/// 500 error carrying its message.
		/// </summary>
		public void WriteChars(char[] d, int e, int h)
		{
			ThrowPendingError();
			this.ValidateMarkup();
			try
			{
				document.o(d, e, h);
			}
			catch (System.Exception j)
			{
				if (StringUtil.sw(j).Contains("Invalid JSON"))
				{
					throw JsonErrorFactory.CreateError("500", "{0} Expected json, but could not parse the response.", new object[]{StringUtil.sw(j)});
				}
				throw new ProviderException("500", StringUtil.sw(j));
			}
		}
		protected internal string ColumnPath;
		/// <summary>
		/// The row flattener is reset before any stored error is thrown; CloseChars ends here.
		/// </summary>
		public void Finish()
		{
			rowFlattener.Reset();
			ThrowPendingError();
		}
		protected internal string RootPath;
		protected internal string RowPath;
		protected internal string CurrentRowPath;
		protected internal ColumnIndex columnMap;
		protected internal ColumnIndex aliasMap;
		private string columnPrefix;
		private string namespacePrefix;
		protected internal bool preserveCase;
		protected internal ColumnFlattener schemaFlattener;
		protected internal ColumnFlattener rowFlattener;
		protected internal string elementName;
		private ScopeStack scopes;
		private string pendingValue;
		protected internal PathBuilder currentPath;
		protected internal bool hasColumnMap;
		/// <summary>
		/// hasColumnMap is true only when d is not null and d.b() is positive.
		/// </summary>
		public virtual void SetColumnMap(ColumnIndex d)
		{
			columnMap = this.CopyNameMap(d, base.lowerCaseNames, preserveCase);
			hasColumnMap = d != null && d.b() > 0;
		}
		protected internal bool useAliases;
		private bool flattenTables;
		/// <summary>
		/// Set to StateRows when a row path opens outside table-list mode; FlushRows then rebuilds
		/// the column index from ColumnNames.
		/// </summary>
		private int rowMode;
		internal bool isTableList;
		/// <summary>
		/// Position inside the current row; set to -1 when the row node is left.
		/// </summary>
		internal int rowIndex;
		/// <summary>
		/// Parser level at which HandleEndToken reads the element count bounding rowIndex.
		/// </summary>
		internal int rowDepth;
		internal bool wildcardRows;
		protected internal ColumnIndex resolvedRowPaths;
		protected internal bool inArray;
		protected internal CacheContext context;
		protected internal JsonDocument document;
		protected internal IRowMover rowMover;
		/// <summary>
		/// A null token clears elementName, a string token passes through StringUtil.Iv, and any
		/// other token keeps the raw text. The value is held in pendingValue only while a scope is
		/// open, and HandleEndToken always clears it.
		/// </summary>
		public virtual void SetValue(string d)
		{
			if (pendingError != null)
			{
				return;
			}
			try
			{
				if (document.U() == NullToken)
				{
					this.elementName = null;
				}
				else if (document.U() == StringToken)
				{
					this.elementName = StringUtil.Iv(d, true);
				}
				else
				{
					this.elementName = d;
				}
				if (!scopes.IsEmpty())
				{
					pendingValue = d;
				}
				inArray = false;
			}
			catch (System.Exception e)
			{
				pendingError = e;
			}
		}
		protected internal bool isObjectStart;
		protected internal bool isArrayStart;
		/// <summary>
		/// "{" and "[" start containers; any other text is a name and extends currentPath. At a
		/// container start, rows still pending are flushed first. The path is then matched to
		/// ColumnPath for the schema flattener or, after wildcard resolution, to RowPath for the
		/// row flattener; a row under an array grandparent also opens a scope when none is open.
		/// </summary>
		public virtual void HandleStartToken(string d)
		{
			if (pendingError != null)
			{
				return;
			}
			inArray = false;
			try
			{
				isObjectStart = false;
				isArrayStart = false;
				if (d.Equals("{"))
				{
					isObjectStart = true;
				}
				else if (d.Equals("["))
				{
					isArrayStart = true;
				}
				else
				{
					currentPath.AppendSegment(d);
				}
				if (isObjectStart || isArrayStart)
				{
					if (!this.schemaFlattener.HasParent() && !isTableList)
					{
						FlushSchemaRows();
					}
					else if (!rowFlattener.HasParent())
					{
						FlushRows();
					}
					string e = currentPath.ToString();
					if (!isTableList && PathBuilder.SameText(this.ColumnPath, e))
					{
						this.schemaFlattener.PushPath(e);
					}
					else
					{
						if (wildcardRows)
						{
							e = ResolveRowPath(e);
						}
						if (PathBuilder.SameText(RowPath, e))
						{
							rowFlattener.PushPath(e);
							// rowDepth is document.x() - 1, one less again for an object start.
							rowDepth = document.x() - 1;
							if (isObjectStart)
							{
								rowDepth--;
							}
							if (scopes.IsEmpty() && JsonStreamCore.IsArrayGrandparent(document, document.x() - 1))
							{
								scopes.Push(e);
								rowIndex++;
							}
							if (!isTableList)
							{
								this.rowMode = JsonXmlWriter.StateRows;
							}
						}
					}
					if (isArrayStart)
					{
						inArray = true;
					}
					// While a scope is open, an array start applies the segment two levels up to
					// every scope, and an object start appends it.
					if (!scopes.IsEmpty())
					{
						if (isArrayStart)
						{
							scopes.ApplyToAll(JsonStreamCore.GetSegment(document, document.x() - 2, null));
						}
						else if (isObjectStart)
						{
							scopes.AppendToAll(JsonStreamCore.GetSegment(document, document.x() - 2, null));
						}
					}
				}
				// Cleared so a container start never carries the previous scalar's value.
				elementName = null;
			}
			catch (System.Exception h)
			{
				pendingError = h;
			}
		}
		public virtual void HandleEndToken(string d)
		{
			if (pendingError != null)
			{
				return;
			}
			bool e = false;
			int h = document.x() - 1;
			string j;
			try
			{
				// When the top scope is complete at "]" or "}", its gathered text is emitted as
				// one column and the method returns early, skipping the path bookkeeping below.
				if (!scopes.IsEmpty())
				{
					if (d.Equals("]"))
					{
						scopes.ResetAll();
						if (scopes.TopIsValid())
						{
							this.EmitColumn(scopes.TopName(), scopes.TopToString());
							scopes.Pop();
							return;
						}
					}
					else if (d.Equals("}"))
					{
						scopes.FinishAll();
						if (scopes.TopIsValid())
						{
							this.EmitColumn(scopes.TopName(), scopes.TopToString());
							scopes.Pop();
							return;
						}
					}
					else if (StringUtil.IsNullOrEmpty(d) || document.U() != ObjectToken && document.U() != ArrayToken)
					{
						if (!scopes.TopIsValid())
						{
							scopes.SetOnAll(d, pendingValue);
						}
					}
				}
			}
			catch (System.Exception k)
			{
				pendingError = k;
			}
			finally
			{
				pendingValue = null;
			}
			j = currentPath.ToString();
			// Container ends and the end of the outermost level (h == 0) are handled here and
			// always return.
			if (d.Equals("}") || d.Equals("]") || h == 0)
			{
				try
				{
					if (this.schemaFlattener.HasParent() && PathBuilder.SameText(j, this.schemaFlattener.CurrentPath()))
					{
						this.schemaFlattener.LeaveNode();
						// An array that closes with rows pending outside any array level switches
						// the writer to table-list mode.
						if (inArray && !this.schemaFlattener.HasParent() && this.schemaFlattener.HasRows() && !JsonStreamCore.IsArrayAt(document, h))
						{
							isTableList = true;
							this.schemaFlattener.TakeRow();
						}
						FlushSchemaRows();
						if (flattenTables)
						{
							if (JsonStreamCore.IsArrayGrandparent(document, h))
							{
								this.schemaFlattener.PushPath(j);
							}
							else
							{
								isTableList = true;
							}
						}
					}
					else if (rowFlattener.HasParent() && (wildcardRows && StringUtil.QY(rowFlattener.CurrentPath(), j + "/" + (JsonStreamCore.WildcardSymbol), true) || PathBuilder.SameText(rowFlattener.CurrentPath(), j)))
					{
						// Without a current row path, or on "]", the row node is left. Otherwise
						// each "}" advances rowIndex and emits a null column while rowIndex is
						// below the element count at rowDepth.
						if (StringUtil.IsNullOrEmpty(CurrentRowPath) || !d.Equals("}"))
						{
							rowFlattener.LeaveNode();
							rowIndex = -1;
							if (inArray && !rowFlattener.HasParent() && rowFlattener.HasRows() && !JsonStreamCore.IsArrayAt(document, h))
							{
								rowFlattener.TakeRow();
							}
						}
						else if (rowIndex < document.w(rowDepth))
						{
							rowIndex++;
							this.EmitColumn(CurrentRowPath, null);
						}
					}
					else if (this.schemaFlattener.HasRows())
					{
						FlushSchemaRows();
					}
					inArray = false;
					if (h == 0)
					{
						FlushRows();
						currentPath.EndSegment();
					}
				}
				catch (System.Exception l)
				{
					pendingError = l;
				}
				return;
			}
			// An empty name means a value inside an array. The schema flattener leaves, flushes
			// and re-pushes its node so the next element starts a new row; the row flattener
			// advances rowIndex.
			if (StringUtil.IsNullOrEmpty(d))
			{
				e = true;
				if (this.schemaFlattener.HasParent() && PathBuilder.SameText(j, this.schemaFlattener.CurrentPath()))
				{
					try
					{
						this.schemaFlattener.LeaveNode();
						FlushSchemaRows();
						this.schemaFlattener.PushPath(j);
					}
					catch (System.Exception n)
					{
						pendingError = n;
					}
				}
				else if (rowFlattener.HasParent() && (scopes.IsEmpty() || scopes.TopIsValid()))
				{
					rowIndex++;
				}
			}
			else if (rowFlattener.HasParent() && !StringUtil.IsNullOrEmpty(CurrentRowPath))
			{
				// A named end that does not match the current row path only closes its segment and
				// emits nothing.
				if (wildcardRows && StringUtil.QY(CurrentRowPath, j, true))
				{
					rowIndex++;
				}
				else if (PathBuilder.SameText(CurrentRowPath, j))
				{
					rowIndex++;
				}
				else
				{
					currentPath.EndSegment();
					return;
				}
			}
			// Reaching ColumnPath by name before any columns exist moves ColumnPath up one level,
			// so "/json/a/b" becomes "/json/a"; otherwise the writer switches to table-list mode.
			if (!isTableList && !e && PathBuilder.SameText(j, this.ColumnPath))
			{
				if (!this.schemaFlattener.HasParent() && this.ColumnNames.Y() == 0)
				{
					this.ColumnPath = StringSlicer.T(this.ColumnPath, 0, this.ColumnPath.LastIndexOf('/'));
					this.schemaFlattener.PushPath(this.ColumnPath);
				}
				else
				{
					isTableList = true;
				}
			}
			if (!e)
			{
				// Container values only close their segment and are never emitted as columns.
				if (document.U() == ArrayToken || document.U() == ObjectToken)
				{
					currentPath.EndSegment();
					return;
				}
			}
			try
			{
				if (ShouldEmitCurrent() && !scopes.IsEmpty())
				{
					scopes.Pop();
				}
			}
			catch (System.Exception o)
			{
				pendingError = o;
			}
			this.elementName = null;
			// The segment is closed, except for an unnamed value at a "[" level, where no name
			// segment was appended.
			if (!e || !document.S(h).Equals("["))
			{
				currentPath.EndSegment();
			}
		}
		/// <summary>
		/// These notifications are accepted and ignored.
		/// </summary>
		public void OnIndexedPath(int d, string e)
		{
		}
		public void OnTextValue(string d)
		{
		}
		public void OnEntity(string d)
		{
		}
		public void OnStart()
		{
		}
		public void OnEnd()
		{
		}
		protected internal virtual bool ShouldEmitCurrent()
		{
			return this.EmitColumn(currentPath.ToString(), this.elementName);
		}
		/// <summary>
		/// The schema flattener takes values first: at RootPath the current elementName, aliased or
		/// namespace-prefixed, becomes a column name. Next, a column-map hit goes to the row
		/// flattener under its mapped name. Otherwise, with no scope open or a complete one, the
		/// row flattener gets the path plus "[rowIndex]", named from ColumnNames in table-list
		/// mode. False means nothing took the value.
		/// </summary>
		protected internal virtual bool EmitColumn(string d, string e)
		{
			if (this.schemaFlattener.HasParent())
			{
				if (PathBuilder.SameText(RootPath, d))
				{
					string h = this.elementName;
					if (useAliases && this.aliasMap.ContainsKey(h))
					{
						h = (string) this.aliasMap.T(h);
					}
					else if (!StringUtil.IsNullOrEmpty(namespacePrefix))
					{
						h = namespacePrefix + ":" + h;
					}
					this.ColumnNames.Add(h);
					this.schemaFlattener.AddPrefixedColumn(d, columnPrefix, h);
					return true;
				}
				this.schemaFlattener.AddColumn(d, e);
				return true;
			}
			if (hasColumnMap && columnMap.ContainsKey(d))
			{
				rowFlattener.AddPrefixedColumn(d, (string) columnMap.T(d), e);
				return true;
			}
			if (rowFlattener.HasParent())
			{
				if (scopes.IsEmpty() || scopes.TopIsValid())
				{
					if (!isTableList)
					{
						rowFlattener.AddColumn(d + "[" + rowIndex + "]", e);
					}
					else
					{
						// For example, with three column names, a rowIndex of 3 or -1 throws.
						if (rowIndex < 0 || rowIndex >= this.ColumnNames.Y())
						{
							throw new ProviderException("JsonStreamRow", "Invalid column index (" + rowIndex + ") for the identified columns (size = " + this.ColumnNames.Y() + ").");
						}
						if (wildcardRows && !StringUtil.IsNullOrEmpty(CurrentRowPath))
						{
							rowFlattener.AddPrefixedColumn(CurrentRowPath + "[" + rowIndex + "]", this.ColumnNames.S(rowIndex), e);
						}
						else
						{
							rowFlattener.AddPrefixedColumn(d + "[" + rowIndex + "]", this.ColumnNames.S(rowIndex), e);
						}
					}
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Each pending schema row is wrapped with its column index and passed up through the row
		/// mover, or through context.Pu when there is none.
		/// </summary>
		private void FlushSchemaRows()
		{
			while (this.schemaFlattener.HasRows())
			{
				ConnectionProperties2 j = context.Pr();
				j.dm(true);
				j.dA(this.schemaFlattener.TakeRow());
				j.dF(this.schemaFlattener.GetColumnIndex());
				if (rowMover == null)
				{
					context.Pu();
				}
				else
				{
					rowMover.MoveUp(context);
				}
			}
		}
		/// <summary>
		/// Rows leave only in table-list mode. In StateRows the column index is rebuilt from
		/// ColumnNames, plus any column-map targets present when the flattener holds more columns
		/// than names (lowercased if lowerCaseNames). The flattener keeps that index for later
		/// rows.
		/// </summary>
		private void FlushRows()
		{
			if (!isTableList)
			{
				return;
			}
			while (rowFlattener.HasRows())
			{
				ConnectionProperties2 j = context.Pr();
				j.dm(true);
				j.dA(rowFlattener.TakeRow());
				if (this.rowMode == JsonXmlWriter.StateRows)
				{
					ColumnIndex k = new ColumnIndex();
					for (int z = 0; z < this.ColumnNames.Y(); z++)
					{
						k.Y(this.ColumnNames.S(z), z);
					}
					if (hasColumnMap && rowFlattener.GetColumnIndex().b() > this.ColumnNames.Y())
					{
						DictionaryEnumerator aa = columnMap.C();
						while (aa.XtN())
						{
							string ab = (string) aa.XtX();
							string ac = base.lowerCaseNames ? ((string) columnMap.T(ab)).ToLower() : (string) columnMap.T(ab);
							if (rowFlattener.GetColumnIndex().ContainsKey(ac))
							{
								k.Y(ac, (int) rowFlattener.GetColumnIndex().T(ac));
							}
						}
					}
					j.dF(k);
					rowFlattener.SetColumnIndex(k);
				}
				j.dF(rowFlattener.GetColumnIndex());
				if (rowMover == null)
				{
					context.Pu();
				}
				else
				{
					rowMover.MoveDown(context);
				}
			}
		}
		/// <summary>
		/// Hits come from the cache. A match via StringUtil.QY also needs an equal segment count
		/// when RowPath ends with the wildcard symbol. A miss returns an empty string and is not
		/// cached.
		/// </summary>
		private string ResolveRowPath(string d)
		{
			if (resolvedRowPaths.ContainsKey(d))
			{
				return (string) resolvedRowPaths.T(d);
			}
			if (StringUtil.QY(RowPath, d, true))
			{
				if (!RowPath.EndsWith(JsonStreamCore.WildcardSymbol) || PathBuilder.HasSameSegmentCount(d, RowPath, preserveCase))
				{
					resolvedRowPaths.Y(d, RowPath);
					return RowPath;
				}
			}
			return "";
		}
		public void WriteChars(char[] d)
		{
			WriteChars(d, 0, d.Length);
		}
		public void WriteCharRange(char[] d, int e, int h)
		{
			WriteChars(d, e, h);
		}
		/// <summary>
		/// Nothing is buffered here, so there is nothing to flush.
		/// </summary>
		public void FlushChars()
		{
		}
		public void CloseChars()
		{
			Finish();
		}
		public static string ColumnNameAttr = "columnname";
		/// <summary>
		/// Values of rowMode.
		/// </summary>
		public static int StateNone = 0;
		public static int StateRows = 1;
	}
}
