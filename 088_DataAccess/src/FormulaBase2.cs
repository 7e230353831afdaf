// FormulaBase2, the formula that calls a SQL function over its operand formulas (the base of ABS, POWER, MOD and CASE,
// JsonFormulaBuilder's JSON functions and its DummyFormula; WrapperResultSet asks it its function), the
// twin of 087's readable FunctionFormula: the formula column Parent, the operand count GetOperandCount() and the
// operand Get(i); the function the context resolves for the column, evaluated over the operands' values in the driver's
// function context (FormulaContext), or read from the result when the source runs it; its result type is the function's
// (or, for an aggregate of no fixed type, its first typed operand's) with the default sizes of that type (ColumnSizing.a).
// FormulaContext takes the connection as IConnectionHost (src/DataAccess.StructsAndInterfaces.cs).
using EvdeFen.Sql;

namespace DataAccess
{
	internal class FormulaBase2 : FormulaBase
	{
		protected internal readonly SqlFormulaColumn Parent;
		private readonly string functionName;
		private readonly ItemList2<IFormula> operands;
		private readonly object[] arguments;
		private IFunction resolvedFunction;
		private ResultDataType cachedType;
		private FunctionEvaluationContext functionContext;

		public FormulaBase2(SqlFormulaColumn parent, string functionName, ItemList2<IFormula> operands)
		{
			Parent = parent;
			this.functionName = functionName;
			this.operands = operands;
			arguments = new object[operands == null ? 0 : operands.GetCount()];
		}

		protected internal int GetOperandCount()
		{
			return operands == null ? 0 : operands.GetCount();
		}

		protected internal IFormula Get(int index)
		{
			return operands.GetAt(index);
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			IFunction function = GetFunction(context);
			if (function.IsServerSideFunction())
			{
				ColumnInfo metadata = context.GetMetadata(Parent);
				if (metadata == null)
				{
					throw ErrorFactory.Create("Formula", "Unable to find the '{0}' column in the ResultSet.", Parent.GetAlias());
				}
				return resultSet.GetValue(metadata.GetOrdinal());
			}
			for (int i = 0; i < arguments.Length; i++)
			{
				IFormula operand = operands.GetAt(i);
				arguments[i] = operand == null ? null : operand.Evaluate(context, resultSet);
			}
			if (functionContext == null)
			{
				functionContext = new FormulaContext((IConnectionHost)context.GetConnection(), operands);
			}
			return function.Evaluate(functionContext, arguments);
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				IFunction function = GetFunction(context);
				int returnType = function.GetReturnDataType();
				if (returnType == -99 && function.IsServerSideFunction())
				{
					ColumnInfo metadata = context.GetMetadata(Parent);
					if (metadata != null)
					{
						cachedType = new ResultDataType(metadata.GetDataType(), metadata.GetColumnSize(), metadata.GetPrecision(), metadata.GetScale());
					}
				}
				if (cachedType == null && returnType == -99 && function.IsAggregateFunction())
				{
					for (int i = 0; i < GetOperandCount(); i++)
					{
						ResultDataType operandType = Get(i).GetResultDataType(context);
						if (operandType.DataType != -99)
						{
							cachedType = operandType;
							break;
						}
					}
				}
				if (cachedType == null)
				{
					int[] sizes = ColumnSizing.a(returnType, null, null);
					cachedType = new ResultDataType(returnType, sizes[0], sizes[1], sizes[2]);
				}
			}
			return cachedType;
		}

		public override IFunction GetFunction(FormulaEvaluationContext context)
		{
			if (resolvedFunction == null)
			{
				resolvedFunction = context.GetFunction(Parent);
				if (resolvedFunction == null)
				{
					throw ErrorFactory.Create("Formula", "The function '{0}' is not supported.", functionName);
				}
			}
			return resolvedFunction;
		}

		public override bool ResultIsConstant()
		{
			if (resolvedFunction == null)
			{
				for (int i = 0; i < GetOperandCount(); i++)
				{
					IFormula operand = operands.GetAt(i);
					if (operand == null || !operand.ResultIsConstant())
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}
}
