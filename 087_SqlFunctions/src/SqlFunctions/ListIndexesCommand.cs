using System;
using System.Data.Common;
using System.Data.SqlTypes;
using EvdeFen;
using EvdeFen.Sql;

/* Begin Namespace */
namespace SqlFunctions
{
    /// <summary>
    /// Lists the key indexes of a table.
    /// </summary>
    internal partial class ListIndexesCommand : OperationBase
    {
        /// <summary>
        /// Configuration reference.
        /// </summary>
        private ConnectionProperties config;
        /// <summary>
        /// Connection reference.
        /// </summary>
        private ProviderConnection2 conn;

        /// <summary>
        /// Returns op arguments.
        /// </summary>
        public string GetCommandText()
        {
            return null;
        }

        /// <summary>
        /// This method is used to query the available indexes.
        /// </summary>
        /// <param name="properties">Configuration for the operation.</param>
        public void Execute(ConnectionProperties properties)
        {
            this.config = properties;
            this.conn = (ProviderConnection2)properties.UR("connection");
            EvdeFen.Sql.IDataStatement stmt = null;
            EvdeFen.Sql.IResultSet result = null;
            string catalog = this.config.No("catalogName");
            string schema = this.config.No("schemaName");
            string table = this.config.No("tableName");

            try
            {

                TransactionFlags ruleToInvoke = new TransactionFlags();
                EvdeFen.Sql.ColumnInfo[] keyuniq = conn.QueryColumns(catalog, schema, table, ruleToInvoke);

                /* Begin For Statement */
                for (int n = 0, o = keyuniq.Length; n < o; n++)
                {
                    EvdeFen.Sql.ColumnInfo col = keyuniq[n];
                    /* Begin If Statement */
                    if (col.GetIsKey())
                    {
                        this.config.py("IndexName", QueryRewriter.LB(col));
                        this.config.py("ColumnName", col.GetColumnName());
                        this.config.py("BaseCatalogName", col.GetCatalogName());
                        this.config.py("BaseSchemaName", col.GetSchemaName());
                        this.config.py("TableName", col.GetTableName());
                        this.config.py("IsKey", "true");
                        this.config.py("IsUnique", "true");
                        this.config.py("IndexType", 3 + "");
                        this.config.BW();
                    }
                    /* End If Statement */
                }
                /* End For Statement */
            }
            catch (Exception exc)
            {

                throw new ProviderException("Core", StringUtil2.QA(exc), exc);
            }
            finally
            {
                /* Begin If Statement */
                if (result != null)
                {
                    try
                    {
                        result.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                /* End If Statement */
                /* Begin If Statement */
                if (stmt != null)
                {
                    try
                    {
                        stmt.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                /* End If Statement */
            }
        }
    }
}
