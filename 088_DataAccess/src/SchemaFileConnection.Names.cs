namespace DataAccess
{
	/// <summary>
	/// The schema generation lock's names at the step where SchemaFileConnection and DataAccessBase2 take it
	/// around writing schema files: U the test that also picks the per-connection lock in DataAccess.DataAccessBase's GetSchemaLocation
	/// (GetError; 089's twin tests GetOwner at both places), f takes it for writing, E gives it back (087's twin
	/// ReaderSession: e, L, X at the same steps).
	/// </summary>
	internal partial class HybridReaderWriterLock
	{
		public ProviderException U() { return GetError(); }

		public void f() { AcquireWriteLock(); }

		public void E() { ReleaseWriteLock(); }
	}

	internal static class CacheContextNames
	{
		/// <summary>Runs a handler on the context, as 087's twin (CallOperation: no input) runs the test-connection operation.</summary>
		public static void dB(this CacheContext context, CacheHandlerBase handler) { context.Invoke(handler, null); }
	}

	/// <summary>The state of a table's schema file: DataAccessBase2 skips generating it at 2, SchemaFileConnection at
	/// UpToDate; the other two as 089's twin SchemaFileState.</summary>
	internal enum SchemaCheckResult
	{
		DataScript = 0,
		ColumnsScript = 1,
		UpToDate = 2
	}

	internal static partial class TypeNames
	{
		/// <summary>A procedure parameter from its script row, following 087's SqlMetadataHelpers.CreateProcedureParameter
		/// at the same call: direction IN/INPUT 1, INOUT 2, OUT/OUTPUT 4, RESULT_COLUMN 6, else 0; a blank type is string.</summary>
		public static EvdeFen.Sql.SpParameterInfo x(string catalog, string schema, string procedure, string name, string direction, bool isNullable, bool isRequired, string dataType, string columnSize, string scale, string description, int ordinal, ItemList2<string> extraInfo)
		{
			int kind = 0;
			if (direction != null)
			{
				string d = direction.ToUpperInvariant();
				kind = d == "IN" || d == "INPUT" ? 1 : d == "OUT" || d == "OUTPUT" ? 4 : d == "INOUT" ? 2 : d == "RESULT_COLUMN" ? 6 : 0;
			}
			if (string.IsNullOrEmpty(dataType))
			{
				dataType = "string";
			}
			int code = a(dataType);
			int[] sizes = ColumnSizing.a(code, columnSize, scale);
			return new EvdeFen.Sql.SpParameterInfo(ordinal, "[" + catalog + "][" + schema + "][" + procedure + "][@" + name + "]", catalog, schema, procedure, name, kind, code, sizes[0], sizes[1], sizes[2], isNullable, isRequired, f(code), description, extraInfo);
		}

		/// <summary>Whether a table's schema file must be generated, following 089's twin GetSchemaState: a table
		/// .rsd at the location or among the scripts is up to date, else the generic column or data script decides.</summary>
		public static SchemaCheckResult b(string location, LookupCache scripts, string tableName)
		{
			if (!string.IsNullOrEmpty(tableName) && EvdeFen.Sql.SqlUtilities.IsDeletedTable(tableName))
			{
				return SchemaCheckResult.DataScript;
			}
			bool hasLocation = !string.IsNullOrEmpty(location);
			System.Func<string, bool> has = file => hasLocation && StringUtil.C(StringUtil.o(location, file)) || scripts.V(file);
			if (!string.IsNullOrEmpty(tableName) && has(tableName + ".rsd"))
			{
				return SchemaCheckResult.UpToDate;
			}
			if (has("sys_tablecolumns.rsd"))
			{
				return SchemaCheckResult.ColumnsScript;
			}
			if (has("sys_data.rsd"))
			{
				return SchemaCheckResult.DataScript;
			}
			return SchemaCheckResult.UpToDate;
		}
	}

	internal partial class LookupCache
	{
		/// <summary>Whether the embedded scripts hold a file: SchemaFileConnection tests it beside the file on disk.</summary>
		public bool V(string name) { return HasValue(name); }
	}
}
