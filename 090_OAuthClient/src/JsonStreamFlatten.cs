/*
 * Flattens JSON parse events into values for ValueBuilder. Nested arrays are captured whole by
 * StructureTracker and emitted as one value at the path where they started; nested objects are
 * captured the same way when FlattenObjects is false. The overrides here run after the base start
 * handler and before the base end handler. While a structure is open, StoreCurrentValue adds
 * nothing, and scalar text goes into TextBuffer so it can be folded into the structure's text by
 * AddPairToAll. PathTracker mirrors the path inside an open array, so its elements can also be
 * emitted one by one, up to the MaxDepth index limit.
 */
using System;

using MelmeTro;


namespace OAuthClient
{ // OAuthClient.JsonStreamFlatten

	internal class JsonStreamFlatten : JsonStream
	{
		/// <summary>
		/// Zero turns off per-element paths for arrays, as HasMaxDepth shows. A negative value
		/// removes the index limit in WithinMaxDepth.
		/// </summary>
		protected internal int MaxDepth;

		/// <summary>
		/// When set, TypeMap records "object" or "array" for each structure path pushed on
		/// StructureTracker.
		/// </summary>
		protected internal bool RecordTypes;

		/// <summary>
		/// While PathTracker.Length() is 0, the nested branch of HandleStartElement makes no path
		/// updates.
		/// </summary>
		protected internal XPathBuilder PathTracker;

		protected internal TextBuilder2 ScopeStack;

		/// <summary>
		/// True leaves objects to ordinary per-value flattening. False captures each object below
		/// the value path whole.
		/// </summary>
		protected internal bool FlattenObjects = true;

		protected internal NodeStack StructureTracker = new NodeStack();

		protected internal TextBuilder2 TextBuffer = new TextBuilder2();

		protected internal VariableDictionary<string, string> TypeMap = new VariableDictionary<string, string>();

		public JsonStreamFlatten(MelmeTro.MIRORELContext context)
			: base(context)
		{
			PathTracker = new XPathBuilder(PathLimitsValue);
			ScopeStack = PathTracker.GetBuilder();
			ValueBuilder.SetRecordHeaders(true);
		}

		public override VariableDictionary<string, string> GetFlattenedValues()
		{
			return ValueBuilder.GetHeaderNames();
		}

		public void SetMaxDepth(int depth)
		{
			MaxDepth = depth;
		}

		public void SetFlattenObjects(bool flatten)
		{
			FlattenObjects = flatten;
		}

		public void SetStructureMode(bool omitEmpty)
		{
			StructureTracker.SetOmitEmpty(omitEmpty);
		}

		public override void SetValueMap(HeaderCollection map)
		{
			// Always throws, because this reader takes no value map; callers must pick one of the
			// named alternatives.
			throw new MIRORELException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
		}

		public override void SetEscapeKeys(bool escape)
		{
			base.SetEscapeKeys(escape);
			// PathTracker builds its own keys, so it needs the same escape setting as the base
			// paths or the emitted keys would differ in form.
			PathTracker.SetEscape(escape);
		}

		public override void SetStringValue(string value)
		{
			base.SetStringValue(value);
			try
			{
				// Text is buffered only while a captured structure is open; HandleEndElement
				// passes it to AddPairToAll.
				if (!StructureTracker.IsRoot())
				{
					TextBuffer.nwd(value);
				}
			}
			catch (Exception ex)
			{
				ParseError = ex;
			}
		}

		public override void HandleStartElement(string name)
		{
			if (ParseError != null)
			{
				return;
			}
			base.HandleStartElement(name);
			name = el(name);
			// Nothing is tracked outside a value scope of ValueBuilder.
			if (!ValueBuilder.HasParent())
			{
				return;
			}
			// With element names, an array that opens exactly at the current value path is left to
			// the base class.
			if (HasElementNames && IsArray && PathStack.Length() == ValueBuilder.CurrentPath().Length)
			{
				return;
			}
			try
			{
				// No structure is open, so decide whether this start opens one. Only starts deeper
				// than ValueBuilder's current path qualify, so the value scope itself is never
				// captured.
				if (StructureTracker.IsRoot())
				{
					if (IsObjectStart && !FlattenObjects)
					{
						if (PathStack.Length() > ValueBuilder.CurrentPath().Length)
						{
							string objectPath = PathStack.ToString();
							StructureTracker.Push(objectPath);
							if (RecordTypes)
							{
								TypeMap.S(objectPath, "object");
							}
						}
					}
					else if (IsArray && PathStack.Length() > ValueBuilder.CurrentPath().Length)
					{
						string arrayPath = PathStack.ToString();
						StructureTracker.Push(arrayPath);
						if (RecordTypes)
						{
							TypeMap.S(arrayPath, "array");
						}
						// With a MaxDepth set, PathTracker is seeded: it is extended by name when
						// already in use, otherwise started from the full array path.
						if (HasMaxDepth())
						{
							if (PathTracker.Length() > 0)
							{
								PathTracker.AppendName(E(Reader.H() - 2, null));
							}
							else
							{
								PathTracker.AppendRaw(arrayPath);
							}
						}
					}
				}
				else if (PathTracker.Length() > 0)
				{
					if (IsArray || IsObjectStart)
					{
						int index = Reader.H() - 2;
						// Walks index downward while JsonStreamCore.IsInArrayAt holds. The entry
						// it reaches supplies both the bracket test and the index checked against
						// MaxDepth.
						while (JsonStreamCore.IsInArrayAt(Reader, index))
						{
							index--;
						}
						// Example: MaxDepth 2 keeps indexes 0 and 1. At index 2 PathTracker is
						// reset, after which its Length() is 0 and this branch stops running.
						if (WithinMaxDepth(Reader.q(index)))
						{
							if (Reader.V(index).Equals("["))
							{
								PathTracker.AppendIndex(Reader.q(index));
							}
							else
							{
								PathTracker.MarkSeparator();
							}
							// Structures are pushed here only while fewer than two are open.
							if (StructureTracker.Depth() < 2)
							{
								if (IsObjectStart && !FlattenObjects)
								{
									string objectPath = PathTracker.ToString();
									StructureTracker.Push(objectPath);
									if (RecordTypes)
									{
										TypeMap.S(objectPath, "object");
									}
								}
								else if (IsArray && HasMaxDepth())
								{
									string arrayPath = PathTracker.ToString();
									StructureTracker.Push(arrayPath);
									if (RecordTypes)
									{
										TypeMap.S(arrayPath, "array");
									}
								}
							}
						}
						else
						{
							PathTracker.ResetBuilder();
						}
					}
					else
					{
						PathTracker.AppendName(name);
					}
				}
				// Every open structure records this start, keyed by E(Reader.H() - 2, null).
				if (!StructureTracker.IsRoot())
				{
					if (IsArray)
					{
						StructureTracker.AppendKeyToAll(E(Reader.H() - 2, null));
					}
					else if (IsObjectStart)
					{
						StructureTracker.SetValueAll(E(Reader.H() - 2, null));
					}
				}
			}
			catch (Exception ex)
			{
				ParseError = ex;
			}
		}

		public override void HandleEndElement(string name)
		{
			try
			{
				string element = el(name);
				bool isEmpty = StringUtil2.Tk(element);
				if (!StructureTracker.IsRoot())
				{
					// A closing bracket closes an array level in every tracked structure. Once the
					// top structure is fully closed, its text is emitted under TopName() and the
					// structure is popped.
					if (element.Equals("]"))
					{
						StructureTracker.CloseAll();
						if (StructureTracker.IsTopClosed())
						{
							EmitValue(StructureTracker.TopName(), StructureTracker.TopText());
							StructureTracker.Pop();
							PendingValue = false;
						}
					}
					else if (element.Equals("}"))
					{
						StructureTracker.AscendAll();
						if (StructureTracker.IsTopClosed())
						{
							EmitValue(StructureTracker.TopName(), StructureTracker.TopText());
							StructureTracker.Pop();
						}
					}
					else if (isEmpty || (Reader.g() != 0 && Reader.g() != 1))
					{
						if (StructureTracker.Depth() < 2 && PathTracker.Length() > 0)
						{
							if (isEmpty)
							{
								int index = Reader.q(Reader.H() - 1);
								if (WithinMaxDepth(index))
								{
									PathTracker.AppendIndex(index);
									EmitValue(PathTracker.ToString(), CurrentValue);
									PathTracker.RollbackSeparator();
								}
							}
							else
							{
								EmitValue(PathTracker.ToString(), CurrentValue);
							}
						}
						if (!StructureTracker.IsTopClosed())
						{
							// The buffered text is added as a name/value pair unless the top
							// structure has already closed.
							StructureTracker.AddPairToAll(element, TextBuffer.ToString());
						}
					}
				}
				else if (isEmpty && PathStack.Length() == ValueBuilder.CurrentPath().Length)
				{
					int index = Reader.q(Reader.H() - 1);
					if (WithinMaxDepth(index))
					{
						PathStack.AppendIndex(index);
						EmitValue(PathStack.ToString(), CurrentValue);
						PathStack.RollbackSeparator();
					}
				}
				if (!isEmpty)
				{
					PathTracker.RollbackSeparator();
				}
				base.HandleEndElement(name);
				return;
			}
			catch (Exception ex)
			{
				ParseError = ex;
				return;
			}
			finally
			{
				// Runs on every exit, including the error path, so text buffered for one element
				// never reaches the next.
				TextBuffer.t(0);
			}
		}

		protected internal override void StoreCurrentValue(string value)
		{
			string path = PathStack.ToString();
			// The page value is captured before the structure check, so it is recorded even inside
			// a captured structure.
			if (!PageLoaded && PageMarkers.q() > 0 && XPathBuilder.q(PageMarkers, path))
			{
				PageValue = CurrentValue;
			}
			// Inside a captured structure the value is left out here; it reaches output only as
			// part of the structure's text.
			if (ValueBuilder.HasParent() && StructureTracker.IsRoot())
			{
				ValueBuilder.AddValue(path, CurrentValue);
			}
		}

		/// <summary>
		/// Single point where this class adds values; being virtual, a subclass can redirect the
		/// output.
		/// </summary>
		protected internal virtual void EmitValue(string path, string value)
		{
			ValueBuilder.AddValue(path, value);
		}

		private bool HasMaxDepth()
		{
			return MaxDepth != 0;
		}

		/// <summary>
		/// Example: MaxDepth 3 accepts indexes 0 to 2. MaxDepth 0 rejects every non-negative index,
		/// and a negative MaxDepth accepts all of them.
		/// </summary>
		private bool WithinMaxDepth(int index)
		{
			if (MaxDepth >= 0)
			{
				return index < MaxDepth;
			}
			return true;
		}
	} // OAuthClient.JsonStreamFlatten


} // OAuthClient
