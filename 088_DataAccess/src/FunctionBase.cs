using System;

using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// Common base for SQL functions. It stores the name, result type and argument-count range. A
    /// result type of -99 means the type is derived from the arguments in Prepare.
    /// </summary>
    internal abstract partial class FunctionBase : IFunction
    {
        private readonly string functionName;
        private readonly int returnType;
        private readonly int minArgCount;
        private readonly int maxArgCount;
        abstract public object Evaluate(FunctionEvaluationContext context, object[] args);

        public FunctionBase(string name, int resultType, int minArgs, int maxArgs)
        {
            functionName = name;
            returnType = resultType;
            minArgCount = minArgs;
            maxArgCount = maxArgs;
        }

        public string GetName()
        {
            return functionName;
        }

        public int GetReturnDataType()
        {
            return returnType;
        }

        public int GetMaxArgs()
        {
            return maxArgCount;
        }

        public int GetMinArgs()
        {
            return minArgCount;
        }

        public virtual bool IsServerSideFunction()
        {
            return false;
        }

        public virtual bool IsAggregateFunction()
        {
            return false;
        }

        /// <summary>
        /// Works out the result column type. Aggregates with type -99 take their argument's type
        /// and widen it by function name. All other functions use the declared type.
        /// </summary>
        public virtual IFunctionArg Prepare(IFunctionArg[] args)
        {
            int resultType = GetReturnDataType();
            if (resultType == -99 && IsAggregateFunction())
            {
                // A derived-type aggregate requires exactly one argument.
                if (args.Length != 1)
                    throw ErrorFactory3.Y("Function", ErrorFactory3.E("Wrong list of parameters in the aggregate function {0}", new object[]{GetName()}));

                // The static binding takes precedence over the dynamic binding. If neither exists,
                // the type stays -99.
                if (args[0].GetStaticBinding() != null)
                    resultType = args[0].GetStaticBinding().GetDataType();
                else if (args[0].GetDynamicBinding() != null)
                    resultType = args[0].GetDynamicBinding().GetDataType();

                if (StringUtil.Iq("SUM", GetName()))
                {
                    // SUM widens its type to avoid overflow. Type 2 becomes 11, and types 10 and
                    // 11 become 12. Any other type is kept.
                    if (resultType == 2)
                        resultType = 11;
                    else if (resultType == 10 || resultType == 11)
                        resultType = 12;
                }
                else if (StringUtil.Iq("AVG", GetName()) || StringUtil.Iq("MEDIAN", GetName()))
                {
                    // AVG and MEDIAN keep types 5 to 7 and type 17. Every other type becomes type
                    // 8, so an integer average becomes type 8.
                    if ((resultType < 5 || resultType > 7) && resultType != 17)
                        resultType = 8;
                }
                else if (StringUtil.Iq("COUNT", GetName()))
                {
                    // COUNT always yields type 11, whatever the argument type.
                    resultType = 11;
                }

                return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), resultType,
                    0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            }
            else
                return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), resultType,
                    0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }

        public virtual bool IsPreEvaluatable()
        {
            return true;
        }
    }
}
