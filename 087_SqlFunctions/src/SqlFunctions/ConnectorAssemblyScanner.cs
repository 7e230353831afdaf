/*
 * Holds the connector types found in one assembly and answers lookups within that assembly. The
 * registry calls AddConnector while scanning. EnumerateKind lazily filters the recorded connectors
 * by kind. FindType resolves a type name inside the wrapped assembly and caches every answer,
 * misses included. GetAssemblyInfo reads the version, the standard assembly attributes, and
 * properties of a MelmeTro.ConnectorAttribute by reflection. LoadAssembly here returns null in
 * every case.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	internal sealed class ConnectorAssemblyScanner : TypeFinderBase, ConfigurationSource
	{
		/// <summary>
		/// Returns the live list itself, so callers see later additions and can change it.
		/// </summary>
		public IList<ConnectorInfo> Connectors()
		{
			return connectors;
		}

		private IList<ConnectorInfo> connectors = new List<ConnectorInfo>();

		private Assembly assembly;

		private Hashtable typeCache = new Hashtable();

		public ConnectorAssemblyScanner(Assembly source)
		{
			assembly = source;
		}

		public AssemblyDetails GetAssemblyInfo()
		{
			if (assembly != null)
			{
				return ReadAssemblyDetails(assembly);
			}
			throw new ProviderException("mirorel:internal_error", "The MelmeTro type finder failed to locate the connector.");
		}

		/// <summary>
		/// Runs lazily. Adding connectors while a caller is still enumerating makes the list
		/// enumerator throw.
		/// </summary>
		public IEnumerable<ConnectorInfo> EnumerateKind(int kind)
		{
			foreach (ConnectorInfo item in Connectors())
			{
				if (item.Kind == kind)
				{
					yield return item;
				}
			}
		}

		public void AddConnector(Type type, int kind)
		{
			ConnectorInfo item = default(ConnectorInfo);
			// Name is normalized per kind. A type added under two kinds gets two entries with
			// different Name values.
			item.Name = MirorelUtils.NormalizeFormatterName(type.FullName, kind);
			item.FullName = type.FullName;
			item.AssemblyQualifiedName = type.AssemblyQualifiedName;
			item.Kind = kind;
			item.ConnectorType = type;
			connectors.Add(item);
		}

		public ConfigurationSource LoadAssembly(string name)
		{
			return null;
		}

		public TypeReference FindType(string name, int kind)
		{
			// The cache key is kind followed by name; kind 4 with "A.B" gives "4A.B". A cached
			// null is returned as well, so a miss is not looked up again.
			string key = kind + name;
			if (typeCache.ContainsKey(key))
			{
				return typeCache[key] as TypeReference;
			}
			TypeReference typeReference = null;
			if (assembly != null)
			{
				Type type = assembly.GetType(name);
				// Each kind passes only if GetInterface finds an interface with the full name of
				// that kind's type. Kind 5 has no branch, so it always yields null here.
				if (type != null && ((kind == 1 && type.GetInterface(typeof(OperationBase).FullName) != null) || (kind == 2 && type.GetInterface(typeof(TableLoader).FullName) != null) || (kind == 3 && type.GetInterface(typeof(FunctionLoader).FullName) != null) || (kind == 4 && type.GetInterface(typeof(Formatter).FullName) != null)))
				{
					typeReference = new TypeReference();
					typeReference.SystemType = type;
				}
			}
			typeCache[key] = typeReference;
			return typeReference;
		}

		private AssemblyDetails ReadAssemblyDetails(Assembly source)
		{
			object[] customAttributes = source.GetCustomAttributes(inherit: true);
			AssemblyDetails details = new AssemblyDetails();
			details.Version = source.GetName().Version.ToString();
			object[] array = customAttributes;
			foreach (object item in array)
			{
				// Attributes are matched on ToString, which gives the attribute's type full name
				// unless the attribute overrides it.
				if (item.ToString().Equals("System.Reflection.AssemblyCompanyAttribute"))
				{
					details.Company = ((AssemblyCompanyAttribute)item).Company;
				}
				else if (item.ToString().Equals("System.Reflection.AssemblyConfigurationAttribute"))
				{
					details.Configuration = ((AssemblyConfigurationAttribute)item).Configuration;
				}
				else if (item.ToString().Equals("System.Reflection.AssemblyTitleAttribute"))
				{
					details.Title = ((AssemblyTitleAttribute)item).Title;
				}
				else if (item.ToString().Equals("System.Reflection.AssemblyDescriptionAttribute"))
				{
					details.Description = ((AssemblyDescriptionAttribute)item).Description;
				}
				else if (item.ToString().Equals("System.Reflection.AssemblyProductAttribute"))
				{
					details.Product = ((AssemblyProductAttribute)item).Product;
				}
				else if (item.ToString().Equals("System.Reflection.AssemblyCopyrightAttribute"))
				{
					details.Copyright = ((AssemblyCopyrightAttribute)item).Copyright;
				}
				else if (item.ToString().Equals("MelmeTro.ConnectorAttribute"))
				{
					PropertyInfo property = item.GetType().GetProperty("Keywords");
					// A missing property leaves "" and sets the field to empty. A property
					// returning null leaves the field unchanged.
					string text = "";
					if (property != null)
					{
						text = (string)property.GetValue(item, null);
					}
					if (text != null)
					{
						details.Keywords = text;
					}
					property = item.GetType().GetProperty("URL");
					string text2 = "";
					if (property != null)
					{
						text2 = (string)property.GetValue(item, null);
					}
					if (text2 != null)
					{
						details.Url = text2;
					}
					property = item.GetType().GetProperty("Platforms");
					string text3 = "";
					if (property != null)
					{
						text3 = (string)property.GetValue(item, null);
					}
					if (text3 != null)
					{
						details.Platforms = text3;
					}
				}
			}
			// Location can throw for assemblies without a file. In that case the simple assembly
			// name stands in for both the location and the file name.
			try
			{
				details.Location = source.Location;
				details.FileName = Path.GetFileName(source.Location).ToLower();
				return details;
			}
			catch (Exception)
			{
				details.Location = source.GetName().Name;
				details.FileName = source.GetName().Name;
				return details;
			}
		}
	}
}
