/*
 * Holds a server response in memory as an IRowSink. The caller feeds column metadata through
 * AddMetadataRow, raw string rows through AddRow and the row count through SetRowsAffected, and
 * the data is then read forward-only as an IResultSet. Values stay as text until GetValue converts
 * them with the connection's converters. A failure while reading metadata is stored and thrown by
 * GetMetadata.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class ResultSet : IResultSet, IRowSink
	{
		public ResultSet(ProviderConnection2 connection)
		{
			this.caseRules = connection.GetCaseRules();
			this.namingRules = connection.GetNamingRules();
			this.dataTypes = connection.GetMetadataAdapter();
			this.columns = new ColumnInfoCollection();
			this.rows = new ItemList<string[]>();
		}

		public bool Previous()
		{
			return false;
		}

		/// <summary>
		/// position starts at -1, so with two rows Next returns true, true and then false.
		/// </summary>
		public bool Next()
		{
			this.position++;
			return this.position < this.rows.CM();
		}

		public bool Absolute(int row)
		{
			return false;
		}

		/// <summary>
		/// There is nothing to release, since every row is already held in memory.
		/// </summary>
		public void Close()
		{
		}

		/// <summary>
		/// The array is built on the first call and cached, so metadata rows added afterwards are
		/// not reflected in it.
		/// </summary>
		public ColumnInfo[] GetMetadata()
		{
			if (this.error != null)
			{
				throw this.error;
			}
			if (this.metadata == null)
			{
				this.metadata = this.columns.ToArray();
			}
			return this.metadata;
		}

		public object GetValue(int col)
		{
			ColumnInfo[] metadata = this.GetMetadata();
			return this.GetValue(col, metadata[col].GetDataType());
		}

		/// <summary>
		/// The conversion always uses the column's own type and scale. ctype only decides whether
		/// caseRules.FormatObject is applied afterwards, which happens for 16.
		/// </summary>
		public object GetValue(int col, int ctype)
		{
			string text = this.rows.hx(this.position)[col];
			if (ctype == 16)
			{
				object value = this.namingRules.ConvertValue(text, this.GetMetadata()[col].GetDataType(), this.GetMetadata()[col].GetScale());
				return this.caseRules.FormatObject(value);
			}
			return this.namingRules.ConvertValue(text, this.GetMetadata()[col].GetDataType(), this.GetMetadata()[col].GetScale());
		}

		public int GetColumnCount()
		{
			return this.columns.a();
		}

		public int GetRowsAffected()
		{
			return this.rowsAffected;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}

		/// <summary>
		/// Any exception during parsing is swallowed and leaves the previous count in place.
		/// </summary>
		public void SetRowsAffected(int index, string value)
		{
			try
			{
				this.rowsAffected = StringUtil2.z(value, -1);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Once an error is stored, further metadata rows are ignored. The fallback -99 given for
		/// dataType is not a listed server code, so FromServerDataType maps it to 16. Each new
		/// column's ordinal is the current column count.
		/// </summary>
		public void AddMetadataRow(int index, TypedHashtable<string, string> row)
		{
			if (this.error != null)
			{
				return;
			}
			string catalogName = row.Get("catalogName");
			string schemaName = row.Get("schemaName");
			string tableName = row.Get("tableName");
			string columnName = row.Get("columnName");
			string columnLabel = row.Get("columnLabel");
			string length = row.Get("length");
			string precision = row.Get("precision");
			string scale = row.Get("scale");
			int serverDataType;
			try
			{
				serverDataType = StringUtil2.z(row.Get("dataType"), -99);
			}
			catch (Exception ex)
			{
				this.error = ex;
				return;
			}
			int dataType = ResultReader.FromServerDataType(serverDataType);
			bool nullable;
			try
			{
				nullable = StringUtil2.cS(row.Get("nullable"), false);
			}
			catch (Exception ex2)
			{
				this.error = ex2;
				return;
			}
			ResultDataType resultDataType;
			try
			{
				resultDataType = this.dataTypes.GetResultType(dataType, length, precision, scale);
			}
			catch (Exception ex3)
			{
				this.error = ex3;
				return;
			}
			this.columns.Q(new MetaInfo(this.columns.a(), catalogName, schemaName, tableName, tableName, columnName, columnLabel, dataType, 0, resultDataType.ColumnSize, resultDataType.Precision, resultDataType.Scale, false, false, false, nullable, false, false, false, "", null, null));
		}

		/// <summary>
		/// Only as many values as there are metadata columns are copied, so rows must arrive after
		/// the metadata, and any extra values are dropped.
		/// </summary>
		public void AddRow(int index, ItemList<string> row)
		{
			string[] values = new string[this.GetColumnCount()];
			for (int i = 0; i < this.GetColumnCount(); i++)
			{
				values[i] = row.hx(i);
			}
			this.rows.Add(values);
		}

		public void SetError(Exception exception)
		{
			this.error = exception;
		}

		public Exception GetError()
		{
			return this.error;
		}

		private int rowsAffected = -1;

		private ItemList<string[]> rows;

		private DataTypeDescriptor dataTypes;

		private ColumnInfoCollection columns;

		private Exception error;

		private int position = -1;

		private EvdeFen.Sql.ColumnInfo[] metadata;

		private ConnectionTypeConverter caseRules;

		private ConnectionTypeConverter namingRules;
	}
}
