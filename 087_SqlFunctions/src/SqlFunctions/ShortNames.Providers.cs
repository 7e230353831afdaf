namespace SqlFunctions
{
	// Members as the callers named on each member call them.

	internal sealed partial class ProviderOptions
	{
		/// <summary>Y: the back end's flag that lets the keys come from the dialect settings (BulkCacheWriter: no primary key
		/// and no pseudo key, so insert only, unless it is set; CdcBulkTransfer: the operation column looked for among all
		/// columns; TeradataProvider: the MERGE keyed by the dialect settings' key list when it is set and they exist):
		/// EnableLogging, the field that 087's own RealDbDataAccessBase and TableOperations test in the same form
		/// (Capabilities.EnableLogging and dialectSettings not null) and that DatabricksDataAccess sets after its base open,
		/// as 088's and 090's DatabricksDataAccess set capabilities.asm and d.apq, which their twins of BulkCacheWriter test
		/// at the same place.</summary>
		public bool Y { get { return this.EnableLogging; } }
	}

	/// <summary>The place of a text in a buffer (IndexOf2), under XPathBuilder.HasWildcard's name for it: 088's twin
	/// PathBuilder.HasRootSegment asks buffer.IndexOf2(JsonStreamCore.WildcardSymbol) > 0 at the same place.</summary>
	internal static class TextBuilderIndexOfShortName
	{
		public static int m(this TextBuilder b, string value) { return b.IndexOf2(value); }
	}

	/// <summary>elj: whether a script file without an encoding is read in the default encoding (true) or as UTF-8 (false),
	/// as ScriptRunner.ParseFile hands it to MirorelUtils.ReadTextContent. 090's readable twin reads the same file at the
	/// same place with ResourceHelper.ReadFileText(null, path, BusContextBase.IsEnabled), a static flag that is false and
	/// that nothing sets; so is this one.</summary>
	internal static partial class NullMarker
	{
		public static bool elj;
	}

	internal partial class ProviderConnection2
	{
		protected internal sealed partial class ConnectionSettings
		{
			/// <summary>Whether a view's catalog, schema, name and columns are given in the connection's identifier case
			/// (ViewDataContext.GetViewColumns): UpperCaseIdentifiers, as 089's readable twin reads
			/// provider.metadataSettings.upperCaseIdentifiers at the same place (and upper-cases the names), 088's
			/// metadataSettings.g likewise.</summary>
			public bool NormalizeNames { get { return this.UpperCaseIdentifiers; } }
		}
	}

	/// <summary>GetInfo: the cache connection's options (ConfigureSettings, as GetOptions), under ReplicateCommand's name:
	/// 088's readable twin CacheReplicator asks its cache session's GetCache() (the back end's ProviderCapabilities, the
	/// twin of ConfigureSettings' ProviderOptions) at the same three places.</summary>
	internal partial interface CacheConnection
	{
		ProviderOptions GetInfo() { return this.ConfigureSettings(); }
	}

	internal sealed partial class ProviderOptions
	{
		/// <summary>Whether the back end answers SYS_SQLINFO (ReplicateCommand.LoadSqlInfo): 088's CacheReplicator reads
		/// GetCache().R there (and 089's ReplicateStatementExecutor Ma().R), the flag that 088's PostgreSqlDataAccess and
		/// RedshiftProvider set first, before their "database", "server" key properties, where 087's PostgreSqlProvider and
		/// RedshiftMetadata set IncludeViews before SupportedTypes: the same field.</summary>
		public bool HasSqlInfo { get { return this.IncludeViews; } }

		/// <summary>Whether the cache connection is one of its own, which the command connects and disconnects
		/// (ReplicateCommand.GetConnection and CloseStatement): 088's CacheReplicator reads GetCache().F at the same places,
		/// the flag that 088's SqliteDataAccess clears first, where 087's SqliteDatabaseProvider clears IsEnabled; 087's own
		/// status store (SqlFunctions.SyncStatus.cs) opens a connection of its own when GetOptions().IsEnabled, else shares it.</summary>
		public bool IsStandalone { get { return this.IsEnabled; } }
	}

	internal partial class XmlStreamCore
	{
		/// <summary>vx: the string pool of a stream's path builder (IndexedXmlStream's and JsonStreamWriter's XPathBuilder),
		/// made as 087's JsonStream makes its own (new StringPool2(2, 1)), and as the readable twins hold theirs on the XML
		/// stream base (090's XmlStream.PathLimits = new StringInterner(2, 1), 089's XmlStream.PathFormat = new
		/// SubstringPool(2, 1)). The readers read it in a field initializer, which C# lets read a static only; each reads it
		/// once, so a new pool per read gives each stream one of its own, as the twins' field does.</summary>
		protected internal static StringPool2 vx { get { return new StringPool2(2, 1); } }
	}
}
