using System;
using System.Collections.Generic;

using System.Linq;

using EvdeFen.Sql;

/* Begin Namespace */
namespace SqlFunctions
{
    /// <summary>
    /// This class is a paging wrapper.
    /// </summary>
    internal sealed class PagedResultProvider : IRecordStatus, IPageProvider, IIdentifierSink
    {
        /// <summary>
        /// Position of the first row to be returned.
        /// </summary>
        private int pageOffset;
        /// <summary>
        /// Number of returned rows.
        /// </summary>
        private int pageSize;
        /// <summary>
        /// Next page flag.
        /// </summary>
        private bool pendingPage;
        /// <summary>
        /// Flag that indicates that the current request is being counter.
        /// </summary>
        private bool dataMode;
        /// <summary>
        /// Request provider.
        /// </summary>
        private PageProviderBase dataProvider;
        /// <summary>
        /// Count provider.
        /// </summary>
        private PageProviderBase countProvider;
        /// <summary>
        /// Number of entries to check when calculating the correct page size.
        /// </summary>
        private int duplicateCheckCount;
        /// <summary>
        /// Exception that was caught during execution.
        /// </summary>
        private Exception exc;
        /// <summary>
        /// List of keys to be compared.
        /// </summary>
        private ItemList<string> keyColumns;
        /// <summary>
        /// Connection reference.
        /// </summary>
        private ProviderConnection2 connection;
        /// <summary>
        /// List of duplicate keys.
        /// </summary>
        private TypedHashtable<string, string> duplicateKeys;
        /// <summary>
        /// List of all columns in the result set.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> columnsByTable;
        /// <summary>
        /// CLIENTPAGE
        /// </summary>
        private static readonly string ClientPagePrefix = "CLIENTPAGE=";
        /// <summary>
        /// Maximum possible value for the DuplicateCheckCount.
        /// </summary>
        private static readonly int MaxDuplicateCheckCount = 100;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PagedResultProvider(ProviderConnection2 conn, PageProviderBase data, PageProviderBase count)
        {
            this.pageOffset = 0;
            this.pageSize = -1;
            this.dataProvider = data;
            this.dataProvider.services.SetRawProperty("pageprovider", this);
            this.countProvider = count;
            this.countProvider.services.SetRawProperty("pageprovider", this);
            this.connection = conn;
            this.duplicateKeys = new TypedHashtable<string, string>();
            this.duplicateCheckCount = StringUtil2.z(this.connection.GetConnectionProperty("DUPLICATECHECKCOUNT"), MaxDuplicateCheckCount);
        }

        /// <summary>
        /// Sets up the next page.
        /// </summary>
        public void Accept(string catname)
        {
            /* Begin If Statement */
            if (StringUtil2.ge(catname))
            {
                return;
            }
            /* End If Statement */
            /* Begin If Statement */
            if (this.dataMode)
            {
                this.dataProvider.Accept(catname);
            }
            else
            {
                RequestPages(this.countProvider);
            }
            /* End If Statement */
        }

        /// <summary>
        /// Closes the contained connection.
        /// </summary>
        public void Prepare()
        {
            this.dataProvider.Prepare();
            this.countProvider.Prepare();
        }

        /// <summary>
        /// This method returns the status of next page.
        /// </summary>
        public bool IsFinished()
        {
            /* Begin If Statement */
            if (this.dataMode == false)
            {
                return this.countProvider.IsFinished();
            }
            /* End If Statement */
            return this.dataProvider.IsFinished();
        }

        /// <summary>
        /// This method returns message associated with the execution (i.e. DML affected rows).
        /// </summary>
        public string GetName()
        {
            /* Begin If Statement */
            if (this.dataMode == false)
            {
                return this.countProvider.GetName();
            }
            /* End If Statement */
            return this.dataProvider.GetName();
        }

        /// <summary>
        /// This method returns the inner result set from connection.
        /// </summary>
        public ItemList<DataRow2> GetRows()
        {
            ItemList<DataRow2> batch;
            /* Begin Try-Catch Statement */
            try
            {
                /* Begin If Statement */
                if (this.dataMode)
                {
                    batch = this.dataProvider.GetRows();
                }
                else
                {
                    batch = this.countProvider.GetRows();
                }
                /* End If Statement */
            }
            catch (ProviderException ex)
            {
                /* Begin If Statement */
                if (StringUtil2.QP(ex, typeof(InternalException)) && this.connection.GetBoolOption("ThrowsKeyNotFound", false) == false)
                {
                    /* Begin If Statement */
                    if (this.IsFinished())
                    {
                        batch = this.GetRows();
                    }
                    else
                    {
                        batch = new ItemList<DataRow2>();
                        this.exc = ex;
                    }
                }
                else
                {
                    throw;
                }
                /* End If Statement */
            }
            /* End Try-Catch Statement */
            /* Begin If Statement */
            if (this.columnsByTable == null && !this.dataMode)
            {
                this.BuildKeyColumns();
            }
            /* End If Statement */
            /* Begin If Statement */
            if (this.pendingPage)
            {
                this.pendingPage = false;
                this.RequestPages(this.dataMode ? dataProvider : countProvider);
            }
            /* End If Statement */
            this.RemoveDuplicates(batch);
            return batch;
        }

        /// <summary>
        /// This method returns a copy of the last mapped results.
        /// </summary>
        public ItemList<DataRow2> GetFailed()
        {
            /* Begin If Statement */
            if (!dataMode)
            {
                return countProvider.GetFailed();
            }
            return dataProvider.GetFailed();
        }

        /// <summary>
        /// This method returns the tracked columns.
        /// </summary>
        public ColumnInfoCollection GetResult()
        {
            /* Begin If Statement */
            if (!dataMode)
            {
                return countProvider.GetResult();
            }
            return dataProvider.GetResult();
        }

        /// <summary>
        /// This method returns the result set exception after the execution.
        /// </summary>
        public Exception GetException()
        {
            return exc;
        }

        #region Helpers

        /// <summary>
        /// This method updates the current execution to include paging.
        /// </summary>
        private void RequestPages(PageProviderBase pageProvider)
        {
            /* Begin If Statement */
            if ((object)pageProvider is PrefetchingPageReader)
            {
                PrefetchingPageReader provider = (PrefetchingPageReader)((object)pageProvider);
                lock (provider)
                {
                    int free = provider.MaxConcurrency - provider.ActiveTokens.Count;
                    /* Begin If Statement */
                    if (free > 0)
                    {
                        /* Begin For Statement */
                        for (int i = 0; i < free; i++)
                        {
                            RequestNextPage(pageProvider);
                        }
                        /* End For Statement */
                    }
                    else
                    {
                        pendingPage = true;
                    }
                    /* End If Statement */
                }
            }
            else
            {
                RequestNextPage(pageProvider);
            }
        }

        /// <summary>
        /// Changes the command text to include paging.
        /// </summary>
        private void RequestNextPage(PageProviderBase pageProvider)
        {
            string cmd = ClientPagePrefix + pageOffset + ":" + this.pageSize;
            pageProvider.Accept(cmd);
            pageOffset += this.pageSize;
        }

        /// <summary>
        /// This method collects the key columns used to detect duplicated rows.
        /// </summary>
        private void BuildKeyColumns()
        {
            SqlStatement statement = this.countProvider.query.GetQuery().GetStatement();
            /* Begin If Statement */
            if (statement is SqlSelectStatement && !this.connection.IsPassthroughEnabled() && statement != null)
            {
                this.columnsByTable = this.connection.Prepare(statement);
                ItemEnumerator tables = this.columnsByTable.GetKeyReader();
                bool resolved = true;
                while (tables.lA() & resolved)
                {
                    string tableName = (string)tables.lV();
                    ColumnInfoCollection columns = this.columnsByTable.Get(tableName);
                    TypedList<string> keys = new TypedList<string>();
                    /* Begin For Statement */
                    for (int i = 0; i < columns.a(); i++)
                    {
                        if (columns.IsKeyAt(i))
                        {
                            if (this.keyColumns == null)
                            {
                                this.keyColumns = new ItemList<string>();
                            }
                            keys.Add(columns.GetColumnName2(i));
                        }
                    }
                    /* End For Statement */
                    /* Begin For Statement */
                    for (int m = 0; m < keys.GetCount(); m++)
                    {
                        bool found = false;
                        string key = keys.ItemAt(m);
                        SqlCollection<SqlColumn> selected = statement.GetColumns();
                        for (int s = 0; s < selected.Size(); s++)
                        {
                            SqlColumn column = selected.Get(s);
                            if (column is SqlWildcardColumn)
                            {
                                found = true;
                            }
                            else if (column is SqlGeneralColumn && StringUtil2.ch(key, column.GetColumnName()))
                            {
                                if (this.connection.IsOptionEnabled(DbOptions.SourceResolvesAliases))
                                {
                                    keys.SetAt(column.GetAlias(), m);
                                }
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            this.keyColumns = null;
                            resolved = false;
                            break;
                        }
                        this.keyColumns.Add(keys.ItemAt(m));
                    }
                    /* End For Statement */
                }
            }
            /* End If Statement */
        }

        /// <summary>
        /// This method removes duplicated rows.
        /// </summary>
        private void RemoveDuplicates(ItemList<DataRow2> batch)
        {
            /* Begin If Statement */
            if (this.keyColumns == null || batch == null || this.duplicateCheckCount <= 0)
            {
                return;
            }
            /* End If Statement */
            int i = 0;
            TypedHashtable<string, string> processed = new TypedHashtable<string, string>();
            /* Begin For Statement */
            for (; (i < batch.CM()) && (i < (this.duplicateCheckCount / 2)); i++)
            {
                if (this.CheckDuplicate(batch, i, processed))
                {
                    i--;
                }
            }
            /* End For Statement */
            i = this.duplicateCheckCount / 2;
            /* Begin If Statement */
            if (batch.CM() >= i)
            {
                i = batch.CM() - i;
            }
            /* End If Statement */
            /* Begin While Statement */
            while (i < batch.CM())
            {
                if (!this.CheckDuplicate(batch, i, processed))
                {
                    i++;
                }
            }
            /* End While Statement */
            this.duplicateKeys = processed;
        }

        /// <summary>
        /// This method removes the duplicated row.
        /// </summary>
        /// <returns>true if the row was removed from the list, false otherwise.</returns>
        private bool CheckDuplicate(ItemList<DataRow2> list, int index, TypedHashtable<string, string> processed)
        {
            DataRow2 row = list.hx(index);
            /* Begin If Statement */
            if (StringUtil2.cS(row.UM("@isschema"), false))
            {
                return false;
            }
            /* End If Statement */
            bool found = false;
            TextBuilder buf = new TextBuilder();
            /* Begin For Statement */
            for (int i = 0; i < this.keyColumns.CM(); i++)
            {
                string val = row.UM(this.keyColumns.hx(i));
                /* Begin If Statement */
                if (StringUtil2.ge(val) == false)
                {
                    found = true;
                    buf.oS(val);
                }
                /* End If Statement */
            }
            /* End For Statement */
            /* Begin If Statement */
            if (found)
            {
                string uniquekey = buf.ToString();
                /* Begin If Statement */
                if (this.duplicateKeys.ContainsKey(uniquekey))
                {
                    return list.Remove(row);
                }
                /* End If Statement */
                processed.Put(uniquekey, uniquekey);
            }
            /* End If Statement */
            return false;
        }
        #endregion


    }
}
