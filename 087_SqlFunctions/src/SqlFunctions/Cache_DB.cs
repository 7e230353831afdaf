using System;
using System.Collections;

namespace SqlFunctions {
    internal partial class ScriptRegistry{
        private static TypedHashtable<String, TypedHashtable<String, String>> scriptSets;
        /// <summary>
        /// All script sets are built once when the class is first used; every instance then shares
        /// these tables and never copies them.
        /// </summary>
        static ScriptRegistry() {
            scriptSets = new TypedHashtable<String, TypedHashtable<String, String>>();
            TypedHashtable<String, String> hashtableA = new TypedHashtable<String, String>();
            // The set name is stored in upper case because ForConnection upper-cases the name it
            // looks up.
            scriptSets.Put( "Connect".ToUpper(), hashtableA);
            { 
            // Script keys must stay upper case because GetScript upper-cases the requested name
            // before looking it up.
            hashtableA.Put("SYS_CALL.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_call\"  description=\"This is a system table which allows you call a stored procedure. Normally you do not use this table directly.\">  <input  name=*              description=\"The query we want to execute.\"/>  <output name=*              desc='The query result.'/>  </mirorel:info>    <mirorel:set attr=\"operation\" value=\"Exec\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" /></mirorel:script>  "); 
            hashtableA.Put("SYS_CATALOGS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_catalogs\" description=\"This scripts lists the catalogs. \">  </mirorel:info>  <mirorel:script method=\"GET\">      <mirorel:set attr=\"operation\" value=\"getCatalogs\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script></mirorel:script>"); 
            hashtableA.Put("SYS_CONNECT.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">    <mirorel:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">  </mirorel:info>    <mirorel:call op=\"cdataconnectadoTestConnection\">    <mirorel:push />  </mirorel:call></mirorel:script>"); 
            hashtableA.Put("SYS_DATA.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"Sys_Data\"        desc=\"This is a system table that provides data from the specified Table. Normally you do not use this table directly.\">    <input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:script method=\"GET\">    <mirorel:set attr=\"operation\" value=\"Query\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script>    <mirorel:script method=\"POST\">    <mirorel:set attr=\"operation\" value=\"Query\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script>  <mirorel:script method=\"MERGE\">    <mirorel:set attr=\"operation\" value=\"Query\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script>  <mirorel:script method=\"DELETE\">    <mirorel:set attr=\"operation\" value=\"Query\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script>  </mirorel:script>"); 
            hashtableA.Put("SYS_INDEXES.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />    <attr name=\"TableName\"                    desc=\"The name of the table.\" />    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />    <attr name=\"Type\"                         desc=\"The type of the column.\" />    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />        <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />  </mirorel:info>  <mirorel:push op=\"coreListIndexes\" /></mirorel:script>"); 
            hashtableA.Put("SYS_SCHEMAS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_schemas\" description=\"This scripts lists the schemas.\">    <input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:script method=\"GET\">      <mirorel:set attr=\"operation\" value=\"getSchemas\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script></mirorel:script>"); 
            hashtableA.Put("SYS_SPPARAMS.RSD", "<mirorel:script>  <mirorel:info title=\"sys_procedureparameters\" description=\"Describes stored procedure parameters.\">    <attr name=\"CatalogName\"\tkey=\"False\"\txs:type=\"string\"\treadonly=\"True\"\tdescription=\"The name of the database containing the stored procedure.\"/>    <attr name=\"SchemaName\"\tkey=\"False\"\txs:type=\"string\"\treadonly=\"True\"\tdescription=\"The name of the schema containing the stored procedure.\"/>    <attr name=\"ProcedureName\"\tkey=\"False\"\txs:type=\"string\"\treadonly=\"True\"\tdescription=\"The name of the stored procedure containing the parameter.\"/>    <attr name=\"ColumnName\"\tkey=\"False\"\txs:type=\"string\"\treadonly=\"True\"\tdescription=\"The name of the stored procedure parameter.\"/>    <attr name=\"Direction\"\tkey=\"False\"\txs:type=\"int32\"\treadonly=\"True\"\tdescription=\"An integer corresponding to the type of the parameter: IN (1), INOUT (2), or OUT (4). \"/>    <attr name=\"DataTypeName\"\tkey=\"False\"\txs:type=\"string\"\treadonly=\"True\"\tdescription=\"The name of the data type.\"/>    <attr name=\"DataType\"\tkey=\"False\"\txs:type=\"int32\"\treadonly=\"True\"\tdescription=\"An integer indicating the data type. This value is determined at run time based on the environment.\"/>    <attr name=\"Length\"\tkey=\"False\"\txs:type=\"int32\"\treadonly=\"True\"\tdescription=\"The number of characters allowed for character data. The precision for numeric data.\"/>    <attr name=\"NumericPrecision\"\tkey=\"False\"\txs:type=\"int32\"\treadonly=\"True\"\tdescription=\"The maximum precision, or number of digits allowed, for numeric data. The column length in characters for character and date-time data.\"/>    <attr name=\"NumbericScale\"\tkey=\"False\"\txs:type=\"int32\"\treadonly=\"True\"\tdescription=\"The number of digits to the right of the decimal point in numeric data.\"/>    <attr name=\"IsNullable\"\tkey=\"False\"\txs:type=\"boolean\"\treadonly=\"True\"\tdescription=\"Whether the parameter can contain null.\"/>    <attr name=\"Description\"\tkey=\"False\"\txs:type=\"string\"\treadonly=\"True\"\tdescription=\"The description of the parameter.\"/>    <attr name=\"Ordinal\"\tkey=\"False\"\txs:type=\"int32\"\treadonly=\"True\"\tdescription=\"The index of the parameter.\"/>\t<input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:script method=\"GET\">      <mirorel:set attr=\"operation\" value=\"getProcedureColumns\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script></mirorel:script>"); 
            hashtableA.Put("SYS_SPS.RSD", "<mirorel:script>  <mirorel:info title=\"sys_procedures\" description=\"Lists the available stored procedures.\">    <input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:script method=\"GET\">      <mirorel:set attr=\"operation\" value=\"getProcedures\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script>  <mirorel:script method=\"GET\"/></mirorel:script>"); 
            hashtableA.Put("SYS_TABLECOLUMNS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">    <input name=\"CatalogName\" desc=\"The name of the catalog to retrieve\" />    <input name=\"SchemaName\" desc=\"The name of the schema to retrieve\" />    <input name=\"TableName\" desc=\"The name of the table to retrieve\" />    <input name=\"ColumnName\" desc=\"The name of the column to retrieve\" />\t  </mirorel:info>  <mirorel:script method=\"GET\">      <mirorel:set attr=\"operation\" value=\"getTableColumns\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script></mirorel:script>"); 
            hashtableA.Put("SYS_TABLES.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_tables\" description=\"This scripts lists the table columns.\">    <input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:script method=\"GET\">      <mirorel:set attr=\"operation\" value=\"getTables\"/>    <mirorel:push op=\"cdataconnectadoExecuteOperations\" />  </mirorel:script></mirorel:script>"); 
            hashtableA.Put("GETOAUTHACCESSTOKEN.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"GetOAuthAccessToken\" description=\"Gets an authentication token from EvdeFenCloud.\">    <input   name=\"AuthMode\"            description=\"\"     values=\"APP,WEB\"    default=\"APP\"/>    <input   name=\"Verifier\"             description=\"A verifier returned by the service that must be input to return the access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\" />     <input   name=\"Scope\"                description=\"\"     default=\"https://database.windows.net/user_impersonation offline_access\" />    <input   name=\"CallbackUrl\"         description=\"\"     default=\"\" />    <input   name=\"State\"              description=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the AzureDataCatalog authorization server and back. Uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" />    <input   name=\"Prompt\"             description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" />    <input name=\"GrantType\"   description=\"The type of authorization to be granted for your app.\" values=\"code,password,refresh_token\" default=\"code\"/>    <output name=\"OAuthAccessToken\"      description=\"The access token used for communication with Azure AD.\"/>    <output name=\"OAuthRefreshToken\"     description=\"The OAuth refresh token. This is the same as the access token in the case of Azure AD.\" />    <output name=\"ExpiresIn\"             description='The remaining lifetime on the access token. A -1 denotes that it will not expire.' default=\"3000\" />  </mirorel:info>  <mirorel:set attr=\"grant_type\" value=\"code\"/>  <mirorel:set attr=\"authMode\" value=\"APP\"/>  <mirorel:set attr=\"operationName\" value=\"GetOAuthAccessToken\"/>    <mirorel:push op=\"connectadoEXECUTEOPERATION\" /></mirorel:script>"); 
            hashtableA.Put("GETOAUTHAUTHORIZATIONURL.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">\t<mirorel:info title=\"GetOAuthAuthorizationUrl\" description=\"Gets an authorization URL from the data source. The authorization URL can be used to generate a verifier required to obtain the OAuth token.\">    <input name=\"CallbackURL\"   description=\"The URL the user will be redirected to after authorizing your application.\" />\t<input name=\"ClientId\"      description=\"The client ID assigned when you register your application with an OAuth authorization server.\" />\t\t    <output name=\"Url\"          description=\"The authorization url that will need to be opened for the user to authorize your app.\"/>\t</mirorel:info>\t\t  \t<mirorel:set attr=\"operationName\" value=\"GetOAuthAuthorizationUrl\"/>  \t<mirorel:call op=\"connectadoEXECUTEOPERATION\" >\t\t<mirorel:push />\t</mirorel:call>\t</mirorel:script>"); 
            hashtableA.Put ("GETUSERINFO.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"GetUserInfo\"   description=\"Get information about the authenticated user.\">    <output name=\"AccountName\"    xs:type=\"string\"    desc='The AccountName of the authenticated user.'/>    <output name=\"Email\"          xs:type=\"string\"    desc='The Email of the user.' />    <output name=\"FirstName\"      xs:type=\"string\"    desc='The FirstName of the authenticated user.'/>    <output name=\"LastName\"       xs:type=\"string\"    desc='The LastName of the authenticated user.'/>  </mirorel:info>  <mirorel:push op=\"connectadoGETUSERINFO\" /></mirorel:script>"); 
            hashtableA.Put("REFRESHOAUTHACCESSTOKEN.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication.\">    <input  name=\"OAuthRefreshToken\"    desc=\"Set this to the token value that expired.\" required=\"true\" />    <output name=\"OAuthAccessToken\"     desc='The authentication token returned from AzureDataCatalog. This can be used in subsequent calls to other operations for this particular service.'/>    <output name=\"OAuthRefreshToken\"    desc='This is the same as the access token.' />    <output name=\"ExpiresIn\"            desc='The remaining lifetime on the access token.'/>  </mirorel:info>  <mirorel:set attr=\"_input.GrantType\" value=\"REFRESH\" />  <mirorel:set attr=\"authMode\" value=\"WEB\"/>  <mirorel:set attr=\"operationName\" value=\"RefreshOAuthAccessToken\" />  <mirorel:push op=\"connectadoEXECUTEOPERATION\" /></mirorel:script>"); 
            hashtableA.Put ("SYS_ACTIVATELICENSE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </mirorel:info>  <mirorel:push op=\"coreInstallLicense\"/></mirorel:script>"); 
            hashtableA.Put ("SYS_CLEARMETADATACACHE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />    <input name=\"Name\" desc=\"The table or procedure name.\"/>  </mirorel:info>  <mirorel:push op=\"coreClearMetadataCache\"/></mirorel:script>"); 
            hashtableA.Put ("SYS_INSTALLTRIALLICENSE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </mirorel:info>  <mirorel:push op=\"coreInstallLicense\"/></mirorel:script>"); 
            hashtableA.Put ("SYS_EXTENSIONCOLUMNS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />  </mirorel:info></mirorel:script>"); 
            }
        }

        public String GetScript(String s) {
            String aValue = null;
                        
            // A null or empty name returns null without a lookup, so HasScript reports false for
            // it.
            if (String.IsNullOrEmpty(s)) {
                return aValue;
            }
            
            // the tables are indexed in upper, so that the search is case-insensitive
            String s2 = s.ToUpper();

            if (scripts.ContainsKey(s2)) {
                aValue = scripts.Get(s2);
            }

            return aValue;
        }

        public bool HasScript(String s) {
            return GetScript(s) != null;
        }
        
        /// <summary>
        /// Returns all the RSDs keys associated with this set
        /// </summary>
        public string[] ListScriptNames() {
            // The array is sized from the count before reading; the keys come in hash-table order,
            // not the order in which they were added.
            ItemEnumerator it = scripts.GetKeyReader();
            string[] aValue = new string[scripts.GetCount()];
            int i = 0;
            while (it.HasMore()) {
                aValue[i++] = (String)it.Read();
            }
            return aValue;
        }

        /// <summary>
        /// This starts as an empty table and is replaced by the shared set whenever ForConnection
        /// finds the name.
        /// </summary>
        private TypedHashtable<String, String> scripts = new TypedHashtable<String, String>();

        public static ScriptRegistry ForDefaultConnection() {
            return ForConnection("Connect");
        }

        /// <summary>
        /// The name is upper-cased with no null check, so a null name throws.
        /// </summary>
        public static ScriptRegistry ForConnection(String s) {
            String s2 = s.ToUpper();
            ScriptRegistry newGroup = new ScriptRegistry();
            // An unknown name still returns a registry, but its script table is empty, so every
            // lookup returns null.
            if (scriptSets.ContainsKey(s2))
                newGroup.scripts = scriptSets.Get(s2);
            return newGroup;
        }

        private ScriptRegistry() {
        }
    }



    /// <summary>
    /// Miscellaneous helpers used across the engine.
    /// </summary>
    internal sealed class SystemHelpers
    {
        internal static long NowUnixMillis()
        {
            // 621355968000000000 is the tick count from 0001-01-01 to 1970-01-01, so subtracting
            // it makes the count relative to the Unix epoch; dividing by 10,000 ticks per
            // millisecond then gives milliseconds.
            return (DateTime.UtcNow.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
        }

        internal static void CopyArray(System.Array buf, int off, System.Array b, int bOff, int len)
        {
            Array.Copy(buf, off, b, bOff, len);
        }
    }

    /// <summary>
    /// A metrics utility class for handling time related tasks.
    /// </summary>
    internal sealed class UnixTime
    {
        private static readonly long epochOffsetMillis;

        static UnixTime()
        {
            System.DateTime t1 = new DateTime(1970, 1, 1);
            System.DateTime t2 = new DateTime(0001, 1, 1);

            // Ticks between 0001-01-01 and 1970-01-01 divided by 10,000 gives 62,135,596,800,000
            // ms, the same offset that NowUnixMillis subtracts as raw ticks.
            epochOffsetMillis = (t1 - t2).Ticks / TimeSpan.TicksPerMillisecond;
        }

        public static long ToUnixMillis(long j)
        {
            var dateTime = new System.DateTime(j);

            // ToUniversalTime treats a DateTime built from bare ticks as local time, so local
            // write times are shifted to UTC before the epoch offset is taken.
            dateTime = dateTime.ToUniversalTime();

            // Ticks are turned into milliseconds before the offset is subtracted, so
            // sub-millisecond ticks are dropped and the result is whole milliseconds since
            // 1970-01-01 UTC.
            return dateTime.Ticks / TimeSpan.TicksPerMillisecond - epochOffsetMillis;
        }
    }

    /// <summary>
    /// A file utility class. This class wraps the 'System.IO.FileInfo' class.
    /// </summary>
    internal class FileEntry
    {
        /// <summary>
        /// The path is kept even when FileInfo cannot be built from it, so GetName and GetPath can
        /// still report it.
        /// </summary>
        internal FileEntry(string f)
        {
            path = f;

            Exception ee = null;
            if (String.IsNullOrEmpty(f))
            {
                fileInfo = null;
            }
            else
            {
                try
                {
                    fileInfo = new System.IO.FileInfo(f);
                }
                catch (Exception e)
                {
                    fileInfo = null;
                    ee = e;
                }
            }

            // This exception is built for every entry, including valid ones, and keeps any
            // constructor failure as its inner exception; later methods throw it when there is no
            // FileInfo.
            notFoundException = new System.IO.FileNotFoundException(("File " + f + " not found."), ee);
        }

        internal FileEntry(string dirPath, string name)
            : this(CombinePath(dirPath, name))
        {
        }

        private static string CombinePath(string dirPath, string name)
        {
            // Two empty parts stay empty, which leaves no FileInfo, instead of being passed to
            // Path.Combine.
            if (dirPath.Equals("") && name.Equals(""))
                return "";

            return System.IO.Path.Combine(dirPath, name);
        }

        internal string GetDirectory()
        {
            if (fileInfo != null)
                return fileInfo.DirectoryName;

            return "";
        }

        internal string GetName()
        {
            if (fileInfo == null)
            {
                return System.IO.Path.GetFileName(path);
            }

            return fileInfo.Name;
        }

        internal bool Exists()
        {
            if (fileInfo == null)
                return false;

            // FileInfo.Exists is false for a directory, so the directory check is needed for a
            // directory to count as existing.
            return fileInfo.Exists || IsDirectory();
        }

        internal bool Delete()
        {
            if (fileInfo == null)
                return false;

            try
            {
                // FileInfo.Delete does not remove directories, so directories go through
                // Directory.Delete, which fails on a non-empty directory and returns false.
                if (IsDirectory())
                    System.IO.Directory.Delete(fileInfo.FullName);
                else
                    fileInfo.Delete();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal long Size()
        {
            try
            {
                // Reading the length of a missing file would throw, so the existence check makes
                // absent files report 0.
                return (((fileInfo != null) && fileInfo.Exists) ? fileInfo.Length : 0);
            }
            catch (Exception)
            {
                return 0L;
            }
        }

        internal long LastModifiedUnixMillis()
        {
            if (fileInfo == null)
                return 0L;

            // LastWriteTime is local time; ToUnixMillis converts it to UTC milliseconds since the
            // epoch.
            return UnixTime.ToUnixMillis(fileInfo.LastWriteTime.Ticks);
        }

        public static String DirectorySeparator()
        {
            char c = System.IO.Path.DirectorySeparatorChar;
            return "" + c;
        }

        internal bool CreateEmptyFile()
        {
            if (fileInfo == null)
            {
                if (notFoundException != null)
                    throw notFoundException;

                return false;
            }
            if (fileInfo.Exists)
                return false;

            try
            {
                // CreateNew fails if the file already exists, so the earlier Exists check and this
                // call together avoid overwriting.
                new System.IO.FileStream(fileInfo.FullName, System.IO.FileMode.CreateNew).Close();
                return true;
            }
            catch (System.IO.IOException ioe)
            {
                // The FileInfo cache is refreshed after a failure; if another process created the
                // file meanwhile, the result is false and the exception is not rethrown.
                fileInfo.Refresh();
                if (fileInfo.Exists)
                    return false;

                // Rethrowing with throw ioe resets the exception's stack trace to this point.
                throw ioe;
            }
        }

        internal bool MoveTo(FileEntry f)
        {
            if (fileInfo == null)
                return false;

            try
            {
                // GetFullPath on the target throws its not-found exception when the target has no
                // FileInfo, and the catch then turns that into false.
                fileInfo.MoveTo(f.GetFullPath());
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        internal String GetFullPath()
        {
            if (fileInfo == null)
            {
                // Unlike GetPath, this throws when there is no FileInfo, so callers that need a
                // full path get the failure.
                if (notFoundException != null)
                    throw notFoundException;

                return "";
            }

            return fileInfo.FullName;
        }

        internal String GetPath()
        {
            if (fileInfo != null)
                return fileInfo.FullName;

            return path;
        }

        internal bool IsDirectory()
        {
            if (fileInfo == null)
                return false;

            return System.IO.Directory.Exists(fileInfo.FullName);
        }

        internal bool IsFile()
        {
            if (fileInfo == null)
                return false;

            return System.IO.File.Exists(fileInfo.FullName);
        }

        internal bool CreateDirectory()
        {
            if (fileInfo == null)
                return false;

            try
            {
                // CreateDirectory also creates any missing parent directories and does nothing if
                // the directory already exists.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(fileInfo.FullName));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        internal String[] ListNames()
        {
            try
            {
                // Null, not an empty array, means the listing failed or there is no FileInfo, so
                // callers must tell null apart from an empty directory.
                if (fileInfo == null)
                    return null;

                String[] ff = System.IO.Directory.GetFileSystemEntries(fileInfo.FullName);

                String[] ff2 = new String[ff.Length];

                for (int i = 0; i < ff2.Length; i++)
                {
                    ff2[i] = StringHelper.L(ff[i]);
                    {
                        // Both separators are stripped so that only the last path segment is kept,
                        // whichever separator the entry uses.
                        var index2 = ff2[i].LastIndexOf('/');
                        if (index2 >= 0)
                            ff2[i] = ff2[i].Substring(index2 + 1);
                    }
                    {
                        var index2 = ff2[i].LastIndexOf('\\');
                        if (index2 >= 0)
                            ff2[i] = ff2[i].Substring(index2 + 1);
                    }
                }

                return ff2;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal String[] ListNamesFiltered(NameFilterBase filter)
        {
            try
            {
                if (fileInfo == null)
                    return null;

                String[] ff = System.IO.Directory.GetFileSystemEntries(fileInfo.FullName);

                ArrayList v = new ArrayList();

                for (int i = 0; i < ff.Length; i++)
                {
                    String name = StringHelper.L(ff[i]);

                    {
                        var index2 = name.LastIndexOf('/');
                        if (index2 >= 0)
                            name = name.Substring(index2 + 1);
                    }
                    {
                        var index2 = name.LastIndexOf('\\');
                        if (index2 >= 0)
                            name = name.Substring(index2 + 1);
                    }

                    // The filter receives this directory entry and the bare name; only names it
                    // accepts are kept, in listing order.
                    if (filter.xE(this, name))
                        v.Add(name);
                }

                String[] ff2 = new String[v.Count];

                for (int i = 0; i < ff2.Length; i++)
                    ff2[i] = (String)v[i];

                return ff2;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static System.IO.Stream OpenStream(String file, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
        {
            return new System.IO.FileStream(file, mode, access, share);
        }

        private readonly System.IO.FileNotFoundException notFoundException;
        private readonly System.IO.FileInfo fileInfo;
        private readonly String path;
    }

    /// <summary>
    /// Class for storing and retrieving objects
    /// </summary>
    internal class ObjectList : ArrayList
    {
        /// <summary>
        /// Constructs an empty bag
        /// </summary>
        public ObjectList()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Bag class that contains copies of the elements of the specified ICollection.
        /// </summary>
        /// <param name="value">ICollection to initialize from</param>
        public ObjectList(System.Collections.ICollection value)
            : base(value)
        {
        }

        /// <summary>
        /// Constructs a Bag of the given capacities
        /// </summary>
        /// <param name="capacity">Bag's capacity</param>
        public ObjectList(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Returns the size (count) of the bag
        /// </summary>
        public int GetCount()
        {
            return Count;
        }

        /// <summary>
        /// Sets the size of bag, if the size
        /// of the bag is smaller it adds the necesscary 
        /// objects (nulls) at the end to expand the size.
        /// </summary>
        /// <param name="value">The size of bag</param>
        public void Resize(int value)
        {
            // Shrinking cuts entries off the end; growing pads the list with nulls until it
            // reaches the requested count.
            if (value < Count)
                RemoveRange(value, Count - value);
            else
                while (value > Count) Add(null);
        }


        public virtual void InsertAt(object value, int index)
        {
            Insert(index, value);
        }

        public virtual void Append(object value)
        {
            Add(value);
        }

        public virtual void AppendAll(System.Collections.ICollection value)
        {
            AddRange(value);
        }


        /// <summary>
        /// Inserts the value at index
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="value">Value</param>
        public virtual void InsertValueAt(int index, object value)
        {
            InsertAt(value, index);
        }


        /// <summary>
        /// Sets the value at index
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="value">Value</param>
        public virtual void ReplaceAt(int index, object value)
        {
            SetAt(value, index);
        }

        public virtual void SetAt(object value, int index)
        {
            this[index] = value;
        }

        /// <summary>
        /// Gets the object on top of the bag without removing it.
        /// </summary>
        public object PeekLast()
        {
            // An empty list throws a plain Exception here, not an index error.
            if (Count == 0)
                throw new Exception();

            return this[Count - 1];
        }

        /// <summary>
        /// Returns true if the bag is empty
        /// </summary>
        public bool IsEmpty()
        {
            return Count == 0;
        }

        /// <summary>
        /// Returns the value at the specified index
        /// </summary>
        /// <param name="index">the index where the value is located</param>
        public object GetAt(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Gets the value at the specified index
        /// </summary>
        /// <param name="index">Index</param>
        public object Fetch(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Removes the first occurrence of the value and returns whether it was found
        /// </summary>
        /// <param name="value">Value to look for</param>
        public virtual bool RemoveItem(object value)
        {
            // IndexOf is called twice and uses Equals, so only the first equal element is removed.
            bool found = (IndexOf(value) != -1) ? true : false;
            if (found)
                RemoveAt(IndexOf(value));
            return found;
        }

        internal virtual void RemoveAtIndex(int index)
        {
            RemoveAt(index);
        }

        /// <summary>
        /// Returns a reader over the elements of the bag
        /// </summary>
        public ItemEnumerator CreateReader()
        {
            return new ListReader(this);
        }

        /// <summary>
        /// Returns the string representation of the bag
        /// </summary>
        public override string ToString()
        {
            System.IO.StringWriter s = new System.IO.StringWriter();
            s.Write('[');
            for (int i = 0; i < Count; i++)
            {
                if (i > 0) s.Write(", ");
                // A null element throws here, and Resize fills lists with nulls.
                s.Write(this[i].ToString());
            }
            s.Write(']');
            return s.ToString();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        public override object Clone()
        {
            // The copy is shallow; the elements are shared with the original.
            return new ObjectList(this);
        }
    }


    /// <summary>
    /// Generic wrapper class for ArrayList
    /// </summary>
    /// <typeparam name="T">The type of elements to be stored in the list</typeparam>
    internal class TypedList<T> : ArrayList
    {
        /// <summary>
        /// Initializes a new instance of the generic wrapper class for ArrayList empty.
        /// </summary>
        public TypedList()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the generic wrapper class for ArrayList 
        /// that contains copies of the elements of the specified ICollection.
        /// </summary>
        /// <param name="value">ICollection to initialize from</param>
        public TypedList(System.Collections.ICollection value)
            : base(value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the generic wrapper class for ArrayList with the given capacity.
        /// </summary>
        /// <param name="capacity">initial capacity of list</param>
        public TypedList(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Returns the number of elements stored in the collection
        /// </summary>
        public int GetCount()
        {
            return Count;
        }

        /// <summary>
        /// Inserts the specified element at the specified index.
        /// </summary>
        /// <param name="value">the element to insert into the list</param>
        /// <param name="index">the index of the position at which to insert the element</param>
        public virtual void InsertAt(T value, int index)
        {
            Insert(index, value);
        }

        /// <summary>
        /// Adds the given element to the end of the list.
        /// </summary>
        /// <param name="value">the element to insert at the end of the list</param>
        public virtual void Append(T value)
        {
            Add(value);
        }

        /// <summary>
        /// Adds the elements of the given collection to the end of this list.
        /// </summary>
        /// <param name="value">the collection of elements to add</param>
        public virtual void AppendAll(System.Collections.ICollection value)
        {
            AddRange(value);
        }

        /// <summary>
        /// Inserts the specified element at the specified index.
        /// </summary>
        public virtual void InsertValueAt(int index, T value)
        {
            InsertAt(value, index);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="value">the element to store in the list</param>
        /// <param name="index">the index of the position to replace</param>
        public virtual void SetAt(T value, int index)
        {
            this[index] = value;
        }

        /// <summary>
        /// Returns the element at the specified position in the list
        /// </summary>
        /// <param name="index">the position in the list</param>
        public T GetAt(int index)
        {
            return (T)this[index];
        }

        /// <summary>
        /// Returns the element at the specified position in the list
        /// </summary>
        /// <param name="index">the position in the list</param>
        public T ItemAt(int index)
        {
            return (T)this[index];
        }

        /// <summary>
        /// Removes the first occurrence of the element and returns whether it was found.
        /// </summary>
        public virtual bool RemoveItem(T value)
        {
            bool found = (IndexOf(value) != -1) ? true : false;
            if (found)
                RemoveAt(IndexOf(value));
            return found;
        }

        /// <summary>
        /// Removes the element at the specified position in the list
        /// </summary>
        /// <param name="index">the position in the list</param>
        public virtual void RemoveAtIndex(int index)
        {
            RemoveAt(index);
        }

        /// <summary>
        /// Returns the string representation of the list.
        /// </summary>
        public override string ToString()
        {
            System.IO.StringWriter s = new System.IO.StringWriter();
            s.Write('[');
            for (int i = 0; i < Count; i++)
            {
                if (i > 0) s.Write(", ");
                // A null element makes ToString throw.
                s.Write(this[i].ToString());
            }
            s.Write(']');
            return s.ToString();
        }

        public override object Clone()
        {
            return new TypedList<T>(this);
        }

        public T TakeAt(int index)
        {
            // The element is read before it is removed, because removal shifts the later elements
            // down one place.
            T aValue = ItemAt(index);
            RemoveAtIndex(index);
            return aValue;
        }
    }


    /// <summary>
    /// The exception that is thrown when an element is never reached.
    /// </summary>
    internal sealed class EndOfSequenceException : Exception
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        internal EndOfSequenceException()
            : base("No more elements.")
        {
        }
    }

    /// <summary>
    /// Class to wrap the enumerator of a collection
    /// </summary>
    internal class CollectionReader : ItemEnumerator
    {
        private readonly System.Collections.IEnumerator enumerator; // the enclosed enumerator
        private bool hasNext; // pre-fetched to see if there are more elements in the enumerator

        /// <summary>
        /// Constructs an enumeration with the collection as the underlying collection.
        /// </summary>
        /// <param name="value">the collection to wrap</param>
        public CollectionReader(System.Collections.ICollection value)
        {
            enumerator = value.GetEnumerator();
            // The first MoveNext is done here, so HasMore only reports a flag that is already
            // known and Read always moves one element ahead.
            hasNext = enumerator.MoveNext();
        }

        /// <summary>
        /// Returns the next element in this enumeration
        /// </summary>
        public object Read()
        {
            if (hasNext == false)
                throw new EndOfSequenceException();
            
            object aValue = enumerator.Current;
            // The next element is fetched before the current one is returned, so changing the
            // collection after a Read can make this call throw.
            hasNext = enumerator.MoveNext();
            return aValue;
        }

        /// <summary>
        /// Returns true if this enumeration contains more elements.
        /// </summary>
        public bool HasMore()
        {
            return hasNext;
        }
    }


    /// <summary>
    /// Enumerates the elements of an ArrayList.
    /// </summary>
    internal class ListReader : ItemEnumerator
    {
        private int position; // current elem in collection
        private readonly System.Collections.ArrayList items; // the enumerated collection 

        /// <summary>
        /// Empty Constructor
        /// </summary>
        internal ListReader()
        {
            position = 0;
            items = null;
        }

        /// <summary>
        /// Construct an enumerator with the given collection
        /// </summary>
        /// <param name="value">The ArrayList to convert to enumeration</param>
        internal ListReader(System.Collections.ArrayList value)
        {
            position = 0;
            items = value;
        }

        /// <summary>
        /// Moves the pointer to the next element in the enumeration
        /// </summary>
        public virtual object Read()
        {
            // A reader with no list acts as empty and throws on Read, and never throws a
            // NullReferenceException.
            if ((items == null) || (position >= items.Count))
                throw new EndOfSequenceException();

            // The list is read live by position, so elements added while reading are still
            // returned.
            return items[position++];
        }

        /// <summary>
        /// Returns true if there is any more elements in the enumeration
        /// </summary>
        public virtual bool HasMore()
        {
            if ((items != null) && (position < items.Count))
                return true;
            else
                return false;
        }
    }


    /// <summary>
    /// Utility class.
    /// Based on the java.util.StringTokenizer.
    /// </summary>
    internal sealed class DelimitedTokenizer : ListReader
    {
        private int currentPosition;
        private int newPosition;
        private int maxPosition;
        private readonly String text;
        private readonly String delimiters;
        private readonly bool returnDelimiters; // if is ReturnTokens
        private bool delimitersChanged;
        private char maxDelimiterChar;

        private void ComputeMaxDelimiter()
        {
            if (delimiters == null)
            {
                maxDelimiterChar = '\0';
                return;
            }

            // The largest delimiter character is kept so that the scans can reject any higher
            // character without searching the delimiter string.
            char ch = '\0';
            for (int i = 0; i < delimiters.Length; i++)
            {
                char ch2 = delimiters[i];
                if (ch < ch2)
                    ch = ch2;
            }
            maxDelimiterChar = ch;
        }

        internal DelimitedTokenizer(String value, String value2, bool value3)
        {
            currentPosition = 0;
            newPosition = -1;
            delimitersChanged = false;

            if (value == null)
                value = "";

            text = value;
            maxPosition = value.Length;
            delimiters = value2;
            returnDelimiters = value3;
            ComputeMaxDelimiter();
        }

        internal DelimitedTokenizer(String value, String value2)
            : this(value, value2, false)
        {
        }

        private int SkipDelimiters(int value)
        {
            // Null delimiters are accepted by the constructor but make any token scan fail here.
            if (delimiters == null)
                throw new NullReferenceException();

            int index = value;

            // When delimiters are returned as tokens nothing is skipped, so the loop never runs
            // and the index comes back unchanged.
            while ((!returnDelimiters) && (index < maxPosition))
            {
                char ch = text[index];

                // The cheap comparison with the largest delimiter character rules most characters
                // out before the IndexOf search.
                if ((ch > maxDelimiterChar) || (delimiters.IndexOf(ch) < 0))
                    break;

                index++;
            }
            return index;
        }

        private int ScanToken(int value)
        {
            int index;
            for (index = value; index < maxPosition; index++)
            {
                char ch2 = text[index];
                if ((ch2 <= maxDelimiterChar) && (delimiters.IndexOf(ch2) >= 0))
                    break;
            }
            // In return-delimiters mode a token that starts on a delimiter would otherwise be
            // empty, so that one delimiter character becomes the token; "a,b" with "," gives "a",
            // ",", "b".
            if (returnDelimiters && (value == index))
            {
                char ch2 = text[index];
                if ((ch2 <= maxDelimiterChar) && (delimiters.IndexOf(ch2) >= 0))
                    index++;
            }
            return index;
        }

        internal bool HasNextToken()
        {
            // The skipped-to position is cached in newPosition so that the following NextToken
            // does not scan the delimiters a second time.
            newPosition = SkipDelimiters(currentPosition);
            return (newPosition < maxPosition);
        }

        internal String NextToken()
        {
            // A position that HasNextToken cached is reused only if the delimiters have not
            // changed since; otherwise delimiters are skipped again from the current position.
            currentPosition = (((newPosition >= 0) && (!delimitersChanged)) ? newPosition : SkipDelimiters(currentPosition));
            delimitersChanged = false;
            // The cache is cleared so that a second NextToken without a HasNextToken in between
            // rescans instead of reusing a stale position.
            newPosition = -1;
            // Reaching the end after skipping delimiters means no token is left, so the call
            // throws instead of returning an empty string.
            if (currentPosition >= maxPosition)
                throw new Exception();
            int index = currentPosition;
            currentPosition = ScanToken(currentPosition);
            return text.Substring(index, currentPosition - index);
        }

        public override bool HasMore()
        {
            return HasNextToken();
        }

        public override object Read()
        {
            return NextToken();
        }
    }


    /// <summary>
    /// This class extends Hashtable and routes writes and removals through a synchronized wrapper.
    /// </summary>
    public class SynchronizedHashtable : System.Collections.Hashtable
    {
        private readonly System.Collections.Hashtable syncTable;

        /// <summary>
        /// Default constructor
        /// </summary>
        public SynchronizedHashtable()
        {
            // The wrapper is built over this same instance, so synchronized writes change this
            // table itself.
            syncTable = System.Collections.Hashtable.Synchronized(this);
        }

        /// <summary>
        /// Constructs a new instance from an existing Hashtable
        /// </summary>
        /// <param name="value"></param>
        public SynchronizedHashtable(System.Collections.Hashtable value)
            : base(value)
        {
            syncTable = System.Collections.Hashtable.Synchronized(this);
        }

        /// <summary>
        /// Constructs a new instance with an initial capacity
        /// </summary>
        public SynchronizedHashtable(int initialCapacity)
            : base(initialCapacity)
        {
            syncTable = System.Collections.Hashtable.Synchronized(this);
        }

        /// <summary>
        /// Returns the value stored under the given key.
        /// </summary>
        public object GetValue(object key)
        {
            return base[key];
        }

        /// <summary>
        /// Stores the value under the given key and returns the previous value.
        /// </summary>
        public virtual object Put(object key, object value)
        {
            // The old value is read before the write, so the returned previous value and the write
            // happen as two separate steps and not as one atomic step.
            object oldValue = base[key];
            // Writes go through the Synchronized wrapper, which serializes writers; reads through
            // base are left unlocked.
            syncTable[key] = value;
            return oldValue;
        }

        /// <summary>
        /// Removes the element with the given key from the hashtable.
        /// </summary>
        /// <param name="key">The key which used to identify the element to be removed</param>
        public virtual object Remove(object key)
        {
            object value = base[key];
            syncTable.Remove(key);
            return value;
        }

        /// <summary>
        /// Returns the size of the dictionary.
        /// </summary>
        public int GetCount()
        {
            return base.Count;
        }

        /// <summary>
        /// Gets a reader for all the keys found in the dictionary.
        /// </summary>
        public ItemEnumerator GetKeyReader()
        {
            // The keys are copied into a new list first, so later changes to the table do not
            // disturb a reader that is already in use.
            return new ListReader(new System.Collections.ArrayList(base.Keys));
        }

        /// <summary>
        /// Creates a copy of the dictionary.
        /// </summary>
        public override object Clone()
        {
            SynchronizedHashtable c = new SynchronizedHashtable();
            System.Collections.IDictionaryEnumerator iter = GetEnumerator();
            while (iter.MoveNext())
            {
                // Add throws on a duplicate key, which cannot happen while copying from a table
                // whose keys are unique.
                c.Add(iter.Key, iter.Value);
            }
            return c;
        }
    }


    /// <summary>
    /// This class extends Hashtable and routes writes and removals through a synchronized wrapper.
    /// </summary>
    /// <typeparam name="TKey">The datatype of keys of the dictionary.</typeparam>
    /// <typeparam name="TValue">The datatype of the values stored in the dictionary.</typeparam>
    public class TypedHashtable<TKey, TValue> : System.Collections.Hashtable
    {
        private readonly System.Collections.Hashtable syncTable;


        /// <summary>
        /// Default constructor
        /// </summary>
        public TypedHashtable()
        {
            syncTable = System.Collections.Hashtable.Synchronized(this);
        }

        #region IDictionary Implementation

        /// <summary>
        /// Returns the object reference to which this dictionary maps the specified key.
        /// </summary>
        public TValue Get(TKey key)
        {
            // A missing key returns null, which the cast cannot turn into a value type, so Get on
            // a missing key throws when TValue is a value type.
            return (TValue)base[key];
        }

        /// <summary>
        /// Associates the specified value object with the specified key object in this dictionary.
        /// </summary>
        public virtual TValue Put(TKey key, TValue value)
        {
            // A missing key and a key stored with a null value both return default(TValue).
            object prevValue = base[key];
            syncTable[key] = value;
            // The null check comes first because casting null to a value type would throw;
            // default(TValue) covers that case.
            if (prevValue != null)
                return (TValue)prevValue;
            else
                return default(TValue);
        }

        /// <summary>
        /// Removes the element with the given key from the hashtable.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>the element removed or the default value if the key did not exist</returns>
        public TValue Take(TKey key)
        {
            object value = base[key];
            syncTable.Remove(key);
            // A missing key and a null stored value both produce default(TValue), so callers
            // cannot tell the two apart.
            if (value != null)
                return (TValue)value;
            else
                return default(TValue);
        }

        /// <summary>
        /// Returns the number of entries in this dictionary.
        /// </summary>
        public int GetCount()
        {
            return base.Count;
        }

        /// <summary>
        /// Returns a collection view of the keys contained in this dictionary.
        /// </summary>
        public System.Collections.ICollection GetKeys()
        {
            return base.Keys;
        }

        #endregion

        /// <summary>
        /// Gets a reader for all the keys found in the dictionary.
        /// </summary>
        public ItemEnumerator GetKeyReader()
        {
            return new ListReader(new System.Collections.ArrayList(base.Keys));
        }

        /// <summary>
        /// Returns a list containing the keys.
        /// </summary>
        public System.Collections.Generic.ICollection<TKey> GetKeyList()
        {

            System.Collections.Generic.List<TKey> newList = new System.Collections.Generic.List<TKey>();

            // Cast and add all the keys from the base.Keys collection to the generic List
            foreach (object o in base.Keys)
            {
                newList.Add((TKey)o);
            }

            return newList;
        }

        /// <summary>
        /// Returns a list containing the values.
        /// </summary>
        public System.Collections.Generic.ICollection<TValue> GetValueList()
        {

            System.Collections.Generic.List<TValue> newList = new System.Collections.Generic.List<TValue>();

            // Cast and add all the values from the base.Values collection to the generic List
            foreach (object o in base.Values)
            {
                newList.Add((TValue)o);
            }

            return newList;
        }

        public override object Clone()
        {
            TypedHashtable<TKey, TValue> c = new TypedHashtable<TKey, TValue>();
            System.Collections.IDictionaryEnumerator iter = GetEnumerator();
            while (iter.MoveNext())
            {
                // The clone is shallow and goes through the unsynchronized Add.
                c.Add(iter.Key, iter.Value);
            }
            return c;
        }
    }
}
