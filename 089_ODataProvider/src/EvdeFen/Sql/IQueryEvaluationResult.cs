using ODataProvider;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Complete means the source handles the whole query, Partial only part of it, and None that
    /// nothing is known or it does not apply.
    /// </summary>
    public enum ResultInfo {
        Complete,
        None,
        Partial
    }

    /// <summary>
    /// When the result is Partial, the part the source can run comes from GetExecutableQuery, which
    /// may be null when there is nothing left to execute. GetUnsupportedElements lists the
    /// remaining elements, and GetUnsupportedOperations groups them by OperationRank.
    /// GetUnsupportedElements returns null rather than an empty list when everything is supported,
    /// so test for null before iterating.
    /// </summary>
    public interface IQueryEvaluationResult
    {
        ///   <summary>
        /// Returns information regarding the amount of query processing the data source can do;
        /// If information is not or can not be known or is not applicable is corresponds to
        /// ResultInfo.None;
        /// </summary>
        /// <returns>Information regarding the amount of query processing the data source can do</returns>
        ResultInfo GetResultInfo();
        ///   <summary>
        /// Returns the executable portion of the query as an IQuery;
        /// </summary>
        /// <returns>
        ///  The executable portion of the query, or null if there is no query to execute or
        ///  source is already evaluated
        /// </returns>
        SQLQuery GetExecutableQuery();
        ///   <summary>
        /// Returns list of elements in the query to be executed that are not supported by the DataSource;
        /// It is a good idea to use object-ids or clones of elements and is left to the designer;
        /// Return null if there are no unsupported elements.
        /// </summary>
        /// <returns>
        /// List of the query to be executed that are not supported by the DataSource
        /// </returns>
        ItemList2<object> GetUnsupportedElements();

        ///   <summary>
        /// Get the list with unsupported operations
        /// </summary>
        /// <returns>
        /// list with unsupported operations
        /// </returns>
        KeyValueMap<OperationRank, ItemList2<object>> GetUnsupportedOperations();
        ///   <summary>
        /// Returns list of elements in the input query, which can not be executed in the datasource
        /// </summary>
        /// <returns>
        /// list of elements in the input query, which can not be executed in the datasource
        /// </returns>
        KeyValueMap<object, object> GetExecutionTips();
    }
}
