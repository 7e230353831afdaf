/*
 * Reads rows from an open statement and result set. GetRowSource uses it for access objects other
 * than a BulkRowsStore. It owns both objects and closes them in Close. Column names are taken once
 * from the metadata when it is built, and a metadata error leaves the list empty.
 */
using System;
using System.Data;
using OAuthClient;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient {
	internal sealed class ResultSetRowSource : RowSource {
		IResultSet resultSet;
		IDataStatement statement;
		private String[] columnNames;

		public ResultSetRowSource(IDataStatement argDstmt, IResultSet argRset) {
			statement = argDstmt;
			resultSet = argRset;
			ColumnInfo[] arCols = null;
			int colLen = 0;
			try {
				arCols = resultSet.GetMetadata();
				colLen = arCols.Length;
			}
			catch (System.Exception e) {}
			columnNames = new string[colLen];
			for (int i = 0; i < colLen; i++) {
				columnNames[i] = arCols[i].GetColumnName();
			}
		}

		/// <summary>
		/// Scans the result-set metadata on every call and compares names with StringHelper.i. A
		/// metadata error gives -1.
		/// </summary>
		public override int GetOrdinal(String argColName) {
			if (resultSet == null)
				return -1;
			try {
				EvdeFen.Sql.ColumnInfo[] cis = resultSet.GetMetadata();
				int cicnt = 0;
				if (cis != null) {
					cicnt = cis.Length;
				}
				for (int i = 0; i < cicnt; i++) {
					EvdeFen.Sql.ColumnInfo aci = cis[i];
					if (StringHelper.i(argColName, aci.GetColumnName()))
						return i;
				}
			}
			catch (System.Exception e) {}
			return -1;
		}

		/// <summary>
		/// A read error is wrapped and thrown.
		/// </summary>
		public override bool MoveNext() {
			if (resultSet == null)
				return false;
			try {
				return resultSet.Next();
			}
			catch (System.Exception e) {
				throw new MIRORELException("", StringUtil2.wZ(e), e);
			}
		}

		public override String[] GetColumnNames() {
			return columnNames;
		}

		/// <summary>
		/// Always null, so ColumnMapping picks keys from the column infos instead.
		/// </summary>
		public override String[] GetKeyColumnNames() {
			return null;
		}

		public override int GetFieldCount() {
			throw ErrorFactory.Y("NotImplemented", "This feature is not yet implemented.");
		}

		/// <summary>
		/// A RowReadException means the field has no value. Any other error is wrapped and thrown.
		/// </summary>
		public override bool HasValue(int argColIndex) {
			if (resultSet != null) {
				try {
					resultSet.GetValue(argColIndex);
					return true;
				}
				catch (RowReadException e) {
					return false;
				}
				catch (System.Exception e) {
					throw new MIRORELException("", StringUtil2.wZ(e), e);
				}
			}
			return false;
		}

		/// <summary>
		/// The value is requested as type 16 and cast to String. A RowReadException gives null.
		/// </summary>
		public override String GetString(int argColIndex) {
			if (resultSet != null) {
				try {
					Object obj =  resultSet.GetValue(argColIndex, 16);
					return (String)obj;
				}
				catch (RowReadException e) {
				}
				catch (System.Exception e) {
					throw new MIRORELException("", StringUtil2.wZ(e), e);
				}
			}
			return null;
		}

		public override int ReadBytes(int argColIndex, byte[] argBuffer, int argBufferIndex, int argCount) {
			throw ErrorFactory.Y("", "Not Implemented.");
		}

		/// <summary>
		/// Each close runs in its own try block, so the statement is still closed when closing the
		/// result set fails.
		/// </summary>
		public override void Close() {
			try {
				resultSet.Close();
			}
			catch (System.Exception e) { }
			try {
				statement.Close();
			}
			catch (System.Exception e) { }
		}
	}
}
