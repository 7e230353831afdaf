/*
 * Extends the JSON row handling so that values below paths named in ValueNameMap, namespace paths
 * and page-key paths are gathered into scopes instead of single columns. OpenElement pushes a
 * scope when an object or array opens at a matching path. SetValue caches the latest scalar, and
 * CloseElement stores key and value pairs into the open scopes. On '}' or ']', CloseElement writes
 * the top scope as one column, or as pageValue for a page key, and pops it. pendingValueNames
 * lists value-name paths not yet seen; once WriteValue has seen all of them, value-name tracking
 * stops.
 */
using System;

namespace DataAccess
{
	internal class JsonStreamFlatten : JsonToXmlHandler
	{
		/// <summary>
		/// Lets OpenElement track scopes even when no row node is open.
		/// </summary>
		private bool alwaysTrack;
		private bool keepNameMap;
		private bool trackRowStart;
		private bool includeNamespaces;
		private bool pageKeyMatched;
		/// <summary>
		/// Value-name paths not yet reached; each key maps to an empty placeholder.
		/// </summary>
		private ColumnIndex pendingValueNames;
		/// <summary>
		/// Last scalar seen while a scope is open; it is cleared after every CloseElement.
		/// </summary>
		private string cachedValue;
		private bool trackValueNames;
		private bool duplicateHierarchy;
		private bool hasChildArrayHierarchy;
		private ColumnIndex namespaceMap;
		/// <summary>
		/// Set while CloseElement has recorded a key into the scopes, so WriteValue skips the
		/// normal column write for an empty value; it is cleared in the finally block.
		/// </summary>
		internal bool keyPending;
		private ScopeStack scopes = new ScopeStack();
		private bool keepValueNames = true;

		///
		/// <param name="context"> </param>
		public JsonStreamFlatten(CacheContext context) : base(context)
		{
		}
		public override void InitializePaths(ItemList2<string> paths)
		{
			base.InitializePaths(paths);
			// keepValueNames defaults to true; when it is false, re-initialising drops value-name
			// tracking.
			if (!this.keepValueNames)
			{
				trackValueNames = false;
				if (pendingValueNames != null)
				{
					pendingValueNames.Clear();
					pendingValueNames = null;
				}
			}
		}
		///
		/// <param name="names"> </param>
		public override void SetValueNames(ColumnIndex names)
		{
			base.SetValueNames(names);
			if (base.hasValueNames)
			{
				// Every converted key starts out pending and is removed by WriteValue once its
				// path has been written.
				pendingValueNames = new ColumnIndex(ValueNameMap.Size());
				DictionaryEnumerator keys = ValueNameMap.GetKeys();
				while (keys.HasNext())
				{
					pendingValueNames.Put((string)keys.Next(), "");
				}
				trackValueNames = true;
				return;
			}
			trackValueNames = false;
		}

		public override void SetValue(string value)
		{
			if (pendingError != null)
			{
				return;
			}

			base.SetValue(value);

			try
			{
				// Values are cached only while a scope is open.
				if (!scopes.IsEmpty())
				{
					cachedValue = value;
				}
			}
			catch (Exception e)
			{
				pendingError = e;
			}
		}
		///
		/// <param name="name"> </param>
		public override void OpenElement(string name)
		{
			if (pendingError != null)
			{
				return;
			}
			// Base runs first so pathStack, arrayStarted and isObjectOpen already describe the new
			// element.
			base.OpenElement(name);
			name = ResolveKey(name);
			string path = this.pathStack.ToString();
			bool pageKeyFound = false;
			// An object or array at a page-key path opens a scope and turns tracking on, even
			// outside a row.
			if (!pageEmitted && pageKeys.Size() > 0)
			{
				if (base.arrayStarted || isObjectOpen)
				{
					if (PathBuilder.ContainsPath(pageKeys, path))
					{
						scopes.Push(path);
						trackValueNames = true;
						pageKeyMatched = true;
						pageKeyFound = true;
					}
				}
			}
			if (!pageKeyFound)
			{
				// Outside a row, nothing is tracked unless alwaysTrack is set.
				if (!valueBuffer.HasParent() && !this.alwaysTrack)
				{
					return;
				}
				// An array opening exactly at the row path, with no array parent, is not scoped.
				if (base.arrayStarted && this.pathStack.GetLength() == valueBuffer.CurrentPath().Length && !JsonStreamCore.IsArrayAt(writer, writer.GetStackSize() - 1))
				{
					return;
				}
			}

			bool isRowStartElement = trackRowStart && this.pathStack.MatchesBuffer(valueBuffer.CurrentPath());
			try
			{
				if (base.arrayStarted || isObjectOpen)
				{
					string pathName = this.pathStack.ToString();
					if (includeNamespaces)
					{
						// namespaceMap is used only when includeNamespaces is set, so it must be
						// assigned before then.
						PushNamespace(pathName, isRowStartElement);
						if (duplicateHierarchy)
						{
							PushNamespace(base.NamePath.ToString(), false);
							if (this.hasChildArrayHierarchy)
							{
								// The child count at the innermost level is appended as an index,
								// the path is pushed and the index is removed again.
								base.NamePath.AppendIndex(writer.GetSizeOfLastStarted(writer.GetStackSize() - 1));
								PushNamespace(base.NamePath.ToString(), false);
								base.NamePath.EndSegment();
							}
						}
						UpdateScopeParents();
					}
					if (trackValueNames)
					{
						this.PushValueName(pathName, isRowStartElement);
						UpdateScopeParents();
					}
				}
			}
			catch (Exception e)
			{
				pendingError = e;
			}
		}
		public override void CloseElement(string name)
		{
			if (pendingError != null)
			{
				return;
			}
			string endName = ResolveKey(name);
			try
			{
				if (!scopes.IsEmpty())
				{
					// On ']', the top scope becomes pageValue once for a page key and otherwise
					// becomes the column ValueNameMap gives for its path; it is then popped.
					if (endName.Equals("]"))
					{
						scopes.ResetAll();
						if (scopes.TopIsValid())
						{
							if (pageKeyMatched && PathBuilder.ContainsPath(pageKeys, scopes.TopName()))
							{
								pageValue = scopes.TopToString();
								pageKeyMatched = false;
							}
							else
							{
								valueBuffer.AddPrefixedColumn(scopes.TopName(), (string)ValueNameMap.Get(scopes.TopName()), scopes.TopToString());
							}
							scopes.Pop();
							// The array already received content through the scope, so base must
							// not write an empty value for it.
							arrayPending = false;
						}
					}
					else if (endName.Equals("}"))
					{
						scopes.FinishAll();
						if (scopes.TopIsValid())
						{
							if (pageKeyMatched && PathBuilder.ContainsPath(pageKeys, scopes.TopName()))
							{
								pageValue = scopes.TopToString();
								pageKeyMatched = false;
							}
							else
							{
								valueBuffer.AddPrefixedColumn(scopes.TopName(), (string)ValueNameMap.Get(scopes.TopName()), scopes.TopToString());
							}
							scopes.Pop();
						}
					}
					else if (StringUtil.IsNullOrEmpty(endName) || writer.GetCurrentEvent() != 0 && writer.GetCurrentEvent() != 1)
					{
						if (!scopes.TopIsValid())
						{
							scopes.SetOnAll(endName, cachedValue);
							keyPending = true;
						}
					}
				}

				base.CloseElement(name);
				return;
			}
			catch (Exception e)
			{
				pendingError = e;
				return;
			}
			finally
			{
				cachedValue = null;
				keyPending = false;
			}
		}
		///
		/// <param name="value"> </param>
		protected internal override void WriteValue(string value)
		{
			// While a key is pending, empty values are written only as indexed value-name columns,
			// or through base when the name path is not a namespace.
			if (keyPending && StringUtil.IsNullOrEmpty(value))
			{
				if (trackValueNames && HasTrailingIndex)
				{
					// Example: at a level whose last started container has size 3, the name path
					// gets index 3 appended, is looked up, and the index is removed again.
					int innerIndex = writer.GetStackSize() - 1;
					base.NamePath.AppendIndex(writer.GetSizeOfLastStarted(innerIndex));
					string numberTmp = base.NamePath.ToString();
					base.NamePath.EndSegment();

					if (ValueNameMap.ContainsKey(numberTmp))
					{
						valueBuffer.AddPrefixedColumn(numberTmp, (string)ValueNameMap.Get(numberTmp), currentValue);
					}

					innerIndex = writer.GetStackSize() - 1;
					AltNamePath.AppendIndex(writer.GetSizeOfLastStarted(innerIndex));
					string wNumberTmp = AltNamePath.ToString();
					AltNamePath.EndSegment();

					if (ValueNameMap.ContainsKey(wNumberTmp))
					{
						valueBuffer.AddPrefixedColumn(wNumberTmp, (string)ValueNameMap.Get(wNumberTmp), currentValue);
						return;
					}
				}
				else if (namespaceMap != null && !namespaceMap.ContainsKey(base.NamePath.ToString()))
				{
					base.WriteValue(value);
				}
				return;
			}

			// Each written path, including its bracketed name forms, is struck from the pending
			// list.
			if (trackValueNames && !this.keepNameMap && trackValueNames && pendingValueNames != null && pendingValueNames.Size() > 0)
			{
				string xPath = this.pathStack.ToString();
				if (pendingValueNames.ContainsKey(xPath))
				{
					pendingValueNames.Remove(xPath);
				}

				if (base.HasBracketedName)
				{
					string numberXPath = base.NamePath.ToString();
					if (pendingValueNames.ContainsKey(numberXPath))
					{
						pendingValueNames.Remove(numberXPath);
					}
					string wholeNumberXPath = AltNamePath.ToString();
					if (pendingValueNames.ContainsKey(wholeNumberXPath))
					{
						pendingValueNames.Remove(wholeNumberXPath);
					}
				}

				// Once all listed paths have appeared, tracking turns off.
				if (pendingValueNames.Size() == 0)
				{
					pendingValueNames = null;
					trackValueNames = false;
				}
			}
			base.WriteValue(value);
		}

		///
		/// <param name="path"> </param>
		/// <param name="isRowStartElement"> </param>
		private void PushValueName(string path, bool isRowStartElement)
		{
			// An exact match opens a scope unless the top scope already starts with this path; at
			// a row start, a previous scope at the row path is replaced.
			if (ValueNameMap.ContainsKey(path))
			{
				if ((scopes.IsEmpty() || !scopes.TopName().StartsWith(path)) | isRowStartElement)
				{
					if (isRowStartElement && !scopes.IsEmpty() && this.pathStack.MatchesBuffer(scopes.TopName()))
					{
						scopes.Pop();
					}
					scopes.Push(path);
					pendingValueNames = null;
				}
			}
			else if (isRowStartElement || scopes.IsEmpty())
			{
				// For an object, or an element inside an array, the "path/%" entry is tried as
				// well.
				if (isObjectOpen || JsonStreamCore.IsArrayAt(writer, writer.GetStackSize() - 1))
				{
					if (ValueNameMap.ContainsKey(path + "/" + JsonStreamCore.WildcardSymbol))
					{
						path = path + "/" + JsonStreamCore.WildcardSymbol;
						if (isRowStartElement && !scopes.IsEmpty() && PathBuilder.SameText(path, scopes.TopName()))
						{
							scopes.Pop();
						}
						scopes.Push(path);
						pendingValueNames = null;
					}
				}
			}

			// Bracketed name forms of the path get their own scopes when mapped and not already on
			// top.
			if (base.HasBracketedName)
			{
				string numberPathStr = base.NamePath.ToString();
				if (ValueNameMap.ContainsKey(numberPathStr))
				{
					if (scopes.IsEmpty() || !PathBuilder.SameText(scopes.TopName(), numberPathStr))
					{
						scopes.Push(numberPathStr);
						pendingValueNames = null;
					}
				}

				string wholeNumberPathStr = AltNamePath.ToString();
				if (ValueNameMap.ContainsKey(wholeNumberPathStr))
				{
					if (scopes.IsEmpty() || !PathBuilder.SameText(scopes.TopName(), wholeNumberPathStr))
					{
						scopes.Push(wholeNumberPathStr);
						pendingValueNames = null;
					}
				}
			}
		}
		private void UpdateScopeParents()
		{
			if (!scopes.IsEmpty())
			{
				// Gives all scopes the parent segment found two levels below the top of the stack:
				// ApplyToAll when an array opens, AppendToAll when an object opens.
				if (base.arrayStarted)
				{
					scopes.ApplyToAll(GetPathSegment(writer.GetStackSize() - 2, null));
					return;
				}
				if (isObjectOpen)
				{
					scopes.AppendToAll(GetPathSegment(writer.GetStackSize() - 2, null));
				}
			}
		}
		///
		/// <param name="pathName"> </param>
		/// <param name="isRowStartElement"> </param>
		private void PushNamespace(string pathName, bool isRowStartElement)
		{
			// A namespace path is pushed unless it is already on top; at a row start, a scope at
			// the row path is popped first.
			if (namespaceMap.ContainsKey(pathName))
			{
				if (scopes.IsEmpty() || !PathBuilder.SameText(scopes.TopName(), pathName))
				{
					if (isRowStartElement && !scopes.IsEmpty() && this.pathStack.MatchesBuffer(scopes.TopName()))
					{
						scopes.Pop();
					}
					scopes.Push(pathName);
				}
			}
		}
	}
}
