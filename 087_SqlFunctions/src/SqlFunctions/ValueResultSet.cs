/*
 * Serves rows already held in memory as a result set. One constructor takes column metadata and a
 * list of rows; the other holds only an affected-row count, with no columns or rows. A row index
 * starting at -1 is moved by Next, Previous and Absolute. GetValue reads from the current row and
 * converts through the per-column converters when a different data type is asked for.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	sealed class ValueResultSet : PagedResultSetBase 
	{
		private TypedList<ObjectList> rows;

		private int rowIndex = - 1;

		private int rowsAffected = - 1;

		public ValueResultSet(IDataContext context, ColumnInfo [] metadata, TypedList<ObjectList> data) : base (context, null)
		{
			columns = metadata;
			rows = data;
		}

		public ValueResultSet(IDataContext context, int affected) : base (context, null)
		{
			columns = new ColumnInfo[0];
			rowsAffected = affected;
		}

		public void Release ()
		{
			// Builds the per-column converters that ConvertValue uses when a type change is
			// requested.
			BuildConverters();
		}

		public override int GetCount()
		{
			if (rows == null)
				return 0;
			return rows.GetCount();
		}

		public override bool Previous() 
		{
			// Only row 0 blocks a move back.
			if (rowIndex == 0)
				return false;
			--rowIndex;
			return true;
		}

		public override bool Next()
		{
			if (rows == null)
				return false;
			// Next stops at the last row; with three rows it succeeds three times and ends at
			// index 2.
			if (rowIndex == rows.GetCount() - 1)
				return false;
			++rowIndex;
			return true;
		}

		public override bool Absolute(int position)
		{
			if (position < 0 || position >= GetCount())
				return false;
			rowIndex = position;
			return true;
		}

		public override void Close()
		{
			// isClosed keeps a second Close from running; rows are dropped before the base close.
			if (!isClosed)
			{
				rowIndex = -1;
				rows = null;

				base.Close();
			}
		}

		public override ColumnInfo[] GetMetadata()
		{
			return columns;
		}

		public override Object GetValue (int column)
		{
			return ConvertValue(column, -99, -1);
		}

		public override Object GetValue (int column, int dataType) 
		{
			return ConvertValue(column, dataType, -1);
		}

		public override int GetColumnCount() 
		{
			// Returns 0 whenever rows are null, which covers the affected-count constructor and a
			// closed set, even when columns are known.
			if (rows == null)
				return 0;
			return columns.Length;
		}

		public override int GetRowsAffected() 
		{
			return rowsAffected;
		}

		public override void AddNextPageWatcher(INextPageWatcher watcher) 
		{
		}

		public override int GetRow()
		{
			return rowIndex;
		}

		public void SetRowsAffected (int affected)
		{
			rowsAffected = affected;
		}

		private Object ConvertValue(int column, int dataType, int scale)
		{
			if (rows == null)
				return null;
			Object value = rows.ItemAt(rowIndex).Fetch(column);
			if (value == null)
				return value;
			ColumnInfo info = columns[column];

			// The sentinel -99 from GetValue(int), or a request for the column's own type, returns
			// the stored value unconverted. Null values have already been passed through above.
			if (dataType == -99 || dataType == columns[column].GetDataType())
				return (Object) value;
			if (dataType == 7 || dataType == 8 || dataType == 15)
			{
				// For data type codes 7, 8 and 15 the scale, which GetValue always passes as -1,
				// comes from the column metadata.
				if (scale == -1)
					scale = info.GetScale();
			}
			try 
			{
				// The column's converter works from the value's string form.
				return (Object) converters[column].Cx(Convert.ToString(value), dataType, scale);
			} 
			catch (Exception ex) 
			{
				String text = Convert.ToString(value);
				TextBuilder message = new TextBuilder();
				// With hideCustomerData set, the message leaves out the value and the inner
				// exception text.
				if (hideCustomerData)
				{
					message.oS ("Error obtaining value for column '" + info.GetColumnName() + "'. ");
				}
				else 
				{
					message.oS ("Error obtaining value '" + text + "' for column '" + info.GetColumnName() + "'. ");
				}
				message.oS ("Failed to convert  to datatype: '" + SqlMetadataHelpers.CodeToTypeName(dataType) + "'. The original datatype of the column is: '" + SqlMetadataHelpers.CodeToTypeName(info.GetDataType()) + "'.");
				if (!hideCustomerData)
				{
					message.oS (" Original Exception: " + StringUtil2.QA(ex));
				}
				// When IsColumnSelected(dataType) holds, the failure is only logged and null is
				// returned. Otherwise it is thrown, with the inner exception attached only when
				// customer data may be shown.
				if (IsColumnSelected(dataType))
				{
					if (logger != null)
					{
						logger.Log (0, "", message.ToString ());
					}
					return null;
				}
				else 
				{
					if (hideCustomerData)
						throw new ProviderException("ValueResultSet", message.ToString ());
					throw new ProviderException("ValueResultSet", message.ToString (), ex);
				}
			}
		}
	}
}
