/*
 * Maps streamed JSON elements onto flattened row columns. As elements open and close it keeps
 * NamePath (and, when UseAltPath is set, AltNamePath) in step with the writer's position, then
 * uses those paths to look up ValueNameMap and add columns to valueBuffer. In the two array modes
 * it adds generated id columns numbered per element. EmitPendingItems drains finished rows to an
 * item handler or the stream context. Failures in the element callbacks are stored in
 * pendingError, and later callbacks return early. SetValueNames has to run before values arrive,
 * because the lookup flags it sets are read in WriteValue.
 */
using System;

namespace DataAccess
{
		internal class JsonToXmlHandler:JsonStream
		{
			/// <summary>
			/// ArrayMode values: 0 turns id generation off, 1 numbers elements separately for each
			/// containing path, and 2 uses an outer counter (slot 0) plus a row counter (slot 1).
			/// </summary>
			private const int NoArrayMode = 0;
			private const int IndexedArrayMode = 1;
			private const int OuterRowArrayMode = 2;
			/// <summary>
			/// When set in outer row mode, an extra id column is written, and rows whose id cell is
			/// empty are held back by EmitPendingItems.
			/// </summary>
			private string outerElementName;
			protected internal PathBuilder NamePath;
			protected internal TextBuffer PathSnapshot;
			protected internal PathBuilder AltNamePath;
			protected internal TextBuffer AltPathSnapshot;
			/// <summary>
			/// Both flags are set by SetValueNames and only ever switched on.
			/// </summary>
			protected internal bool HasBracketedName = false;
			protected internal bool HasTrailingIndex = false;
			/// <summary>
			/// Gates EmitIndexedValue; while it is true, opening an object also triggers
			/// OnFlattenClose.
			/// </summary>
			protected internal bool FlushPending = false;
			protected internal bool UseAltPath = false;
			protected internal int ArrayMode;
			/// <summary>
			/// In outer row mode, a path exactly this long advances the outer counter. The initial
			/// -1 never matches, so every length counts as longer.
			/// </summary>
			private int outerPathLength = -1;
			private string idSeparator = ":";
			public JsonToXmlHandler(CacheContext j) : base(j)
			{
				this.NamePath = new PathBuilder(pathOptions);
				PathSnapshot = NamePath.GetBuffer();
				AltNamePath = new PathBuilder(pathOptions);
				AltPathSnapshot = AltNamePath.GetBuffer();
			}
			/// <summary>
			/// Scans every mapped name once. A name ending in "]" enables the indexed lookup for
			/// empty values in WriteValue. A '[' after the first character enables the bracketed
			/// lookup.
			/// </summary>
			public override void SetValueNames(ColumnIndex j)
			{
				base.SetValueNames(j);
				// first pass through the columns to see if there are any special flags
				if (base.hasValueNames)
				{
					DictionaryEnumerator k = ValueNameMap.C();
					while (k.XtN())
					{
						string z = (string) k.XtX();
						if (!HasTrailingIndex && z.EndsWith("]"))
						{
							HasTrailingIndex = true;
						}
						if (!HasBracketedName && z.IndexOf('[') > 0)
						{
							HasBracketedName = true;
						}
					}
				}
			}
			public override void SetEscapeSpecial(bool j)
			{
				base.SetEscapeSpecial(j);
				this.NamePath.SetEscaping(j);
				AltNamePath.SetEscaping(j);
			}
			/// <summary>
			/// The alternate path is updated before the parent check, so it keeps tracking even
			/// when valueBuffer has no parent; NamePath is updated only inside a parent.
			/// </summary>
			public override void OpenElement(string j)
			{
				if (pendingError != null)
				{
					return;
				}
				base.OpenElement(j);
				j = ResolveKey(j);
				if (UseAltPath)
				{
					try
					{
						this.UpdateAltNamePath(j, arrayStarted, isObjectOpen);
					}
					catch (System.Exception k)
					{
						pendingError = k;
						return;
					}
				}
				if (!valueBuffer.HasParent())
				{
					return;
				}
				try
				{
					UpdateNamePath(j, arrayStarted, isObjectOpen);
					if (FlushPending && isObjectOpen)
					{
						OnFlattenClose();
					}
				}
				catch (System.Exception z)
				{
					pendingError = z;
				}
			}
			/// <summary>
			/// For an empty key, if NamePath is no longer than the buffer path, it is first updated
			/// as a plain, non-array element. The base class receives the unresolved name, and each
			/// non-empty key closes exactly one segment on every active path.
			/// </summary>
			public override void CloseElement(string j)
			{
				if (pendingError != null)
				{
					return;
				}
				string k = ResolveKey(j);
				try
				{
					if (StringUtil.IsNullOrEmpty(k) && this.NamePath.GetLength() <= valueBuffer.CurrentPath().Length)
					{
						UpdateNamePath(k, false, false);
					}
					base.CloseElement(j);
					if (!StringUtil.IsNullOrEmpty(k))
					{
						this.NamePath.EndSegment();
						if (UseAltPath)
						{
							AltNamePath.EndSegment();
						}
					}
				}
				catch (System.Exception z)
				{
					pendingError = z;
				}
			}
			/// <summary>
			/// Lookups run in order. First, for an empty value, the path with the writer's current
			/// index appended, which does not stop the method. Next, the bracketed path and then
			/// the alternate path; a hit adds a mapped column and returns. Last, a plain column
			/// under NamePath. WriteNamedValue closes the normal route.
			/// </summary>
			protected internal override void WriteValue(string j)
			{
				if (HasTrailingIndex && StringUtil.IsNullOrEmpty(j))
				{
					// The index is appended only to build the lookup key; EndSegment restores the
					// path right after.
					int k = writer.x() - 1;
					NamePath.AppendIndex(writer.w(k));
					string z = NamePath.ToString();
					NamePath.EndSegment();
					if (ValueNameMap.ContainsKey(z))
					{
						valueBuffer.AddPrefixedColumn(z, (string) ValueNameMap.T(z), currentValue);
					}
					if (UseAltPath)
					{
						AltNamePath.AppendIndex(writer.w(k));
						string aa = AltNamePath.ToString();
						AltNamePath.EndSegment();
						if (ValueNameMap.ContainsKey(aa))
						{
							valueBuffer.AddPrefixedColumn(aa, (string) ValueNameMap.T(aa), currentValue);
						}
					}
				}
				if (HasBracketedName)
				{
					string ab = NamePath.ToString();
					if (ValueNameMap.ContainsKey(ab))
					{
						valueBuffer.AddPrefixedColumn(ab, (string) ValueNameMap.T(ab), currentValue);
						if (NamePath.HasIndex())
						{
							// After a bracketed hit, the named value is also written when the path
							// has an index and its length differs from the stack path.
							if (ab.Length != pathStack.GetLength())
							{
								base.WriteNamedValue(j, true);
							}
						}
						return;
					}
					if (UseAltPath)
					{
						string ac = AltNamePath.ToString();
						if (ValueNameMap.ContainsKey(ac))
						{
							valueBuffer.AddPrefixedColumn(ac, (string) ValueNameMap.T(ac), currentValue);
							if (AltNamePath.HasIndex())
							{
								if (ac.Length != pathStack.GetLength())
								{
									base.WriteNamedValue(j, true);
								}
							}
							return;
						}
					}
				}
				if (writeValues && valueBuffer.HasParent())
				{
					// Indexed paths under name elements are left entirely to the base class, and
					// no column is added here.
					if (base.hasNameElements && indexedPaths.Contains(valueBuffer.CurrentPath()))
					{
						base.WriteValue(j);
						return;
					}
					string ad = NamePath.ToString();
					// Paths present in the value-name map are not added raw; they reach the buffer
					// only as prefixed columns.
					if (!base.hasValueNames || !ValueNameMap.ContainsKey(ad))
					{
						valueBuffer.AddColumn(ad, currentValue);
					}
				}
				base.WriteNamedValue(j, true);
			}
			protected internal override void EmitPendingItems()
			{
				bool j = false;
				ObjectList k = null;
				while (valueBuffer.HasRows())
				{
					RequestPage();
					ConnectionProperties2 z = streamContext.Pr();
					z.dm(true);
					z.dA(valueBuffer.TakeRow());
					z.dF(valueBuffer.GetColumnIndex());
					if (ArrayMode == OuterRowArrayMode && !StringUtil.IsNullOrEmpty(outerElementName))
					{
						if (idColumnIndex < 0 || StringUtil.IsNullOrEmpty(z.dL(idColumnIndex)))
						{
							k = z.PI() as ObjectList;
							continue;
						}
					}
					j = true;
					if (itemHandler == null)
					{
						streamContext.Pu();
					}
					else
					{
						itemHandler.Ze(streamContext);
					}
				}
				if (!j && rootClosed && emitOuterValue)
				{
					ConnectionProperties2 aa = streamContext.Pr();
					aa.dm(true);
					if (k != null)
					{
						ColumnIndex ab = valueBuffer.GetColumnIndex();
						int ac;
						// The flag column reuses an existing position, or is registered at
						// position ab.b(); k is padded with nulls until that position exists.
						if (ab.ContainsKey("@isoutervalue"))
						{
							ac = (int) ab.T("@isoutervalue");
						}
						else
						{
							ac = ab.b();
							ab.Y("@isoutervalue", ab.b());
						}
						while (k.f() <= ac)
						{
							k.Add(null);
						}
						k.S(ac, "true");
						aa.dA(k);
					}
					else
					{
						// With no held-back row, a new buffer row carrying only the flag column is
						// completed and taken.
						valueBuffer.AddPrefixedColumn("/json/@isoutervalue", "@isoutervalue", "true");
						valueBuffer.CompleteNode();
						aa.dA(valueBuffer.TakeRow());
					}
					aa.dF(valueBuffer.GetColumnIndex());
					if (itemHandler == null)
					{
						streamContext.Pu();
					}
					else
					{
						itemHandler.Ze(streamContext);
					}
				}
			}
			/// <summary>
			/// k means an array start and z an open object. While NamePath is deeper than the
			/// buffer path, a container start appends the writer's index from two levels up if that
			/// level is "[" and otherwise opens a new segment; a plain element appends its name. At
			/// or above the buffer depth, only an array start under an array grandparent does the
			/// same; any other case rebuilds NamePath from pathStack.
			/// </summary>
			private void UpdateNamePath(string j, bool k, bool z)
			{
				if (NamePath.GetLength() > valueBuffer.CurrentPath().Length)
				{
					if (k || z)
					{
						int aa = writer.x() - 2;
						if (writer.S(aa).Equals("["))
						{
							NamePath.AppendIndex(writer.w(aa));
						}
						else
						{
							NamePath.BeginSegment();
						}
					}
					else
					{
						NamePath.AppendSegment(j);
					}
				}
				else
				{
					if (k && JsonStreamCore.IsArrayGrandparent(writer, writer.x() - 1))
					{
						int aa = writer.x() - 2;
						if (writer.S(aa).Equals("["))
						{
							NamePath.AppendIndex(writer.w(aa));
						}
						else
						{
							NamePath.BeginSegment();
						}
					}
					else
					{
						NamePath.Clear();
						NamePath.AppendText(pathStack.ToString());
					}
				}
			}
			/// <summary>
			/// Makes the same index and segment choices as UpdateNamePath, but the alternate path
			/// is never rebuilt from pathStack.
			/// </summary>
			private void UpdateAltNamePath(string j, bool k, bool z)
			{
				if (k && JsonStreamCore.IsArrayGrandparent(writer, writer.x() - 1))
				{
					int aa = writer.x() - 2;
					if (writer.S(aa).Equals("["))
					{
						AltNamePath.AppendIndex(writer.w(aa));
					}
					else
					{
						AltNamePath.BeginSegment();
					}
				}
				else
				{
					if (k || z)
					{
						int ab = writer.x() - 2;
						if (writer.S(ab).Equals("["))
						{
							AltNamePath.AppendIndex(writer.w(ab));
						}
						else
						{
							AltNamePath.BeginSegment();
						}
					}
					else
					{
						AltNamePath.AppendSegment(j);
					}
				}
			}
			protected internal override void OnFlattenClose()
			{
				this.EmitIndexedValue(false);
			}
			/// <summary>
			/// j adds 2 to the path length when comparing depths in outer row mode. Ids are written
			/// only while FlushPending is set, the mode is not 0, and NamePath is level with the
			/// buffer path or the buffer path is indexed.
			/// </summary>
			protected internal void EmitIndexedValue(bool j)
			{
				if (!FlushPending || this.ArrayMode == NoArrayMode)
				{
					return;
				}
				if (NamePath.GetLength() == valueBuffer.CurrentPath().Length || base.hasNameElements && indexedPaths.Contains(valueBuffer.CurrentPath()))
				{
					if (ArrayMode == OuterRowArrayMode)
					{
						// When NamePath is empty under name elements, the stack path is used
						// instead.
						PathBuilder k = NamePath.GetLength() == 0 && base.hasNameElements ? pathStack : NamePath;
						string z = k.ToString();
						int aa = z.Length;
						// A path exactly as long as outerPathLength advances the outer counter
						// only. A path level with the buffer (allowing for j) gets the outer id
						// (slot 0) and a new row id (slot 1) under itself. Otherwise, a path whose
						// parent is the buffer path gets the same columns under that parent.
						if (aa >= outerPathLength)
						{
							if (aa == outerPathLength)
							{
								indexCounters[0]++;
							}
							else if (z.Length + (j ? 2 : 0) == valueBuffer.CurrentPath().Length)
							{
								if (!StringUtil.IsNullOrEmpty(outerElementName))
								{
									// Segments are appended only to build the key and are removed
									// straight afterwards, leaving the path unchanged.
									k.AppendSegment(outerElementName + IdKeyName);
									string ac = k.ToString();
									k.EndSegment();
									if (ValueNameMap.ContainsKey(ac))
									{
										valueBuffer.AddPrefixedColumn(ac, (string) ValueNameMap.T(ac), StringUtil.ay(indexCounters[0]));
									}
									else
									{
										valueBuffer.AddPrefixedColumn(ac, outerElementName + IdKeyName, StringUtil.ay(indexCounters[0]));
									}
								}
								indexCounters[1]++;
								k.AppendSegment(IdKeyName);
								string ab = k.ToString();
								k.EndSegment();
								if (ValueNameMap.ContainsKey(ab))
								{
									string ad = (string) ValueNameMap.T(ab);
									valueBuffer.AddPrefixedColumn(ab, ad, StringUtil.ay(indexCounters[1]));
									// The id column's position is captured once, the first time it
									// appears, and EmitPendingItems relies on it to hold back rows
									// without ids.
									if (idColumnIndex < 0 && valueBuffer.GetColumnIndex().ContainsKey(ad))
									{
										idColumnIndex = (int) valueBuffer.GetColumnIndex().T(ad);
									}
								}
								else
								{
									valueBuffer.AddPrefixedColumn(ab, IdKeyName, StringUtil.ay(indexCounters[1]));
									if (idColumnIndex < 0 && valueBuffer.GetColumnIndex().ContainsKey(IdKeyName))
									{
										idColumnIndex = (int) valueBuffer.GetColumnIndex().T(IdKeyName);
									}
								}
							}
							else
							{
								string ae = PathBuilder.ParentPath(z, escapeSpecialChars);
								if (PathBuilder.SameText(valueBuffer.CurrentPath(), ae))
								{
									if (!StringUtil.IsNullOrEmpty(outerElementName))
									{
										string af = valueBuffer.CurrentPath() + "/" + PathBuilder.EscapeSegment(outerElementName + IdKeyName, escapeSpecialChars);
										if (ValueNameMap.ContainsKey(af))
										{
											valueBuffer.AddPrefixedColumn(af, (string) ValueNameMap.T(af), StringUtil.ay(indexCounters[0]));
										}
										else
										{
											valueBuffer.AddPrefixedColumn(af, outerElementName + IdKeyName, StringUtil.ay(indexCounters[0]));
										}
									}
									indexCounters[1]++;
									string ag = ae + "/" + PathBuilder.EscapeSegment(IdKeyName, escapeSpecialChars);
									if (ValueNameMap.ContainsKey(ag))
									{
										string ah = (string) ValueNameMap.T(ag);
										valueBuffer.AddPrefixedColumn(ag, ah, StringUtil.ay(indexCounters[1]));
										if (idColumnIndex < 0 && valueBuffer.GetColumnIndex().ContainsKey(ah))
										{
											idColumnIndex = (int) valueBuffer.GetColumnIndex().T(ah);
										}
									}
									else
									{
										valueBuffer.AddPrefixedColumn(ag, IdKeyName, StringUtil.ay(indexCounters[1]));
										if (idColumnIndex < 0 && valueBuffer.GetColumnIndex().ContainsKey(IdKeyName))
										{
											idColumnIndex = (int) valueBuffer.GetColumnIndex().T(IdKeyName);
										}
									}
								}
							}
						}
					}
					else if (ArrayMode == IndexedArrayMode)
					{
						int ai;
						string aj;
						// Each distinct buffer path gets its own counter slot. The slot is reset
						// to 0 on first sight and incremented before use, so the first element's
						// id is 1. The column name is the local name from PathNames, the separator
						// and IdKeyName, switched to the suffixed local name when it clashes with
						// an earlier slot under name elements.
						if (!outerIndexes.ContainsKey(valueBuffer.CurrentPath()))
						{
							ai = outerIndexes.f();
							if (ai >= indexCounters.Length)
							{
								this.GrowCounters();
							}
							outerIndexes.x(valueBuffer.CurrentPath(), ai);
							indexCounters[ai] = 0;
							idColumnNames[ai] = PathNames.GetLocalName(valueBuffer.CurrentPath(), idSeparator, base.hasNameElements) + idSeparator + IdKeyName;
							if (base.hasNameElements)
							{
								for (int ak = ai - 1; ak >= 0; ak--)
								{
									if (idColumnNames[ai].Equals(idColumnNames[ak]))
									{
										idColumnNames[ai] = PathNames.GetLocalNameWithSuffix(valueBuffer.CurrentPath(), idSeparator, base.hasNameElements, true) + idSeparator + IdKeyName;
										break;
									}
								}
							}
						}
						else
						{
							ai = outerIndexes.J(valueBuffer.CurrentPath());
						}
						indexCounters[ai]++;
						if (base.hasNameElements && indexedPaths.Contains(valueBuffer.CurrentPath()))
						{
							aj = valueBuffer.CurrentPath() + "/" + IdKeyName;
						}
						else
						{
							NamePath.AppendSegment(IdKeyName);
							aj = NamePath.ToString();
							NamePath.EndSegment();
						}
						if (ValueNameMap.ContainsKey(aj))
						{
							valueBuffer.AddPrefixedColumn(aj, (string) ValueNameMap.T(aj), StringUtil.ay(indexCounters[ai]));
						}
						else
						{
							valueBuffer.AddPrefixedColumn(aj, idColumnNames[ai], StringUtil.ay(indexCounters[ai]));
						}
					}
				}
			}
			/// <summary>
			/// Doubles both parallel arrays (12 becomes 24) and copies the entries of the slots in
			/// use.
			/// </summary>
			private void GrowCounters()
			{
				int aa = indexCounters.Length * 2;
				int[] j = new int[aa];
				string[] k = new string[aa];
				for (int z = 0; z < outerIndexes.f(); z++)
				{
					j[z] = indexCounters[z];
					k[z] = idColumnNames[z];
				}
				indexCounters = j;
				idColumnNames = k;
			}
			protected internal string IdKeyName = "_id";
			private int[] indexCounters = new int[12];
			private string[] idColumnNames = new string[12];
			private KeyValueMap<string, int> outerIndexes = new KeyValueMap<string, int>();
			/// <summary>
			/// Stays -1 until EmitIndexedValue finds the id column in the buffer's column index.
			/// </summary>
			private int idColumnIndex = -1;
		}
}
