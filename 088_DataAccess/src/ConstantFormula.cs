using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// CAST(value, type[, length[, scale]]) as a formula: FilterSpec builds it for CAST, and FormulaConstantFolder forces its
	/// result type on the value it folds, as 087's SqlFunctions.PageReaders.cs does for its CastFormula. It follows 087's CastFormula
	/// (087_SqlFunctions/src/SqlFunctions/CastFormula.cs): the value goes through the CAST function as any function formula's
	/// (FormulaBase2); the result type is the target type named by the second argument, its sizes from the third and fourth
	/// (constants) by ColumnSizing.a.
	/// </summary>
	internal sealed class ConstantFormula : FormulaBase2
	{
		private ResultDataType cachedType;

		public ConstantFormula(SqlFormulaColumn column, ItemList2<IFormula> operands) : base(column, "CAST", operands)
		{
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				int count = GetOperandCount();
				if (count < 2)
				{
					throw ErrorFactory.Create("Formula", "Invalid CAST expression.");
				}
				object first = count >= 3 ? Get(2).Evaluate(context, null) : null;
				object second = count >= 4 ? Get(3).Evaluate(context, null) : null;
				string text = ((string)Get(1).Evaluate(context, null) ?? "").Trim();
				int dataType;
				object length = null;
				object scale = null;
				if (Is(text, "varchar", "string", "nvarchar", "nchar", "char")) { dataType = 16; length = first; }
				else if (Is(text, "tinyint")) { dataType = 2; length = first; }
				else if (Is(text, "short", "smallint")) { dataType = 10; length = first; }
				else if (text.StartsWith("int", System.StringComparison.OrdinalIgnoreCase)) { dataType = 11; length = first; }
				else if (Is(text, "long", "bigint")) { dataType = 12; length = first; }
				else if (Is(text, "real")) { dataType = 15; length = first; scale = second; }
				else if (Is(text, "double", "float")) { dataType = 8; length = first; scale = second; }
				else if (Is(text, "decimal", "numeric", "number")) { dataType = 7; length = first; scale = second; }
				else if (Is(text, "bool", "boolean")) { dataType = 3; }
				else if (text.StartsWith("datetime", System.StringComparison.OrdinalIgnoreCase) || Is(text, "timestamp")) { dataType = 6; scale = first; }
				else if (text.StartsWith("date", System.StringComparison.OrdinalIgnoreCase)) { dataType = 5; scale = first; }
				else if (Is(text, "time")) { dataType = 17; scale = first; }
				else if (Is(text, "guid", "uuid")) { dataType = 9; length = first; }
				else if (Is(text, "binary", "varbinary", "longvarbinary"))
				{
					throw ErrorFactory.Y("sql:function", "{0} is not supported as a target type for CAST.", text);
				}
				else
				{
					throw ErrorFactory.Y("sql:function", "Unknown datatype: {0}.", text);
				}
				int[] sizes = ColumnSizing.a(dataType, length == null ? null : length.ToString(), scale == null ? null : scale.ToString());
				cachedType = new ResultDataType(dataType, sizes[0], sizes[1], sizes[2]);
			}
			return cachedType;
		}

		private static bool Is(string text, params string[] names)
		{
			foreach (string name in names)
			{
				if (StringUtil.EqualsIgnoreCase(text, name))
				{
					return true;
				}
			}
			return false;
		}
	}
}
