/*
 * Inserts entities for a SQL INSERT. A single VALUES insert is sent at once through ExecuteUpdate.
 * An INSERT with a SELECT, or with no statement, goes through ExecuteBatch, with ETags turned off
 * and the collection href taken from Payload or table metadata. AddBatchRequest gives each batched
 * row its own path, and OnBeforeSend sets the repeat path for XML responses.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    internal class InsertOperation : SqlBatchWriter
    {
        protected internal string customHref;
        protected internal string batchHref;
        protected internal SqlParser parser;

        protected internal override string GetBatchPrefix()
        {
            return StringUtil.Coalesce(Payload.Get(""), "POST");
        }

        public override void OnExecute(IStreamContext g)
        {
            this.Initialize(g, StatementType.INSERT);
            parser = (SqlParser)g.GetObject("query");
            Payload.Set("useidurl", UseIdUrl.ToString());

            // This flag is true when there is no statement or the rows come from a SELECT, and
            // only then is the batch path used.
            ignoreErrors = Statement == null || ((SqlXsertStatement)Statement).GetSelect() != null;

            if (!ignoreErrors)
            {
                ExecuteUpdate(g, columnsByName, new ODataQuery(), basePath, insertPayload, "", "insert", null);
                return;
            }

            // A batch_tablehref value in Payload takes priority over the table's TableHref
            // metadata.
            this.batchHref = StringUtil.Coalesce(Payload.Get("batch_tablehref"), Table.GetExtraInfo("other:TableHref"));
            UseEtags = false;
            this.ExecuteBatch(g);
        }

        protected internal override void AddBatchRequest(int g, string z, BatchRequestBuilder aa, RowSource @as, ColumnBinding ba, string bb)
        {
            string bc = GetKeyPrefixFor(@as);
            // A non-empty customHref replaces batchHref. The row's key prefix follows, then "/"
            // when TrailingSlash is set, e.g. "Orders" + prefix + "/".
            string be = (!StringUtil.IsNullOrEmpty(customHref) ? customHref : this.batchHref) + bc + (TrailingSlash ? "/" : "");
            // A path already given in bb is kept; the built path is used only when bb is null or
            // empty.
            base.AddBatchRequest(g, z, aa, @as, ba, StringUtil.Coalesce(bb, be));
        }

        protected internal override string BuildBody(string g, RowSource z, ColumnBinding aa)
        {
            // The body is produced by BuildRequestUrl, with true as the final argument.
            return BuildRequestUrl(g, z, aa, true);
        }

        protected internal override void OnBeforeSend()
        {
            EvdeFen.Sql.TableInfo g = ODataRequestBuilder.GetTableInfo(Connection, Session, Payload, Statement.GetTable().GetSchema(), Statement.GetTableName(), true);
            // For XML content, results are read from the entry/content/properties element path.
            if (GetContentType(g).Contains("xml"))
            {
                Payload.Set("RepeatPath", "/entry/content/properties");
            }
        }

        internal KeyValueMap<string, EvdeFen.Sql.ColumnInfo> columnsByName = new KeyValueMap<string, EvdeFen.Sql.ColumnInfo>();
        protected internal string insertPayload = "";
        protected internal string basePath = "";
        protected internal bool TrailingSlash = true;
    }
}
