using System.Data.Common;
using System.Reflection;

namespace DataAccess
{
	/// <summary>087's ProviderFactoryLoader, which RealDbDataAccessBase calls at RealDbDataAccess's place (f: LoadProviderFactory): the
	/// public static Instance field of a DbProviderFactory type exported by the assembly of that name.</summary>
	internal static class KqP
	{
		public static DbProviderFactory f(string assemblyName)
		{
			Assembly assembly = Assembly.Load(assemblyName);
			if (assembly != null)
			{
				foreach (System.Type type in assembly.GetExportedTypes())
				{
					FieldInfo field = type.GetField("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly);
					if (field != null && field.FieldType.IsSubclassOf(typeof(DbProviderFactory)))
					{
						object instance = field.GetValue(null);
						if (instance != null)
						{
							return (DbProviderFactory)instance;
						}
					}
				}
			}
			throw ErrorFactory.Y("ConnectionException", "DbProviderFactories does not exist in Xamarin.", new object[] { });
		}
	}
}
