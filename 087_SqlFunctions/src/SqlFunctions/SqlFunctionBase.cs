/*
 * Base class for the SQL functions. It stores a name, a return data type code and the minimum and
 * maximum argument counts, and gives default answers to the IFunction queries. Prepare either runs
 * Evaluate at once with a null context when every argument has a static binding, wrapping the
 * result as a constant, or returns a metadata argument built from the function's name and return
 * type. Subclasses supply Evaluate and use the protected helpers for argument counts and null
 * checks.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
    internal abstract class SqlFunctionBase : IFunction {
        /// <summary>
        /// One converter shared by every function class and every thread.
        /// </summary>
        protected static ValueConverter Converter = new ValueConverter();

        readonly String name;
        readonly int returnDataType;
        readonly int minArgs;
        readonly int maxArgs;

        public SqlFunctionBase(String name, int returnDataType, int minArgs, 
            int maxArgs) {
            this.name = name;
            this.returnDataType = returnDataType;
            this.minArgs = minArgs;
            this.maxArgs = maxArgs;
        }

        public String GetName() {
            return name;
        }
        public virtual int[] GetArgumentTypes() {
            return null;
        }
        public int GetReturnDataType() {
            return returnDataType;
        }
        public virtual bool IsRowDependent() {
            return false;
        }
        public int GetMaxArgs() {
            return maxArgs;
        }
        public int GetMinArgs() {
            return minArgs;
        }
        public virtual bool IsPreEvaluatable() {
            return true;
        }
        public virtual bool IsServerSideFunction() {
            return false;
        }
        public virtual bool IsAggregateFunction() {
            return false;
        }

        /// <summary>
        /// Finds the first argument that is null or has no static binding; j equals the argument
        /// count only when there is no such argument.
        /// </summary>
        public virtual IFunctionArg Prepare(IFunctionArg[] arguments) {

            int j = 0;
            for(; j < arguments.Length; j++) {

                if(arguments[j] == null || arguments[j].GetStaticBinding() == null) {
                    break;
                }
            }


            // Folding needs at least one argument, so a zero-argument call always takes the
            // metadata path. A call whose arguments all have static bindings folds; any argument
            // without a static binding sends the call to the metadata path.
            if(arguments.Length == j && arguments.Length != 0) {
                var paramArray = new Object[arguments.Length];
                for(int j2 = 0; j2 < arguments.Length; j2++) {
                    paramArray[j2] = SqlUtilities.GetObjectFromSqlValue(arguments[j2].GetStaticBinding());
                }


                // Evaluate gets a null context here, so a function folded this way must not rely
                // on the context. Any exception Evaluate throws propagates out of Prepare.
                var binding = Evaluate(null, paramArray);
                return new FunctionArgument(null, new SqlValue(GetReturnDataType(), binding, (SourceDataTimeFormats)null));

            } else {
                // GetName is passed for both name slots, alongside the declared return data type.
                return new FunctionArgument(new MetaInfo(-1,
                                            "",
                                            "",
                                            "",
                                            "",
                                            GetName(),
                                            GetName(),
                                            GetReturnDataType(),
                                            0, 0, 0, 0,
                                            false,
                                            false,
                                            false,
                                            true,
                                            true,
                                            false,
                                            false,
                                            null, null, null), null);
            }
        }

        public abstract Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args);

        /// <summary>
        /// When both bounds are equal, the count is compared with a fixed set of values, each with
        /// its own message. Otherwise a bound of -1 switches that side off. Example: bounds 1 and 2
        /// with three arguments throw "You must set 1 to 2 parameters.".
        /// </summary>
        protected void ValidateArgCount(Object[] args) {
            // A null array counts as zero arguments.
            int argCount = args == null ? 0 : args.Length;

            if(minArgs == maxArgs) {
                if(minArgs == 0 && argCount != 0) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("No parameters are accepted."));
                }

                if(minArgs == 1 && argCount != 1) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set one parameter."));
                }

                if(minArgs == 2 && argCount != 2) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Two parameters are required."));
                }

                if(minArgs == 3 && argCount != 3) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set three parameters."));
                }

                if(minArgs == 4 && argCount != 4) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set four parameters."));
                }

                if(minArgs == 5 && argCount != 5) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set five parameters."));
                }

                if(minArgs == 7 && argCount != 7) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set seven parameters."));
                }

                if(minArgs == 8 && argCount != 8) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Eight parameters are required."));
                }
            } else {
                if(minArgs > -1 && argCount < minArgs) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set {0} to {1} parameters.", minArgs, maxArgs));
                }

                if(maxArgs > -1 && argCount > maxArgs) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set {0} to {1} parameters.", minArgs, maxArgs));

                }
            }
        }

        /// <summary>
        /// A plain null reference and a SqlValue whose type is NULL both count as null.
        /// </summary>
        protected bool IsNullValue(Object value) {
            if(value == null) {
                return true;
            }

            if(value is SqlValue && ((SqlValue)value).GetValueType() == SqlValueType.NULL) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// NaN and both infinities become null; any other double is returned boxed.
        /// </summary>
        protected Object NullIfNotFinite(double value) {

            if(double.IsNaN(value) || double.IsInfinity(value)) {
                return null;
            }

            return value;
        }

        /// <summary>
        /// The option's value is used only when it is a bool; null or any other type gives
        /// defaultValue.
        /// </summary>
        protected bool GetBoolDbOption(IDataConnection connection, DbOptions option,
                         bool defaultValue) {

            var dboptions = connection.GetDbOption(option);
            if(dboptions is bool) {
                return (bool)dboptions;
            } else {
                return defaultValue;
            }
        }
    }
}
