using System;
using System.IO;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal abstract partial class DataAccessBase3
	{
		// the engine's three-argument GetColumns: the four-argument form without a column filter (as DataAccessBase2's)
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return this.GetColumns(catalog, schema, table, null); }
	}

	internal partial class ProcessLock
	{
		// 087's CachingDataAccess: the lock's file (null when the lock is in-process), as RsdConnection's r()
		public object GetCurrent() { return this.r(); }

		// the schema generation holds the write lock, as RsdConnection's x()
		public void Suspend() { this.x(); }

		// the write lock released, as RsdConnection's c()
		public void Resume() { this.c(); }
	}

	internal static partial class TimeConstants
	{
		// RsdConnection.SaveLocalSchema's TimeConstants.r: whether the table's schema file is there
		public static FileCheckResult CheckSchemaFile(string location, ResourceProvider resolver, string table) { return r(location, resolver, table); }
	}

	internal sealed partial class ResourceProvider
	{
		// 087's ScriptRegistry.GetScript: the embedded script's text, null when it is not embedded
		public string FindSchemaFile(string name) { return this.x(name); }
	}

	public static partial class StringUtil2
	{
		// 087's StringUtil2.QD: a relative path taken from the application's folder; a folder's without its end separator
		public static string GetBaseDirectory(string path, bool isFile)
		{
			if (string.IsNullOrEmpty(path))
			{
				return path;
			}
			string full = Path.IsPathRooted(path) ? path : Path.Combine(AppContext.BaseDirectory, path);
			return isFile ? full : full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		// 087's StringUtil2.G: the script's file name, as the registry lists it
		public static string GetScriptPath(MIRORELContext context, string name) { return name; }

		// 087's StringUtil2.i: the object's name, the script's file name without its extension
		public static string GetScriptName(MIRORELContext context, string name) { return name == null ? null : Path.GetFileNameWithoutExtension(name); }
	}

	internal abstract partial class IConnection
	{
		// 088's ProviderConnection.GetProfileSchema: with several schemas allowed, the schema, else the profile's name
		public string GetQualifierPrefix()
		{
			if (!this.GetDbOptionFlag(DbOptions.AllowMultipleSchemas, false))
			{
				return "";
			}
			string schema = this.GetConnectionProperty("schema");
			if (string.IsNullOrEmpty(schema))
			{
				schema = this.GetConnectionProperty("profile");
				if (schema != null && schema.EndsWith(".apip", StringComparison.OrdinalIgnoreCase))
				{
					schema = Path.GetFileNameWithoutExtension(schema);
				}
			}
			return schema;
		}

		// 087's CachingDataAccess.RunSchemaScript: the folder searched for scripts (the connection's Location)
		public string GetInnerConnection() { return this.GetLocation(); }
	}

	internal static partial class MessageFormatter
	{
		// 087's LocalizedMessages2.Format: the message with its arguments
		public static string Format(string message, object[] args) { return r(message, args); }
	}

	internal sealed partial class ExecutionContext2
	{
		// 087's OperationContext's GetOptions: the options of the run
		public FeatureFlags GetSettings() { return this.jrm; }
	}

	sealed partial class FeatureFlags
	{
		// 087's UseEmbeddedResources: the embedded scripts are searched
		internal bool Internal { get { return this.jlo; } set { this.jlo = value; } }

		// 087's SearchPaths: the folder searched for scripts
		internal string Connection { get { return this.C; } set { this.C = value; } }
	}

	internal sealed partial class ResultCollector
	{
		// 087's StatementCollector.GetStatements: the items the script gave
		public ItemList<MIRORELItem> GetResults() { return this.GetItems(); }
	}
}
