namespace EvdeFen.Sql {
    ///<summary>
    /// Instance of object of this type describes other elements of the query, such as where,
    /// join, order by etc. This can be used when building a query, and finding which elements
    /// are supported by the DataConnection.
    ///</summary>
    public enum OperationRank
    {
        /// <summary>
        /// NoTableSelectListItem is first, so it is 0 and the default. None is 1, not 0, and a
        /// zeroed field therefore does not read as None.
        /// </summary>
        NoTableSelectListItem,
        None,
        Where,
        Join,
        Grouping,
        Having,
        OrderBy,
        Limit,
        Offset,
        SubSelect,
        Union,
        SelectListItem,
        Full
    }
}
