/*
 * Collects distinct result rows by turning the current position of a result set into a row of
 * typed values, optionally limited to the columns a mask selects.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class ResultRowSet : HashSet<IRow>
	{
		private IQuerySettings settings;

		public ResultRowSet(IQuerySettings settings)
		{
			this.settings = settings;
		}

		private IRow CreateRow(IResultSet resultSet, int[] mask)
		{
			ColumnInfo[] metadata = resultSet.GetMetadata();
			MaskedRowValue row = new MaskedRowValue(settings);
			if (mask == null)
			{
				row.Reserve(metadata.Length);
			}
			for (int i = 0; i < metadata.Length; i++)
			{
				// A zero in the mask drops that column, and columns past the mask's end are kept,
				// so mask {1,0} over three columns keeps columns 0 and 2.
				if (mask == null || i >= mask.Length || mask[i] != 0)
				{
					IComparableValue value = new DataValue2(resultSet.GetValue(i), metadata[i].GetDataType(), settings.IsMirorelTimeEnabled());
					row.AddItem(value);
				}
			}
			return row;
		}

		internal IRow FromResult(IResultSet resultSet)
		{
			return CreateRow(resultSet, null);
		}

		internal IRow TryAddRow(IResultSet resultSet, int[] mask)
		{
			IRow row = CreateRow(resultSet, mask);
			int count = base.Count;
			Add(row);
			// An unchanged count means the set already held an equal row.
			if (count == base.Count)
			{
				return null;
			}
			// The set keeps the masked row, but the caller gets the full row.
			if (mask != null)
			{
				return CreateRow(resultSet, null);
			}
			return row;
		}
	}
}
