/*
 * Maps JSON parse events to rows of named values, using a value map whose keys may carry array
 * indexes, and can add generated id columns that link nested records to their parents. Two path
 * builders follow the parse: RowPath tracks the path relative to ValueBuilder's current value
 * scope, and IdPath, when TrackIds is set, follows every element. StoreCurrentValue looks up each
 * value under these paths in ValueMap before falling back to plain path keys, and TrackRelations
 * adds id values when an object starts. EmitItems turns queued rows into output items; in
 * relational mode it can hold back a parent row and mark it as the outer value at document end.
 * SaveState and RestoreState carry the id counters between parses.
 */
using System;

using MelmeTro;


namespace OAuthClient
{ // OAuthClient.JsonStreamIndexed

	internal class JsonStreamIndexed : JsonStream
	{
		/// <summary>
		/// Set by SetValueMap when some key has '[' after its first character; it enables the
		/// indexed lookups in StoreCurrentValue.
		/// </summary>
		protected internal bool HasIndexedColumns;

		/// <summary>
		/// Set by SetValueMap when some key ends with ']'; it enables the per-item lookups for
		/// values stored with an item index.
		/// </summary>
		protected internal bool HasBracketedColumns;

		protected internal XPathBuilder RowPath;

		protected internal TextBuilder2 RowKeys;

		protected internal XPathBuilder IdPath;

		protected internal TextBuilder2 IdKeys;

		protected internal bool BuildRelations;

		protected internal bool TrackIds;

		private string tableName;

		/// <summary>
		/// 0 means none, 1 FLATTENEDDOCUMENTS and 2 RELATIONAL, as set by SetRelationMode.
		/// TrackRelations does nothing in mode 0.
		/// </summary>
		protected internal int RelationMode;

		protected internal string IdColumn = "_id";

		private string basePath = "";

		/// <summary>
		/// Stays -1 until SetBasePath runs. TrackRelations compares path lengths against it, so
		/// with no base path neither base-path branch fires.
		/// </summary>
		private int basePathLength = -1;

		private string separator = ":";

		/// <summary>
		/// In mode 2, slot 0 counts parent records and slot 1 counts child records. In mode 1, each
		/// scope path owns one slot through pathIndexes. GrowIdArrays doubles the array when it is
		/// full.
		/// </summary>
		private int[] idCounters = new int[12];

		/// <summary>
		/// Mode 1 only: the generated id column name for each slot, parallel to idCounters.
		/// </summary>
		private string[] idColumnNames = new string[12];

		private VariableDictionary<string, int> pathIndexes = new VariableDictionary<string, int>();

		/// <summary>
		/// Output position of the id column, found once. EmitItems uses it to tell rows without an
		/// id from rows with one.
		/// </summary>
		private int idColumnIndex = -1;

		public JsonStreamIndexed(MelmeTro.MIRORELContext context)
			: base(context)
		{
			RowPath = new XPathBuilder(PathLimitsValue);
			RowKeys = RowPath.GetBuilder();
			IdPath = new XPathBuilder(PathLimitsValue);
			IdKeys = IdPath.GetBuilder();
		}

		public override void SetValueMap(HeaderCollection map)
		{
			base.SetValueMap(map);
			if (HasValueMap)
			{
				AttributeEnumerator keys = ValueMap.E();
				while (keys.nwb())
				{
					string key = (string)keys.nwm();
					if (!HasBracketedColumns && key.EndsWith("]"))
					{
						HasBracketedColumns = true;
					}
					if (!HasIndexedColumns && key.IndexOf('[') > 0)
					{
						HasIndexedColumns = true;
					}
				}
			}
		}

		public void SetBuildRelations(bool build)
		{
			BuildRelations = build;
		}

		public void SetIdColumn(string column)
		{
			// Values for which StringUtil2.Tk holds are ignored, and the previous setting is kept.
			if (!StringUtil2.Tk(column))
			{
				IdColumn = column;
			}
		}

		public void SetTableName(string name)
		{
			if (!StringUtil2.Tk(name))
			{
				tableName = name;
			}
		}

		public void SetBasePath(string path)
		{
			if (!StringUtil2.Tk(path))
			{
				// Stored escaped, so its length matches path text built under the same EscapeKeys
				// setting in TrackRelations.
				basePath = ToPathKeyEscaped(path, EscapeKeys);
				basePathLength = basePath.Length;
				// When no table name was set, one is derived from basePath and the position after
				// its last '/'. SetTableName must therefore run first for its name to take
				// precedence.
				if (StringUtil2.Tk(tableName))
				{
					tableName = StringHelper.S(basePath, basePath.LastIndexOf('/') + 1);
				}
			}
		}

		public void SetRelationMode(string mode)
		{
			// The mode string is upper-cased first, so 'relational' also selects mode 2; anything
			// unmatched selects 0.
			mode = mode.ToUpper();
			if (StringUtil2.kC(mode, "RELATIONAL"))
			{
				RelationMode = 2;
			}
			else if (StringUtil2.kC(mode, "FLATTENEDDOCUMENTS"))
			{
				RelationMode = 1;
			}
			else
			{
				RelationMode = 0;
			}
		}

		public void SetMarkup(string markup)
		{
			separator = markup;
		}

		public override void SetEscapeKeys(bool escape)
		{
			base.SetEscapeKeys(escape);
			RowPath.SetEscape(escape);
			IdPath.SetEscape(escape);
		}

		public NameIndex SaveState()
		{
			// Returns null unless relations are built in mode 1 or 2. Mode 2 saves only the
			// counters; mode 1 also saves the column names and path slots.
			if (!BuildRelations)
			{
				return null;
			}
			switch (RelationMode)
			{
				case 2:
					return new NameIndex(idCounters, null, null);
				case 1:
					return new NameIndex(idCounters, idColumnNames, pathIndexes);
				default:
					return null;
			}
		}

		public void RestoreState(NameIndex state)
		{
			// Expects the object SaveState produced under the same BuildRelations and RelationMode
			// settings; other modes leave the state unchanged.
			if (BuildRelations)
			{
				switch (RelationMode)
				{
					case 2:
						idCounters = state.Codes;
						break;
					case 1:
						idCounters = state.Codes;
						idColumnNames = state.Names;
						pathIndexes = state.NameToIndex;
						break;
				}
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
			// IdPath follows every element, even outside a value scope, so it is updated before
			// the HasParent check.
			if (TrackIds)
			{
				try
				{
					UpdateIdPath(name, IsArray, IsObjectStart);
				}
				catch (Exception ex)
				{
					ParseError = ex;
					return;
				}
			}
			if (!ValueBuilder.HasParent())
			{
				return;
			}
			try
			{
				UpdateRowPath(name, IsArray, IsObjectStart);
				// Relation ids are added when an object starts, so they enter the row before any
				// of the object's own values.
				if (BuildRelations && IsObjectStart)
				{
					OnArrayStart();
				}
			}
			catch (Exception ex)
			{
				ParseError = ex;
			}
		}

		public override void HandleEndElement(string name)
		{
			if (ParseError != null)
			{
				return;
			}
			string element = el(name);
			try
			{
				// For these ends, UpdateRowPath runs with both flags false, and it runs before
				// base.HandleEndElement so the base handler sees the updated RowPath.
				if (StringUtil2.Tk(element) && RowPath.Length() <= ValueBuilder.CurrentPath().Length)
				{
					UpdateRowPath(element, false, false);
				}
				base.HandleEndElement(name);
				if (!StringUtil2.Tk(element))
				{
					RowPath.RollbackSeparator();
					if (TrackIds)
					{
						IdPath.RollbackSeparator();
					}
				}
			}
			catch (Exception ex)
			{
				ParseError = ex;
			}
		}

		protected internal override void StoreCurrentValue(string value)
		{
			// For array items, the item index is appended to RowPath (and IdPath) only long enough
			// to build the lookup key, then rolled back so the paths stay at the array level.
			if (HasBracketedColumns && StringUtil2.Tk(value))
			{
				int index = Reader.H() - 1;
				RowPath.AppendIndex(Reader.q(index));
				string rowKey = RowPath.ToString();
				RowPath.RollbackSeparator();
				if (ValueMap.ContainsKey(rowKey))
				{
					ValueBuilder.AddNamedValue(rowKey, (string)ValueMap.k(rowKey), CurrentValue);
				}
				if (TrackIds)
				{
					IdPath.AppendIndex(Reader.q(index));
					string idKey = IdPath.ToString();
					IdPath.RollbackSeparator();
					if (ValueMap.ContainsKey(idKey))
					{
						ValueBuilder.AddNamedValue(idKey, (string)ValueMap.k(idKey), CurrentValue);
					}
				}
			}
			if (HasIndexedColumns)
			{
				// A hit in ValueMap ends processing here. StoreValue also runs when RowPath has an
				// index and the key differs in length from PathStack.
				string indexedKey = RowPath.ToString();
				if (ValueMap.ContainsKey(indexedKey))
				{
					ValueBuilder.AddNamedValue(indexedKey, (string)ValueMap.k(indexedKey), CurrentValue);
					if (RowPath.HasIndex() && indexedKey.Length != PathStack.Length())
					{
						StoreValue(value, true);
					}
					return;
				}
				if (TrackIds)
				{
					string indexedIdKey = IdPath.ToString();
					if (ValueMap.ContainsKey(indexedIdKey))
					{
						ValueBuilder.AddNamedValue(indexedIdKey, (string)ValueMap.k(indexedIdKey), CurrentValue);
						if (IdPath.HasIndex() && indexedIdKey.Length != PathStack.Length())
						{
							StoreValue(value, true);
						}
						return;
					}
				}
			}
			// Fallback: values go under their RowPath key, except that keys already present in
			// ValueMap are not added here.
			if (CollectValues && ValueBuilder.HasParent())
			{
				if (HasElementNames && ElementPaths.Contains(ValueBuilder.CurrentPath()))
				{
					base.StoreCurrentValue(value);
					return;
				}
				string valueKey = RowPath.ToString();
				if (!HasValueMap || !ValueMap.ContainsKey(valueKey))
				{
					ValueBuilder.AddValue(valueKey, CurrentValue);
				}
			}
			StoreValue(value, true);
		}

		protected internal override void EmitItems()
		{
			bool pushed = false;
			ItemList2 parentValues = null;
			// Each queued row becomes one output item, dequeued in order.
			while (ValueBuilder.HasPendingRows())
			{
				GetKeyColumnList();
				MIRORELItem outputItem = Context.GetOutputItem();
				outputItem.UseVectorItem(true);
				outputItem.SetValues(ValueBuilder.DequeueRow());
				outputItem.SetKeyIndex(ValueBuilder.GetColumnIndex());
				switch (RelationMode)
				{
					case 2:
						// In mode 2 with a table name, a row is held back as parentValues instead
						// of pushed when no id column was found or StringUtil2.Tk holds for its id
						// attribute. A later held row replaces an earlier one.
						if (!StringUtil2.Tk(tableName) && (idColumnIndex < 0 || StringUtil2.Tk(outputItem.GetAttr(idColumnIndex))))
						{
							parentValues = outputItem.GetValues() as ItemList2;
						}
						else
						{
							pushed = true;
							if (ItemSink == null)
							{
								Context.PushItem();
							}
							else
							{
								ItemSink.zy(Context);
							}
						}
						break;
					default:
						pushed = true;
						if (ItemSink == null)
						{
							Context.PushItem();
						}
						else
						{
							ItemSink.zy(Context);
						}
						break;
				}
			}
			// The outer value is emitted only when this call pushed no row, the document has ended
			// and EmitOuterValue is set.
			if (pushed || !IsDocumentEnded || !EmitOuterValue)
			{
				return;
			}
			MIRORELItem outerItem = Context.GetOutputItem();
			outerItem.UseVectorItem(true);
			if (parentValues != null)
			{
				HeaderCollection keyIndex = ValueBuilder.GetColumnIndex();
				int position;

				// The '@isoutervalue' column is registered at position keyIndex.c() the first
				// time; later calls reuse that stored position.
				if (!keyIndex.ContainsKey("@isoutervalue"))
				{
					position = keyIndex.c();
					keyIndex.t("@isoutervalue", keyIndex.c());
				}
				else
				{
					position = (int)keyIndex.k("@isoutervalue");
				}
				// The held row gets null entries added until parentValues.D() exceeds position,
				// and then that entry is set to "true".
				while (parentValues.D() <= position)
				{
					parentValues.Add(null);
				}
				parentValues.S(position, "true");
				outerItem.SetValues(parentValues);
			}
			else
			{
				// With no held row, a row carrying the marker is built through ValueBuilder and
				// dequeued.
				ValueBuilder.AddNamedValue("/json/@isoutervalue", "@isoutervalue", "true");
				ValueBuilder.ExitPathWithRow();
				outerItem.SetValues(ValueBuilder.DequeueRow());
			}
			outerItem.SetKeyIndex(ValueBuilder.GetColumnIndex());
			if (ItemSink == null)
			{
				Context.PushItem();
			}
			else
			{
				ItemSink.zy(Context);
			}
		}

		private void UpdateRowPath(string name, bool isArray, bool isObject)
		{
			// Deeper than the value scope, names are appended, and array or object starts add an
			// index or a separator depending on whether the entry at Reader.H() - 2 is '['.
			if (RowPath.Length() > ValueBuilder.CurrentPath().Length)
			{
				if (isArray | isObject)
				{
					int index = Reader.H() - 2;
					if (Reader.V(index).Equals("["))
					{
						RowPath.AppendIndex(Reader.q(index));
					}
					else
					{
						RowPath.MarkSeparator();
					}
				}
				else
				{
					RowPath.AppendName(name);
				}
			}
			else if (isArray && JsonStreamCore.IsInArrayParent(Reader, Reader.H() - 1))
			{
				int index = Reader.H() - 2;
				if (Reader.V(index).Equals("["))
				{
					RowPath.AppendIndex(Reader.q(index));
				}
				else
				{
					RowPath.MarkSeparator();
				}
			}
			else
			{
				// Otherwise RowPath is restarted from the full PathStack text.
				RowPath.ResetBuilder();
				RowPath.AppendRaw(PathStack.ToString());
			}
		}

		/// <summary>
		/// Unlike RowPath, IdPath is never reset in this class, so its keys carry the full path.
		/// </summary>
		private void UpdateIdPath(string name, bool isArray, bool isObject)
		{
			if (isArray && JsonStreamCore.IsInArrayParent(Reader, Reader.H() - 1))
			{
				int index = Reader.H() - 2;
				if (Reader.V(index).Equals("["))
				{
					IdPath.AppendIndex(Reader.q(index));
				}
				else
				{
					IdPath.MarkSeparator();
				}
			}
			else if (isArray | isObject)
			{
				int index = Reader.H() - 2;
				if (Reader.V(index).Equals("["))
				{
					IdPath.AppendIndex(Reader.q(index));
				}
				else
				{
					IdPath.MarkSeparator();
				}
			}
			else
			{
				IdPath.AppendName(name);
			}
		}

		protected internal override void OnArrayStart()
		{
			TrackRelations(false);
		}

		protected internal void TrackRelations(bool nested)
		{
			if (!BuildRelations || RelationMode == 0)
			{
				return;
			}
			// Ids are added only when RowPath is at the value scope's length, or when the scope is
			// one of ElementPaths.
			if (RowPath.Length() == ValueBuilder.CurrentPath().Length || HasElementNames && ElementPaths.Contains(ValueBuilder.CurrentPath()))
			{
				switch (RelationMode)
				{
					case 2:
						{
							// With element names and an empty RowPath, PathStack supplies the path
							// instead.
							XPathBuilder path = ((RowPath.Length() == 0 && HasElementNames) ? PathStack : RowPath);
							string pathText = path.ToString();
							int length = pathText.Length;
							// Paths shorter than the base path get nothing. A path exactly at the
							// base path counts a new parent record in idCounters[0].
							if (length < basePathLength)
							{
								break;
							}
							if (length == basePathLength)
							{
								idCounters[0]++;
								break;
							}
							// A record directly under the scope gets both ids. Example: with table
							// name 'orders' and IdColumn '_id', 'orders_id' is set to the current
							// parent count and '_id' to the incremented child count. A nested call
							// allows two extra characters.
							if (pathText.Length + (nested ? 2 : 0) == ValueBuilder.CurrentPath().Length)
							{
								if (!StringUtil2.Tk(tableName))
								{
									path.AppendName(tableName + IdColumn);
									string parentKey = path.ToString();
									path.RollbackSeparator();
									if (ValueMap.ContainsKey(parentKey))
									{
										ValueBuilder.AddNamedValue(parentKey, (string)ValueMap.k(parentKey), StringUtil2.TE(idCounters[0]));
									}
									else
									{
										ValueBuilder.AddNamedValue(parentKey, tableName + IdColumn, StringUtil2.TE(idCounters[0]));
									}
								}
								idCounters[1]++;
								path.AppendName(IdColumn);
								string idKey = path.ToString();
								path.RollbackSeparator();
								if (ValueMap.ContainsKey(idKey))
								{
									string columnName = (string)ValueMap.k(idKey);
									ValueBuilder.AddNamedValue(idKey, columnName, StringUtil2.TE(idCounters[1]));
									// The id column's output position is recorded the first time
									// it appears in the column index.
									if (idColumnIndex < 0 && ValueBuilder.GetColumnIndex().ContainsKey(columnName))
									{
										idColumnIndex = (int)ValueBuilder.GetColumnIndex().k(columnName);
									}
								}
								else
								{
									ValueBuilder.AddNamedValue(idKey, IdColumn, StringUtil2.TE(idCounters[1]));
									if (idColumnIndex < 0 && ValueBuilder.GetColumnIndex().ContainsKey(IdColumn))
									{
										idColumnIndex = (int)ValueBuilder.GetColumnIndex().k(IdColumn);
									}
								}
							}
							else
							{
								// Otherwise the key is rebuilt through XPathBuilder.g and used
								// only when XPathBuilder.i accepts it against the current scope.
								string rowKey = XPathBuilder.g(pathText, EscapeKeys);
								if (XPathBuilder.i(ValueBuilder.CurrentPath(), rowKey))
								{
									if (!StringUtil2.Tk(tableName))
									{
										string parentKey = ValueBuilder.CurrentPath() + "/" + XPathBuilder.H(tableName + IdColumn, EscapeKeys);
										if (ValueMap.ContainsKey(parentKey))
										{
											ValueBuilder.AddNamedValue(parentKey, (string)ValueMap.k(parentKey), StringUtil2.TE(idCounters[0]));
										}
										else
										{
											ValueBuilder.AddNamedValue(parentKey, tableName + IdColumn, StringUtil2.TE(idCounters[0]));
										}
									}
									idCounters[1]++;
									string idKey = rowKey + "/" + XPathBuilder.H(IdColumn, EscapeKeys);
									if (ValueMap.ContainsKey(idKey))
									{
										string columnName = (string)ValueMap.k(idKey);
										ValueBuilder.AddNamedValue(idKey, columnName, StringUtil2.TE(idCounters[1]));
										if (idColumnIndex < 0 && ValueBuilder.GetColumnIndex().ContainsKey(columnName))
										{
											idColumnIndex = (int)ValueBuilder.GetColumnIndex().k(columnName);
										}
									}
									else
									{
										ValueBuilder.AddNamedValue(idKey, IdColumn, StringUtil2.TE(idCounters[1]));
										if (idColumnIndex < 0 && ValueBuilder.GetColumnIndex().ContainsKey(IdColumn))
										{
											idColumnIndex = (int)ValueBuilder.GetColumnIndex().k(IdColumn);
										}
									}
								}
							}
							break;
						}
					case 1:
						{
							int index;
							// The first visit to a scope path claims slot pathIndexes.V(), growing
							// the arrays when that number reaches their length (12 grows to 24).
							// The slot's counter starts at 0.
							if (!pathIndexes.ContainsKey(ValueBuilder.CurrentPath()))
							{
								index = pathIndexes.V();
								if (index >= idCounters.Length)
								{
									GrowIdArrays();
								}
								pathIndexes.S(ValueBuilder.CurrentPath(), index);
								idCounters[index] = 0;
								idColumnNames[index] = ColumnNamer.E(ValueBuilder.CurrentPath(), separator, HasElementNames) + separator + IdColumn;
								// With element names, a column name equal to an earlier slot's is
								// replaced by the ColumnNamer.D form, so two scopes do not share
								// one id column.
								if (HasElementNames)
								{
									for (int other = index - 1; other >= 0; other--)
									{
										if (idColumnNames[index].Equals(idColumnNames[other]))
										{
											idColumnNames[index] = ColumnNamer.D(ValueBuilder.CurrentPath(), separator, HasElementNames, true) + separator + IdColumn;
											break;
										}
									}
								}
							}
							else
							{
								index = pathIndexes.N(ValueBuilder.CurrentPath());
							}
							// The increment comes before use, so the first record of each path
							// gets id 1.
							idCounters[index]++;
							string idKey;
							if (HasElementNames && ElementPaths.Contains(ValueBuilder.CurrentPath()))
							{
								idKey = ValueBuilder.CurrentPath() + "/" + IdColumn;
							}
							else
							{
								RowPath.AppendName(IdColumn);
								idKey = RowPath.ToString();
								RowPath.RollbackSeparator();
							}
							if (ValueMap.ContainsKey(idKey))
							{
								ValueBuilder.AddNamedValue(idKey, (string)ValueMap.k(idKey), StringUtil2.TE(idCounters[index]));
							}
							else
							{
								ValueBuilder.AddNamedValue(idKey, idColumnNames[index], StringUtil2.TE(idCounters[index]));
							}
							break;
						}
				}
			}
		}

		private void GrowIdArrays()
		{
			// Copies only the slots pathIndexes already uses; the remaining slots stay 0 or null.
			int size = idCounters.Length * 2;
			int[] counters = new int[size];
			string[] names = new string[size];
			for (int i = 0; i < pathIndexes.V(); i++)
			{
				counters[i] = idCounters[i];
				names[i] = idColumnNames[i];
			}
			idCounters = counters;
			idColumnNames = names;
		}
	} // OAuthClient.JsonStreamIndexed


} // OAuthClient
