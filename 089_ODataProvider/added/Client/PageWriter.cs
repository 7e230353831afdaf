namespace ODataProvider {
    /// <summary>Where a reader hands the next page's token (ODataTableReader's OaL: WritePageEntry's "rowsRead|url"), 087's
    /// IIdentifierSink.Accept: 087's PagedResultProvider.Accept has the body of 089's PagedResultProvider.WriteTextLine (an
    /// empty token ignored, else the data provider's or the count provider's pages asked), so OaL is WriteTextLine.</summary>
    internal interface PageWriter : ITextWriter {
        void OaL(string token) { WriteTextLine(token); }
    }

    /// <summary>The base of the driver's page readers (087's PageProviderBase, which implements the same three interfaces
    /// as its PagedResultProvider, here IResultSet2, PageWriter and ITextWriter). What PagedResultProvider and
    /// ODataTableReader call on it: s the reader's script context (PagedResultProvider puts itself in it as
    /// "pageprovider", as 087 puts it in the provider's services), V its query (087's query), OaL its WriteTextLine.
    /// Nothing in 089 makes a page reader; its one subclass is ParallelPageReader (src/ODataProvider/ParallelPageReader.Support.cs).</summary>
    internal abstract partial class PageReaderBase : IResultSet2, PageWriter, ITextWriter {
        public IStreamContext s;
        public EvdeFen.Sql.SQLQuery V;

        public void OaL(string token) { WriteTextLine(token); }

        public abstract void WriteTextLine(string token);
        public abstract void Advance();
        public abstract bool HasRows();
        public abstract string GetCurrentText();
        public abstract ItemList2<DataRow2> GetRowsCurrent();
        public abstract ItemList2<DataRow2> GetRowsNext();
        public abstract ColumnSet GetResultRow();
        public abstract System.Exception GetError();
    }

    /// <summary>The prefetching page reader that PagedResultProvider.RequestPages asks for as many pages as it has free
    /// slots (087's PrefetchingPageReader at the same place): i its MaxConcurrency, a its ActiveTokens.</summary>
    internal abstract class PrefetchingPageReader : PageReaderBase {
        public int i;
        public System.Collections.Generic.List<string> a = new System.Collections.Generic.List<string>();
    }
}
