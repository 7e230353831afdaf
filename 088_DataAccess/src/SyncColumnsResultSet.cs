using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// This is an implementation class of ResultSet that supports the Sync attribute.
	/// </summary>
	internal sealed class SyncColumnsResultSet : IResultSet
	{
		/// <summary>
		/// Target ResultSet.
		/// </summary>
		private IResultSet resultSet;
		
		/// <summary>
		/// Column information.
		/// </summary>
		private ColumnInfo[] columnInfo;
		
		/// <summary>
		/// Correspondence table of ordinal.
		/// </summary>
		private int[] ordinalMap;

		/// <summary>
		/// The index of active column.
		/// </summary>
		private int activeIndex;

		/// <summary>
		/// The index of start column.
		/// </summary>
		private int startIndex;

		/// <summary>
		/// The index of end column.
		/// </summary>
		private int endIndex;

		/// <summary>
		/// The index of operation column.
		/// </summary>
		private int operationIndex;

		/// <summary>
		/// The index of version column.
		/// </summary>
		private int versionIndex;

		/// <summary>
		/// The index of key column.
		/// </summary>
		private int keyIndex;

		/// <summary>
		/// Whether StateTransition mode or not.
		/// </summary>
		private bool stateTransition;
		
		/// <summary>
		/// Whether the operation and version columns are added or not.
		/// </summary>
		private bool bStates;

		/// <summary>
		/// Whether variable Sync mode or not.
		/// </summary>
		private bool bPseudoSync;
		
		/// <summary>
		/// Value returned for the version column.
		/// </summary>
		private string sOp;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="resultSet">Target ResultSet object.</param>
		/// <param name="states">Whether the operation and version columns are added or not.</param>
		/// <param name="sKey">The key column.</param>
		/// <param name="bKeyCase">Whether to recognize Case or not of key column.</param>
		/// <param name="StateTransition">True if StateTransition mode, false if not.</param>
		/// <param name="_bPseudoSync">Whether variable Sync mode or not.</param>
		public SyncColumnsResultSet(IResultSet resultSet, bool states, string sKey, bool bKeyCase,
		                  bool StateTransition, bool _bPseudoSync)
		{
			this.resultSet = resultSet;
			activeIndex = -1;
			startIndex = -1;
			endIndex = -1;
			operationIndex = -1;
			versionIndex = -1;
			keyIndex = -1;
			bStates = states;
			this.stateTransition = StateTransition;
			this.bPseudoSync = _bPseudoSync;
			// The key is looked up by alias first, then by name; -1 when absent.
			keyIndex = FindColumnIndex(this.resultSet.GetMetadata(), sKey, bKeyCase);	// Get the index of key columns.
		}

		/// <summary>
		/// Sets the value returned for the version column.
		/// </summary>
		/// <param name="op">Version value.</param>
		public void SetVersionValue(string op)
		{
			sOp = op;
		}
		/// <summary>
		/// Moves the pointer to the previous of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Previous()
		{
			return resultSet.Previous();
		}

		/// <summary>
		/// Moves the pointer to the next of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Next()
		{
			return resultSet.Next();
		}
		
		/// <summary>
		/// Moves the pointer to the specified position.
		/// </summary>
		/// <param name="record">Target row number.</param>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Absolute(int record)
		{
			return resultSet.Absolute(record);
		}

		/// <summary>
		/// Closes the ResultSet.
		/// </summary>
		public void Close()
		{
			resultSet.Close();
			columnInfo = null;
		}

		/// <summary>
		/// Retrieves all metadeta informations which the ResultSet has.
		/// </summary>
		/// <returns>All metadeta informations.</returns>
		public ColumnInfo[] GetMetadata()
		{
			if (columnInfo == null) {
				ColumnInfo[] li0 = resultSet.GetMetadata();
				int columnLength;	// Column length
				int ordinalLength;	// Ordinal length
				// The array has room for three added columns, plus two more for operation and
				// version in plain states mode.
				if (bPseudoSync) {
					columnLength = li0.Length + 3;
					ordinalLength = li0.Length + 3;
				} else if (bStates && !stateTransition) {
					columnLength = li0.Length + 5;
					ordinalLength = li0.Length + 5;
				} else {
					columnLength = li0.Length + 3;
					ordinalLength = li0.Length + 3;
				}
				ColumnInfo[] li = new ColumnInfo[columnLength];	// Column acquired this time
				ordinalMap = new int[ordinalLength];	// Correspondence table of the ordinal numbers
				// Process the key column value is as it is.
				int j = 0;
				for (int i = 0; i < li0.Length; i++) {
					// Key columns are rebuilt with empty table names and every flag cleared.
					if (li0[i].GetIsKey()) {
						li[i] = new MetaInfo(j, "", "", "", "", li0[i].GetColumnName(), li0[i].GetColumnName(), li0[i].GetDataType(), li0[i].GetBinaryDataType(), li0[i].GetColumnSize(), li0[i].GetPrecision(), li0[i].GetScale(), false, false, false, false, false, false, false, null, null, null);
						ordinalMap[i] = j;
						++j;
					} else {
						// Since j always equals i here, this copies the source column in place and
						// the mapping is the identity.
						li[j] = li0[j];
						ordinalMap[i] = j;
						++j;
					}
				}
				

				// Sync mode appends the active, start and end columns after the source columns.
				if (!this.bPseudoSync) {		// Sync mode
					// Add a column.
					MetaInfo op = new MetaInfo(j, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					MetaInfo cur = new MetaInfo(j + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
					MetaInfo end = new MetaInfo(j + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);

					// Process the added column value appropriately.
					li[j] = op;
					activeIndex = j;
					ordinalMap[activeIndex] = j;
					li[j + 1] = cur;
					startIndex = j + 1;
					ordinalMap[startIndex] = j + 1;
					li[j + 2] = end;
					endIndex = j + 2;
					ordinalMap[endIndex] = j + 2;
					columnInfo = li;
				} else if (bPseudoSync && !stateTransition) {	// variable Sync mode
					MetaInfo op = new MetaInfo(j, "", "", "", "", "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					MetaInfo ver = new MetaInfo(j + 1, "", "", "", "", "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					MetaInfo Icur = new MetaInfo(j + 2, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
					
					// Process the added column value appropriately.
					li[j] = op;
					operationIndex = j;
					ordinalMap[operationIndex] = j;
					li[j + 1] = ver;
					versionIndex = j + 1;
					ordinalMap[versionIndex] = j + 1;
					li[j + 2] = Icur;
					startIndex = j + 2;
					ordinalMap[startIndex] = j + 2;
					columnInfo = li;
				}
				// Operation and version follow the three sync columns, which is why the array has
				// five extra slots in this mode.
				if (bStates && !stateTransition && !bPseudoSync) {
					// Added Column
					MetaInfo op = new MetaInfo(j + 3, "", "", "", "", "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					MetaInfo ver = new MetaInfo(j + 4, "", "", "", "", "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					
					// Process the added column value appropriately.
					li[j + 3] = op;
					operationIndex = j + 3;
					ordinalMap[operationIndex] = j + 3;
					li[j + 4] = ver;
					versionIndex = j + 4;
					ordinalMap[versionIndex] = j + 4;
					columnInfo = li;
				}
			}
			return columnInfo;
		}

		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal)
		{
			// This is checked before columnInfo is used, which is null until GetMetadata runs.
			if (ordinal == resultSet.GetColumnCount()) {
				return GetValue(ordinal, GetMetadata()[ordinal].GetDataType());
			} else {
				return GetValue(ordinal, columnInfo[ordinal].GetDataType());
			}
		}

		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <param name="type">The type of the value acquired.
		/// <see cref="EvdeFen.Sql.SqlType"/> for the type information.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal, int type)
		{
			if (stateTransition) {	// StateTransition mode
				if (ordinal == activeIndex) {
					return true;
				} else if (ordinal == startIndex) {
					// In state transition the start column returns the key column's value, read in
					// the requested type.
					return resultSet.GetValue(keyIndex, type);
				} else if (ordinal == endIndex) {
					return null;
				}
			} else {
				// Added columns are matched first; the indexes are -1 when absent, so a real
				// ordinal never collides.
				if (ordinal == activeIndex) {
					return true;
				} else if (ordinal == startIndex) {
					return DateTimeValue.U();
				} else if (ordinal == endIndex) {
					return null;
				} else if (ordinal == operationIndex) {
					return "I";
				} else if (ordinal == versionIndex) {
					return sOp;
				}
			}
			// Source columns are read through ordinalMap, which is the identity.
			return resultSet.GetValue(ordinalMap[ordinal], type);
		}
		
		/// <summary>
		/// Retrieves the number of columns in ResultSet.
		/// </summary>
		/// <returns>The number of columns in Resultset.</returns>
		public int GetColumnCount()
		{
			// Reports zero until GetMetadata has built the columns.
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
		public int GetRowsAffected()
		{
			return resultSet.GetRowsAffected();
		}

		/// <summary>
		/// Add a watcher for a next-page search
		/// </summary>
		/// <param name="watcher">an INextPageWatcher</param>
		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			resultSet.AddNextPageWatcher(watcher);
		}


		#region Helper Methods

		/// <summary>
		/// Compare the column name.
		/// </summary>
		/// <param name="sVal1">Column name.</param>
		/// <param name="sVal2">Column name.</param>
		/// <param name="bKeyCase">True if the comparison is case-sensitive.</param>
		/// <returns>True if args are matching.</returns>
		public static bool NameEquals(string sVal1, string sVal2, bool bKeyCase)
		{
			if (bKeyCase) {
				if (sVal1 != null) {
					// Case-sensitive comparison where two nulls are treated as equal.
					return sVal1.Equals(sVal2);
				} else {
					return sVal2 == null;
				}
			} else {
				return StringUtil.Iq(sVal1, sVal2);
			}
		}
		
		/// <summary>
		/// Get the index of key columns.
		/// </summary>
		/// <param name="resultSetInfo">Column information.</param>
		/// <param name="sColumn">The key column.</param>
		/// <param name="bKeyCase">True if the comparison is case-sensitive.</param>
		/// <returns>Key column index.</returns>
		public static int FindColumnIndex(ColumnInfo[] resultSetInfo, string sColumn, bool bKeyCase) {
			int i = 0;
			foreach (ColumnInfo info in resultSetInfo) {
				if (info.GetColumnAlias() != null) {
					if (NameEquals(sColumn, info.GetColumnAlias(), bKeyCase)) {
						return i;
					}
				} else {
					if (NameEquals(sColumn, info.GetColumnName(), bKeyCase)) {
						return i;
					}
				}
				++i;
			}
			return -1;
		}

		#endregion
	}
}
