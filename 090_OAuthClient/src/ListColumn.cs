/*
 * Holds one list column's attributes as public fields, filled by GetListColumns.SinkContext and
 * read back in its output loop. CompareTo orders columns by name, which is what List.Sort uses in
 * SortColumns.
 */
namespace OAuthClient
{
    internal sealed class ListColumn : System.IComparable
    {
        public bool isFromBaseType;

        public bool isRequired;

        public bool isHidden;

        public bool isKey;

        public bool isReadOnly;

        public System.String displayName = "";

        public System.String name = "";

        public System.String columnName = "";

        public System.String type = "";

        public System.String calculatedFormula = "";

        public System.String termStoreId = "";

        public System.String termSetId = "";

        public System.String anchorId = "";

        /// <summary>
        /// Defaults to true, unlike the other flags, which default to false.
        /// </summary>
        public bool isFilterable = true;

        /// <summary>
        /// Starts at -1 and is replaced by the maxlength attribute when SinkContext builds the
        /// column.
        /// </summary>
        public int maxLength = -1;

        public int sortOrder = -1;

        /// <summary>
        /// Uses String.Compare, which is culture-sensitive; passing anything that is not a
        /// ListColumn throws InvalidCastException at the cast.
        /// </summary>
        public int CompareTo(System.Object other)
        {
            return System.String.Compare(name, ((ListColumn)other).name);
        }

        public ListColumn()
        {
        }
    }
}
