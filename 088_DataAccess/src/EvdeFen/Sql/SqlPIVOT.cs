namespace EvdeFen.Sql
{
    /*
       SqlPIVOT

       -- PIVOT/UNPIVOT
       	PIVOT - Rotates (transposes) a table and creates an output table in
       		which the Pivot Column values are turned into columns.
       		Row values of the specified pivot column are converted from rows to column titles.

       	UNPIVOT - Rotates the columns from the pivot query back into rows. It does not restore
       		the rows from the initial pivot query to the original output

       -- SYNTAX

       		PIVOT ( input_column_Name FOR pivot_column IN ( filter_column_list ) ) AS alias

       		UNPIVOT ( value_column FOR pivot_column IN ( filter_column_list ) ) AS alias

       -- EXAMPLES

       		Returns only sales for the cats, dogs, and birds not monkeys:

       		SELECT *
       		FROM sales
       		PIVOT (
       			sales FOR type IN ( cat, dog, bird )
       		);

       		Returns only sales for the monkeys not the cats, dogs, and birds:

       		SELECT *
       		FROM sales
       		PIVOT (
       			sales FOR type IN ( monkey )
       		);
     */
    public class SqlPIVOT
    {
        private readonly PIVOTType pType;
        private readonly SqlColumn value_column;
        private readonly SqlColumn pivot_column;
        /// <summary>
        /// For PIVOT, each entry becomes one output column: IN ( cat, dog, bird ) yields three
        /// columns, and rows with other values, such as monkey, are left out.
        /// </summary>
        private readonly SqlExpression[] column_list;
        private readonly string alias;

        public SqlPIVOT(PIVOTType type, SqlColumn value,
                SqlColumn pColumn, SqlExpression[] column_list, string alias)
        {
            pType = type;
            value_column = value;
            pivot_column = pColumn;
            this.column_list = column_list;
            this.alias = alias;
        }

        #region accessors

        public string GetAlias()
        {
            return this.alias;
        }

        /// <summary>
        /// Hides Object.GetType; a call through a variable typed as object still returns the
        /// runtime Type, not this PIVOTType.
        /// </summary>
        public PIVOTType GetType()
        {
            return pType;
        }

        public SqlColumn GetValueColumn()
        {
            return this.value_column;
        }

        public SqlColumn GetPivotColumn()
        {
            return this.pivot_column;
        }

        /// <summary>
        /// The stored array itself is returned, so changing its elements changes this clause even
        /// though the field is readonly.
        /// </summary>
        public SqlExpression[] GetColumnList()
        {
            return this.column_list;
        } 
        #endregion accessors
    }
}
