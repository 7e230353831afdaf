/*
 * Writes a script file describing one table. WriteSchemaFile checks the folder and the target
 * file, then builds the XML from a fixed header, the subclass's columns and operations blocks and
 * one block per HTTP method, and saves it with SecureFile.SaveTextUtf8. Subclasses supply the
 * abstract hooks and may add header attributes through GetInfoAttributes. The "AffectedTables"
 * output is 1 when a file is written and 0 when an existing file is skipped.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract partial class SchemaScriptBase : OperationBase
    {

        /// <summary>
        /// The order of this array is the order in which method blocks appear in the output, and
        /// each entry is passed to GetMethodBody.
        /// </summary>
        public static String[] HttpMethods = new String[] {"GET", "POST", "MERGE", "DELETE"};

        protected internal ConnectionProperties Request;

        protected internal ProviderConnection2 Connection;

        protected internal abstract String GetColumnsBlock();

        protected internal abstract String GetOperationsBlock();

        protected internal abstract String GetMethodBody(String p0);

        public String GetDescription()
        {
            return null;
        }

        public void Execute(ConnectionProperties properties)
        {
            WriteSchemaFile(properties);
        }

        public void WriteSchemaFile(ConnectionProperties properties)
        {
            // Request and Connection must be set before any abstract hook runs, so that the hooks
            // called later in this method can use them.
            Request = properties;
            Connection = (ProviderConnection2)properties.UR("connection");
            String location = properties.No("location");
            String tableName = properties.No("TableName");
            String description = "";
            bool createNotExist = StringUtil2.cS(properties.No("CreateNotExist"), false);
            // The file is named after the table with an .rsd extension and joined to location by
            // StringUtil2.k; for example, TableName "Orders" gives "Orders.rsd".
            String filePath = StringUtil2.k(location, tableName + ".rsd");
            if (!StringUtil2.go(location))
            {
                throw ErrorFactory2.d("CreateSchemaBase", "The {0} folder does not exist.", new Object[] {location});
            }
            // An existing file is never overwritten. With CreateNotExist true the call reports 0
            // affected tables and returns without writing; otherwise it throws.
            if (StringUtil2.e(filePath))
            {
                if (createNotExist)
                {
                    properties.py("AffectedTables", "0");
                    properties.BW();
                    return;
                }
                throw ErrorFactory2.d("CreateSchemaBase", "The {0} file exists.", new Object[] {filePath});
            }
            TextBuilder builder = new TextBuilder();
            builder.oS("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\n\n");
            // The table name is XML-escaped before it is inserted into the attribute.
            builder.oS("  <api:info title=\"" + StringUtil2.cj(tableName, true) + "\" desc=\"" + description + "\" other:version=\"20\" ");
            builder.oS(GetInfoAttributes());
            builder.oS(">\n");
            builder.oS("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
            int num = Request.NW("ColumnNames");
            // Each of the seven per-column inputs must have exactly as many items as ColumnNames.
            // A single mismatch throws before anything is built or written.
            if ((num != properties.NW("ColumnAutoIncrements") || (num != properties.NW("ColumnDataTypes") || (num != properties.NW("ColumnSizes") || (num != properties.NW("ColumnScales") || (num != properties.NW("ColumnIsKeys") || (num != properties.NW("ColumnIsNulls") || num != properties.NW("ColumnDefaults"))))))))
            {
                throw ErrorFactory2.d("Create SchemaBase", "The count of attribute for columns does not match.", new Object[0]);
            }
            builder.oS(GetColumnsBlock());
            builder.oS("  </api:info>\n\n");
            builder.oS(GetOperationsBlock());
            for (int i = 0; i < HttpMethods.Length; i++)
            {
                String body = GetMethodBody(HttpMethods[i]);
                // A method block is written only when StringUtil2.ge(body) is false, so a subclass
                // can leave a method out by returning a body for which that test is true.
                if (!StringUtil2.ge(body))
                {
                    builder.oS("  <api:script method=\"").oS(HttpMethods[i]).oS("\">\n");
                    builder.oS(body);
                    builder.oS("  </api:script>\n");
                }
            }
            builder.oS("</api:script>");
            // Errors from the save and from BW are both wrapped in one CreateSchemaBase error that
            // carries StringUtil2.QA of the original exception.
            try
            {
                SecureFile.SaveTextUtf8(properties, builder.ToString(), filePath, 2, false);
                properties.py("AffectedTables", "1");
                properties.BW();
            }
            catch (Exception ex)
            {
                throw ErrorFactory2.d("CreateSchemaBase", "Writing CreateSchema script is failed. Error:{0}", new Object[] {StringUtil2.QA(ex)});
            }
        }

        /// <summary>
        /// Adds nothing by default. Whatever an override returns is inserted verbatim inside the
        /// api:info start tag, so it must be valid attribute text.
        /// </summary>
        protected internal virtual String GetInfoAttributes()
        {
            return "";
        }
    }
}
