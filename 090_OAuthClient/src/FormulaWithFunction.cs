using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's FunctionFormula (090's name of it)
	/// <summary>
	/// Generic function call: arguments are evaluated per row into a reused array, then passed to
	/// the resolved function.
	/// </summary>
	internal class FormulaWithFunction : FormulaBase
	{
		protected internal readonly SqlFormulaColumn column;

		protected internal readonly object[] arguments;

		private readonly string functionName;

		private readonly SqlFunctions.ItemList<IFormula> parameters;

		private IFunction resolvedFunction;

		private ResultDataType cachedType;

		private FunctionEvaluationContext functionContext;

		public FormulaWithFunction(SqlFormulaColumn formatColumn, string functionName, SqlFunctions.ItemList<IFormula> parameters)
		{
			column = formatColumn;
			this.functionName = functionName;
			this.parameters = parameters;
			resolvedFunction = null;
			// Argument array size is fixed at construction; a null parameter list gives zero
			// arguments.
			arguments = new object[((this.parameters == null) ? 0 : this.parameters.CM())];
			functionContext = null;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			IFunction function = GetFunction(context);
			// Server-side functions are already computed by the provider, so their value is read
			// from the row by ordinal.
			if (function.IsServerSideFunction())
			{
				ColumnInfo metadata = context.GetMetadata(column);
				if (metadata == null)
				{
					throw ErrorFactory2.a("Formula", "Unable to find the '{0}' column in the ResultSet.", column.GetAlias());
				}
				return resultSet.GetValue(metadata.GetOrdinal());
			}
			int[] array = null;
			if (function is SqlFunctionBase)
			{
				array = ((SqlFunctionBase) function).GetArgumentTypes();
			}
			for (int i = 0; i < arguments.Length; i++)
			{
				IFormula x = parameters.hx(i);
				object value = ((x == null) ? null : x.Evaluate(context, resultSet));
				// A string column passed where the function expects type 6 is converted to a
				// date-time first, only if the context accepts source date-time strings.
				if (array != null && i < array.Length && context.GetAcceptSourceDateTimeString() && x is ColumnFormula && x.GetResultDataType(context).DataType == 16 && array[i] == 6 && value is string)
				{
					value = context.GetConverter().GetValueAsMIRORELDateTime(value, null);
				}
				arguments[i] = value;
			}
			return function.Evaluate(CreateFunctionContext(context), arguments);
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				IDataConnection connection = context.GetConnection();
				IFunction function = GetFunction(context);
				int returnDataType = function.GetReturnDataType();
				// -99 marks a return type the function cannot state alone; it is then taken from
				// metadata or from the first argument whose type is not -99.
				if (-99 == returnDataType)
				{
					if (function.IsServerSideFunction())
					{
						ColumnInfo metadata = context.GetMetadata(column);
						if (metadata != null)
						{
							cachedType = new ResultDataType(metadata.GetDataType(), metadata.GetColumnSize(), metadata.GetPrecision(), metadata.GetScale());
						}
					}
					if (cachedType == null && function.IsAggregateFunction() && parameters != null)
					{
						for (int i = 0; i < parameters.CM(); i++)
						{
							ResultDataType resultDataType = parameters.hx(i).GetResultDataType(context);
							if (-99 != resultDataType.DataType)
							{
								cachedType = resultDataType;
								break;
							}
						}
					}
				}
				if (cachedType == null)
				{
					int[] array = TimeConstants.l(connection, returnDataType, null, null, null, false);
					cachedType = new ResultDataType(returnDataType, array[0], array[1], array[2]);
				}
			}
			return cachedType;
		}

		public override IFunction GetFunction(FormulaEvaluationContext context)
		{
			if (resolvedFunction == null)
			{
				try
				{
					resolvedFunction = context.GetFunction(column);
				}
				catch (System.Exception ex)
				{
					// Rethrowing with throw ex resets the stack trace to this point.
					throw ex;
				}
				if (resolvedFunction == null)
				{
					throw ErrorFactory2.a("Formula", "The function '{0}' is not supported.", functionName);
				}
			}
			return resolvedFunction;
		}

		public override bool ResultIsConstant()
		{
			// Before the function is resolved, the result counts as constant only if every
			// parameter is non-null and constant.
			if (resolvedFunction == null)
			{
				bool flag = true;
				using (SqlFunctions.ItemEnumerator2<IFormula> enumerator = parameters.i())
				{
					while (enumerator.MoveNext())
					{
						IFormula current = enumerator.Current;
						if (current == null || !current.ResultIsConstant())
						{
							flag = false;
							break;
						}
					}
				}
				return flag;
			}
			// Once resolved, only pre-evaluatable functions can be constant, and then only if
			// every nested SQL parameter is evaluatable.
			if (resolvedFunction.IsPreEvaluatable())
			{
				return AreParametersEvaluatable(column);
			}
			return false;
		}

		protected internal int ArgumentCount()
		{
			if (parameters != null)
			{
				return parameters.CM();
			}
			return 0;
		}

		protected internal IFormula GetArgument(int index)
		{
			return parameters.hx(index);
		}

		protected internal FunctionEvaluationContext CreateFunctionContext(FormulaEvaluationContext context)
		{
			if (functionContext == null)
			{
				// One function context is created and reused for all rows.
				functionContext = new FunctionContext((IDataSession) context.GetConnection(), parameters);
			}
			return functionContext;
		}

		/// <summary>
		/// Recurses into nested function calls; null parameters do not block evaluation.
		/// </summary>
		private static bool AreParametersEvaluatable(SqlFormulaColumn formatColumn)
		{
			if (formatColumn != null)
			{
				SqlCollection<SqlExpression> parameters = formatColumn.GetParameters();
				for (int i = 0; i < parameters.Size(); i++)
				{
					SqlExpression sqlExpression = parameters.Get(i);
					if (sqlExpression is SqlFormulaColumn)
					{
						if (!AreParametersEvaluatable((SqlFormulaColumn) sqlExpression))
						{
							return false;
						}
					}
					else if (sqlExpression != null && !sqlExpression.IsEvaluatable())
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
