/*
 * Maps a provider name to a DataProvider that supplies SQL type names, identifier quoting, value
 * conversion and statement building for one kind of database, and that can create a DbConnection
 * for its provider. The static constructor fills a table keyed by upper-cased names with shared
 * prototype instances. GetProvider returns a fresh clone of a matching entry, or a generic named
 * dialect when none matches. Connections are made by CreateConnection2 through CreateConnection
 * and ResolveConnection. ResolveConnection tries, in order, an assembly-qualified spec, a provider
 * factory and reflection, and fallback type names are tried after that. Each instance caches its
 * resolved providerName and its lazily built RebuildOptions.
 */
using System;
using System.Data;
using System.Reflection;

namespace SqlFunctions
{
    #region DataProvider

    internal abstract class DataProvider
    {
        /// <summary>
        /// Registry of prototype providers keyed by upper-cased provider name, filled once by the
        /// static constructor and read by GetProvider, which clones the entry so each caller gets
        /// its own per-instance state.
        /// </summary>
        private static SqlFunctions.TypedHashtable<string, SqlFunctions.DataProvider> Providers =
            new SqlFunctions.TypedHashtable<string, SqlFunctions.DataProvider>();

        /// <summary>
        /// Prototype instances put into Providers by the static constructor; C# runs these static
        /// field initializers before the static constructor body, so none is null when registered.
        /// </summary>
        internal static SqlFunctions.SqlServerProvider SqlServer = new SqlFunctions.SqlServerProvider();
        internal static SqlFunctions.SqliteCsharpDialect SqliteCsharp = new SqlFunctions.SqliteCsharpDialect();
        internal static SqlFunctions.SqlServerProvider MicrosoftSqlClient = new SqlFunctions.MicrosoftSqlClientProvider();
        internal static SqlFunctions.SystemSqliteDialect SqLite = new SqlFunctions.SystemSqliteDialect();
        internal static SqlFunctions.MicrosoftSqliteDialect MicrosoftSqlite = new SqlFunctions.MicrosoftSqliteDialect();
        internal static SqlFunctions.MySqlProvider MySql = new SqlFunctions.MySqlProvider();
        internal static SqlFunctions.CDataMySqlProvider CDataMySql = new SqlFunctions.CDataMySqlProvider();
        internal static SqlFunctions.OracleProvider OracleDataAccess = new SqlFunctions.OracleProvider();
        /// <summary>
        /// One OracleProvider class serves several client namespaces; the constructor argument
        /// becomes ProviderName() and is carried over by CloneProvider.
        /// </summary>
        internal static SqlFunctions.OracleProvider OracleClient = new SqlFunctions.OracleProvider("System.Data.OracleClient");
        internal static SqlFunctions.OracleProvider OracleManaged = new SqlFunctions.OracleProvider("Oracle.ManagedDataAccess.Client");
        internal static SqlFunctions.OracleClientProvider OracleClientAdapter = new SqlFunctions.OracleClientProvider();
        internal static SqlFunctions.OleDbDialect AceOledb = new SqlFunctions.OleDbDialect();
        internal static SqlFunctions.NpgsqlDialect Npgsql = new SqlFunctions.NpgsqlDialect();
        internal static SqlFunctions.Db2Dialect2 Db2 = new SqlFunctions.Db2Dialect2();
        internal static SqlFunctions.MariaDbJdbcDialect MariaDbJdbc = new SqlFunctions.MariaDbJdbcDialect();
        internal static SqlFunctions.CDataMariaDbDialect CDataMariaDb = new SqlFunctions.CDataMariaDbDialect();
        internal static SqlFunctions.OracleOciDialect CDataOracleOci = new SqlFunctions.OracleOciDialect();
        internal static SqlFunctions.SingleStoreDialect SingleStore = new SqlFunctions.SingleStoreDialect();
        private static SqlFunctions.JetOleDbDialect JetOleDb = new SqlFunctions.JetOleDbDialect();
        /// <summary>
        /// Empty until first filled from ProviderName(); connection resolution may then reassign it
        /// to the name or spec that produced the connection.
        /// </summary>
        private string providerName = "";
        /// <summary>
        /// Null until GetRebuildOptions builds it or SetRebuildOptions supplies one.
        /// </summary>
        private EvdeFen.Sql.RebuildOptions rebuildOptions = null;
        private bool ready = false;
        /// <summary>
        /// Starts as an empty array so the Length checks below need no null test;
        /// SetFallbackProviders keeps that by ignoring null.
        /// </summary>
        private string[] fallbackProviders = new string[] { };

        public abstract string ProviderName();

        public abstract string TinyIntTypeName();

        public abstract string BitTypeName();

        public abstract string IntTypeName();

        public abstract string BigIntTypeName();

        public abstract string FloatTypeName();

        /// <summary>
        /// Largest decimal precision the provider accepts; DecimalTypeName clamps precision to it
        /// and, through the default MaxPrecisionLimit, scale as well.
        /// </summary>
        protected internal abstract int MaxPrecision();

        public abstract string TimeTypeName();

        public abstract string DateTimeTypeName();

        public abstract string TextTypeName();

        public abstract string StringTypeName(bool fixedLength, int length);

        public abstract bool SupportsIdentity();

        public abstract bool IsUnicodeDefault();

        public abstract bool SupportsLastInsertId();

        public abstract string RenameTableSql(string oldName, string newName);

        /// <summary>
        /// Must return a new instance of the same provider kind; GetProvider relies on it so that
        /// providerName, rebuildOptions and fallbacks are not shared between callers.
        /// </summary>
        protected internal abstract DataProvider CloneProvider();

        /// <summary>
        /// Keys are upper-cased here and GetProvider upper-cases the lookup, so matching ignores
        /// case; several entries create their own instance instead of reusing a static prototype.
        /// </summary>
        static DataProvider()
        {
            Providers.Put("redshift".ToUpper(), new SqlFunctions.NpgsqlLegacyDialect());
            Providers.Put("System.Data.CData.Redshift".ToUpper(), new SqlFunctions.RedshiftDialect());
            Providers.Put("System.Data.SqlClient".ToUpper(), SqlFunctions.DataProvider.SqlServer);
            Providers.Put("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToUpper(), SqlFunctions.DataProvider.SqliteCsharp);
            Providers.Put("Microsoft.Data.SqlClient".ToUpper(), SqlFunctions.DataProvider.MicrosoftSqlClient);
            Providers.Put("System.Data.SQLite".ToUpper(), SqlFunctions.DataProvider.SqLite);
            Providers.Put("Microsoft.Data.Sqlite".ToUpper(), SqlFunctions.DataProvider.MicrosoftSqlite);
            Providers.Put("MySql.Data.MySqlClient".ToUpper(), SqlFunctions.DataProvider.MySql);
            Providers.Put("System.Data.CData.MySQL".ToUpper(), SqlFunctions.DataProvider.CDataMySql);
            Providers.Put("Oracle.DataAccess.Client".ToUpper(), SqlFunctions.DataProvider.OracleDataAccess);
            Providers.Put("System.Data.OracleClient".ToUpper(), SqlFunctions.DataProvider.OracleClient);
            Providers.Put("Oracle.ManagedDataAccess.Client".ToUpper(), SqlFunctions.DataProvider.OracleManaged);
            Providers.Put("System.Data.OracleClient".ToUpper(), SqlFunctions.DataProvider.OracleClientAdapter);
            Providers.Put("Microsoft.ACE.OLEDB.12.0".ToUpper(), SqlFunctions.DataProvider.AceOledb);
            Providers.Put("Microsoft.Jet.OLEDB.4.0".ToUpper(), SqlFunctions.DataProvider.JetOleDb);
            Providers.Put("Npgsql".ToUpper(), SqlFunctions.DataProvider.Npgsql);
            Providers.Put("IBM.Data.DB2".ToUpper(), SqlFunctions.DataProvider.Db2);
            Providers.Put("org.mariadb.jdbc.Driver".ToUpper(), SqlFunctions.DataProvider.MariaDbJdbc);
            Providers.Put("System.Data.CData.PostgreSQL".ToUpper(), new SqlFunctions.PostgreSqlCDataDialect());
            Providers.Put("System.Data.CData.MariaDB".ToUpper(), SqlFunctions.DataProvider.CDataMariaDb);
            Providers.Put("System.Data.CData.DB2".ToUpper(), new SqlFunctions.CDataDb2Dialect());
            Providers.Put("System.Data.CData.SingleStore".ToUpper(), new SqlFunctions.SingleStoreDialect());
            Providers.Put("System.Data.CData.OracleOci".ToUpper(), new SqlFunctions.OracleOciDialect());
            Providers.Put("System.Data.CData.Databricks".ToUpper(), new SqlFunctions.DatabricksDialect());
            Providers.Put("System.Data.CData.SQL".ToUpper(), new SqlFunctions.CDataSqlProvider());
        }

        /// <summary>
        /// Creates the connection and assigns the connection string without opening it; when every
        /// strategy yields null, the exception carries the resolved name and the error text from
        /// the primary attempt.
        /// </summary>
        public virtual System.Data.Common.DbConnection CreateConnection2(string connectionString)
        {
            string error;
            System.Data.Common.DbConnection connection = this.CreateConnection(out error);
            if (connection == null)
            {
                throw ErrorFactory2.d("ConnectionException", "Unable to establish a connection using provider [{0}]. Details: {1}", new object[] { this.ResolvedProviderName(), error });
            }
            connection.ConnectionString = connectionString;
            return connection;
        }

        /// <summary>
        /// Returns the cached name, first filling it from ProviderName(). With fallbacks configured
        /// it also creates and disposes a throwaway connection, because resolution assigns
        /// providerName as it goes; a null connection is allowed by the using statement.
        /// </summary>
        public string ResolvedProviderName()
        {
            if ((this.providerName == null || this.providerName.Length <= 0))
            {
                this.providerName = this.ProviderName();
            }
            if (this.fallbackProviders.Length > 0)
            {
                using (this.CreateConnection())
                {
                }
            }
            return this.providerName;
        }

        /// <summary>
        /// An empty or null name makes the next resolution fall back to ProviderName().
        /// </summary>
        public void SetProviderName(string name)
        {
            this.providerName = name;
        }

        public void SetFallbackProviders(string[] providers)
        {
            if (providers != null)
            {
                this.fallbackProviders = providers;
            }
        }

        private System.Data.Common.DbConnection CreateConnection()
        {
            string error;
            return this.CreateConnection(out error);
        }

        /// <summary>
        /// Resolves with providerName as both lookup name and type name. Only when that yields null
        /// are the fallbacks tried in array order, each as a reflection type name under the same
        /// provider name, stopping at the first connection. Fallback errors are discarded, so error
        /// describes the primary attempt only.
        /// </summary>
        private System.Data.Common.DbConnection CreateConnection(out string error)
        {
            error = "";
            if (string.IsNullOrEmpty(this.providerName))
            {
                this.providerName = this.ProviderName();
            }
                       
            System.Data.Common.DbConnection connection = this.ResolveConnection(this.providerName, this.providerName, out error);
            if ((object)connection == null && this.fallbackProviders.Length > 0)
            {
                int i = 0;
                string[] fallbacks = this.fallbackProviders;
                int count = fallbacks.Length;
                while (i < count)
                {
                    string fallback = fallbacks[i];
                    connection = this.TryConnection(this.providerName, fallback);
                    if (connection != null)
                    {
                        break;
                    }
                    i++;
                }
            }
            return connection;
        }

        private System.Data.Common.DbConnection TryConnection(string name, string typeName)
        {
            string error;
            return this.ResolveConnection(name, typeName, out error);
        }

        /// <summary>
        /// Resolution order: a name containing a comma is loaded as a "Type, Assembly" spec; the
        /// Community.CsharpSqlite connection type name goes to SqliteConnectionFactory.H; then a
        /// DbProviderFactory is sought by name; last, typeName is instantiated by reflection. An
        /// empty name returns null with an error and tries nothing.
        /// </summary>
        private System.Data.Common.DbConnection ResolveConnection(string name, string typeName, out string error)
        {
            if (string.IsNullOrEmpty(name))
            {
                error = "The cache provider cannot be empty.";
                return null;
            }
            error = "";
            if (name.IndexOf(',') > -1)
            {
                return this.LoadFromAssembly(name);
            }
            System.Data.Common.DbConnection connection = null;
            if (string.Compare(name, "Community.CsharpSqlite.SQLiteClient.SqliteConnection", true) == 0)
            {
                connection = SqlFunctions.SqliteConnectionFactory.H.CreateConnection(); 
                this.providerName = name;
            }
            if (connection == null)
            {
                if ((connection = this.CreateFromFactory(name, out error)) != null)
                {
                    this.providerName = name;
                }
            }
            // Reflection is the last step; it assigns providerName even when no type is found, and
            // an exception from the type's constructor propagates out of this method.
            if (connection == null)
            {
                connection = this.CreateFromType(System.Reflection.Assembly.GetExecutingAssembly(), typeName, name);
                this.providerName = name;
            }
            return connection;
        }

        /// <summary>
        /// Example: "My.Conn, MyAsm" gives typeName "My.Conn" and assemblyName "MyAsm", and any
        /// further parts are ignored. MyAsm.dll beside the executing assembly is tried first, then
        /// a partial-name load. The instance may be a DbProviderFactory, whose connection is used,
        /// or a DbConnection itself; on success providerName becomes the whole spec.
        /// </summary>
        private System.Data.Common.DbConnection LoadFromAssembly(string spec)
        {
            string typeName = "", assemblyName = "";
            System.Data.Common.DbConnection connection;
            if (spec.IndexOf(',') > -1)
            {
                string[] parts = spec.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                // A spec with only one non-empty part leaves assemblyName empty, so nothing is
                // loaded and null is returned.
                if (parts.Length > 1)
                {
                    typeName = parts[0].Trim();
                    assemblyName = parts[1].Trim();
                }
            }            
            connection = null;
            if (connection == null && !string.IsNullOrEmpty(assemblyName))
            {
                try
                {
                    System.Reflection.Assembly assembly = null;
                    try
                    {
                        assembly = System.Reflection.Assembly.Load(System.Reflection.AssemblyName.GetAssemblyName(System.IO.Path.Combine(System.IO.
                            Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), assemblyName + ".dll")));
                    }
                    catch (System.Exception)
                    {
                    }
                    if (assembly == (System.Reflection.Assembly)null)
                    {
                        try
                        {
                            assembly = System.Reflection.Assembly.LoadWithPartialName(assemblyName);
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    if (assembly != (System.Reflection.Assembly)null)
                    {
                        System.Type type = assembly.GetType(typeName);
                        if (type != (System.Type)null)
                        {
                            object instance = null;
                            try
                            {
                                // Activator.CreateInstance(type) needs a public parameterless
                                // constructor; the outer catch also takes the exception rethrown
                                // here, so a failing constructor ends in a null result.
                                instance = System.Activator.CreateInstance(type);
                            }
                            catch (System.Exception ex)
                            {
                                throw ex;
                            }
                            if (instance is System.Data.Common.DbProviderFactory)
                            {
                                connection = ((System.Data.Common.DbProviderFactory)instance).CreateConnection();
                                this.providerName = spec;
                            }
                            else if (instance is System.Data.Common.DbConnection)
                            {
                                connection = (System.Data.Common.DbConnection)instance;
                                this.providerName = spec;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                
            }
            return connection;
        }

        /// <summary>
        /// Looks the type up in the given assembly first, then with Type.GetType, which finds types
        /// outside the calling assembly and the core library only by assembly-qualified name.
        /// CreateInstance(type, true) also accepts a non-public parameterless constructor; unlike
        /// LoadFromAssembly, exceptions here reach the caller.
        /// </summary>
        private System.Data.Common.DbConnection CreateFromType(System.Reflection.Assembly assembly,
            string typeName, string name)
        {
            System.Data.Common.DbConnection connection = null;
            System.Type type = assembly.GetType(typeName);
            if (type == (System.Type)null)
            {
                type = System.Type.GetType(typeName);
            }
            if (type != (System.Type)null)
            {
                object instance = null;
                try
                {
                    instance = System.Activator.CreateInstance(type, true);
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                if (instance is System.Data.Common.DbProviderFactory)
                {
                    connection = ((System.Data.Common.DbProviderFactory)instance).CreateConnection();
                    this.providerName = name;
                }
                else
                {
                    if (instance is System.Data.Common.DbConnection)
                    {
                        connection = (System.Data.Common.DbConnection)instance;
                        this.providerName = name;
                    }
                }
            }
            return connection;
        }

        /// <summary>
        /// Any exception from ProviderFactoryLoader or the factory becomes the error message and a
        /// null result, so ResolveConnection goes on to reflection.
        /// </summary>
        private System.Data.Common.DbConnection CreateFromFactory(string name, out string error)
        {
            error = "";
            try
            {
                System.Data.Common.DbProviderFactory factory = SqlFunctions.ProviderFactoryLoader.LoadProviderFactory(name);
                if (factory != null)
                {
                    return factory.CreateConnection();
                }
            }
            catch(System.Exception ex ) {
                error = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Composite format that QuoteIdentifier fills with the name, giving "name" in double
        /// quotes here; it is also passed into RebuildOptions.
        /// </summary>
        public virtual string IdentifierFormat()
        {
            return "\"{0}\"";
        }

        public virtual object ConvertValue(object value, System.Data.DbType dbType)
        {
            return value;
        }

        public virtual System.Data.DbType MapDbType(System.Data.DbType dbType)
        {
            return dbType;
        }

        public virtual EvdeFen.Sql.Dialect GetDialect()
        {
            return null;
        }        

        /// <summary>
        /// Clamps precision to 1..MaxPrecision(), then scale to 0..MaxPrecisionLimit() and finally
        /// to at most precision. Example on MySqlProvider (65 and 30): (50, 40) becomes
        /// "decimal(50, 30)"; on SqlServerProvider (38 for both): (50, 40) becomes "decimal(38,
        /// 38)".
        /// </summary>
        public virtual string DecimalTypeName(int precision, int scale)
        {
            if (precision < 1)
            {
                precision = 1;
            }
            if (precision > this.MaxPrecision())
            {
                precision = this.MaxPrecision();
            }
            if (scale < 0)
            {
                scale = 0;
            }
            if (scale > this.MaxPrecisionLimit())
            {
                scale = this.MaxPrecisionLimit();
            }
            if (scale > precision)
            {
                scale = precision;
            }
            return "decimal(" + precision + ", " + scale + ")";
        }

        public virtual string AutoIncrementSql()
        {
            return " INTEGER Primary Key AUTOINCREMENT ";
        }

        /// <summary>
        /// Upper bound for scale in DecimalTypeName; by default equal to the precision limit.
        /// </summary>
        protected internal virtual int MaxPrecisionLimit()
        {
            return this.MaxPrecision();
        }

        public virtual string DateTypeName()
        {
            return this.DateTimeTypeName();
        }

        public virtual bool SupportsSelectLimit()
        {
            return true;
        }

        public virtual bool SupportsBatchInsert()
        {
            return true;
        }

        public virtual bool SupportsNamedParameters()
        {
            return true;
        }

        public virtual bool UsesColonParameters()
        {
            return false;
        }

        public virtual bool SupportsSequences()
        {
            return false;
        }

        /// <summary>
        /// Built once from the identifier and parameter formats and the capability flags, then
        /// cached; SetRebuildOptions replaces the cached value.
        /// </summary>
        public virtual EvdeFen.Sql.RebuildOptions GetRebuildOptions()
        {
            if (this.rebuildOptions == null)
            {
                this.rebuildOptions = new EvdeFen.Sql.RebuildOptions(this.IdentifierFormat(), this.ParameterFormat(), this.SupportsIdentity(), 
                    this.IsUnicodeDefault(), this.SupportsLastInsertId(), this.UsesColonParameters(), this.SupportsSequences(), false);
            }
            return this.rebuildOptions;
        }

        public virtual bool CanRebuild()
        {
            return true;
        }

        public void SetRebuildOptions(EvdeFen.Sql.RebuildOptions options)
        {
            this.rebuildOptions = options;
        }

        public virtual string ParameterFormat()
        {
            return "@{0}";
        }

        public bool IsReady()
        {
            return this.ready;
        }

        /// <summary>
        /// name must not be null, since ToUpper is called on it. A registered name yields a clone.
        /// Otherwise names starting with "System.Data.CData." get NamedGenericDialect and all
        /// others ConfiguredNamedDialect; that prefix test is case-sensitive, unlike the table
        /// lookup.
        /// </summary>
        public static SqlFunctions.DataProvider GetProvider(string name)
        {
            SqlFunctions.DataProvider provider = SqlFunctions.DataProvider.Providers.Get(name.ToUpper());
            if (provider != null)
            {
                provider = provider.CloneProvider();
            }
            else if (name.StartsWith("System.Data.CData."))
            {
                provider = new SqlFunctions.NamedGenericDialect(name);
            }
            else
            {
                provider = new SqlFunctions.ConfiguredNamedDialect(name);
            }
            return provider;
        }

        /// <summary>
        /// Without a dialect from GetDialect the builder is created by the name "Sqlite"; either
        /// way the cached RebuildOptions are applied before the parsed statement is built.
        /// </summary>
        public virtual string BuildSql(EvdeFen.Sql.SqlParser parser)
        {
            EvdeFen.Sql.SqlBuilder builder = null;
            if (this.GetDialect() == null)
            {
                builder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
            }
            else
            {
                builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(this.GetDialect());
            }
            builder.SetBuildOptions(this.GetRebuildOptions());
            return builder.Build(parser.GetStatement());
        }

        /// <summary>
        /// OracleProvider and its subclasses upper-case the whole quoted result, so a name comes
        /// out as the quoted upper-case form; every other provider returns QuoteIdentifier
        /// unchanged.
        /// </summary>
        public string FormatIdentifier(string identifier)
        {
            if (!(this is SqlFunctions.OracleProvider))
            {
                return this.QuoteIdentifier(identifier);
            }
            return this.QuoteIdentifier(identifier).ToUpper();
        }

        /// <summary>
        /// Null means no merge statement is available; SqlServerProvider, MySqlProvider and
        /// OracleProvider override it.
        /// </summary>
        public virtual string BuildMergeSql(string target, string source, SqlFunctions.ItemList<string> columns, int[] keyIndexes)
        {
            return null;
        }

        public virtual string MinimumVersion()
        {
            return null;
        }

        /// <summary>
        /// Fills IdentifierFormat() with the name as given; the bracket and backtick subclasses
        /// escape their closing character before formatting.
        /// </summary>
        public virtual string QuoteIdentifier(string identifier)
        {
            return System.String.Format(this.IdentifierFormat(), identifier);
        }

        protected DataProvider()
        {
        }
    }
    #endregion DataProvider
}
