namespace EvdeFen.Sql
{
    /// <summary>
    /// Previous and Absolute move the cursor backward or to a given row, so an implementation must
    /// keep the rows it has passed or be able to fetch them again.
    /// </summary>
    public interface IResultSet
    {
        ///<summary> 
        /// Moves the cursor to the previous row in this Result Set object.
        /// </summary>
        bool Previous();

        ///<summary> 
        /// Moves the cursor down one row from its current position.
        /// </summary>
        bool Next();

        ///<summary> 
        /// Moves the cursor to the given row number in this Result Set object. 
        /// </summary>
        ///<param name="row"> The row.</param>
        bool Absolute(int row);
        /// <summary>
        /// IDataStatement.Close calls this if the result set has not already been closed.
        /// </summary>
        void Close();

        /// <summary>
        /// get the result meta data even the ResultSet is empty.
        /// </summary>
        /// <returns>array of ColumnInfo</returns>
        /// <since>8.0.3</since>
        ColumnInfo[] GetMetadata();
        /// <summary>
        /// Returns the value as stored. Use the overload with dataType when a specific type code is
        /// needed.
        /// </summary>
        object GetValue(int colIndex);
        object GetValue(int colIndex, int dataType);
        int GetColumnCount();
        int GetRowsAffected();
        /// <summary>
        /// Watchers registered here receive OnNextPage and OnPageEnd as the result moves between
        /// pages.
        /// </summary>
        void AddNextPageWatcher(INextPageWatcher watcher);
    }
}
