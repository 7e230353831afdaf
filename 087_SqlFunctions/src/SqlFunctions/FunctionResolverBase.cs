/*
 * Abstract base for function resolvers that leaves lookup, registration, resolution and
 * server-side checks to subclasses and only stores the connection handed in through SetConnection.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    internal abstract class FunctionResolverBase : IFunctionResolver, ISupportConnection
    {
        /// <summary>
        /// Subclasses read this directly; it stays null until SetConnection runs.
        /// </summary>
        protected internal IDataConnection connection;

        public abstract IFunction ResolveFunction(SqlFormulaColumn column);

        public abstract IFunction Lookup(string name, int scope, string mode);

        public abstract void Register(IFunction function);

        public abstract bool IsServerSideFunction(SqlTable table, SqlFormulaColumn column);

        public void SetConnection(IDataConnection value)
        {
            connection = value;
        }

        public IDataConnection GetConnection()
        {
            return connection;
        }

        protected FunctionResolverBase()
        {
        }
    }
}
