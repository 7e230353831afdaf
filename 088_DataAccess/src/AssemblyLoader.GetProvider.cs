namespace DataAccess
{
	internal abstract partial class AssemblyLoader
	{
		/// <summary>GetProvider (087's DataProvider.GetProvider, called at the same places by the CreateDialect overrides): 087 hands
		/// out a clone of a registered dialect, which 088 holds none of (its one descriptor, SQL Anywhere's, is not registered there
		/// either), so every name takes 087's unregistered way: a named generic descriptor for System.Data.CData.* names, a
		/// configured one otherwise. The name must not be null.</summary>
		public static AssemblyLoader Load(string name)
		{
			if (name.StartsWith("System.Data.CData."))
			{
				return new NamedGenericLoader(name);
			}
			return new ConfiguredNamedDialect(name);
		}

		/// <summary>The same lookup under the short name the other CreateDialect overrides call (087: GetProvider at each).</summary>
		public static AssemblyLoader Y(string name) { return Load(name); }
	}

	/// <summary>087's NamedGenericDialect under AssemblyLoader's names (see AssemblyLoader.cs for the pairing by place).</summary>
	internal class NamedGenericLoader : AssemblyLoader
	{
		private string providerName;

		public NamedGenericLoader(string name)
		{
			providerName = name;
		}

		public override string GetProviderName() { return providerName; }

		public override string GetCatalogPrefix() { return "SMALLINT"; }

		public override string GetSchemaPrefix() { return "BIT"; }

		public override string GetQuotePrefix() { return "INTEGER"; }

		public override string GetQuoteSuffix() { return "BIGINT"; }

		public override string GetParameterMarker() { return "DOUBLE"; }

		protected internal override int GetMaxNameLength() { return 0; }

		public override string GetStatementSeparator() { return "TIME"; }

		public override string GetNullOrderClause() { return "TIMESTAMP"; }

		public override string GetProcedureKeyword() { return "BINARY"; }

		public override string GetTypeSuffix(bool fixedLength, int length) { return string.Format("{0}({1})", "BINARY", length.ToString()); }

		public override bool SupportsSchemas() { return true; }

		public override bool SupportsCatalogs() { return true; }

		public override bool SupportsIdentity() { return true; }

		public override string IdentifierFormat() { return "[{0}]"; }

		public override string FormatIdentity(string oldName, string newName) { return null; }

		protected internal override AssemblyLoader CreateInstance() { return new NamedGenericLoader(providerName); }
	}

	/// <summary>087's ConfiguredNamedDialect under AssemblyLoader's names, as OdbcProvider and 087's ODBC twins (OdbcLegacyProvider,
	/// a ConfiguredNamedDialect of "System.Data.Odbc") make it: the standard dialect (088's StandardSqlDialect, 087's SqlStandardDialect)
	/// over the descriptor's rebuild options.</summary>
	internal class ConfiguredNamedDialect : AssemblyLoader
	{
		private string providerName;

		private EvdeFen.Sql.Dialect dialect;

		public ConfiguredNamedDialect(string name)
		{
			providerName = name;
		}

		public override string GetProviderName() { return providerName; }

		public override string GetCatalogPrefix() { return "SMALLINT"; }

		public override string GetSchemaPrefix() { return "BOOLEAN"; }

		public override string GetQuotePrefix() { return "INTEGER"; }

		public override string GetQuoteSuffix() { return "BIGINT"; }

		public override string GetParameterMarker() { return "DOUBLE PRECISION"; }

		protected internal override int GetMaxNameLength() { return 255; }

		public override string GetStatementSeparator() { return "TIME"; }

		public override string GetNullOrderClause() { return "TIMESTAMP"; }

		public override string GetProcedureKeyword() { return "CLOB(4294967295)"; }

		public override string GetTypeSuffix(bool fixedLength, int length) { return "VARCHAR(" + length + ")"; }

		public override bool SupportsSchemas() { return true; }

		public override bool SupportsCatalogs() { return false; }

		public override bool SupportsIdentity() { return true; }

		public override string IdentifierFormat() { return "\"{0}\""; }

		public override EvdeFen.Sql.Dialect GetDialect()
		{
			if (dialect == null)
			{
				StandardSqlDialect standardDialect = new StandardSqlDialect();
				standardDialect.SetRebuildOptions(GetRebuildOptions());
				dialect = standardDialect;
			}
			return dialect;
		}

		public override string FormatIdentity(string oldName, string newName) { return null; }

		protected internal override AssemblyLoader CreateInstance() { return new ConfiguredNamedDialect(k()); }
	}
}
