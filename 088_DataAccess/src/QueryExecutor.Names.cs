namespace DataAccess
{
    /// <summary>
    /// The statement executor's parameters and initialised flag under the names its subclasses use (iva: the
    /// parameters that the executors hand to ExecuteQuery and bind, ivg: the flag under which the sys_connection
    /// permission is checked, as 087's MDTable checks it under IsInitialized).
    /// </summary>
    internal abstract partial class QueryExecutor
    {
        protected internal EvdeFen.Sql.QueryParameterCollection iva { get { return Parameters; } set { Parameters = value; } }
        protected internal bool ivg { get { return Initialized; } set { Initialized = value; } }
    }
}
