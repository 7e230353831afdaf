using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's CastFormula
	internal sealed class CastFormula : FormulaWithFunction
	{
		private ResultDataType cachedType;

		public CastFormula(SqlFormulaColumn formatColumn, SqlFunctions.ItemList<IFormula> parameters)
			: base(formatColumn, "CAST", parameters)
		{
		}

		/// <summary>
		/// Argument 1 names the target type. Arguments 2 and 3, when present, give length, scale or
		/// precision depending on the target type.
		/// </summary>
		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				int num = ArgumentCount();
				object obj = null;
				object obj2 = null;
				if (num >= 4)
				{
					// Size arguments are evaluated without a row, so they must be constants.
					obj = GetArgument(2).Evaluate(context, null);
					obj2 = GetArgument(3).Evaluate(context, null);
				}
				else if (num >= 3)
				{
					obj = GetArgument(2).Evaluate(context, null);
				}
				if (num >= 2)
				{
					string text = (string) GetArgument(1).Evaluate(context, null);
					int dataType;
					object obj3 = null;
					object scale = null;
					object precision = null;
					// String and guid targets use the first size as length; numeric targets use it
					// as scale, and some add the second as precision.
					if (SqlFunctions.StringUtil2.cF(text, "varchar") || SqlFunctions.StringUtil2.cF(text, "string") || SqlFunctions.StringUtil2.cF(text, "nvarchar") || SqlFunctions.StringUtil2.cF(text, "nchar") || SqlFunctions.StringUtil2.cF(text, "char"))
					{
						dataType = 16;
						obj3 = obj;
					}
					else if (SqlFunctions.StringUtil2.cF(text, "tinyint"))
					{
						dataType = 2;
						scale = obj;
					}
					else if (SqlFunctions.StringUtil2.cF(text, "short") || SqlFunctions.StringUtil2.cF(text, "smallint"))
					{
						dataType = 10;
						scale = obj;
					}
					else if (SqlFunctions.StringUtil2.w(SqlFunctions.StringUtil2.gI(text), "int", true))
					{
						dataType = 11;
						scale = obj;
					}
					else if (SqlFunctions.StringUtil2.cF(text, "long") || SqlFunctions.StringUtil2.cF(text, "bigint"))
					{
						dataType = 12;
						scale = obj;
					}
					else if (SqlFunctions.StringUtil2.cF(text, "real"))
					{
						dataType = 15;
						scale = obj;
						precision = obj2;
					}
					else if (SqlFunctions.StringUtil2.cF(text, "double") || SqlFunctions.StringUtil2.cF(text, "float"))
					{
						dataType = 8;
						scale = obj;
						precision = obj2;
					}
					else if (SqlFunctions.StringUtil2.cF(text, "decimal") || SqlFunctions.StringUtil2.cF(text, "numeric") || SqlFunctions.StringUtil2.cF(text, "number"))
					{
						dataType = 7;
						scale = obj;
						precision = obj2;
					}
					else if (SqlFunctions.StringUtil2.cF(text, "bool") || SqlFunctions.StringUtil2.cF(text, "boolean"))
					{
						dataType = 3;
					}
					else if (SqlFunctions.StringUtil2.w(SqlFunctions.StringUtil2.gI(text), "datetime", true) || SqlFunctions.StringUtil2.cF(text, "timestamp"))
					{
						dataType = 6;
						precision = obj;
					}
					else if (SqlFunctions.StringUtil2.w(SqlFunctions.StringUtil2.gI(text), "date", true))
					{
						dataType = 5;
						precision = obj;
					}
					else if (SqlFunctions.StringUtil2.cF(text, "time"))
					{
						dataType = 17;
						precision = obj;
					}
					else if (SqlFunctions.StringUtil2.cF(text, "guid") || SqlFunctions.StringUtil2.cF(text, "uuid"))
					{
						dataType = 9;
						obj3 = obj;
					}
                    else if (SqlFunctions.StringUtil2.cF(text, "binary") || SqlFunctions.StringUtil2.cF(text, "varbinary") || SqlFunctions.StringUtil2.cF(text, "longvarbinary"))
                    {
                        throw ErrorFactory2.a("sql:function", "{0} is not supported as a target type for CAST.", text);
                    }
					else
					{
						throw ErrorFactory2.a("sql:function", "Unknown datatype: {0}.", text);
					}
					int[] array = TimeConstants.l(context.GetConnection(), dataType, (obj3 != null) ? obj3.ToString() : null, (scale != null) ? scale.ToString() : null, (precision != null) ? precision.ToString() : null, false);
					cachedType = new ResultDataType(dataType, array[0], array[1], array[2]);
				}
				// Reached when fewer than two arguments exist, so no target type was given.
				if (cachedType == null)
				{
					throw ErrorFactory2.a("Formula", "Invalid CASE expression.");
				}
			}
			return cachedType;
		}
	}

}
