using System;

using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
    // Summary:
    //     Implements the MelmeTro.CSVV3OPS.Read operation
    internal class SelectOperation : CsvOperationBase, MelmeTro.MIRORELOperation, MelmeTro.MIRORELCallback
    {
        /// <summary>
        /// Without paging, the row iterator is cached under ITERATOR plus the aggregate key. A
        /// later call with the same key keeps reading from where the last page stopped.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext rsbcontext)
        {
            Initialize(rsbcontext);

            String aggregateKey = StringUtil2.kq(Item.GetAttr("@AggregateKey"), "");
            bool enablePaging = StringUtil2.kd(Item.GetAttr("EnablePaging"), false);

            StateStore2 stateCache = (StateStore2)Context.GetObject("StateStore");
            string switchIt = "ITERATOR" + aggregateKey;
            IteratorHolder iterator = (IteratorHolder)stateCache.nmz(switchIt);

            if (iterator != null && !enablePaging)
            {
                PushRows(iterator.Iterator, stateCache, switchIt);
                return;
            }

            // Internal property to only return next page param based on configuration
            Item.SetAttr("pushrowsnext", enablePaging ? "FALSE" : "TRUE");

            SqlStatement tableStmt = Statement.GetStatement();
            ColumnInfo[] columnsInfo = ProviderUtilities.FetchColumns(Connection, Connection.GetCatalogName(), StringUtil2.kq(Context.GetInput("SchemaName"), Connection.GetSchemaName()), tableStmt.GetTableName());
            String uri = Context.GetInput("URI");
            // The URI input takes priority. When it is missing, the first column's other:uri is
            // used, which fails if the table has no columns.
            String infoUri = uri != null ? uri : columnsInfo[0].GetExtraInfo("other:uri");
            for (int i = 0; i < columnsInfo.Length; i++)
            {
                // Each column pair goes under the same colname# and datatype# attribute names on
                // every pass.
                Item.SetAttr("colname#", columnsInfo[i].GetColumnName());
                Item.SetAttr("datatype#", TimeConstants.nbR(columnsInfo[i].GetDataType()));
            }
            Item.SetAttr("ColumnsFromRSD", StringUtil2.Tc(isTablePredefinedInRSD(tableStmt)));
            Item.SetAttr("URI", infoUri);
            Item.SetAttr("query:table", tableStmt.GetTable().GetName());

            // Set the limit value if not filtering on the client side to ensure we get back the desired # of rows while not filter-blind
            if (Statement != null && Statement.GetSelect() != null && Statement.GetSelect().GetCriteria() == null)
            {
                // The reader is asked for limit plus offset rows so the offset can be skipped
                // afterwards. For example, LIMIT 10 OFFSET 20 sets limit 30. A negative offset
                // counts as 0.
                Item.SetAttr("limit", "" + (Statement.GetSelect().GetLimit() + Math.Max(Statement.GetSelect().GetOffset(), 0)));
            }


            if (enablePaging)
            {
                Context.Call("MELMETRO.CSVV3OPS.CSVREAD", Item, this);
            }
            else
            {
                IteratorHolder newIt = new IteratorHolder();
                newIt.Iterator = Context.Iterate("MELMETRO.CSVV3OPS.CSVREAD", Item);

                // The queue holds five pages of rows.
                newIt.Iterator.SetQueueSize(PageSize * 5);
                newIt.Iterator.SetOverflowPolicy(1);
                newIt.Iterator.SetTimeout(StringUtil2.kW(Context.GetInput("Timeout"), 120));

                // Store iterator so any connections reusing it can pick up where the original left off.
                stateCache.fd(switchIt, newIt);

                PushRows(newIt.Iterator, stateCache, switchIt);
            }
        }

        /// <summary>
        /// Pushes at most PageSize rows. If reading fails, the cached iterator is removed so the
        /// next call starts again.
        /// </summary>
        public void PushRows(MIRORELIterator iterator, StateStore2 stateCache, string iteratorKey)
        {
            int i = 0;
            try
            {
                while (i < PageSize && iterator.HasNext())
                {
                    i++;
                    iterator.Push(Context);
                }
                if (!iterator.HasNext())
                {
                    // Remove the iterator from the cache once all rows have been read.
                    stateCache.nbQ(iteratorKey);
                }
            }
            catch (MIRORELException)
            {
                // Remove iterator from the cache on failure.
                stateCache.nbQ(iteratorKey);
                throw;
            }
        }

        public void FireItem(MelmeTro.MIRORELItem dataItem)
        {
            Context.PushItem();
        }

        /// <summary>
        /// Returns true only when the RSD metadata defines columns for this table. Any error counts
        /// as false.
        /// </summary>
        private bool isTablePredefinedInRSD(SqlStatement statement)
        {
            ScriptDataAccess RSDMetaData = new ScriptDataAccess(Connection, null);
            try
            {
                // This will attempt to load the RSD metadata file to see if the table exists in it
                ColumnInfo[] columns = RSDMetaData.GetColumns(null, null, statement.GetTableName(), null);
                return columns.Length > 0;
            }
            catch (Exception)
            {
                // Swallow any exception related to failing to detect column information since the RSD is a bonus and shouldn't fail execution
                return false;
            }
        }

        public String Info()
        {
            return null;
        }
    }
}
