/*
 * Implements LEAST, which returns the smallest argument according to the context's comparer.
 * Prepare works out the result's data type from the argument bindings so the type is known before
 * evaluation.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class LeastFunction : SqlFunctionBase
    {
        public LeastFunction() : base("LEAST", -99, 1, -1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            base.ValidateArgCount(args);
            // A single argument is returned as it is, even when null.
            if (args.Length == 1)
            {
                return args[0];
            }
            object least = args[0];
            IValueComparer comparer = context.GetComparer();
            for (int i = 1; i < args.Length; i++)
            {
                object value = args[i];
                // Only the arguments after the first are checked for null, and any null makes the
                // whole result null.
                if (IsNullValue(value))
                {
                    return null;
                }
                // Ties keep the earlier argument, because only a strictly smaller value replaces
                // it.
                if (comparer.Compare(value, least, ComparisonType.SMALLER))
                {
                    least = value;
                }
            }
            return least;
        }

        public override IFunctionArg Prepare(IFunctionArg[] args)
        {
            int[] types = new int[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // The dynamic binding's type is preferred over the static one. An argument with
                // neither binding keeps type 0.
                if (args[i].GetDynamicBinding() != null)
                {
                    types[i] = args[i].GetDynamicBinding().GetDataType();
                }
                else if (args[i].GetStaticBinding() != null)
                {
                    types[i] = args[i].GetStaticBinding().GetDataType();
                }
            }
            int type = ResolveResultType(types);
            MetaInfo metainfo = new MetaInfo(-1, "", "", "", "", GetName(), GetName(), type, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return new FunctionArgument(metainfo, null);
        }

        /// <summary>
        /// When every type is in the numeric set, the first code found in the order 7, 8, 15, 12,
        /// 11 wins: {11, 8} gives 8. Otherwise the result is 6, 5 or 17 only when every argument
        /// has that type, and 16 in all other cases.
        /// </summary>
        private static int ResolveResultType(int[] types)
        {
            int result = 16;
            if (AllNumeric(types))
            {
                foreach (int type in types)
                {
                    if (type == 7)
                    {
                        return 7;
                    }
                }
                foreach (int type in types)
                {
                    if (type == 8)
                    {
                        return 8;
                    }
                }
                foreach (int type in types)
                {
                    if (type == 15)
                    {
                        return 15;
                    }
                }
                foreach (int type in types)
                {
                    if (type == 12)
                    {
                        return 12;
                    }
                }
                foreach (int type in types)
                {
                    if (type == 11)
                    {
                        return 11;
                    }
                }
            }
            else
            {
                if (AllOfType(types, 6))
                {
                    return 6;
                }
                if (AllOfType(types, 5))
                {
                    return 5;
                }
                if (AllOfType(types, 17))
                {
                    return 17;
                }
                foreach (int type in types)
                {
                    if (type == 16)
                    {
                        return 16;
                    }
                }
            }
            // This is reached, for example, when every numeric code is 10, and it gives 16.
            return result;
        }

        /// <summary>
        /// An empty array counts as numeric.
        /// </summary>
        private static bool AllNumeric(int[] types)
        {
            foreach (int type in types)
            {
                if (type != 12 && type != 7 && type != 15 && type != 8 && type != 11 && type != 10)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// An empty array matches any type.
        /// </summary>
        private static bool AllOfType(int[] types, int testType)
        {
            foreach (int type in types)
            {
                if (type != testType)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
