using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// This is an implementation class of ResultSet that discards the pseudo columns.
	/// </summary>
	internal sealed class ColumnFilterResultSet : IResultSet
	{
		/// <summary>
		/// Target ResultSet object.
		/// </summary>
		private readonly IResultSet resultSet;

		/// <summary>
		/// Attach column information.
		/// </summary>
		private readonly ColumnInfoCollection column;

		/// <summary>
		/// Column information.
		/// </summary>
		private ColumnInfo[] columnInfo;

		/// <summary>
		/// Logger
		/// </summary>
		private ILogger logger;
		
		/// <summary>
		/// Correspondence table of ordinal.
		/// </summary>
		private int[] newToOld;
		
		/// <summary>
		/// Key columns.
		/// </summary>
		private readonly string[] keyColumns;
		
		/// <summary>
		/// keyColumns and column are used without null checks when metadata is built.
		/// </summary>
		public ColumnFilterResultSet(IResultSet resultSet, ColumnInfoCollection column, string[] keyColumns, ILogger logger) {
			this.resultSet = resultSet;
			this.column = column;
			this.keyColumns = keyColumns;
			this.logger = logger;
		}

		/// <summary>
		/// Moves the pointer to the previous of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Previous() {
			return resultSet.Previous();
		}

		/// <summary>
		/// Moves the pointer to the next of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Next() {
			return resultSet.Next();
		}

		/// <summary>
		/// Moves the pointer to the specified position.
		/// </summary>
		/// <param name="record">Target row number.</param>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Absolute(int record) {
			return resultSet.Absolute(record);
		}

		/// <summary>
		/// Closes the ResultSet.
		/// </summary>
		public void Close() {
			resultSet.Close();
		}

		/// <summary>
		/// Retrieves all metadeta informations which the ResultSet has.
		/// </summary>
		/// <returns>All metadeta informations.</returns>
		public ColumnInfo[] GetMetadata() {
			if (columnInfo != null) {
				return columnInfo;
			}

			ColumnInfo[] oldColumnInfo = resultSet.GetMetadata();

			List<ColumnInfo> li = new List<ColumnInfo>();
			List<int> newToOld = new List<int>();
			for (int i = 0; i < oldColumnInfo.Length; i++) {
				ColumnInfo info = oldColumnInfo[i];
				// Key columns, by flag or by name, are always kept, even if marked as pseudo.
				if (info.GetIsKey() || StringUtil.Im(keyColumns, info.GetColumnName())) {
					li.Add(info);
					newToOld.Add(i);
				} else {
					bool value = false;
					// A column missing from the collection throws, which is caught and counts as
					// not pseudo.
					try {
						value = StringUtil.Id(this.column.GetColumnByName(info.GetColumnName()).GetExtraInfo("IsPseudoColumn"), false);
					} catch (ProviderException) {
						// do nothing
					}
					// pseudo columnn
					if (value) {
						// Not output.
						if (this.logger!=null) {
							this.logger.Log(RealDbDataAccess.api, "Discard the pseudo column: " + info.GetColumnName(), "");
						}
					} else {
						// Kept columns are exposed as writable by clearing the read-only flag.
						if (info.GetIsReadonly()) {
							li.Add(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), false, info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info)));
						} else {
							li.Add(info);
						}
						newToOld.Add(i);
					}
				}
			}
			columnInfo = li.ToArray();

			// newToOld maps each kept ordinal to its source ordinal; GetValue needs GetMetadata to
			// have run first.
			this.newToOld = new int[newToOld.Count];
			for (int i = 0; i < newToOld.Count; i++) {
				this.newToOld[i] = newToOld[i];
			}
			return columnInfo;
		}

		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal) {
			// Example: with source column 1 dropped, output ordinal 1 reads source column 2.
			int _ordinal = newToOld[ordinal];
			return resultSet.GetValue(_ordinal);
		}

		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <param name="type">The type of the value acquired.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal, int type) {
			int _ordinal = newToOld[ordinal];
			return resultSet.GetValue(_ordinal, type);
		}

		/// <summary>
		/// Retrieves the number of columns in ResultSet.
		/// </summary>
		/// <returns>The number of columns in Resultset.</returns>
		public int GetColumnCount() {
			if (columnInfo != null) {
				return columnInfo.Length;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Retrieves the total number of rows affected by an INSERT,UPDATE,DELETE or DDL query.
		/// </summary>
		/// <returns>The total number of rows affected; -1 if the query is a SELECT query.</returns>
		public int GetRowsAffected() {
			return resultSet.GetRowsAffected();
		}

		/// <summary>
		/// Add a watcher for a next-page search
		/// </summary>
		/// <param name="watcher">an INextPageWatcher</param>
		public void AddNextPageWatcher(INextPageWatcher watcher) {
			resultSet.AddNextPageWatcher(watcher);
		}
	}
}
