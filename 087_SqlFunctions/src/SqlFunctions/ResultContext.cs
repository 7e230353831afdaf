using System;
using System.Data.Common;
using System.Data.SqlTypes;
using EvdeFen;
using EvdeFen.Sql;

/* Begin Namespace */
namespace SqlFunctions
{
    /// <summary>
    /// This class represents the result set.
    /// </summary>
    internal partial class ResultContext
    {
        /// <summary>
        /// Connection reference.
        /// </summary>
        private ProviderConnection2 connection;
        /// <summary>
        /// Original table reference.
        /// </summary>
        private SqlTable originalTable;
        /// <summary>
        /// Current table reference.
        /// </summary>
        private SqlTable currentTable;
        /// <summary>
        /// Parser reference.
        /// </summary>
        private SqlParser parser;
        /// <summary>
        /// Original resultset reference.
        /// </summary>
        private IResultSet result;
        /// <summary>
        /// Current result set.
        /// </summary>
        private ItemList<DataRow2> results;
        /// <summary>
        /// Batch offset.
        /// </summary>
        private int offset;
        /// <summary>
        /// Message text.
        /// </summary>
        private string message;


        /// <summary>
        /// Default constructor.
        /// </summary>
        public ResultContext(ProviderConnection2 conn)
        {
            this.connection = conn;
            this.offset = -1;
        }

        #region Properties

        /// <summary>
        /// Returns name of the catalog referenced by result table.
        /// </summary>
        public string GetCatalog()
        {
            /* Begin If Statement */
            if (currentTable != null)
            {
                return currentTable.GetCatalog();
            }
            /* End If Statement */
            return null;
        }

        /// <summary>
        /// Returns name of the schema referenced by result table.
        /// </summary>
        public string GetSchema()
        {
            /* Begin If Statement */
            if (currentTable != null)
            {
                return currentTable.GetSchema();
            }
            /* End If Statement */
            return null;
        }

        /// <summary>
        /// Returns name of the table referenced by result set.
        /// </summary>
        public string GetTableName()
        {
            /* Begin If Statement */
            if (currentTable != null)
            {
                return currentTable.GetName();
            }
            /* End If Statement */
            return null;
        }

        /// <summary>
        /// Returns the reference to the current table.
        /// </summary>
        public SqlTable GetTable()
        {
            return currentTable;
        }

        /// <summary>
        /// Returns the reference to parser.
        /// </summary>
        public SqlParser GetParser()
        {
            return parser;
        }

        /// <summary>
        /// Returns evaluated query string.
        /// </summary>
        public string GetSourceName()
        {
            return message;
        }

        /// <summary>
        /// Returns the current result set.
        /// </summary>
        public ItemList<DataRow2> GetResults()
        {
            return results;
        }
        #endregion

        #region Methods to process result set

        /// <summary>
        /// This method returns the processed result set.
        /// </summary>
        public ItemList<DataRow2> GetLastResults()
        {
            /* Begin If Statement */
            if (results != null)
            {
                return results;
            }
            /* End If Statement */
            BulkRowsTable stats = this.connection.GetSettings();
            /* Begin If Statement */
            if (stats.TableExistsByName("LastResultInfo"))
            {
                DataRow2[] rows = stats.QueryRowsByName("LastResultInfo");
                ItemList<DataRow2> rfr = new ItemList<DataRow2>();
                foreach (DataRow2 row in rows)
                {
                    rfr.Add(row);
                }
                return rfr;
            }
            /* End If Statement */
            return null;
        }

        /// <summary>
        /// Returns the batch offset.
        /// </summary>
        public int GetResultIndex()
        {
            return this.offset;
        }

        /// <summary>
        /// This method returns the inner result set from connection with respect to the specified table.
        /// </summary>
        /// <param name="table">Name of the table.</param>
        /// <returns>Query batch.</returns>
        public ItemList<DataRow2> GetCachedResults(string table)
        {
            ItemList<DataRow2> batch = this.results;
            /* Begin If Statement */
            if (StringUtil2.ge(table) == false && batch != null && batch.CM() > 0 && StringUtil2.ch(table, this.GetTableName()))
            {
                int verbosity = this.connection.GetVerbosity();
                string logFile = this.connection.GetLogFilePath();
                /* Begin If Statement */
                if (verbosity >= 5 && !StringUtil2.ge(logFile))
                {

                    try
                    {
                        string buf = "";
                        DataRow2 row = batch.hx(batch.CM() - 1);
                        string[] cols = row.BV();
                        /* Begin For Statement */
                        for (int m = 0; m < cols.Length; m++)
                        {
                            /* Begin If Statement */
                            if (buf.Length > 0)
                            {
                                buf += " ; ";
                            }
                            /* End If Statement */
                            buf += cols[m] + " : " + row.pN(cols[m], 0);
                        }
                        /* End For Statement */

                        // log the action
                        this.connection.LogMessage("[LastResults] " + buf + "\r\n", 5,
                                "SQL ", // NOI18N
                                "ResSet"); // NOI18N
                    }
                    catch (ProviderException)
                    {
                    }
                }
                /* End If Statement */
                return batch;
            }
            /* End If Statement */
            return new ItemList<DataRow2>();
        }

        #endregion

        #region Backup and restore

        /// <summary>
        /// This method backups the original values.
        /// </summary>
        public void SetStatement(SqlTable originalTable, SqlParser originalParser, IResultSet originalResult)
        {
            this.originalTable = originalTable;
            parser = originalParser;
            this.result = originalResult;
        }

        /// <summary>
        /// This method updates the current result set.
        /// </summary>
        public void SetResults(SqlTable currentTable, string query, ItemList<DataRow2> result, int offset)
        {
            this.currentTable = currentTable;
            message = query;
            results = result;
            this.offset = offset;
        }

        /// <summary>
        /// This method clears the result set.
        /// </summary>
        public void Reset()
        {
            /* Begin If Statement */
            if (this.result != null)
            {
                try
                {
                    this.result.Close();
                }
                catch (Exception)
                {
                }
            }
            /* End If Statement */
            originalTable = null;
            parser = null;
            this.result = null;
            results = null;
            offset = -1;
            message = null;
        }
        #endregion
    }
}
