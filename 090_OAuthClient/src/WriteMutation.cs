namespace OAuthClient
{
	using System.Collections.Generic;
	using System.Data.Common;

	internal partial class WriteMutation
	{
		// mutation type
		private WriteMutation.MutationType mutationType;

		// column names, or values, of the row
		private ItemList<string> columnValues;

		// set of values
		private ItemList<string> values;

		// values of the row read from the input
		private ItemList<string> keyValues;

		// keys to update or delete on
		private VariableDictionary<string, object> selectors;

		// position of the key column in the row
		private int keyIndex;

		private bool fullRow;

		// number of leading columns that are not written
		private int valueOffset;

		/// <summary>
		/// Only the nested builder creates instances, so selectors always starts as an empty
		/// dictionary.
		/// </summary>
		private WriteMutation()
		{
			selectors = new VariableDictionary<string, object>();
		}

		// key column set has values?
		public bool ShouldProcess()
		{
			// Inserts are written whatever the key values are, so no key check is done for them.
			if (mutationType == WriteMutation.MutationType.Insert)
			{
				// we dont care about the selectors
				return true;
			}
			// For update and delete we need the selector values
			if (selectors == null)
			{
				// should never get here, so no need for exception
				return false;
			}
			// A key index at or past the row length means the key column cannot be read, so the
			// row is refused with an error.
			if (keyValues == null || keyIndex >= keyValues.yC())
			{
				throw new MelmeTro.MIRORELException("300", "Set of values do not contain a value for the key column.");
			}
			// True when the row's key value is one of the selector keys, so the encoder writes the
			// new values instead of the row read from input.
			return selectors.ContainsKey(keyValues.bf(keyIndex));
		}

		public bool IsFullRow()
		{
			return fullRow;
		}

		public WriteMutation.MutationType GetOperation()
		{
			return mutationType;
		}

		public ItemList<string> GetColumnValues()
		{
			return columnValues;
		}

		public ItemList<string> GetUpdateValues()
		{
			return values;
		}

		public ItemList<string> GetKeyValues()
		{
			return keyValues;
		}

		public int GetValueOffset()
		{
			return valueOffset;
		}

		// node builder sealed class
		public sealed class WriteMutationBuilder
		{

			// node being built
			private WriteMutation node;

			// the column names, or values, of the row
			private ItemList<string> columns;

			// the set of values that will be used for this mutation's insert or update
			private ItemList<string> values;

			// the values of the row read from the input
			private ItemList<string> keyColumns;

			// private constructor may only be called internally.
			private WriteMutationBuilder()
			{
				node = new WriteMutation();
				columns = new ItemList<string>();
				values = new ItemList<string>();
				keyColumns = new ItemList<string>();
			}

			// internal helper to generate a new write mutation builder.
			public static WriteMutation.WriteMutationBuilder Create()
			{
				return new WriteMutation.WriteMutationBuilder();
			}

			// set the type of mutation we are writing
			public WriteMutationBuilder SetOperation(WriteMutation.MutationType type)
			{
				node.mutationType = type;
				return this;
			}

			// add a column name and its new value
			public WriteMutationBuilder AddValue(string propertyName, string propertyValue)
			{
				columns.Add(propertyName);
				values.Add(propertyValue);
				return this;
			}

			// set the full-row flag for this mutation
			public WriteMutationBuilder SetFullRow(bool fullRow)
			{
				node.fullRow = fullRow;
				return this;
			}

			// add the values of the row read from the input
			public WriteMutationBuilder SetKeyColumns(ItemList<string> columns)
			{
				if (columns != null)
				{
					// Copies the items, so later clearing of the caller's list does not empty this
					// mutation's key values.
					this.keyColumns.B((ICollection<string>)columns);
				}
				return this;
			}

			// set the column names
			public WriteMutationBuilder SetColumnNames(ItemList<string> columns)
			{
				this.columns = columns;
				return this;
			}

			// set the values to use for our mutation (insert, or set)
			public WriteMutationBuilder SetValues(ItemList<string> values)
			{
				this.values = values;
				return this;
			}

			// set the number of leading columns to skip
			public WriteMutationBuilder SetValueOffset(int valueOffset)
			{
				node.valueOffset = valueOffset;
				return this;
			}

			// set the key values we will update or delete on
			public WriteMutationBuilder SetKeyIndexColumns(ItemList<string> keys)
			{
				// Only the keys matter; each is stored with a null value and used as a membership
				// set.
				using (ItemEnumerator<string> it = keys.a())
				{
					while (it.MoveNext())
					{
						var key = it.Current;
						node.selectors.S(key, null);
					}
				}
				return this;
			}

			// set the position of the key column
			public WriteMutationBuilder SetKeyIndex(int keyIndex)
			{
				node.keyIndex = keyIndex;
				return this;
			}

			// validates everything is in order and return the new node.
			/// <exception cref="MelmeTro.MIRORELException"></exception>
			public WriteMutation Build()
			{
				// An empty column list is replaced by a new empty list, so GetColumnValues never
				// returns null.
				if (columns != null && columns.yC() > 0)
				{
					node.columnValues = columns;
				}
				if (node.columnValues == null)
				{
					node.columnValues = new ItemList<string>();
				}
				if (values != null && values.yC() > 0)
				{
					// Values are copied, so the caller may reuse its list after Build.
					node.values = new ItemList<string>(values.yC());
					node.values.B((ICollection<string>)values);
				}

				if (keyColumns != null && keyColumns.yC() > 0)
				{
					node.keyValues = keyColumns;
				}
				// Header-only rows and deletes may have no values; any other insert or update
				// without values is rejected.
				if (!node.IsFullRow() && node.values == null && node.mutationType != WriteMutation.MutationType.Delete)
				{
					throw new MelmeTro.MIRORELException("WriteMutation", "You need to pass a set of values for insert and update mutation types.");
				}
				return node;
			}
		}
	}
}
