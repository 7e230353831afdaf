/*
 * Turns a paged stream of items into the results of a multiple result set: items with an
 * "@isschema" attribute describe columns and the rest are rows. Open fetches the first page and
 * builds the first inner result set. NextResult closes the current set and builds the next one
 * from wherever batchIndex points. Next reads rows from the inner set and, once the current page
 * is used up, keeps pulling pages with the same columns and table until a page starts with a
 * schema item. batch, batchIndex and columns are state shared by all of these steps.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;
namespace OAuthClient
{
    internal sealed class MirorelMultiResultSet : ResultSetBase2, IMultipleResultSet
    {
        private PageProvider2 pageProvider;
        private ItemList<MIRORELItem> batch;
        private int batchIndex = -1;
        private SQLQuery query;
        private ColumnInfoCollection columns;
        private SqlTable table;
        public MirorelMultiResultSet(IDataSession session, PageProvider2 pageProvider, SQLQuery query) : base(session, null)
        {
            this.pageProvider = pageProvider;
            this.query = query;
        }
        public void Open()
        {
            this.AdvanceBatch();
            this.table = MirorelMultiResultSet.GetTargetTable(this.query);
            base._innerRS = this.CreateResultSet();
            if (base._innerRS != null)
            {
                this.jev = base._innerRS.GetMetadata();
            }
        }
        public bool NextResult()
        {
            if (base._innerRS != null)
            {
                base._innerRS.Close();
                base._innerRS = null;
                this.jev = null;
            }
            this.AdvanceBatch();
            if (this.batch == null)
            {
                return false;
            }
            base._innerRS = this.CreateResultSet();
            this.jev = base._innerRS.GetMetadata();
            return true;
        }
        public bool IsSPResult()
        {
            return base._innerRS != null && base._innerRS is ISPResultSet;
        }
        public override bool Previous()
        {
            return base.Previous();
        }
        public override bool Next()
        {
            if (base._innerRS == null)
            {
                return false;
            }
            if (base._innerRS.Next())
            {
                return true;
            }
            // If batchIndex is still below batch.yC(), the item there is a schema item, because
            // ReadDataItems stops only at one. The loop is then skipped and this result ends,
            // leaving that group for NextResult.
            while (this.batchIndex >= this.batch.yC() && this.pageProvider.nmb())
            {
                ItemList<MIRORELItem> items = this.pageProvider.nmw();
                if (items.yC() > 0)
                {
                    this.ResetBatch(items);
                    // A page that starts with a schema item belongs to the next result. batchIndex
                    // stays at 0 so NextResult can read it, and _innerRS, already cleared by
                    // ResetBatch, lets this method fall through to return false.
                    if (items.bf(0).GetAttr("@isschema") != null)
                    {
                        break;
                    }
                    // Data on a continuation page reuses the columns and table of the current
                    // result. An empty set here lets the loop fetch another page.
                    base._innerRS = new ResultSetFactory(base.Statement, null).g(this.columns, this.ReadDataItems(), this.table);
                    if (base._innerRS.Next())
                    {
                        return true;
                    }
                }
            }
            if (base._innerRS != null)
            {
                base._innerRS.Close();
                base._innerRS = null;
            }
            return false;
        }
        public override bool Absolute(int row)
        {
            return base.Absolute(row);
        }
        public override void Close()
        {
            base.Close();
        }
        private void AdvanceBatch()
        {
            // The first call takes the first page and starts at index 0. Later calls switch pages
            // only once batchIndex has reached batch.yC(), so a page with a schema group left is
            // kept. batch becomes null when nmb() is false.
            if (this.batch == null)
            {
                this.batch = this.pageProvider.nmw();
                this.batchIndex = 0;
                return;
            }
            if (this.batchIndex >= this.batch.yC())
            {
                if (!this.pageProvider.nmb())
                {
                    this.batch = null;
                    return;
                }
                this.batch = this.pageProvider.nmw();
                this.batchIndex = 0;
            }
        }
        /// <summary>
        /// For a page S@start, S, D, D, S@start, D, the first call takes two schema items and two
        /// data items and leaves batchIndex at 4. The next call takes one schema item and one data
        /// item.
        /// </summary>
        private IResultSet CreateResultSet()
        {
            ItemList<MIRORELItem> schemaItems = this.ReadSchemaItems();
            ItemList<MIRORELItem> dataItems = this.ReadDataItems();
            ResultSetFactory factory = new ResultSetFactory(base.Statement, null);
            if (schemaItems == null)
            {
                this.columns = this.pageProvider.nmL();
                if (this.columns.j())
                {
                    ItemResultSet itemResultSet = new ItemResultSet(base.Statement, null, dataItems);
                    itemResultSet.SetRowsAffected(-1);
                    return itemResultSet;
                }
                return factory.g(this.columns, dataItems, this.table);
            }
            else
            {
                ColumnInfo[] array = AliasColumnMapper.BuildColumnInfos(base.Statement, this.table.GetName(), schemaItems);
                this.columns = new ColumnInfoCollection(array);
                return factory.g(this.query.GetQuery(), this.columns, dataItems, this.table);
            }
        }
        private void ResetBatch(ItemList<MIRORELItem> items)
        {
            this.batch = items;
            this.batchIndex = 0;
            // Errors from closing are ignored and _innerRS is cleared either way, so Next works
            // with a fresh inner set after the page switch.
            if (base._innerRS != null)
            {
                try
                {
                    base._innerRS.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    base._innerRS = null;
                }
            }
        }
        private ItemList<MIRORELItem> ReadSchemaItems()
        {
            ItemList<MIRORELItem> result = null;
            while (this.batchIndex < this.batch.yC())
            {
                MIRORELItem miroRelItem = this.batch.bf(this.batchIndex);
                if (miroRelItem.GetAttr("@isschema") == null)
                {
                    break;
                }
                if (result == null)
                {
                    result = new ItemList<MIRORELItem>();
                }
                // An "@start" item begins a new group, so it ends the current group unless it is
                // the first item collected.
                if (miroRelItem.GetAttr("@start") != null && result.yC() > 0)
                {
                    break;
                }
                result.Add(miroRelItem);
                this.batchIndex++;
            }
            return result;
        }
        private ItemList<MIRORELItem> ReadDataItems()
        {
            ItemList<MIRORELItem> items = new ItemList<MIRORELItem>();
            while (this.batchIndex < this.batch.yC())
            {
                MIRORELItem miroRelItem = this.batch.bf(this.batchIndex);
                if (miroRelItem.GetAttr("@isschema") != null)
                {
                    break;
                }
                items.Add(miroRelItem);
                this.batchIndex++;
            }
            return items;
        }
        /// <summary>
        /// Tries the callable part of the parsed query, then the exec part, then the "SpName"
        /// settings value. Any exception in that last lookup, including a failed cast, falls back
        /// to a table named DUMMY.
        /// </summary>
        private static SqlTable GetTargetTable(SQLQuery query)
        {
            SqlParser parser = query.GetQuery();
            if (parser.GetCallable() != null)
            {
                return parser.GetCallable().GetTable();
            }
            if (parser.GetExec() != null)
            {
                return parser.GetExec().GetTable();
            }
            try
            {
                return (SqlTable)query.GetSettings().N("SpName");
            }
            catch (Exception)
            {
            }
            return SqlTable.CreateBuilder("DUMMY").Build();
        }
    }
}
