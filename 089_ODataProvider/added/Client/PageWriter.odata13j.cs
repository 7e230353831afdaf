namespace ODataProvider {
    /// <summary>Where ODataTableReader writes the next page's token (OaL, its only member: WritePageEntry's
    /// "rowsRead|url"). Its implementer PagedResultProvider writes a token only as ITextWriter.WriteTextLine, which
    /// ODataTableReader calls on it at the same places (088's twin ClientPagingCursor reads SetNextPage so).</summary>
    internal interface PageWriter : ITextWriter {
        void OaL(string token) { WriteTextLine(token); }
    }
}
