namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// Defines an implementation for a SQL formula.  In this case, the MOD function.
    /// </summary>
    internal sealed class ModFormula : FormulaBase2 {
        /// <summary>
        /// Cached after the first call, so operand types are read only once per formula instance.
        /// </summary>
        private ResultDataType radt = null;

        /// <summary>
        /// Value thats created when formula is instantiated.
        /// </summary>
        public ModFormula(SqlFormulaColumn parent, ItemList2<IFormula> operands):base(parent, "MOD", operands) {
        }

        /// <summary>
        /// Gets the <see cref="EvdeFen.Sql.ResultDataType"/> representing the data
        /// type of this formula in the table/query.
        /// </summary>
		/// <param name="context">Value specific to MOD method.</param>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
        {
            if (radt == null)
            {
                // Needs at least two operands; Get(0) and Get(1) are read without checking the
                // operand count.
                int dataType1 = Get(0).GetResultDataType(context).DataType;
                int dataType2 = Get(1).GetResultDataType(context).DataType;

                // A sentinel meaning no rule below matched, so the combination is rejected.
                int radtDataType = -99;

                // The first matching rule wins, so 8 beats 15 and 15 beats 12 whatever the other
                // operand is. For example, (12, 8) gives 8.
                if (dataType1 == 8 || dataType2 == 8)
                {
                    radtDataType = 8;
                }
                else if (dataType1 == 15 || dataType2 == 15)
                {
                    radtDataType = 15;
                }
                else if (dataType1 == 12 || dataType2 == 12)
                {
                    radtDataType = 12;
                }
                else if (dataType1 == 10 && dataType2 == 10)
                {
                    radtDataType = 10;
                }
                else if (dataType1 == 11 && dataType2 == 11)
                {
                    radtDataType = 11;
                }

                if (radtDataType == -99)
                {
                    throw ErrorFactory.Create("Formula", "Invalid MOD expression.");
                }

                // Precision and scale come from the connection's defaults, not from the operands.
                int[] vals = TypeNames.GetDefaultPrecisionAndScale(context.GetConnection(), radtDataType, null, null, null, false);

                // vals is expected to hold at least three entries.
                this.radt = new ResultDataType(radtDataType, vals[0], vals[1], vals[2]);
            }

            return this.radt;
        }
    }
}
