using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The built-in functions that FunctionResolver registers under the names CASE, ISNULL, COUNT and BIG_COUNT, written
	/// as the Google Analytics driver's twins (088's CaseFunction, IsNullFunction, CountFunction, CountBigFunction) do
	/// their work, over 087's SqlFunctionBase and AggregateFunction; the boolean argument is the server-side flag of the
	/// resolver's calls (for COUNT and BIG_COUNT: whether the statement has a table).
	/// </summary>
	internal sealed class CaseFunction : SqlFunctionBase
	{
		private static readonly ComparisonEvaluator comparer = new ComparisonEvaluator();

		private readonly bool isServerSide;

		public CaseFunction() : this(false)
		{
		}

		public CaseFunction(bool serverSide) : base("CASE", -99, 1, 255)
		{
			this.isServerSide = serverSide;
		}

		/// <summary>CASE ref WHEN v1 THEN r1 ... [ELSE d]: args are the reference (null for the searched form, whose WHENs
		/// are conditions), the WHEN/THEN pairs and, with an even count, the default. A WHEN that does not read as a
		/// boolean counts as false.</summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return null;
			}
			bool hasDefault = args.Length % 2 == 0;
			int last = hasDefault ? args.Length - 2 : args.Length - 1;
			for (int i = 1; i <= last; i += 2)
			{
				bool match;
				if (args[0] == null)
				{
					match = args[i] != null && StringUtil2.ToBoolean(args[i].ToString(), false);
				}
				else
				{
					match = comparer.Evaluate(args[0], args[i], ComparisonType.EQUAL);
				}
				if (match)
				{
					return args[i + 1];
				}
			}
			return hasDefault ? args[args.Length - 1] : null;
		}

		/// <summary>The result type: the THEN values' and the default's types combined, NULL literals skipped; a dynamic
		/// binding gives its type.</summary>
		public override IFunctionArg Prepare(IFunctionArg[] args)
		{
			bool hasDefault = args.Length % 2 == 0;
			int last = hasDefault ? args.Length - 2 : args.Length - 1;
			int resultType = -99;
			for (int i = 1; i <= last; )
			{
				if (args[i + 1].GetStaticBinding() != null)
				{
					if (args[i + 1].GetStaticBinding().GetValueType() != SqlValueType.NULL)
					{
						resultType = CombineTypes(resultType, args[i + 1].GetStaticBinding().GetDataType());
					}
				}
				else if (args[i + 1].GetDynamicBinding() != null)
				{
					resultType = args[i + 1].GetDynamicBinding().GetDataType();
				}
				i += hasDefault && i + 2 > last ? 1 : 2;
			}
			return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), resultType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		public override bool IsServerSideFunction()
		{
			return isServerSide;
		}

		/// <summary>Two numeric types merged: 2, 10 and 11 give 11, with 12 they give 12, with 7, 8 or 15 they give 8;
		/// other mixes give text.</summary>
		private static int CombineTypes(int current, int next)
		{
			if (current == -99 || current == next)
			{
				return next;
			}
			bool integral(int t) => t == 2 || t == 10 || t == 11 || t == 12;
			bool floating(int t) => t == 7 || t == 8 || t == 15;
			if (integral(current) && integral(next))
			{
				return current == 12 || next == 12 ? 12 : 11;
			}
			if ((integral(current) || floating(current)) && (integral(next) || floating(next)))
			{
				return 8;
			}
			return (int)SqlValueType.STRING;
		}
	}

	/// <summary>ISNULL(a, b): a unless it is null or empty, else b.</summary>
	internal sealed class IsNullFunction2 : SqlFunctionBase
	{
		private readonly bool isServerSide;

		public IsNullFunction2() : this(false)
		{
		}

		public IsNullFunction2(bool serverSide) : base("ISNULL", -99, 2, 2)
		{
			this.isServerSide = serverSide;
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			ValidateArgCount(args);
			return args[0] == null || Converter.GetValueAsString(args[0], null).Length <= 0 ? args[1] : args[0];
		}

		/// <summary>The type of the first argument, or of the second when the first is a NULL literal.</summary>
		public override IFunctionArg Prepare(IFunctionArg[] args)
		{
			int resultType = (int)SqlValueType.STRING;
			if (args.Length > 0)
			{
				if (args[0].GetDynamicBinding() != null)
				{
					resultType = args[0].GetDynamicBinding().GetDataType();
				}
				else if (args[0].GetStaticBinding() != null)
				{
					resultType = args[0].GetStaticBinding().GetValueType() == SqlValueType.NULL && args.Length > 1 ? args[1].GetStaticBinding().GetDataType() : args[0].GetStaticBinding().GetDataType();
				}
			}
			return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), resultType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		public override bool IsServerSideFunction()
		{
			return isServerSide;
		}
	}

	/// <summary>COUNT: each row counts 1, the aggregation adds them (an integer, type 11).</summary>
	internal sealed class CountAggregateFunction : AggregateFunction
	{
		public CountAggregateFunction(bool serverSide) : base("COUNT", 11, serverSide)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return 1;
		}
	}

	/// <summary>COUNT_BIG: COUNT as a long (type 12).</summary>
	internal sealed class CountBigAggregateFunction : AggregateFunction
	{
		public CountBigAggregateFunction(bool serverSide) : base("COUNT_BIG", 12, serverSide)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return 1;
		}
	}
}
