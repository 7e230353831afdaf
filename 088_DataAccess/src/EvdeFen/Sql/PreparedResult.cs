namespace EvdeFen.Sql
{
    /// <summary>
    /// Holds prepared result that contains Columns and Parameters metadata.
    /// </summary>
    public class PreparedResult {
        /// <summary>
        /// Holds the arrays given to the constructor, not copies; callers get those same arrays
        /// back from the getters below.
        /// </summary>
        private readonly MetaInfo[] Columns;
        private readonly PreparedParameterInfo[] Parameters;

        /// <param name="columns">must not be null.</param>
        /// <param name="parameters">must not be null.</param>
        public PreparedResult(MetaInfo[] columns, PreparedParameterInfo[] parameters) {
            Columns = columns;
            Parameters = parameters;
        }

        /// <summary>
        /// Returns columns.
        /// </summary>
        public virtual MetaInfo[] GetColumns() {
            return Columns;
        }

        /// <summary>
        /// Returns parameters.
        /// </summary>
        public virtual PreparedParameterInfo[] GetParameters() {
            return Parameters;
        }
    }
}
