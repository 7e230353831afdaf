/*
 * Loads a DbProviderFactory from an assembly chosen by name, without going through
 * DbProviderFactories. It scans the assembly's exported types for a public static Instance field
 * declared on that type, whose field type derives from DbProviderFactory, and returns the first
 * non-null value it finds. If no type qualifies, it throws a ConnectionException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace SqlFunctions
{
    internal static class ProviderFactoryLoader
    {
        public static DbProviderFactory LoadProviderFactory(String assemblyName)
        {
            Assembly assembly = Assembly.Load(assemblyName);
            if (assembly != null)
            {
                Type[] types = assembly.GetExportedTypes();
                foreach (Type type in types)
                {
                    // DeclaredOnly limits the search to fields declared on the type itself, so an
                    // Instance field inherited from a base class is not found.
                    FieldInfo field = type.GetField("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    // IsSubclassOf is false for a field typed exactly as DbProviderFactory, so
                    // only fields of a derived type qualify.
                    if (field != null && field.FieldType.IsSubclassOf(typeof(DbProviderFactory)))
                    {
                        Object rc = field.GetValue(null);
                        if (rc != null)
                        {
                            return (DbProviderFactory)rc;
                        }
                    }
                }
            }
            // DbProviderFactories does not exist in Xamarin.
            throw ErrorFactory2.d("ConnectionException", "DbProviderFactories does not exist in Xamarin.", Array.Empty<object>());
        }
    } // class ProviderFactoryLoader
} // namespace SqlFunctions
