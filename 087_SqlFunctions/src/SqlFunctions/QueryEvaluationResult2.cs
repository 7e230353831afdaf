namespace SqlFunctions
{
    /// <summary>
    /// This class defines the query evaluation result based on the support for in-memory query processing. It contains flags to indicate if some or all of the query is handled by data engine, in-memory processing, or a combination of both.
    /// </summary>
    internal class QueryEvaluationResult2 : EvdeFen.Sql.IQueryEvaluationResult
    {
        /// <summary>
        /// This flag indicates if all of the query can be handled by the database engine, or if only a portion of the query or requires in-memory processing.
        /// </summary>
        private EvdeFen.Sql.ResultInfo resultInfo;

        /// <summary>
        /// The elements of the query that are handled in-memory.
        /// </summary>
        private ItemList<object> unsupportedElements;

        // Detailed information about why the query could not be run on the database engine.
        private TypedHashtable<EvdeFen.Sql.OperationRank, ItemList<object>> unsupportedOperations;

        private TypedHashtable<object, object> executionTips;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="info">the level of completeness for database engine query support</param>
        public QueryEvaluationResult2(EvdeFen.Sql.ResultInfo info)
        {
            this.resultInfo = info;
        }

        public void MergeResultInfo(EvdeFen.Sql.ResultInfo t)
        {
            // The resulting order is None, then Partial, then Complete: a merge can only lower the
            // verdict, never raise it. Merging None always overwrites whatever was there.
            if (t == EvdeFen.Sql.ResultInfo.Partial)
            {
                // A partial result overrides a complete result
                if (this.resultInfo == EvdeFen.Sql.ResultInfo.None)
                {
                    return;
                }
            }
            else if (t == EvdeFen.Sql.ResultInfo.Complete)
            {
                // Complete never overrides None or Partial
                if (this.resultInfo == EvdeFen.Sql.ResultInfo.None || this.resultInfo == EvdeFen.Sql.ResultInfo.Partial)
                {
                    return;
                }
            }
            this.resultInfo = t;
        }

        public void SetUnsupportedElements(ItemList<object> l)
        {
            // The list is kept as passed, so later changes to it by the caller show through here.
            unsupportedElements = l;
        }

        public void SetUnsupportedOperations(TypedHashtable<EvdeFen.Sql.OperationRank, ItemList<object>> v)
        {
            unsupportedOperations = v;
        }

        public void SetExecutionTips(TypedHashtable<object, object> v3)
        {
            executionTips = v3;
        }

        public EvdeFen.Sql.ResultInfo GetResultInfo()
        {
            return this.resultInfo;
        }

        public EvdeFen.Sql.SQLQuery GetExecutableQuery()
        {
            // This result never supplies a rewritten query; callers always get null.
            return null;
        }

        public ItemList<object> GetUnsupportedElements()
        {
            return unsupportedElements;
        }

        public TypedHashtable<EvdeFen.Sql.OperationRank, ItemList<object>> GetUnsupportedOperations()
        {
            return unsupportedOperations;
        }

        public TypedHashtable<object, object> GetExecutionTips()
        {
            return executionTips;
        }
    }
}
