/*
 * Common base for the SQL functions. It stores a name, a return type code and argument-count
 * bounds, and supplies default IFunction answers. Prepare folds a call whose arguments are all
 * statically bound into a constant by calling the subclass's Evaluate with a null context;
 * otherwise it returns a binding that describes the result column. Subclasses call
 * ValidateArguments and IsNullArgument at the top of Evaluate and share one static converter.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider
{
    abstract class SqlFunctionBase : IFunction
    {
        private readonly string _name;
        private readonly int _type;
        private readonly int _minArgs;
        private readonly int _maxArgs;
        
        
        public SqlFunctionBase(String name, int type, int minargs, int maxargs)
        {
            this._name = name;
            this._type = type;
            this._minArgs = minargs;
            this._maxArgs = maxargs;
        }

        public string GetName()
        {
            return _name;
        }

        public virtual int[] GetArgumentTypes()
        {
            return null;
        }

        public int GetReturnDataType()
        {
            return _type;
        }

        public virtual bool RequiresRowContext()
        {
            return false;
        }

        public int GetMaxArgs()
        {
            return _maxArgs;
        }

        public int GetMinArgs()
        {
            return _minArgs;
        }

        public virtual bool IsPreEvaluatable()
        {
            return true;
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
            // Counts the leading arguments that have a static binding, stopping at the first
            // argument that is null or unbound.
            int pre = 0;
            for (; pre < args.Length; pre++)
            {
                if (args[pre] == null || args[pre].GetStaticBinding() == null)
                    break;
            }

            // Only a non-empty, fully bound argument list is folded; zero-argument calls always
            // take the path below.
            if (args.Length == pre && args.Length > 0)
            {
                
                

                object[] vals = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    vals [i]= SqlUtilities.GetObjectFromSqlValue(args[i].GetStaticBinding());
                }
                // Evaluate runs with a null context here, so any subclass reached through Prepare
                // must not depend on it.
                object result = Evaluate(null, vals);
                return new FunctionBinding(null, new SqlValue(SqlValue.FromObject(result).GetValueType(), result, null));
            }

            // The result column is named after the function and typed with the return type code
            // passed to the constructor.
            return new FunctionBinding(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), GetReturnDataType(), 0, 0,0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }

        public abstract object Evaluate(FunctionEvaluationContext context, object[] args);

        protected void ValidateArguments(object[] args)
        {
            int num = args == null ? 0 : args.Length;

            // Equal bounds demand exactly that many arguments, for the counts handled below.
            if (_minArgs == _maxArgs)
            {
                if (_minArgs == 0 && num != 0)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("No parameters are accepted."));
                if (_minArgs == 1 && num != 1)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("You must set one parameter."));
                if (_minArgs == 2 && num != 2)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Two parameters are required."));
                if (_minArgs == 3 && num != 3)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("You must set three parameters."));
                if (_minArgs == 4 && num != 4)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("You must set four parameters."));
                if (_minArgs == 5 && num != 5)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("You must set five parameters."));
                if (_minArgs == 7 && num != 7)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("You must set seven parameters."));
                if (_minArgs == 8 && num != 8)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Eight parameters are required."));
            }
            else
            {
                // A bound of -1 turns that side of the check off. With bounds 2 and 3, one
                // argument or four arguments throw.
                if (_minArgs > -1 && num < _minArgs)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("You must set {0} to {1} parameters.", _minArgs, _maxArgs));

                if (_maxArgs > -1 && num > _maxArgs)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("You must set {0} to {1} parameters.", _minArgs, _maxArgs));
            }

        }

        protected bool IsNullArgument(object val) 
        {
            if (val == null)
                return true;
            // Both a CLR null and a SqlValue whose type is NULL count as null.
            return (val is SqlValue && ((SqlValue)val).GetValueType() == SqlValueType.NULL);
        }

        protected Object ToFiniteOrNull(double val)
        {
            // NaN and infinities become null; any finite value is returned boxed as a double.
            if (Double.IsNaN(val) || Double.IsInfinity(val))
                return null;
            return val;
        }

        /// <summary>
        /// One static converter instance is shared by every function class deriving from this base.
        /// </summary>
        protected static ValueConverter2 converter = new ValueConverter2();

        protected bool GetBoolDbOption(IDataConnection conn, DbOptions key, bool defaultValue)
        {
            object val = conn.GetDbOption(key);
            // Missing or non-bool option values fall back to defaultValue.
            if (val is bool)
                return (bool)val;
            else
                return defaultValue;
        }

    }
}
