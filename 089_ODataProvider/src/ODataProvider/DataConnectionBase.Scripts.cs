// The helpers of DataConnectionBase that RdsConnection calls, like its readable twin
// 087's DataAccessBase (SchemaConnection's base): connection (its connection field), ExecuteScript (RunQuery, run as
// 089's OAuthManager.ExecuteRequest runs a script), NormalizeCatalog/NormalizeSchema (ResolveCatalog/ResolveSchema),
// GetSchemaLock (GetSchemaFileOptions), GetEntityProvider (GetQueryExecutor), GetScriptStore (GetSchemaSource: the
// entity provider's embedded scripts) and GetScriptInfo (ReadFileRows: a script's "@info" rows, as QPP.i reads them).
using EvdeFen.Sql;

namespace ODataProvider
{
    internal abstract partial class DataConnectionBase
    {
        // Shared by every process when no FileLockLocation is named, as 087's DefaultSchemaFileOptions.
        private static readonly SchemaLock DefaultSchemaLock = new SchemaLock("GenerateSchemaFiles");
        private SchemaLock schemaLock;
        private EntityProvider entityProvider;
        private ItemList2<string> ignoredTypes;

        /// <summary>The size of a longvarchar column (087's defaultLongVarCharSize, the same property).</summary>
        protected internal int LongVarCharLength
        {
            get { return connection.GetIntProperty("defaultlongvarcharcolumnsize", 0x7fffffff); }
        }

        /// <summary>A column's type, or null when the connection's Ignore Types names it or "*" (087's FilterIgnoredTypes).</summary>
        protected internal string NormalizeDataType(string typeName)
        {
            if (ignoredTypes == null)
            {
                ignoredTypes = new ItemList2<string>();
                string property = connection.GetConnectionProperty("ignoretypes");
                if (!string.IsNullOrEmpty(property))
                {
                    foreach (string type in property.ToLower().Split(','))
                    {
                        ignoredTypes.Add(type);
                    }
                }
            }
            if (ignoredTypes.Ux() > 0 && (ignoredTypes.Contains("*") || ignoredTypes.Contains(typeName.ToLower())))
            {
                return null;
            }
            return typeName;
        }

        /// <summary>The driver connection that the layer serves (087's connection field).</summary>
        protected internal ODataConnection2 connection
        {
            get { return (ODataConnection2)_connObj; }
        }

        /// <summary>Runs a script to the end through a retrying executor and throws the first error it recorded.</summary>
        protected internal ItemList2<DataRow2> ExecuteScript(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int behavior, object script, ArgumentList arguments, int method, ConnectionStage stage)
        {
            StatementRequest request = new StatementRequest(statement, query, parameters, behavior, script, method, stage, arguments);
            EntityProvider provider = GetEntityProvider();
            IStreamContext context = provider.ExecuteStatement(request, new PendingChangeSet());
            IMessageSource messages = new SimplePageIterator(provider, context, script, arguments);
            RetryingRequestExecutor executor = new RetryingRequestExecutor(connection, messages);
            executor.Start();
            ItemList2<FilterRule> errors = executor.GetErrors();
            if (errors.Ux() > 0)
            {
                throw errors.VI(0);
            }
            return messages.GetMessages();
        }

        /// <summary>The table or procedure a statement names (088's GetTargetName, same arguments; 087's GetStatementTableName):
        /// for command type 4 a CALL, an EXEC, else an "SpName" setting of three or more parts; else the statement's table.</summary>
        protected internal static string ResolveTableName(SQLQuery query, int commandType)
        {
            SqlParser parser = query.GetQuery();
            if (commandType == 4)
            {
                if (parser.GetCallable() != null)
                {
                    return parser.GetCallable().GetSPName();
                }
                if (parser.GetExec() != null)
                {
                    return parser.GetExec().GetTableName();
                }
                if (query.GetSettings() != null && query.GetSettings().ContainsKey("SpName"))
                {
                    SqlTable spTable = (SqlTable)query.GetSettings().Get("SpName");
                    if (spTable.GetParts().Length >= 3)
                    {
                        return spTable.GetName();
                    }
                }
                return "";
            }
            return parser.GetStatement() != null ? parser.GetStatement().GetTableName() : "";
        }

        /// <summary>The script's "mirorel:methods" as bits (088's ParseHttpMethods at the same place): get 1, post 2, merge 4,
        /// delete 8, getdeleted 16; other words add nothing, none gives 0.</summary>
        protected internal int ParseMethodFlags(DataRow2 row)
        {
            string methods = row.GetField("mirorel:methods");
            int flags = 0;
            if (methods != null)
            {
                foreach (string m in methods.Split(','))
                {
                    switch (m.Trim().ToLowerInvariant())
                    {
                        case "get": flags |= 1; break;
                        case "post": flags |= 2; break;
                        case "merge": flags |= 4; break;
                        case "delete": flags |= 8; break;
                        case "getdeleted": flags |= 16; break;
                    }
                }
            }
            return flags;
        }

        /// <summary>A write refused by the script's methods (088's ValidateStatementPermissions): get alone is a view; no
        /// methods allow all; else INSERT needs post, UPDATE merge, DELETE delete.</summary>
        protected internal void ApplyMethodFlags(SqlParser parser, int methods)
        {
            if ((parser.GetInsert() != null || parser.GetUpsert() != null || parser.GetUpdate() != null || parser.GetDelete() != null) && methods == 1)
            {
                throw new ConnectorException("ExecutionException", "Views cannot be updated.");
            }
            if (methods == 0)
            {
                return;
            }
            string op = parser.GetInsert() != null && (methods & 2) == 0 ? "INSERT"
                : parser.GetInsert() == null && parser.GetUpdate() != null && (methods & 4) == 0 ? "UPDATE"
                : parser.GetInsert() == null && parser.GetUpdate() == null && parser.GetDelete() != null && (methods & 8) == 0 ? "DELETE" : null;
            if (op != null)
            {
                throw new ConnectorException("ExecutionException", StringUtil.Format("Unable to perform '{0}' operation on '{1}' table.", new object[] { op, parser.GetStatement().GetTableName() }));
            }
        }

        protected internal string NormalizeCatalog(string catalog)
        {
            return catalog ?? connection.GetCatalogName();
        }

        protected internal string NormalizeSchema(string schema)
        {
            return schema ?? connection.GetSchemaName();
        }

        /// <summary>The lock around the generation of schema files, keyed by the connection's FileLockLocation.</summary>
        protected internal SchemaLock GetSchemaLock()
        {
            if (schemaLock == null)
            {
                schemaLock = DefaultSchemaLock.GetOwner() != null
                    ? new SchemaLock(connection.GetConnectionProperty("FileLockLocation") + "GenerateSchemaFiles")
                    : DefaultSchemaLock;
            }
            return schemaLock;
        }

        /// <summary>Made once per layer and given it.</summary>
        protected internal EntityProvider GetEntityProvider()
        {
            if (entityProvider == null)
            {
                entityProvider = new EntityProvider(Connection, this);
            }
            return entityProvider;
        }

        /// <summary>A script's location in the sources the mask allows (EntityProvider.TryResolveLocation), else null.</summary>
        protected internal ResourceLocation LocateScript(string name, int allow)
        {
            return GetEntityProvider().TryResolveLocation(name, allow);
        }

        protected internal SchemaScriptManager GetScriptStore()
        {
            return GetEntityProvider().GetSchemaManager();
        }

        /// <summary>The info rows of a script (.rsd) or schema (.mirorel); a name with a dot is taken as it is.</summary>
        protected internal ItemList2<DataRow2> GetScriptInfo(string name, bool isScript)
        {
            EntityProvider provider = GetEntityProvider();
            ResourceLocation location = provider.ResolveLocation(name.IndexOf('.') >= 0 ? name : name + (isScript ? ".rsd" : ".mirorel"));
            return location == null ? new ItemList2<DataRow2>() : provider.GetResourceMetadata(location);
        }
    }

    /// <summary>A lock by name shared by the processes of the machine (a named mutex), like 087's ReaderSession.</summary>
    internal sealed class SchemaLock
    {
        private readonly System.Threading.Mutex mutex;
        private readonly string name;

        public SchemaLock(string key)
        {
            System.Text.StringBuilder b = new System.Text.StringBuilder("EvdeFen_");
            foreach (char c in key ?? "")
            {
                b.Append(char.IsLetterOrDigit(c) ? c : '_');
            }
            name = b.ToString();
            mutex = new System.Threading.Mutex(false, name);
        }

        /// <summary>The lock's system-wide name.</summary>
        public string GetOwner()
        {
            return name;
        }

        public void Acquire()
        {
            try
            {
                mutex.WaitOne();
            }
            catch (System.Threading.AbandonedMutexException)
            {
            }
        }

        public void Release()
        {
            mutex.ReleaseMutex();
        }
    }

    internal static class SchemaScriptManagerExtensions
    {
        /// <summary>Whether the manager embeds the script (087's ScriptRegistry.HasScript).</summary>
        public static bool Contains(this SchemaScriptManager manager, string fileName)
        {
            return manager.A(fileName) != null;
        }
    }
}
