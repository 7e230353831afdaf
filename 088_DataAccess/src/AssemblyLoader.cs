namespace DataAccess
{
	/// <summary>
	/// AssemblyLoader (declared by no part): a database provider's descriptor, 087's DataProvider
	/// (087_SqlFunctions/src/SqlFunctions/DataProvider.cs). Its one subclass here, SqlAnywhereDatabaseInfo, is 087's
	/// SqlAnywhereDescriptor member for member, so its override names pair with DataProvider's abstract members by place
	/// (the same values, kinds and order): GetProviderName ProviderName, GetCatalogPrefix/GetSchemaPrefix/GetQuotePrefix/
	/// GetQuoteSuffix/GetParameterMarker the TINYINT/BIT/INT/BIGINT/FLOAT type names, GetMaxNameLength MaxPrecision,
	/// GetStatementSeparator/GetNullOrderClause/GetProcedureKeyword the TIME/DATETIME/TEXT type names, GetTypeSuffix the
	/// string type name, SupportsSchemas/SupportsCatalogs/SupportsIdentity SupportsIdentity/IsUnicodeDefault/
	/// SupportsLastInsertId, FormatIdentity RenameTableSql, CreateInstance CloneProvider. The callers' short names are
	/// DataProvider's members at the same places of 087's RealDbDataAccessBase and its subclasses: rQ and GetSqlDialect
	/// GetDialect, rH/f Get/SetRebuildOptions, a SetFallbackProviders (the AltQueryProcessor list), XyG BuildSql, KL
	/// BuildMergeSql, Xyu MinimumVersion. x CreateConnection2 and k ResolvedProviderName (over 087's
	/// ProviderFactoryLoader), i a named object set on its connection. The registry (Load, Y: GetProvider) is in AssemblyLoader.GetProvider.cs; XyQ and GetParameterMarkers in AssemblyLoader.ParameterMarkers.cs.
	/// </summary>
	internal abstract partial class AssemblyLoader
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

		private string providerName = "";

		/// <summary>An object handed to the provider's connection before Open under a property of that name (the log context
		/// CustomizedLog, the TokenStoreFactory), found by reflection and skipped where the connection has none, as 087's
		/// RealDbDataAccessBase hands its logger to a SetCustomLogger it looks up on the connection at the same place.</summary>
		public static void i(object connection, string name, object value)
		{
			System.Reflection.PropertyInfo property = connection.GetType().GetProperty(name);
			if (property != null && property.CanWrite && (value == null || property.PropertyType.IsInstanceOfType(value)))
			{
				property.SetValue(connection, value);
			}
		}

		/// <summary>CreateConnection2: the provider's connection with the connection string set, not opened.</summary>
		public virtual System.Data.Common.DbConnection x(string connectionString)
		{
			string error;
			System.Data.Common.DbConnection connection = CreateConnection(out error);
			if (connection == null)
			{
				throw ErrorFactory.Y("ConnectionException", "Unable to establish a connection using provider [{0}]. Details: {1}", new object[] { k(), error });
			}
			connection.ConnectionString = connectionString;
			return connection;
		}

		/// <summary>ResolvedProviderName: with fallbacks a connection is made and dropped to learn which provider resolved.</summary>
		public string k()
		{
			if (string.IsNullOrEmpty(providerName))
			{
				providerName = GetProviderName();
			}
			if (fallbackProviders.Length > 0)
			{
				using (CreateConnection(out _))
				{
				}
			}
			return providerName;
		}

		/// <summary>The configured name as factory and type name, then each fallback as type name. 087 makes the
		/// Community.CsharpSqlite connection through its own SqliteConnectionFactory first, which 088 does not hold: here
		/// that name goes the factory and type ways too.</summary>
		private System.Data.Common.DbConnection CreateConnection(out string error)
		{
			if (string.IsNullOrEmpty(providerName))
			{
				providerName = GetProviderName();
			}
			System.Data.Common.DbConnection connection = ResolveConnection(providerName, providerName, out error);
			for (int i = 0; connection == null && i < fallbackProviders.Length; i++)
			{
				connection = ResolveConnection(providerName, fallbackProviders[i], out _);
			}
			return connection;
		}

		private System.Data.Common.DbConnection ResolveConnection(string name, string typeName, out string error)
		{
			error = "";
			if (string.IsNullOrEmpty(name))
			{
				error = "The cache provider cannot be empty.";
				return null;
			}
			if (name.IndexOf(',') > -1)
			{
				return LoadFromAssembly(name);
			}
			System.Data.Common.DbConnection connection = CreateFromFactory(name, out error);
			if (connection == null)
			{
				connection = CreateFromType(System.Reflection.Assembly.GetExecutingAssembly(), typeName);
			}
			providerName = name;
			return connection;
		}

		/// <summary>"TypeName, AssemblyName": the assembly next to this one, else by name; any failure gives null.</summary>
		private System.Data.Common.DbConnection LoadFromAssembly(string spec)
		{
			string[] parts = spec.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2 || parts[1].Trim().Length == 0)
			{
				return null;
			}
			string typeName = parts[0].Trim();
			string assemblyName = parts[1].Trim();
			try
			{
				System.Reflection.Assembly assembly = null;
				try
				{
					assembly = System.Reflection.Assembly.Load(System.Reflection.AssemblyName.GetAssemblyName(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), assemblyName + ".dll")));
				}
				catch (System.Exception)
				{
				}
				if (assembly == null)
				{
					assembly = System.Reflection.Assembly.Load(assemblyName);
				}
				System.Type type = assembly.GetType(typeName);
				System.Data.Common.DbConnection connection = type == null ? null : AsConnection(System.Activator.CreateInstance(type));
				if (connection != null)
				{
					providerName = spec;
				}
				return connection;
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		private System.Data.Common.DbConnection CreateFromType(System.Reflection.Assembly assembly, string typeName)
		{
			System.Type type = assembly.GetType(typeName) ?? System.Type.GetType(typeName);
			return type == null ? null : AsConnection(System.Activator.CreateInstance(type, true));
		}

		private static System.Data.Common.DbConnection AsConnection(object instance)
		{
			if (instance is System.Data.Common.DbProviderFactory factory)
			{
				return factory.CreateConnection();
			}
			return instance as System.Data.Common.DbConnection;
		}

		/// <summary>087's ProviderFactoryLoader: the assembly of the provider's name, the public static Instance field of
		/// a DbProviderFactory type in it; the failure's message is kept as the detail of x's error.</summary>
		private static System.Data.Common.DbConnection CreateFromFactory(string name, out string error)
		{
			error = "";
			try
			{
				foreach (System.Type type in System.Reflection.Assembly.Load(name).GetExportedTypes())
				{
					System.Reflection.FieldInfo field = type.GetField("Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
					if (field != null && field.FieldType.IsSubclassOf(typeof(System.Data.Common.DbProviderFactory)) && field.GetValue(null) is System.Data.Common.DbProviderFactory factory)
					{
						return factory.CreateConnection();
					}
				}
				error = "No DbProviderFactory in " + name + ".";
			}
			catch (System.Exception ex)
			{
				error = ex.Message;
			}
			return null;
		}
	}
}
