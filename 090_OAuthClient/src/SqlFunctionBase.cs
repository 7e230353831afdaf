/*
 * Base for SQL functions. It holds the name, return type code and argument bounds, and by default
 * reports a function as non-server-side, non-aggregate and pre-evaluatable. Prepare turns these
 * into result metadata.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class SqlFunctionBase : IFunction
	{
		private readonly string name;

		private readonly int returnDataType;

		private readonly int minArgs;

		private readonly int maxArgs;

		public abstract object Evaluate(FunctionEvaluationContext context, object[] args);

		public SqlFunctionBase(string name, int returnDataType, int minArgs, int maxArgs)
		{
			this.name = name;
			this.returnDataType = returnDataType;
			this.minArgs = minArgs;
			this.maxArgs = maxArgs;
		}

		public string GetName()
		{
			return name;
		}

		public int GetReturnDataType()
		{
			return returnDataType;
		}

		public int GetMaxArgs()
		{
			return maxArgs;
		}

		public int GetMinArgs()
		{
			return minArgs;
		}

		public virtual bool IsServerSideFunction()
		{
			return false;
		}

		public virtual bool IsAggregateFunction()
		{
			return false;
		}

		public virtual IFunctionArg Prepare(IFunctionArg[] args)
		{
			int dataType = GetReturnDataType();
			// A return type of -99 on an aggregate means the type comes from its single argument:
			// static binding first, then dynamic binding. With neither binding it stays -99.
			if (-99 == dataType && IsAggregateFunction())
			{
				if (args.Length != 1)
				{
					throw ErrorFormatter.Y("Function", ErrorFormatter.x("Wrong list of parameters in the aggregate function {0}", GetName()));
				}
				if (args[0].GetStaticBinding() != null)
				{
					dataType = args[0].GetStaticBinding().GetDataType();
				}
				else if (args[0].GetDynamicBinding() != null)
				{
					dataType = args[0].GetDynamicBinding().GetDataType();
				}
				// SUM widens code 2 to 11, and 10 or 11 to 12. AVG and MEDIAN turn anything other
				// than 5, 6, 7 or 17 into 8, so an unbound -99 argument gives 8. COUNT is always
				// 11.
				if (StringUtil2.kC("SUM", GetName()))
				{
					int argumentType = dataType;
					if (2 == argumentType)
					{
						dataType = 11;
					}
					else if (10 == argumentType || 11 == argumentType)
					{
						dataType = 12;
					}
				}
				else if (StringUtil2.kC("AVG", GetName()) || StringUtil2.kC("MEDIAN", GetName()))
				{
					if (5 != dataType && 6 != dataType && 7 != dataType && 17 != dataType)
					{
						dataType = 8;
					}
				}
				else if (StringUtil2.kC("COUNT", GetName()))
				{
					dataType = 11;
				}
			}
			// The metadata names the column after the function.
			return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		public virtual bool IsPreEvaluatable()
		{
			return true;
		}
	}
}
