/*
 * Holds a column name and alias and builds column metadata for a given table from the name. When
 * the options passed to SetContext have UpperCaseIdentifiers set, every identifier is first passed
 * through StringUtil.ax; otherwise the identifiers are used as given.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace DataAccess {
    internal class ColumnDefinition {
        public readonly string ColumnName, ColumnAlias;
        MetadataOptions options;

        public ColumnDefinition(string columnName, string columnAlias) {
            ColumnName = columnName;
            ColumnAlias = columnAlias;
        }

        /// <summary>
        /// Call this before CreateColumnInfo: that method reads options on every call and throws a
        /// NullReferenceException while the field is still null.
        /// </summary>
        public void SetContext(MetadataOptions value) {
            options = value;
        }

        /// <summary>
        /// The table name fills two identifier slots and ColumnName fills two more, each run
        /// through the same upper-case check.
        /// </summary>
        public ColumnInfo CreateColumnInfo(int index, string tableName) {
            return new MetaInfo(index, 
                options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen",
                options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics",
                options.UpperCaseIdentifiers ? StringUtil.ax(tableName) : tableName, options.UpperCaseIdentifiers ? StringUtil.ax(tableName) : tableName, 
                options.UpperCaseIdentifiers ? StringUtil.ax(ColumnName) : ColumnName, options.UpperCaseIdentifiers ? StringUtil.ax(ColumnName) : ColumnName, 
                16, 0, 255, 0, 0, false, false, false, true, false, false, false, null, null, null);
        }
    }
}
