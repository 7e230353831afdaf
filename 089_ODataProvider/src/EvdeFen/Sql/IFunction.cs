using System;

namespace EvdeFen.Sql
{
    ///<summary>
    ///<p>Interface describes a function with its name, arguement count, and return data type. For
    ///example:
    ///CompositeFunction cf = new CompositeFunction("upper");
    ///int argCount = function.getMaxArgs();
    ///Object ret = null;
    /// switch (argCount) {
    /// case 0: ret = cf.invoke(); break;
    /// case 1: ret = cf.invoke(args[0]); break;
    /// }
    ///</p>
    /// @internal
    ///</summary>
    public interface IFunction
    {
        /// <summary>
        ///   evaluating the function using the supplied argument
        /// </summary>
        /// <param name="ctx">the evaluation Context to be used properly.</param>
        /// <param name="parameters">arguments to be used for execution of the functions.</param>
        /// <returns> the result of evaluation</returns>
        object Evaluate(FunctionEvaluationContext ctx, object[] parameters);
        /// <summary>
        /// prepare the parameters and return an IFunctionArg to be used for execution of the
        /// functions
        /// </summary>
        /// <param name="args">the parameters to be examined.</param>
        /// <returns>an IFunctionArg to be used for later execution of the functions</returns>
        IFunctionArg Prepare(IFunctionArg[] args);
        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns></returns>
        string GetName();
        /// <summary>
        /// Returns the java.sql.Types return data type of the function
        /// </summary>
        /// <returns></returns>
        int GetReturnDataType();
        /// <summary>
        /// Returns the maximum number of args the function supports
        /// </summary>
        /// <returns></returns>
        int GetMaxArgs();
        /// <summary>
        /// Returns the minimum number of args the function supports
        /// </summary>
        /// <returns></returns>
        int GetMinArgs();
        /// <summary>
        /// If the function to be handled at the execution of the backend query.
        /// </summary>
        /// <returns>true if it is </returns>
        bool IsServerSideFunction();
        /// <summary>
        /// If the function is an aggregation function. It would affect the result from groupBy sql clause.
        /// </summary>
        /// <returns></returns>
        bool IsAggregateFunction();
        /// <summary>
        /// whether it can be evaluated when it's value can be determined before the execution of the backend query.
        /// </summary>
        /// <returns>true if yes </returns>
        bool IsPreEvaluatable();
    }
}
