namespace EvdeFen.Sql {
    /// <summary>
    /// Identifier is 0 and the default. Reference is the last item, with value 15.
    /// </summary>
    public enum TokenKind
    {
        Identifier,
        Keyword,
        Parameter,
        Str,
        UnquotedStr,
        Number,
        Bool,
        Operator,
        Comment,
        Open,
        Close,
        Dot,
        Null,
        ESCInitiator, //the ODBC sequence initiator
        ESCTerminator //the ODBC sequnce terminator
        ,Reference //Atomic table/column name such as [GEO].[Hier1(L1)].conn_squirrel
    }
}
