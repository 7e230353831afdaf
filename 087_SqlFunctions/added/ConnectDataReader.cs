using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using EvdeFen.Sql;

namespace System.Data.CData.Connect
{
	/// <summary>
	/// Forward-only reader over the result set of a Connect command. Null values come back as DBNull;
	/// column lookup by name ignores case.
	/// </summary>
	public sealed class ConnectDataReader : DbDataReader
	{
		private IResultSet resultSet;
		private readonly string tableName;
		private readonly int behavior;
		private ColumnInfo[] columns = new ColumnInfo[0];
		private Dictionary<string, int> ordinals = new Dictionary<string, int>();
		private IDataTypeExtension typeExtension;
		private EventHandler outputHandler;
		private int state;
		private bool onRow;
		private bool prefetched;
		private bool endOfData;

		public event EventHandler Closed;

		internal ConnectDataReader(IResultSet resultSet, string tableName, int behavior)
		{
			this.resultSet = resultSet;
			this.tableName = tableName;
			this.behavior = behavior;
		}

		/// <summary>Sets the state of the reader; 1 marks the command as cancelled, and Read then throws.</summary>
		internal void SetState(int state)
		{
			this.state = state;
		}

		/// <summary>Sets the handler called when the output values of a procedure are available.</summary>
		internal void SetOutputHandler(EventHandler handler)
		{
			this.outputHandler = handler;
		}

		/// <summary>Sets the extension that converts values of provider-specific types.</summary>
		internal void SetDataTypeExtension(IDataTypeExtension extension)
		{
			this.typeExtension = extension;
		}

		/// <summary>Reads the columns of the result set; a result that is a procedure's hands its output values over.</summary>
		internal void Initialize()
		{
			this.LoadColumns();
			if (this.resultSet is ISPResultSet && this.outputHandler != null)
			{
				this.outputHandler(this.resultSet, EventArgs.Empty);
			}
		}

		private void LoadColumns()
		{
			this.columns = this.resultSet == null ? null : this.resultSet.GetMetadata();
			if (this.columns == null)
			{
				this.columns = new ColumnInfo[0];
			}
			this.ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < this.columns.Length; i++)
			{
				string name = this.columns[i].GetColumnAlias();
				if (name != null && !this.ordinals.ContainsKey(name))
				{
					this.ordinals[name] = i;
				}
			}
		}

		public override int FieldCount { get { return this.columns.Length; } }
		public override int Depth { get { return 0; } }
		public override bool IsClosed { get { return this.resultSet == null; } }
		public override int RecordsAffected { get { return this.resultSet == null ? -1 : this.resultSet.GetRowsAffected(); } }

		public override bool HasRows
		{
			get
			{
				if (this.onRow || this.prefetched)
				{
					return true;
				}
				if (this.endOfData || this.resultSet == null)
				{
					return false;
				}
				// Reads the first row ahead; the next Read returns it.
				this.prefetched = this.resultSet.Next();
				this.endOfData = !this.prefetched;
				return this.prefetched;
			}
		}

		public override object this[int ordinal] { get { return this.GetValue(ordinal); } }
		public override object this[string name] { get { return this.GetValue(this.GetOrdinal(name)); } }

		public override bool Read()
		{
			if (this.state == 1)
			{
				throw new OperationCanceledException("The operation is cancelled.");
			}
			if (this.resultSet == null)
			{
				throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
			}
			if (this.prefetched)
			{
				this.prefetched = false;
				this.onRow = true;
				return true;
			}
			if (this.endOfData)
			{
				return false;
			}
			this.onRow = this.resultSet.Next();
			this.endOfData = !this.onRow;
			return this.onRow;
		}

		public override bool NextResult()
		{
			if (this.resultSet == null)
			{
				throw new InvalidOperationException("Invalid attempt to call NextResult when the reader is closed.");
			}
			IMultipleResultSet multiple = this.resultSet as IMultipleResultSet;
			if (multiple == null || !multiple.NextResult())
			{
				return false;
			}
			this.onRow = false;
			this.prefetched = false;
			this.endOfData = false;
			this.LoadColumns();
			return true;
		}

		public override void Close()
		{
			if (this.resultSet == null)
			{
				return;
			}
			try
			{
				this.resultSet.Close();
			}
			finally
			{
				// The reader counts as closed even when closing the result set throws.
				this.resultSet = null;
				this.onRow = false;
				if (this.Closed != null)
				{
					this.Closed(this, EventArgs.Empty);
				}
			}
		}

		public override string GetName(int ordinal) { return this.columns[ordinal].GetColumnAlias(); }

		public override int GetOrdinal(string name)
		{
			int ordinal;
			if (name != null && this.ordinals.TryGetValue(name, out ordinal))
			{
				return ordinal;
			}
			throw new IndexOutOfRangeException("The column [" + name + "] does not exist.");
		}

		public override object GetValue(int ordinal)
		{
			if (!this.onRow)
			{
				throw new InvalidOperationException("Invalid attempt to read when no data is present.");
			}
			object value = this.resultSet.GetValue(ordinal);
			if (value == null)
			{
				return DBNull.Value;
			}
			ColumnInfo column = this.columns[ordinal];
			if (this.typeExtension != null && this.typeExtension.CanConvertTo(column, column.GetDataType()))
			{
				return this.typeExtension.ConvertTo(value, column, column.GetDataType());
			}
			return value;
		}

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, this.FieldCount);
			for (int i = 0; i < count; i++)
			{
				values[i] = this.GetValue(i);
			}
			return count;
		}

		public override bool IsDBNull(int ordinal) { return this.GetValue(ordinal) is DBNull; }

		/// <summary>The .NET type of the column's engine data type.</summary>
		public override Type GetFieldType(int ordinal)
		{
			return SqlFunctions.DataTypeSizing.gh(this.columns[ordinal].GetDataType());
		}

		public override string GetDataTypeName(int ordinal) { return this.GetFieldType(ordinal).Name; }

		private T Get<T>(int ordinal)
		{
			object value = this.GetValue(ordinal);
			if (value is T)
			{
				return (T)value;
			}
			if (typeof(T) == typeof(Guid))
			{
				return (T)(object)new Guid(value.ToString());
			}
			if (typeof(T) == typeof(DateTime) && value is string)
			{
				return (T)(object)DateTime.Parse((string)value, CultureInfo.InvariantCulture);
			}
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		public override bool GetBoolean(int ordinal) { return this.Get<bool>(ordinal); }
		public override byte GetByte(int ordinal) { return this.Get<byte>(ordinal); }
		public override char GetChar(int ordinal) { return this.Get<char>(ordinal); }
		public override DateTime GetDateTime(int ordinal) { return this.Get<DateTime>(ordinal); }
		public override decimal GetDecimal(int ordinal) { return this.Get<decimal>(ordinal); }
		public override double GetDouble(int ordinal) { return this.Get<double>(ordinal); }
		public override float GetFloat(int ordinal) { return this.Get<float>(ordinal); }
		public override Guid GetGuid(int ordinal) { return this.Get<Guid>(ordinal); }
		public override short GetInt16(int ordinal) { return this.Get<short>(ordinal); }
		public override int GetInt32(int ordinal) { return this.Get<int>(ordinal); }
		public override long GetInt64(int ordinal) { return this.Get<long>(ordinal); }
		public override string GetString(int ordinal) { return this.Get<string>(ordinal); }

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			byte[] data = this.Get<byte[]>(ordinal);
			if (buffer == null)
			{
				return data.Length;
			}
			int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			Array.Copy(data, dataOffset, buffer, bufferOffset, count);
			return count;
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			string data = this.GetString(ordinal);
			if (buffer == null)
			{
				return data.Length;
			}
			int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			data.CopyTo((int)dataOffset, buffer, bufferOffset, count);
			return count;
		}

		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

		/// <summary>One row per column: name, ordinal, size, type, nullability, key and base table.</summary>
		public override DataTable GetSchemaTable()
		{
			DataTable table = new DataTable("SchemaTable");
			table.Columns.Add("ColumnName", typeof(string));
			table.Columns.Add("ColumnOrdinal", typeof(int));
			table.Columns.Add("ColumnSize", typeof(int));
			table.Columns.Add("NumericPrecision", typeof(int));
			table.Columns.Add("NumericScale", typeof(int));
			table.Columns.Add("DataType", typeof(Type));
			table.Columns.Add("AllowDBNull", typeof(bool));
			table.Columns.Add("IsKey", typeof(bool));
			table.Columns.Add("IsReadOnly", typeof(bool));
			table.Columns.Add("IsAutoIncrement", typeof(bool));
			table.Columns.Add("BaseColumnName", typeof(string));
			table.Columns.Add("BaseTableName", typeof(string));
			for (int i = 0; i < this.columns.Length; i++)
			{
				ColumnInfo c = this.columns[i];
				table.Rows.Add(c.GetColumnAlias(), i, c.GetColumnSize(), c.GetPrecision(), c.GetScale(), this.GetFieldType(i), c.GetIsNullable(), c.GetIsKey(), c.GetIsReadonly(), c.GetIsAutoIncrement(), c.GetColumnName(), c.GetTableName() ?? this.tableName);
			}
			return table;
		}
	}
}
