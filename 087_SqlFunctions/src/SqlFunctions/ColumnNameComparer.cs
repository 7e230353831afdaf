/*
 * Orders DataRow2 items and gives them a name by their "ColumnName" value for the ComparableList
 * base; null rows compare as equal, and a ProviderException gives 0 or "" instead of an error.
 */
namespace SqlFunctions
{
	internal class ColumnNameComparer : ComparableList<DataRow2>
	{
		public override int CompareItems(DataRow2 left, DataRow2 right) { return CompareColumns(left, right); }
		public int CompareColumns(DataRow2 left, DataRow2 right)
		{
			if (left != null && right != null)
			{
				string[] array = new string[] { "ColumnName" };
				int num = 0;
				try
				{
					for (int i = 0; i < array.Length; i++)
					{
						string c = left.UM(array[i]);
						string s = right.UM(array[i]);
						num = c.CompareTo(s);
						if (num != 0)
						{
							break;
						}
					}
				}
				catch (ProviderException)
				{
				}
				// If UM throws ProviderException, num keeps the last result already computed, so a
				// failure on the first key returns 0.
				return num;
			}
			return 0;
		}

		protected internal override string GetItemName(DataRow2 row) { return GetColumnKey(row); }
		protected internal string GetColumnKey(DataRow2 row)
		{
			try
			{
				return row.UM("ColumnName");
			}
			catch (ProviderException)
			{
			}
			return "";
		}
	}
}
