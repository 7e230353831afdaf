/*
 * Plain data holders for table and column metadata. TableDescriptor carries a name, a column array
 * and a row count, and ColumnDescriptor a name, length and description. ColumnDefinition2
 * describes a column with width, scale, alias and an optional formula or expression. All fields
 * are public and mutable, and no constructor checks its arguments.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal sealed class TableDescriptor
    {
        public string Name; 
        public int RowCount;
        public ColumnDescriptor[] Columns;
        public TableDescriptor(string name, ColumnDescriptor[] columns)
        {
            Name = name;
            Columns = columns;
            RowCount = Columns.Length;
        }

        /// <summary>
        /// The row count is stored exactly as passed, independent of how many columns are given.
        /// </summary>
        public TableDescriptor(string name, ColumnDescriptor[] columns, int rowCount)
        {
            Name = name;
            Columns = columns;
            RowCount = rowCount;
        }
    }

    internal sealed class ColumnDescriptor
    {
        public string Name;
        public int Length;
        public string Description;

        /// <summary>
        /// Description defaults to an empty string rather than null.
        /// </summary>
        public ColumnDescriptor(string name, int length)
            : this(name, "", length)
        {
        }
        
        public ColumnDescriptor(string name, string description, int length)
        {
            Name = name;
            Length = length;
            Description = description;
        }
    }
    
    internal sealed class ColumnDefinition2
    {
        public string Name;
        public int Width;
        public int Scale;
        public string Alias;
        public IFormula Formula;
        public string Expression;

        /// <summary>
        /// Alias defaults to the column name, so a name-only definition is reported under its own
        /// name.
        /// </summary>
        public ColumnDefinition2(string name, int width, int fractDigit)
            : this(name, name, width, fractDigit)
        {}

        /// <summary>
        /// Formula and Expression stay null through this constructor.
        /// </summary>
        public ColumnDefinition2(string name, string alias, int width, int fractDigit)
            :this(name, alias, width, fractDigit, null, null)
        {}

        public ColumnDefinition2(string name, string alias, int width, int fractDigit, IFormula formula, string expression)
        {
            Name = name;
            Scale = fractDigit;
            Width = width;
            Alias = alias;
            Formula = formula;
            Expression = expression;
        }
    }
}
