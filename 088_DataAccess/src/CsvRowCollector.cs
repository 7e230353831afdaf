namespace DataAccess {
    using EvdeFen.Sql;
    
    /// <summary>
    /// Collects the parsed values into rows.
    /// </summary>
    internal sealed class CsvRowCollector : IIdleHandler {
        /// <summary>
        /// Store columns for each row.
        /// </summary>
        private ItemList<ObjectList> rows;
        
        /// <summary>
        /// Store the columns of the current row.
        /// </summary>
        private ObjectList row;
        
        /// <summary>
        /// Add text as column data.
        /// </summary>
        /// <param name="text">Text.</param>
        public void OnIdle(string text) {
            // The row is created on the first value, so a row with no values stays null.
            if (this.row == null) this.row = new ObjectList();
            this.row.Add(text);
        }

        /// <summary>
        /// Finish a row.
        /// </summary>
        public void ResumeIdle() {
            if (this.rows == null) this.rows = new ItemList<ObjectList>();
            this.rows.Add(this.row);
            this.row = null;
        }

        /// <summary>
        /// This returns null when no row was ever finished.
        /// </summary>
        public ItemList<ObjectList> GetRows() {
            return this.rows;
        }
    }
}
