/*
 * Abstract base for function resolvers that only adds connection storage. SetConnection keeps the
 * connection in a protected field that subclasses read directly, GetConnection returns it, and all
 * four resolver operations are left to subclasses.
 */
using EvdeFen.Sql;

namespace DataAccess
{
internal abstract class FunctionResolverBase2 : IFunctionResolver, ISupportConnection
{
    protected internal IDataConnection dataConnection;

    public abstract IFunction ResolveFunction(SqlFormulaColumn p0);

    public abstract IFunction Lookup(string p0, int p1, string p2);

    public abstract void Register(IFunction p0);

    public abstract bool IsServerSideFunction(SqlTable p0, SqlFormulaColumn p1);

    public void SetConnection(IDataConnection connection)
    {
        this.dataConnection = connection;
    }

    public IDataConnection GetConnection()
    {
        return this.dataConnection;
    }
}
}
