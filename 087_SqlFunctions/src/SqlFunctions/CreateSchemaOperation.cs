/*
 * Builds a schema for one table and delivers it. Execute checks permissions and calls
 * GenerateSchema, which reads the table's metadata and columns from the connection and passes them
 * to QueryRewriter.t. Execute then writes the text to a file, to an output stream or to the
 * "filedata" output. GenerateSchema calls RenameTable with FileName, so that one input decides
 * both where the schema goes and which table name it carries.
 */
using System;
using EvdeFen.Sql;


namespace SqlFunctions
{
    internal partial class CreateSchemaOperation : OperationBase
    {

        public String GetDescription()
        {
            return "<mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate. If not set the FileData output is used instead.\" />\r\n  <input name=\"FileStream\"      desc=\"OutputStream to write the created schema.\"  streamoutput=\"true\"  />\r\n  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n  <output name=\"Result\"         desc=\"Returns Success or Failure.\"/>\r\n  <output name=\"FileData\"       desc=\"The generated schema encoded in base64. Only returned if FileName is not set.\"/>\r\n</mirorel:info>";
        }



        public virtual void Execute(ConnectionProperties properties)
        {
            ProviderConnection2 connection = (ProviderConnection2)properties.UR("connection");
            // The "createschema" permission is checked on every call. The "diskio" check is added
            // only when StringUtil2.ge(fileName) is false, which is the same test that later
            // chooses the file branch.
            connection.CheckPermissions("createschema", "CreateSchema");
            String fileName = properties.No("FileName");
            if (!StringUtil2.ge(fileName))
            {
                connection.CheckPermissions("diskio", "CreateSchema");
            }
            DataStream stream = (DataStream)properties.UR("stream:FileStream");
            // Destinations are tried in order: the file when StringUtil2.ge(fileName) is false,
            // otherwise the FileStream input if one is present, otherwise the "filedata" output
            // built with StringUtil2.oI.
            String schema = GenerateSchema(properties);
            if (!StringUtil2.ge(fileName))
            {
                SecureFile.SaveTextUtf8(properties, schema, fileName, 2, false);
            }
            else if (stream != null)
            {
                try
                {
                    stream.WI(StringUtil2.QQ(schema));
                }
                catch (System.IO.IOException ex)
                {
                    // An IOException from the write is rethrown as a ProviderException with code
                    // "500". The finally block still calls lI on the stream and ignores any error
                    // it raises, so that error cannot replace the write error.
                    throw new ProviderException("500", StringUtil2.QA(ex));
                }
                finally
                {
                    try
                    {
                        stream.lI();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                properties.py("filedata", StringUtil2.oI(schema));
            }
            properties.py("result", "success");
            properties.BW();
        }
        private String GenerateSchema(ConnectionProperties properties)
        {
            IDataConnection dataConnection = (IDataConnection)properties.UR("connection");
            String catalogName = StringUtil2.cB(properties.No("CatalogName"), null);
            String schemaName = StringUtil2.cB(properties.No("SchemaName"), null);
            String tableName = properties.No("TableName");
            try
            {
                // "_ignore_generateschemafiles" is set to "true" only around the two metadata
                // reads below and set back to "false" after them. A failure to set it is swallowed
                // and does not stop generation.
                dataConnection.SetConnectionProperty("_ignore_generateschemafiles", "true");
            }
            catch (Exception) { }
            TableInfo tableInfo = QueryRewriter.O(dataConnection, catalogName, schemaName, tableName, true, false);
            // RenameTable reads FileName again, so when a file name is given the schema's table
            // name follows it, while the columns are still read by the original TableName.
            tableInfo = RenameTable(tableInfo, properties.No("FileName"));
            ColumnInfo[] columns = QueryRewriter.i(dataConnection, catalogName, schemaName, tableName);
            try
            {
                dataConnection.SetConnectionProperty("_ignore_generateschemafiles", "false");
            }
            catch (Exception) { }
            DataRow2 attributes = properties.Bq();
            // Every input matching "rsdattr:*" is copied into the attribute row under the key
            // StringHelper.Y(key, 8), where 8 is the length of "rsdattr:".
            foreach (String key in properties.BB().GetNames("rsdattr:*"))
            {
                attributes.pU(StringHelper.Y(key, "rsdattr:".Length), properties.No(key));
            }
            // Simple names are used only when SimplifyNames and the connection's UseSimpleNames
            // both come out true through StringUtil2.cS, each defaulting to true. The connection
            // is asked only if the input has not already turned the option off.
            bool simpleNames = StringUtil2.cS(properties.No("SimplifyNames"), true);
            if (simpleNames)
            {
                simpleNames = StringUtil2.cS(dataConnection.GetConnectionProperty("UseSimpleNames"), true);
            }
            return QueryRewriter.t(tableInfo, columns, attributes, properties.No("GetOp"), properties.No("PostOp"), properties.No("MergeOp"), properties.No("DeleteOp"), properties.No("GetDeletedOp"), simpleNames);
        }

        /// <summary>
        /// Returns the input unchanged when StringUtil2.ge(str) is true or when building the copy
        /// throws. Otherwise it returns a copy named StringUtil2.gv(str), with catalog, schema,
        /// type, properties, remark and hidden flag taken from the original.
        /// </summary>
        public TableInfo RenameTable(TableInfo tableInfo, String str)
        {
            if (StringUtil2.ge(str))
            {
                return tableInfo;
            }
            try
            {
                String file = StringUtil2.gv(str);
                return TableInfo.CreateFrom(tableInfo, tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), file, tableInfo.GetTableType(), tableInfo.GetProperties(), tableInfo.GetRemark(), tableInfo.GetIsHidden());
            }
            catch (Exception) { }
            return tableInfo;
        }

    }


}
