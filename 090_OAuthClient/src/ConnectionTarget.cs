// 087's DataProvider (SqlFunctions/DataProvider.cs), the ADO.NET provider a cache database is reached through: its name
// and the connection it makes. 087's registered dialects (SQL Server, SQLite, MySQL, Oracle, ...) are not held here: a name
// gives the named target of 087's NamedGenericDialect or ConfiguredNamedDialect.
using System;
using System.Data.Common;
using System.Reflection;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal partial class ConnectionTarget
	{
		private string providerName;
		private bool cdataName;
		private RebuildOptions rebuildOptions;

		// 087's NamedGenericDialect(name) for a System.Data.CData.* name, else 087's ConfiguredNamedDialect(name).
		public ConnectionTarget(string name)
		{
			providerName = name;
			cdataName = name.StartsWith("System.Data.CData.");
		}

		// 087's DataProvider.GetRebuildOptions: identifiers in [] (NamedGenericDialect, Unicode by default) or "" (ConfiguredNamedDialect).
		public virtual RebuildOptions TK()
		{
			return rebuildOptions ?? (rebuildOptions = new RebuildOptions(cdataName ? "[{0}]" : "\"{0}\"", "@{0}", true, cdataName, true, false, false, false));
		}

		// 087's DataProvider.ProviderName.
		public virtual string ProviderName() => providerName;

		// 087's DataProvider.GetProvider.
		public static ConnectionTarget B(string name) => new ConnectionTarget(name);

		// 087's DataProvider.CreateConnection2: the connection of the provider, its string set, not opened.
		public virtual DbConnection CreateConnection(string connectionString)
		{
			string error = "";
			DbConnection connection = null;
			if (string.IsNullOrEmpty(providerName))
			{
				error = "The cache provider cannot be empty.";
			}
			else if (providerName.IndexOf(',') > -1)
			{
				connection = FromAssembly(providerName);
			}
			else
			{
				connection = FromFactory(providerName, out error) ?? FromType(Type.GetType(providerName));
			}
			if (connection == null)
			{
				throw ErrorFactory.Y("ConnectionException", "Unable to establish a connection using provider [{0}]. Details: {1}", providerName, error);
			}
			connection.ConnectionString = connectionString;
			return connection;
		}

		// 087's DataProvider.LoadFromAssembly ("TypeName, AssemblyName", the assembly next to this one first).
		private static DbConnection FromAssembly(string spec)
		{
			string[] parts = spec.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2)
			{
				return null;
			}
			try
			{
				Assembly assembly = null;
				try
				{
					assembly = Assembly.Load(AssemblyName.GetAssemblyName(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), parts[1].Trim() + ".dll")));
				}
				catch (Exception) { }
				if (assembly == null)
				{
					assembly = Assembly.Load(parts[1].Trim());
				}
				return FromType(assembly.GetType(parts[0].Trim()));
			}
			catch (Exception)
			{
				return null;
			}
		}

		// 087's ProviderFactoryLoader.LoadProviderFactory: the public static Instance of the assembly's DbProviderFactory.
		private static DbConnection FromFactory(string name, out string error)
		{
			error = "";
			try
			{
				foreach (Type type in Assembly.Load(name).GetExportedTypes())
				{
					FieldInfo field = type.GetField("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly);
					if (field != null && field.FieldType.IsSubclassOf(typeof(DbProviderFactory)) && field.GetValue(null) is DbProviderFactory factory)
					{
						return factory.CreateConnection();
					}
				}
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			return null;
		}

		// 087's DataProvider.CreateFromType: a factory type or a connection type.
		private static DbConnection FromType(Type type)
		{
			if (type == null)
			{
				return null;
			}
			object instance = Activator.CreateInstance(type, true);
			return instance is DbProviderFactory factory ? factory.CreateConnection() : instance as DbConnection;
		}
	}
}
