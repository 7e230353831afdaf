/*
 * Describes an output column by its source name, alias, width, scale, and an optional formula and
 * comment, all held as public mutable fields.
 */
namespace SqlFunctions {

#nullable disable

    internal sealed class ColumnSpec {

        public string Name;

        public int Width;

        public int Scale;

        public string Alias;

        public EvdeFen.Sql.IFormula Formula;

        public string Comment;

        /// <summary>
        /// Through the chained constructors, the alias defaults to the name, and the formula and
        /// comment default to null.
        /// </summary>
        public ColumnSpec(string name, int width, int scale) : this(name, name, width, scale) {
        }

        public ColumnSpec(string name, string alias, int width, int scale) : this(name, alias, width, scale, null, null) {
        }

        public ColumnSpec(string name, string alias, int width, int scale, EvdeFen.Sql.IFormula formula, string comment){
            Name = name;
            Scale = scale;
            Width = width;
            this.Alias = alias;
            this.Formula = formula;
            Comment = comment;
        }
    }
}
