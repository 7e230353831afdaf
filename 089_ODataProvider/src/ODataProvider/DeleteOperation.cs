/*
 * Deletes entities for a SQL DELETE. A plain DELETE with no sub-select becomes one request whose
 * id comes from explicitId or from the WHERE criteria. That request is sent through
 * ExecuteWithCsrfRetry and one affected row is reported. Any other DELETE goes through
 * ExecuteBatch, where AddBatchRequest builds each row's key path and records the row's identifying
 * values in rows. SubmitBatch then passes rows on to WriteResultRows.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ODataProvider
{
    internal class DeleteOperation : SqlBatchWriter
    {
        public override void OnExecute(IStreamContext g)
        {
            // Initialize with the DELETE type must run before Payload, Connection and UseIdUrl are
            // read.
            base.Initialize(g, EvdeFen.Sql.StatementType.DELETE);

            EvdeFen.Sql.SqlParser n = (EvdeFen.Sql.SqlParser)g.GetObject("query");
            Payload.Set("useidurl", UseIdUrl.ToString());
            EvdeFen.Sql.TableInfo z = ODataRequestBuilder.GetTableInfo(Connection, g, Payload, n.GetStatement().GetTable().GetSchema(), n.GetStatement().GetTableName(), true);

            // The single-request path is taken only when there is a delete clause that does not
            // read its rows from a SELECT.
            if (n.GetDelete() != null && n.GetDelete().GetSelect() == null)
            {
                n.GetDelete().GetColumns();
                string aa = this.BuildFilterCondition(n.GetDelete().GetCriteria(), z, this.GetODataVersionNumber());

                // A non-empty explicitId overrides the filter built from the criteria.
                Payload.Set("id", !StringUtil.IsNullOrEmpty(explicitId) ? explicitId : aa);
                this.SetODataVersionHeader(Payload);
                this.SetFormatHeader(Payload, z);

                try {
                    this.ExecuteWithCsrfRetry(new ODataDelete(), null);
                } catch (ConnectorException @as) {
                    // These four server messages, which report a missing or malformed entity, are
                    // rethrown as InternalException with the same text; all other errors propagate
                    // unchanged.
                    if (StringUtil.GetMessage(@as).Contains("Resource not found for the segment") || StringUtil.GetMessage(@as).Contains("The specified entity does not exist.") || StringUtil.GetMessage(@as).Contains("Resource could not be discovered.") || StringUtil.GetMessage(@as).Contains("Id is malformed.")) {
                        throw new InternalException(StringUtil.GetMessage(@as));
                    }
                    throw;
                }

                // The affected row count is reported as "1" whatever the server returned.
                g.SetOutput("@affectedrows", "1");
                g.Finish();
                return;
            }

            this.ExecuteBatch(g);
        }

        protected internal override string GetBatchPrefix()
        {
            return StringUtil.Coalesce(Payload.Get(""), "DELETE");
        }

        protected internal override void SubmitBatch(BulkRowsManager g, DataRow2[] n)
        {
            // Passes the identifying values that AddBatchRequest gathered, one entry per batched
            // row.
            base.WriteResultRows(Session, g, propertyValues, n, UseIdUrl, this.rows);
        }

        protected internal override void AddBatchRequest(int g, string n, BatchRequestBuilder z, RowSource aa, ColumnBinding @as, string ba)
        {
            DataRow2 bb = ODataRequestBuilder.BuildKeyMessage(Session, aa, @as);
            string bc = BuildKeyPredicate(headerMap, Table, this.GetODataVersionNumber(), false, bb, "");
            // A caller-supplied path in ba wins; otherwise the path is the key predicate followed
            // by GetKeyPrefix().
            base.AddBatchRequest(g, n, z, aa, @as, StringUtil.Coalesce(ba, bc + GetKeyPrefix()));

            ArgumentList be = new ArgumentList();
            // With UseIdUrl, a row is recorded by its key predicate, and only when that predicate
            // is non-null. Otherwise each value in propertyValues is lowercased and looked up as a
            // column of the row, and the non-null column values are stored under that name.
            if (UseIdUrl)
            {
                if (bc != null)
                {
                    be.Set("Id", bc);
                }
            }
            else
            {
                KeyEnumerator bg = propertyValues.GetKeys();
                while (bg.HasNext())
                {
                    string bh = (string)bg.Next();
                    string bi = propertyValues.Get(bh);
                    if (aa.GetOrdinal(bi.ToLower()) > -1)
                    {
                        string bk = aa.GetStringValue(aa.GetOrdinal(bi.ToLower()));
                        if (bk != null)
                        {
                            be.Set(bi, bk);
                        }
                    }
                }
            }
            // An entry is added for every batched row, even when it holds no values.
            rows.Add(be);
        }

        protected internal string explicitId = "";
        /// <summary>
        /// Filled during batching and consumed by SubmitBatch.
        /// </summary>
        protected internal ObjectList rows = new ObjectList();
    }
}
