using System;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Call SetConnection before CanExecute or CanExecuteCUD, because a check reads the connection
    /// through GetConnection. ResultInfo.None from either method means the capability is unknown or
    /// not applicable, not that the query is refused.
    /// </summary>
    public interface IQueryEvaluation
    {
        /// <summary>
        /// Check whether the query can be executed.
        /// Version == 9.0.* always returns IQueryEvaluationResult.getResultInfo() == ResultInfo.Complete
        /// </summary>
        /// <param name="query">query to check</param>
        /// <returns>query evaluation result</returns>
        IQueryEvaluationResult CanExecute(SQLQuery query);

        /// <summary>
        /// Check whether the query can be executed. Overriding will disable data modify queries
        /// Version == 10.0.* always returns IQueryEvaluationResult.getResultInfo() == ResultInfo.None
        /// </summary>
        /// <param name="query">query to check</param>
        /// <returns>query evaluation result</returns>
        IQueryEvaluationResult CanExecuteCUD(SQLQuery query);

        /// <summary>
        /// Returns the IConnection to use in canExecute implementation
        /// </summary>
        /// <returns>The IConnection to use in canExecute implementation</returns>
        IDataConnection GetConnection();

        /// <summary>
        /// Sets the setConnection attribute of the IQueryEvaluation object
        /// </summary>
        /// <param name="connection">the IConnection to use in canExecute implementation</param>
        void SetConnection(IDataConnection connection);
    }
}
