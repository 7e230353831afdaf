/*
 * Holds one column's alias, kind, column metadata and list of values in public fields, and its
 * IColumnEditor getters and setters read and assign those fields directly, with no checks and no
 * copying.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ColumnMapping2 : IColumnEditor
    {

        public String Alias = "";

        /// <summary>
        /// Starts as STRING, so a mapping whose SetType is never called reports that kind.
        /// </summary>
        public QueryRewriter.ColumnKind Kind = QueryRewriter.ColumnKind.STRING;

        public ColumnInfo Column = null;

        /// <summary>
        /// Stays null until SetValues is called, and GetValues returns whatever list was last set,
        /// null included.
        /// </summary>
        public ItemList<String> ColumnNames = null;

        public String GetName()
        {
            return Alias;
        }

        public QueryRewriter.ColumnKind GetType()
        {
            return Kind;
        }

        public ColumnInfo GetColumn()
        {
            return Column;
        }

        public ItemList<String> GetValues()
        {
            return ColumnNames;
        }

        public void SetName(String name)
        {
            Alias = name;
        }

        public void SetType(QueryRewriter.ColumnKind kind)
        {
            Kind = kind;
        }

        public void SetColumn(ColumnInfo columnInfo)
        {
            Column = columnInfo;
        }

        public void SetValues(ItemList<String> values)
        {
            ColumnNames = values;
        }
    }
}
