using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The built-in SQL functions of the resolver (SqlFunctionResolver.RegisterBuiltIns, which adds CASE, CAST, ISNULL, ... after
	/// them): 087's FunctionRegistry.GetFunctions (087_SqlFunctions/src/SqlFunctions/FunctionRegistry.cs), in its order, over the
	/// functions 088 holds; a new table on each call, as RegisterBuiltIns replaces the whole registry.
	/// </summary>
	internal static class FunctionRegistryFactory
	{
		public static GroupedDictionary<string, IFunction> U()
		{
			GroupedDictionary<string, IFunction> functions = new GroupedDictionary<string, IFunction>((System.Collections.Generic.IComparer<string>)StringComparer.CurrentCultureIgnoreCase);
			functions.XB("ABS", new AbsFunction());
			functions.XB("EXPR", new ExprFunction());
			functions.XB("JSON_MAX", new JsonMaxFunction());
			functions.XB("JSON_MIN", new JsonMinFunction());
			functions.XB("JSON_SUM", new JsonSumFunction());
			functions.XB("CONCAT", new ConcatFunction());
			functions.XB("ASCII", new AsciiFunction());
			functions.XB("CHAR", new CharFunction());
			functions.XB("CHARINDEX", new CharIndexFunction());
			functions.XB("CONTAINS", new ContainsFunction());
			functions.XB("LEN", new LengthFunction());
			functions.XB("LTRIM", new LeftTrimFunction());
			functions.XB("NCHAR", new NCharFunction());
			functions.XB("PATINDEX", new PatIndexFunction());
			functions.XB("QUOTENAME", new QuoteNameFunction());
			functions.XB("LEFT", new LeftFunction());
			functions.XB("LOWER", new LowerFunction());
			functions.XB("CURRENT_TIMESTAMP", new CurrentTimestampFunction());
			functions.XB("MONTH", new MonthFunction());
			functions.XB("DATEADD", new DateAddFunction());
			functions.XB("ACOS", new AcosFunction());
			functions.XB("ASIN", new AsinFunction());
			functions.XB("ATAN", new AtanFunction());
			functions.XB("ATN2", new Atn2Function());
			functions.XB("CEILING", new CeilingFunction());
			functions.XB("COS", new CosFunction());
			functions.XB("COT", new CotFunction());
			functions.XB("LOG", new LogFunction());
			functions.XB("LOG10", new Log10Function());
			functions.XB("PI", new PiFunction());
			functions.XB("POWER", new PowerFunction());
			functions.XB("RADIANS", new RadiansFunction());
			functions.XB("RAND", new RandFunction());
			functions.XB("CURRENT_DATE", new CurrentDateFunction());
			functions.XB("LDQUARTER", new LastDayOfQuarterFunction());
			functions.XB("LDMONTH", new LastDayOfMonthFunction());
			functions.XB("LDWEEK", new LastDayOfWeekFunction());
			functions.XB("NEGATE", new NegateFunction());
			functions.XB("QUARTER", new QuarterFunction());
			functions.XB("MOD", new ModFunction());
			functions.XB("MINUTE", new MinuteFunction());
			functions.XB("LOCATE", new LocateFunction());
			functions.XB("ATAN2", new Atan2Function());
			functions.XB("CHAR_LENGTH", new CharLengthFunction());
			functions.XB("OCTET_LENGTH", new OctetLengthFunction());
			functions.XB("DATE", new DateFunction());
			functions.XB("LAST_WEEK", new LastWeekFunction());
			functions.XB("LAST_MONTH", new LastMonthFunction());
			functions.XB("LAST_YEAR", new LastYearFunction());
			functions.XB("LEAST", new LeastFunction());
			functions.XB("MASK", new MaskFunction());
			functions.XB("POSITION", new PositionFunction());
			functions.XB("CURRENT_TIME", new CurrentTimeFunction());
			functions.XB("MONTHNAME", new MonthNameFunction());
			functions.XB("MAKEDATE", new MakeDateFunction());
			return functions;
		}
	}

	/// <summary>
	/// EXPR(expression) or EXPR(operator, left, right) (SqlFunctionResolver makes it where 087's FunctionResolver makes its
	/// ExpressionFunction; following 087_SqlFunctions/src/SqlFunctions/ExpressionFunction.cs): an operator and two values
	/// are combined as the engine combines an operation; else the text is evaluated as an expression (088's Expression).
	/// </summary>
	internal class ExprFunction : FunctionBase
	{
		private bool serverSide;

		public ExprFunction() : this(false)
		{
		}

		public ExprFunction(bool serverSide) : base("EXPR", -99, 1, 3)
		{
			this.serverSide = serverSide;
		}

		public override bool IsServerSideFunction()
		{
			return serverSide;
		}

		public static SqlOperationType ParseOperator(string op)
		{
			if (op.Equals("||")) return SqlOperationType.CONCAT;
			if (op.Equals("+")) return SqlOperationType.PLUS;
			if (op.Equals("-")) return SqlOperationType.MINUS;
			if (op.Equals("*")) return SqlOperationType.MULTIPLY;
			if (op.Equals("/")) return SqlOperationType.DIVIDE;
			if (op.Equals("%")) return SqlOperationType.MODULUS;
			if (op.Equals("&")) return SqlOperationType.BitwiseAND;
			throw ErrorFactory.Y("Function", "Invalid expression syntax {0}.", op);
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			f(args);
			if (args.Length == 3)
			{
				SqlOperationType operation = ParseOperator(args[0] != null ? string.Concat(args[0]) : "");
				SqlValue left = n(args[1]) ? new SqlValue(SqlValueType.NULL, (string)null) : SqlUtilities.GetSqlValueFromObject(args[1]);
				SqlValue right = n(args[2]) ? new SqlValue(SqlValueType.NULL, (string)null) : SqlUtilities.GetSqlValueFromObject(args[2]);
				SqlValue result = SqlOperationExpression.Evaluate(operation, left, right);
				return result.GetValueType() == SqlValueType.NULL ? null : result.GetOriginalValue();
			}
			if (!(args[0] is string))
			{
				return args[0];
			}
			string expression = (string)args[0];
			if (StringUtil.IsNullOrEmpty(expression))
			{
				return expression;
			}
			try
			{
				return Expression.Parse(expression).EvaluateToString(null);
			}
			catch (ExpressionException ex)
			{
				string marker = "";
				if (ex.GetPosition() > 0)
				{
					marker = "\n" + expression + "\n" + new string(' ', ex.GetPosition() - 1) + "^";
				}
				throw ErrorFactory.Y("Function", "Invalid expression syntax {0}.", marker);
			}
		}

		public override IFunctionArg Prepare(IFunctionArg[] args)
		{
			int dataType = -99;
			if (args.Length == 3 && args[0].GetStaticBinding() != null)
			{
				SqlOperationType operation;
				try
				{
					operation = ParseOperator(args[0].GetStaticBinding().GetValueAsString((string)null));
				}
				catch (Exception ex)
				{
					throw new ProviderException("", StringUtil.GetMessage(ex));
				}
				if (operation == SqlOperationType.CONCAT)
				{
					dataType = 16;
				}
				else if (operation == SqlOperationType.PLUS)
				{
					bool text = (args[1].GetStaticBinding() != null && args[1].GetStaticBinding().GetDataType() == 16) || (args[2].GetStaticBinding() != null && args[2].GetStaticBinding().GetDataType() == 16)
						|| (args[1].GetDynamicBinding() != null && args[1].GetDynamicBinding().GetDataType() == 16) || (args[2].GetDynamicBinding() != null && args[2].GetDynamicBinding().GetDataType() == 16);
					dataType = text ? 16 : 8;
				}
				else
				{
					dataType = 8;
				}
			}
			else if (args.Length == 1 && args[0].GetDynamicBinding() != null)
			{
				dataType = args[0].GetDynamicBinding().GetDataType();
			}
			return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}
	}

	public partial class ItemList2<T>
	{
		// The engine's list form (EvdeFen.Sql's IQueryEvaluationResult.GetUnsupportedElements, SqlFunctionResolver.CanPushDown) as 088's: a copy of the same items (EvaluationResultForms.ToEngine the other way)
		public static implicit operator ItemList2<T>(SqlFunctions.ItemList<T> items)
		{
			return items == null ? null : new ItemList2<T>((System.Collections.Generic.IEnumerable<T>)items);
		}
	}
}
