using System;
using ODataProvider;

namespace EvdeFen.Sql
{
  ///<summary>
  ///Defines interface for statement for executing query on the IDataConnection.
  ///Every implementation must have at least one public constructor which accepts
  ///the IDataConnection and SQLQuery.
  ///</summary>
    public interface IDataStatement
    {
        /// <summary>
        /// The statement is bound to the connection given to its constructor. An interface cannot
        /// enforce that constructor, so an implementation without it fails only when something
        /// tries to create it. SetTimeout and GetTimeout count seconds, whereas
        /// ITokenStore.AcquireLock counts milliseconds.
        /// </summary>
        IDataConnection GetConnection();

        ///<since> 2.3 </since>
        ///<summary>
        /// Get the Identifier of statement defined by User for CancelQuery and DataTable.Used to identify query.
        ///</summary>
        ///<returns>the user defined ID.</returns>
        ///<since> 2.3 </since>
        String GetUserStatementId();

        /// <since> 2.3 <since>
        /// <return> the maximum seconds will wait for the query execution to finish.
        /// <since> 2.3 </since>
        int GetTimeout();

        /// <since> 2.3 <since>
        /// <param name="timeout"> the maximum seconds will wait for the query execution to finish.
        /// <since> 2.3 </since>
        void SetTimeout(int timeout);

        ///<summary>
        ///Gets whether the query should be passed through to the data source.
        ///</summary>
        ///<return> the queryPassThrough </return>
        bool GetQueryPassThrough();

        ///<summary>
        ///Sets the flag, if <code>true</code>, will pass the query to the target database for execution, including inserts, updates, deletes, and selects.
        ///</summary>
        ///<param name="passThrough">whether to pass through query</param>
        void SetQueryPassThrough(bool passThrough);

        ///<summary>
        ///Gets the query.
        ///</summary>
        ///<return> the query to execute </return>
        SQLQuery GetQuery();

        ///<summary>
        ///Sets the query as SQLQuery instance to be sent to the data source.
        ///</summary>
        ///<param name="query"></param>
        void SetQuery(SQLQuery query);

        ///<summary>
        ///Gets the QueryParameterCollection.
        ///After execution, it returns the OUTPUT parameters if the execution has any.
        ///</summary>
        ///<return> the query parameters</return>
        ///<see> QueryParameterCollection </see>
        QueryParameterCollection GetQueryParameters();

        ///<summary>
        ///Sets the parameters to provide the input and take the output parameters for the query/stored procedure.
        ///</summary>
        ///<param name="parameters">the query paramerer collection.</param>
        void SetQueryParameters(QueryParameterCollection parameters);

        ///<summary>
        ///Closes the result set and its parent statement.
        ///It calls the ResultSet's close() method to close the result set of this statement, if either statement or result set has not been closed explicitly.
        /// Normally this method should be called when statement is not used.
        ///</summary>
        void Close();

        ///<since> 3.0 </since>
        ///<summary>
        ///Returns the names of the context variables defined on the current SQLQuery instance.
        ///If no context variables are defined on the current SQLQuery instance, a zero-length array is returned.
        ///Each name corresponds to value of one of the parameters passed into
        ///SetSQLContext(name, value). If there is no context variable named name,
        ///null is returned.  This method uses the query's SQLVariableScope to retrieve the variable names.</summary>
        String[] GetContextVariableNames();

        ///<since> 3.0 </since>
        ///<summary>
        ///Returns the value of the specified context variable.
        ///This method uses the query's SQLVariableScope to retrieve the variable.</summary>
        String GetContextVariableValue(String variableName);

        /// <summary>
        /// The names and values set here are the ones GetContextVariableNames lists and
        /// GetContextVariableValue returns. They live on the current SQLQuery, so after SetQuery
        /// with another query the variables of that query are seen instead. Values are strings, so
        /// callers format numbers and dates themselves before setting them.
        /// </summary>
        void SetContextVariable(String variableName, String variableValue);
    }
}
