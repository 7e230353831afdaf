/*
 * Set of rows used to drop duplicates while reading result sets. Each row is built as a RowValue
 * of typed values, and membership follows the HashSet's equality on those rows.
 */
namespace DataAccess
{
	using EvdeFen.Sql;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	internal sealed class RowSet : HashSet<IRowList>
	{
		private IQueryContext context;

		public RowSet(IQueryContext context)
		{
			this.context = context;
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		private RowValue ReadRow(IResultSet result, int[] mask)
		{
			ColumnInfo[] metadata = result.GetMetadata();
			RowValue row = new RowValue(this.context);
			if (mask == null)
			{
				row.V(metadata.Length);
			}
			for (int i = 0; i < metadata.Length; i++)
			{
				if (mask == null || i >= mask.Length || mask[i] != 0)
				{
					IRowItem value = new TypedValue(result.GetValue(i), metadata[i].GetDataType(), this.context.IsCorrelated());
					row.InsertRow(value);
				}
			}
			return row;
		}

		/// <summary>
		/// Reports whether the row was new by comparing the count before and after the add.
		/// </summary>
		private bool AddUnique(RowValue row)
		{
			int count = base.Count;
			base.Add(row);
			return count < base.Count;
		}

		internal IRowList ReadFullRow(IResultSet result)
		{
			return this.ReadRow(result, null);
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		internal IRowList ReadDistinctRow(IResultSet result, int[] mask)
		{
			// Uniqueness is judged on the masked row, and the masked row is what the set keeps. A
			// duplicate returns null. With a mask, the caller instead gets a second, full read of
			// the current row.
			RowValue row = this.ReadRow(result, mask);
			if (!this.AddUnique(row))
			{
				return null;
			}
			if (mask == null)
			{
				return row;
			}
			return this.ReadRow(result, null);
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		internal bool AddRow(IRowList rowList)
		{
			// Other row lists are copied item by item into a RowValue, so every row this method
			// adds is a RowValue.
			RowValue row;
			if (rowList is RowValue)
			{
				row = (RowValue)rowList;
			}
			else
			{
				row = new RowValue(this.context);
				foreach (IRowItem item in rowList)
				{
					row.Add(item);
				}
			}
			return this.AddUnique(row);
		}
	}
}
