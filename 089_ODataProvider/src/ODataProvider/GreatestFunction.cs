/*
 * Implements GREATEST, which returns the largest of its arguments according to the context's
 * comparer. When more than one argument is given, a null first argument, or any null-like later
 * one, makes the result null. Prepare precomputes the result type code from each argument's
 * binding through GetResultType. That method prefers certain numeric codes when every argument is
 * numeric, and otherwise needs all arguments to share one code.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class GreatestFunction : SqlFunctionBase {
        public GreatestFunction()
            : base("GREATEST", -99, 1, -1) {
        } // GreatestFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            // A lone argument is returned as it is, null included.
            if (args.Length == 1) {
                return args[0];
            }
            object greatest = args[0];
            if (greatest == null) {
                return null;
            }
            IValueComparer comparer = context.GetComparer();
            for (int i = 1; i < args.Length; i++) {
                object candidate = args[i];
                if (IsNullArgument(candidate)) {
                    return null;
                }
                // Compare returns an object, and only a true result replaces the current maximum.
                // Ties therefore keep the earlier argument, and a null comparison leaves the
                // current maximum in place.
                object comparison = comparer.Compare(candidate, greatest, ComparisonType.BIGGER);
                if (comparison != null && ((bool) comparison)) {
                    greatest = candidate;
                }
            }
            return greatest;
        } // Evaluate

        /// <summary>
        /// A dynamic binding's type wins over a static one. An argument with neither leaves 0 in
        /// its slot, which makes AllNumericTypes false.
        /// </summary>
        public override IFunctionArg Prepare(IFunctionArg[] args) {
            int[] types = new int[args.Length];
            for (int i = 0; i < args.Length; i++) {
                if (args[i].GetDynamicBinding() != null) {
                    types[i] = args[i].GetDynamicBinding().GetDataType();
                } else {
                    if (args[i].GetStaticBinding() != null) {
                        types[i] = args[i].GetStaticBinding().GetDataType();
                    }
                }
            }
            int dataType = GetResultType(types);
            return new FunctionBinding(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        } // Prepare

        /// <summary>
        /// For all-numeric lists, the first code present in the order 7, 8, 15, 12, 11 wins, so
        /// {11, 8} gives 8. A list of only 10s, or an empty list, falls through to 16. For other
        /// lists, one made entirely of 6, 5 or 17 keeps that code, and anything else gives 16.
        /// </summary>
        private static int GetResultType(int[] types) {
            int result = 16;
            if (AllNumericTypes(types)) {
                foreach (int type in types) {
                    if (type == 7) {
                        return 7;
                    }
                }
                foreach (int type in types) {
                    if (type == 8) {
                        return 8;
                    }
                }
                foreach (int type in types) {
                    if (type == 15) {
                        return 15;
                    }
                }
                foreach (int type in types) {
                    if (type == 12) {
                        return 12;
                    }
                }
                foreach (int type in types) {
                    if (type == 11) {
                        return 11;
                    }
                }
            } else {
                if (AllOfType(types, 6)) {
                    return 6;
                }
                if (AllOfType(types, 5)) {
                    return 5;
                }
                if (AllOfType(types, 17)) {
                    return 17;
                }
                foreach (int type in types) {
                    if (type == 16) {
                        return 16;
                    }
                }
            }
            return result;
        } // GetResultType

        /// <summary>
        /// True when every code is one of 12, 7, 15, 8, 11 or 10. An empty array counts as all
        /// numeric.
        /// </summary>
        private static bool AllNumericTypes(int[] types) {
            foreach (int type in types) {
                if (type != 12 && type != 7 && type != 15 && type != 8 && type != 11 && type != 10) {
                    return false;
                }
            }
            return true;
        } // AllNumericTypes

        /// <summary>
        /// An empty array returns true for any expected code.
        /// </summary>
        private static bool AllOfType(int[] types, int expected) {
            foreach (int type in types) {
                if (type != expected) {
                    return false;
                }
            }
            return true;
        } // AllOfType
    } // GreatestFunction
}
