/*
 * Orders rows by the string in their "ColumnName" field and gives that same field as each row's
 * key. A row whose field cannot be read compares as equal and keys as the empty string.
 */
using EvdeFen.Sql;


namespace ODataProvider
{
    /// <summary>
    /// Compares rows by their column name.
    /// </summary>
    internal class ColumnNameComparer : ColumnInfoList<DataRow2>
    {
        public override int Compare(DataRow2 left, DataRow2 right)
        {
            // A null on either side makes the pair compare as equal (0), so nulls are not sorted
            // first or last.
            if (left != null && right != null)
            {
                string[] columnNames = new string[]{ "ColumnName" };

                int result = 0;
                try
                {
                    // Columns are compared in list order and the first non-zero result decides.
                    // With the single "ColumnName" entry the loop runs once, so "Age" against
                    // "Name" gives a negative result.
                    for (int i = 0; i < columnNames.Length; i++)
                    {
                        string val1 = left.GetString(columnNames[i]);
                        string val2 = right.GetString(columnNames[i]);
                        result = val1.CompareTo(val2);
                        if (result != 0)
                            break;
                    }
                }
                catch (ConnectorException)
                {
                    // Skip if the column name is not obtainable.
                }
                // If GetString throws ConnectorException, result keeps its last value, which is 0
                // when the first column fails.
                return result;
            }
            return 0;
        }

        protected internal override string GetKey(DataRow2 row)
        {
            try
            {
                return row.GetString("ColumnName");
            }
            catch (ConnectorException)
            {
                // Skip if the column name is not obtainable.
            }
            // Every row with an unreadable column name gets this same empty key.
            return "";
        }
    }
}
