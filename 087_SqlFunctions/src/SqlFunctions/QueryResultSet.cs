/*
 * Serves the rows of an in-memory ItemList<DataRow2> as a SQL result set. BuildMappings runs from
 * Initialize and again whenever SetSource swaps in a new row list. For each statement column it
 * decides whether the value comes from a position in the row's value list or from a lookup on the
 * row's record by parsed item name. GetRawValue then applies that mapping at the current RowIndex.
 * SaveState and RestoreState capture the row list and mappings together, so a paging wrapper can
 * switch between pages.
 */
using System;
using System.Collections;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class QueryResultSet : SqlResultSetBase
	{
		internal sealed class ColumnMapping
		{
			/// <summary>
			/// Zero or more is a position in the row's value list. With -1 or -2, GetRawValue looks
			/// the value up by LookupKey instead; -2 marks columns that have an extension type.
			/// </summary>
			public int ResultIndex;

			public ParsedItemName LookupKey;
		}

		internal sealed class RowState
		{
            public ItemList<DataRow2> Rows;

			public ColumnMapping[] Mappings;
		}

        private ColumnMapping[] mappings;

        private ItemList<DataRow2> rows = null;
        private object nullValue = null;

        private bool skipQualifiers = false;

        private bool useTableAlias = true;

        private bool qualifyColumns = false;

		public QueryResultSet(IDataContext context, SqlStatement statement, ItemList<DataRow2> items)
            : base(context, statement)
		{
            rows = items;
        }

		/// <summary>
		/// Mappings read column metadata made by the base Initialize, so they are built after it.
		/// </summary>
		public override void Initialize(TypedHashtable<string, ColumnInfoCollection> tables)
		{
			base.Initialize(tables);
			BuildMappings();
        }

		internal override void SetSource(object source)
		{
			rows = (ItemList<DataRow2>)source;
			// Mappings are rebuilt because the attribute positions come from the first row of the
			// new list.
			mappings = null;
			BuildMappings();
			Absolute(-1);
        }

		public override int GetCount()
		{
			if (rows == null)
			{
				return 0;
			}
			return rows.CM();
        }

		public void SetNullValue(object value)
		{
			nullValue = value;
        }

		public void SetQualifyColumns(bool value)
		{
			qualifyColumns = value;
        }

		public void SetSkipQualifiers(bool value)
		{
			skipQualifiers = value;
        }

		public void SetUseTableAlias(bool value)
		{
			useTableAlias = value;
        }

		public override object SaveState()
		{
			return new RowState() { Mappings = mappings, Rows = rows };
        }

		public override void RestoreState(object state)
		{
			RowState rowState = (RowState)state;
			mappings = rowState.Mappings;
			rows = rowState.Rows;
			// The base call resets the row index and binary cache, leaving the cursor before the
			// first row of the restored page.
			base.RestoreState(state);
        }

		public override bool Previous()
		{
			if (rows == null)
			{
				return false;
			}
			return base.Previous();
        }

		public override bool Next()
		{
			if (rows == null)
			{
				return false;
			}
			return base.Next();
        }

		public override void Close()
		{
			if (!isClosed)
			{
				mappings = null;
				rows = null;
				base.Close();
			}
        }

		protected internal override string GetRawValue(int index)
		{
			ColumnMapping mapping = mappings[index];
			int position = mapping.ResultIndex;
			string value = null;
			DataRow2 row = rows.hx(RowIndex);
			if (row == null)
			{
				return null;
			}
			if (position > -1)
			{
				ArrayList values = ((MirorelItemAdapter)(object)row).GetValueList();
				if (values.Count > position)
				{
					value = (string)values[position];
				}
			}
			else if (!row.BA())
			{
				value = ((MirorelItemAdapter)(object)row).GetRecord().KS(mapping.LookupKey, true);
			}
			// A value that is the same object as nullValue, compared by reference, is reported as
			// null.
			if (nullValue != null && nullValue == (object)value)
			{
				return null;
			}
			return value;
        }

		private void BuildMappings()
		{
			Hashtable attributes = null;
			// Attribute positions are taken from the first row only, when it is a record, and are
			// reused for every row.
			if (rows != null && rows.CM() > 0 && ((MirorelItemAdapter)(object)rows.hx(0)).IsRecord())
			{
				attributes = ((MirorelItemAdapter)(object)rows.hx(0)).GetAttributes();
			}
			if (Columns == null)
			{
				mappings = new ColumnMapping[0];
				return;
			}
			mappings = new ColumnMapping[Columns.Size()];
			for (int i = 0; i < Columns.Size(); i++)
			{
				ColumnMapping mapping = new ColumnMapping();
				SqlColumnMeta meta = Columns.Get(i).GetMetadata();
				// Columns whose extension type is set (StringUtil2.ge false) are always looked up
				// by name and marked -2.
				if (!StringUtil2.ge(meta.ExtensionType))
				{
					mapping.ResultIndex = -2;
					mapping.LookupKey = MirorelUtils.ParseItemName(meta.OriginalName);
				}
				else if (attributes != null && meta.OriginalName != null)
				{
					string key;
					object position;
					// Example: with qualifyColumns on and table alias o, OriginalName Id gives the
					// key o.id. If the lowercase key is missing, the exact OriginalName is tried
					// instead.
					if (!skipQualifiers && qualifyColumns)
					{
						string tableName = useTableAlias ? meta.GetInfo().GetTableAlias() : meta.GetInfo().GetTableName();
						if (StringUtil2.ge(tableName))
						{
							key = meta.OriginalName.ToLower();
						}
						else
						{
							key = (tableName + "." + meta.OriginalName).ToLower();
						}
					}
					else
					{
						key = meta.OriginalName.ToLower();
					}
					position = null;
					if (attributes.ContainsKey(key))
					{
						position = attributes[key];
					}
					else if (attributes.ContainsKey(meta.OriginalName))
					{
						position = attributes[meta.OriginalName];
					}
					if (position != null)
					{
						mapping.ResultIndex = (int)position;
					}
					else
					{
						mapping.ResultIndex = -1;
					}
				}
				else
				{
					// Without attribute positions the value is looked up by parsed name. With
					// qualifyColumns, the name is prefixed with the column's table name, or else
					// the statement table's name.
					mapping.ResultIndex = -1;
					string name;
					if (qualifyColumns)
					{
						string tableName = meta.GetInfo().GetTableName();
						if (tableName == null && Table != null)
						{
							tableName = Table.GetName();
						}
						name = tableName + "." + meta.OriginalName;
					}
					else
					{
						name = meta.OriginalName;
					}
					if (name != null)
					{
						name = StringUtil2.cR(name, true);
						if (meta != null)
						{
							// If the processed name does not parse, OriginalName itself is
							// rewritten with StringUtil2.gz and parsed instead; this change stays
							// on the column metadata.
							if ((mapping.LookupKey = MirorelUtils.ParseItemName(name)) == null)
							{
								meta.OriginalName = StringUtil2.gz(meta.OriginalName);
								mapping.LookupKey = MirorelUtils.ParseItemName(meta.OriginalName);
							}
						}
					}
				}
				mappings[i] = mapping;
			}
        }
	}
}
