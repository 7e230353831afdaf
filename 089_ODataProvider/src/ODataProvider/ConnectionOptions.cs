// ConnectionOptions, what a cache database can do, as each cache data access fills it (ChangeCaptureAccess's
// capability hook) and the writers read it: the twin of 087's ProviderOptions. Its fields carry the readable names of
// DriverDataAccess's RetrieveCapabilities, which reads SYS_SQLINFO into the same fields in the same order as 087's
// ReplicationDataAccess.LoadCapabilities; the other names the subclasses set lead to them, each by the evidence named.
namespace ODataProvider {
    internal sealed class ConnectionOptions {
        /// <summary>The modes (087's ModeDefault..ModeFull): SqlServerDataAccess gives Mode DefaultMode, the MySQL
        /// access (DataAccessBase) gives y at the place of 090's MySQL twin's ConnectionSettings7.U; no part reads the mode.</summary>
        public static int DefaultMode = 0;
        public static int y = 1;

        /// <summary>The statements the back end supports (SYS_SQLINFO's sql_cap, 087's ExcludedColumns), by default 087's twelve.</summary>
        public string[] capabilities = new string[] { "CREATE", "ALTER", "DROP", "INSERT", "UPDATE", "DELETE", "MERGE", "BULKINSERT", "BULKUPDATE", "BULKDELETE", "ORDERBY", "LIMIT" };
        public bool txSupport;
        public bool mergeAsUpsert;
        public bool supportsCatalogs;
        public bool supportsSchemas;
        public string[] skipTables;
        public string minDateQuery;
        public string minDateFunction;
        public string replicationStartValue;
        public string maxDateQuery;
        public string maxDateFunction;
        public string[] ignoreIntervalsOnFirstReplicate;
        public bool useParentId;
        public string[] timeCheckColumns;
        /// <summary>The connection properties that key the cache (SYS_SQLINFO's key_properties, 087's SupportedTypes).</summary>
        public string[] idColumns = new string[0];
        public bool softCommit;
        public bool realDb;
        /// <summary>087's IncludeViews: DriverDataAccess sets it where 087's and 088's twins set IncludeViews and R; the writers read it (R) as "parameters by their plain names", as 087's RealDbDataAccessBase reads IncludeViews.</summary>
        public bool hasAlternativeMergeImpl;
        /// <summary>087's IsReadOnly and UseTransactions (the MySQL access sets T and p where 087's MySqlDataAccess sets them).</summary>
        public bool T;
        public bool p;
        /// <summary>087's IsStrict: DatabricksDataAccess sets ParameterMarker where 087's twin sets IsStrict; OracleDatabaseMetadata SupportsSynonyms where 087's OracleConnector does.</summary>
        public bool ParameterMarker;
        /// <summary>087's EnableLogging (Y in its short-name pieces): Databricks and CDS set it after their base open as 087's Databricks twin does; read as b where 087 reads Y/EnableLogging (the dialect settings' keys).</summary>
        public bool RelaxInsertCast;
        /// <summary>Whether the cache connection is one of its own (087's IsEnabled, true by default; ReplicateStatementExecutor reads I where 087's short-name pieces read IsStandalone).</summary>
        public bool I = true;
        /// <summary>Whether DDL runs inside a transaction (the table helper's X, 088's ass at the same place); no subclass sets it.</summary>
        public bool X;
        public int Mode;

        /// <summary>The other names, each of one field above: R/hasAlternativeMergeImpl, O/CatalogPropertyNames/RequiredProperties the key
        /// properties (the subclasses set the same "database", "server" lists there), w/txSupport (087's MySQL twin sets it there; DbMetadataStorage
        /// refuses a back end without it), m/SupportsCatalogs/supportsCatalogs and V/SupportsSchemas/supportsSchemas (087's twins' order; the
        /// case alone differs), are/Mode, b/RelaxCast/RelaxInsertCast, SupportsSynonyms/ParameterMarker.</summary>
        public bool R { get { return hasAlternativeMergeImpl; } set { hasAlternativeMergeImpl = value; } }
        public string[] O { get { return idColumns; } set { idColumns = value; } }
        public string[] CatalogPropertyNames { get { return idColumns; } set { idColumns = value; } }
        public string[] RequiredProperties { get { return idColumns; } set { idColumns = value; } }
        public bool w { get { return txSupport; } set { txSupport = value; } }
        public bool m { get { return supportsCatalogs; } set { supportsCatalogs = value; } }
        public bool SupportsCatalogs { get { return supportsCatalogs; } set { supportsCatalogs = value; } }
        public bool V { get { return supportsSchemas; } set { supportsSchemas = value; } }
        public bool SupportsSchemas { get { return supportsSchemas; } set { supportsSchemas = value; } }
        public int are { get { return Mode; } set { Mode = value; } }
        public bool b { get { return RelaxInsertCast; } set { RelaxInsertCast = value; } }
        public bool RelaxCast { get { return RelaxInsertCast; } set { RelaxInsertCast = value; } }
        public bool SupportsSynonyms { get { return ParameterMarker; } set { ParameterMarker = value; } }
    }
}
