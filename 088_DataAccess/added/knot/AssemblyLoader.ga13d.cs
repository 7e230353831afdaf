namespace DataAccess
{
	/// <summary>
	/// AssemblyLoader (declared by no part, ga13d): a database provider's descriptor, 087's DataProvider
	/// (087_SqlFunctions/src/SqlFunctions/DataProvider.cs). Its one subclass here, SqlAnywhereDatabaseInfo, is 087's
	/// SqlAnywhereDescriptor member for member, so its override names pair with DataProvider's abstract members by place
	/// (the same values, kinds and order): GetProviderName ProviderName, GetCatalogPrefix/GetSchemaPrefix/GetQuotePrefix/
	/// GetQuoteSuffix/GetParameterMarker the TINYINT/BIT/INT/BIGINT/FLOAT type names, GetMaxNameLength MaxPrecision,
	/// GetStatementSeparator/GetNullOrderClause/GetProcedureKeyword the TIME/DATETIME/TEXT type names, GetTypeSuffix the
	/// string type name, SupportsSchemas/SupportsCatalogs/SupportsIdentity SupportsIdentity/IsUnicodeDefault/
	/// SupportsLastInsertId, FormatIdentity RenameTableSql, CreateInstance CloneProvider. The callers' short names are
	/// DataProvider's members at the same places of 087's RealDbDataAccessBase and its subclasses: rQ and GetSqlDialect
	/// GetDialect, rH/f Get/SetRebuildOptions, a SetFallbackProviders (the AltQueryProcessor list), XyG BuildSql, KL
	/// BuildMergeSql, Xyu MinimumVersion. Not written: the registry (Load, Y: GetProvider), whose descriptors 088 does not
	/// hold but SQL Anywhere's, the connection (x: CreateConnection2, k: ResolvedProviderName, over 087's factory loader),
	/// i, XyQ and GetParameterMarkers, which no twin names.
	/// </summary>
	internal abstract class AssemblyLoader
	{
		private EvdeFen.Sql.RebuildOptions rebuildOptions;
		private string[] fallbackProviders = new string[] { };

		public abstract string GetProviderName();

		public abstract string GetCatalogPrefix();

		public abstract string GetSchemaPrefix();

		public abstract string GetQuotePrefix();

		public abstract string GetQuoteSuffix();

		public abstract string GetParameterMarker();

		protected internal abstract int GetMaxNameLength();

		public abstract string GetStatementSeparator();

		public abstract string GetNullOrderClause();

		public abstract string GetProcedureKeyword();

		public abstract string GetTypeSuffix(bool fixedLength, int length);

		public abstract bool SupportsSchemas();

		public abstract bool SupportsCatalogs();

		public abstract bool SupportsIdentity();

		public abstract string FormatIdentity(string oldName, string newName);

		protected internal abstract AssemblyLoader CreateInstance();

		public virtual string IdentifierFormat() { return "\"{0}\""; }

		public virtual string ParameterFormat() { return "@{0}"; }

		public virtual bool UsesColonParameters() { return false; }

		public virtual bool SupportsSequences() { return false; }

		public virtual EvdeFen.Sql.Dialect GetDialect() { return null; }

		public EvdeFen.Sql.Dialect rQ() { return GetDialect(); }

		public EvdeFen.Sql.Dialect GetSqlDialect() { return GetDialect(); }

		/// <summary>Built once from the virtual members, so a subclass's overrides take effect; f replaces it.</summary>
		public virtual EvdeFen.Sql.RebuildOptions GetRebuildOptions()
		{
			if (rebuildOptions == null)
			{
				rebuildOptions = new EvdeFen.Sql.RebuildOptions(IdentifierFormat(), ParameterFormat(), SupportsSchemas(), SupportsCatalogs(), SupportsIdentity(), UsesColonParameters(), SupportsSequences(), false);
			}
			return rebuildOptions;
		}

		public EvdeFen.Sql.RebuildOptions rH() { return GetRebuildOptions(); }

		public void f(EvdeFen.Sql.RebuildOptions options) { rebuildOptions = options; }

		public void a(string[] providers)
		{
			if (providers != null)
			{
				fallbackProviders = providers;
			}
		}

		/// <summary>A statement's SQL in the provider's dialect (with none, the Sqlite builder's) and rebuild options.</summary>
		public virtual string XyG(EvdeFen.Sql.SqlParser parser)
		{
			EvdeFen.Sql.SqlBuilder builder = GetDialect() == null ? EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite") : EvdeFen.Sql.SqlBuilder.CreateBuilder(GetDialect());
			builder.SetBuildOptions(GetRebuildOptions());
			builder.SetStatement(parser.GetStatement());
			return builder.Build();
		}

		public virtual string KL(string target, string source, ItemList2<string> columns, int[] keyIndexes) { return null; }

		public virtual string Xyu() { return null; }
	}
}
