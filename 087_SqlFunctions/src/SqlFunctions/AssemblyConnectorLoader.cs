/*
 * Discovers connector types in assemblies and serves them by name and kind. The constructor builds
 * an AssemblyRegistry, then scans every *.dll in the given directory through ScanTypes.
 * LoadAssembly turns a name into an assembly and returns its scan result, reusing a scan cached
 * under the assembly's full name. FindType checks a settings flag for the kind and then asks the
 * registry. On a miss it falls back to Type.GetType and scans that type's assembly, so the
 * registry already holds its types on the next lookup.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Reflection;

namespace SqlFunctions
{
	internal sealed class AssemblyConnectorLoader : ConfigurationSource
	{
		/// <summary>
		/// Matches ScanTypes, so the loading helpers can take the scan step as a parameter.
		/// </summary>
		private delegate ConfigurationSource AssemblyHandler(Assembly assembly);

		private AssemblyRegistry registry;

		private ErrorLogger logger;

		/// <summary>
		/// The registry must exist before LoadFromDirectory, because ScanTypes writes into it.
		/// </summary>
		public AssemblyConnectorLoader(string directory, ErrorLogger errorLogger)
		{
			logger = errorLogger;
			registry = new AssemblyRegistry(errorLogger);
			LoadFromDirectory(directory);
		}

		/// <summary>
		/// Returns null for a null or empty name, or when the name cannot be resolved or scanned.
		/// In the failing case the first exception seen is logged.
		/// </summary>
		public ConfigurationSource LoadAssembly(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			
			Assembly assembly = null;
			AssemblyName assemblyName = null;
			Exception ex = null;
			if (assemblyName == null)
			{
				try
				{
					assemblyName = new AssemblyName(name);
				}
				catch
				{
					try
					{
						assembly = Assembly.LoadWithPartialName(name);
						// LoadWithPartialName returns null when nothing matches, so GetName throws
						// here and the failure is recorded below.
						assemblyName = assembly.GetName();
					}
					catch (Exception ex2)
					{
						// Only the first failure is kept, so the logged exception is the earliest
						// cause.
						if (ex == null)
						{
							ex = ex2;
						}
					}
				}
			}
			try
			{
				if (assemblyName != null)
				{
					// A cached scan skips both loading and rescanning.
					ConfigurationSource source = registry.GetScanned(assemblyName);
					if (source == null)
					{
						if (assembly == null)
						{
							assembly = Assembly.Load(assemblyName);
						}
						// ScanTypes logs and rethrows on failure, so the catch below also logs a
						// "could not be located" message.
						source = ScanTypes(assembly);
					}
					return source;
				}
			}
			catch (Exception ex3)
			{
				if (ex == null)
				{
					ex = ex3;
				}
			}
			if (logger != null)
			{
				logger.LogError("Assembly " + name + " could not be located.", ex);
			}
			return null;
		}

		public TypeReference FindType(string name, int kind)
		{
			// Each kind needs its own flag: kind 1 needs flag 2, kinds 2 to 4 need flag 3, and
			// kind 5 needs flag 4. For example, kind 3 with flag 3 off returns null without any
			// lookup.
			if (kind == 1 && !ResourceSettings.GetFlag(2))
			{
				return null;
			}
			if ((kind == 2 || kind == 4 || kind == 3) && !ResourceSettings.GetFlag(3))
			{
				return null;
			}
			if (kind == 5 && !ResourceSettings.GetFlag(4))
			{
				return null;
			}
			TypeReference typeReference = registry.FindType(name, kind);
			if (typeReference == null)
			{
				try
				{
					// The second argument is false, so a missing type gives null rather than an
					// exception, and the lookup ignores case. The type is not checked against
					// kind.
					Type type = Type.GetType(name, false, true);
					if (type != null)
					{
						typeReference = new TypeReference();
						typeReference.SystemType = type;
						// The scan result is discarded; it matters only for its side effect of
						// filling the registry. Scan failures other than TypeLoadException
						// propagate to the caller.
						ScanTypes(typeReference.SystemType.Assembly);
					}
				}
				catch (TypeLoadException)
				{

				}
			}
			return typeReference;
		}

		public void RegisterHandlers()
		{
			RegisterDefaultAssemblies(ScanTypes);
			RegisterSharedAssemblies(ScanTypes);
			RegisterExtraAssemblies(ScanTypes);
		}

		public void LoadFromDirectory(string directory)
		{
			if (directory != null && directory.Length != 0)
			{
				RegisterHandlers();
				// Only the top level of the directory is searched. A missing directory throws out
				// of the constructor.
				LoadAssemblies(Directory.GetFiles(directory, "*.dll"), ScanTypes);
			}
		}

		private void LoadAssemblies(IList<string> files, AssemblyHandler handler)
		{
			// Each file is handled on its own, so one bad DLL is logged and the loop continues.
			foreach (string text in files)
			{
				try
				{
					Assembly assembly = Assembly.LoadFrom(text);
					handler(assembly);
				}
				catch (Exception ex)
				{
					if (logger != null && text != null)
					{
						logger.LogError("Assembly " + text + " could not be loaded.", ex);
					}
				}
			}
		}

		private void RegisterSharedAssemblies(AssemblyHandler handler)
		{
		}

		private void RegisterExtraAssemblies(AssemblyHandler handler)
		{
		}

		private void RegisterDefaultAssemblies(AssemblyHandler handler)
		{
		}

		/// <summary>
		/// Logs with the assembly name and rethrows, so callers still see the failure.
		/// </summary>
		private ConfigurationSource ScanTypes(Assembly assembly)
		{
			try
			{
				return registry.ScanAssembly(assembly);
			}
			catch (Exception ex)
			{
				if (logger != null && assembly != null)
				{
					logger.LogError("Types from the assembly " + assembly.FullName + " could not be discovered.", ex);
				}
				throw ex;
			}
		}
	}
}
