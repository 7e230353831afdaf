// ChangeCaptureAccess's cache-table hooks, like 087's RealDbDataAccessBase, which cannot do them and says so (the cache data
// accesses that can override them): the merge of a staged table into its target (087's MergeRows; the subclasses name it
// MergeTable or MergeTempTable), the merge by the key that keeps a history (087's MergeRowsByKey: SyncTable, SyncTables or
// ReplaceTable) and the temporary table made after a table (087's CreateTempTable: CreateTempTable or CreateTempCopy); each
// name leads to the next, the last refuses with 087's message; and the functions (GetFunctions, GetFunctionParameters of
// 089's later IDataAccess), none.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        public virtual void MergeTable(SqlTable source, SqlTable target, CacheOptions options) { MergeTempTable(source, target, options); }

        public virtual void MergeTempTable(SqlTable source, SqlTable target, CacheOptions options) {
            throw new NotSupportedFailure(ErrorMessages2.GetMessage("The merge operation is not supported in {0} data base.", new Object[] { GetProviderName() }));
        }

        public virtual void SyncTable(SqlTable source, SqlTable target, CacheOptions options) { SyncTables(source, target, options); }

        public virtual void SyncTables(SqlTable source, SqlTable target, CacheOptions options) { ReplaceTable(source, target, options); }

        public virtual void ReplaceTable(SqlTable source, SqlTable target, CacheOptions options) {
            throw new NotSupportedFailure(ErrorMessages2.GetMessage("The merge operation is not supported in {0} data base.", new Object[] { GetProviderName() }));
        }

        /// <summary>The functions of the cache database: none, the end of the chain (as CsvDataAccess gives none without a next access).</summary>
        public virtual SpInfo[] GetFunctions(string catalog, string schema, string function) { return new SpInfo[0]; }

        public virtual SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function) { return new SpParameterInfo[0]; }

        public virtual SqlTable CreateTempTable(SqlTable source, SqlTable temp, bool dropExisting, CacheOptions options) { return CreateTempCopy(source, temp, dropExisting, options); }

        public virtual SqlTable CreateTempCopy(SqlTable source, SqlTable temp, bool dropExisting, CacheOptions options) {
            throw new NotSupportedFailure(ErrorMessages2.GetMessage("The create temp table operation is not supported in {0} data base.", new Object[] { GetProviderName() }));
        }
    }
}
