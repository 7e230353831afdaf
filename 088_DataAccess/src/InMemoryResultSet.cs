/*
 * Result set backed by rows held in memory as an ItemList of ObjectList, or by an empty column set
 * that carries only an affected-row count. A cursor index starts before the first row and is moved
 * by Next and Previous. GetValue reads the current row and converts the value through the base
 * class's per-column converters when a different data type is requested. A conversion failure is
 * either logged and returned as null or raised as a ProviderException.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
    internal class InMemoryResultSet : PagedResultSetBase
	{
		/// <summary>
		/// A value of -1 means the cursor is before the first row. Close resets it to this value.
		/// </summary>
		private int rowIndex = -1;

		/// <summary>
		/// Stays -1 unless the count constructor or SetRowsAffected sets it.
		/// </summary>
		private int rowsAffected = -1;

		private ItemList<ObjectList> rows;

		// Constructors
		public InMemoryResultSet(IConnectionHost host, ColumnInfo[] columnInfos, ItemList<ObjectList> sources) : base(host, null)
		{
			columns = columnInfos;
			this.rows = sources;
		}

        public InMemoryResultSet(IConnectionHost host, int affected) : base(host, null)
        {
            columns = new ColumnInfo[0];
			rowsAffected = affected;
		}

		/// <summary>
		/// The `new` modifier re-exposes the base class's BuildColumnConverters as a public method.
		/// </summary>
		public new void BuildColumnConverters()
        {
            base.BuildColumnConverters();
        }

		public override int GetRowTotal()
		{
			if (this.rows == null)
			{
				return 0;
			}
			return this.rows.Y();
		}

		// Methods
		public override bool Previous()
		{
			// Previous refuses to move back from the first row.
			if (this.rowIndex == 0)
			{
				return false;
			}
			this.rowIndex--;
			return true;
		}

		public override bool Next()
		{
			if (this.rows == null)
			{
				return false;
			}
			// Next stops at the last row. With 3 rows the index goes -1, 0, 1, 2, and the next
			// call returns false. With 0 rows, Y() - 1 is -1, so the first call already fails.
			if (this.rowIndex == this.rows.Y() - 1)
			{
				return false;
			}
			this.rowIndex++;
			return true;
		}

		public override bool Absolute(int row)
		{
			// Absolute never moves the cursor. It reports true only for a row before the current
			// index: at index 5, row 3 gives true and row 5 gives false.
			return row >= 0 && row < this.rowIndex;
		}

		public override void Close()
		{
			if (!this.disposed)
			{
				this.rowIndex = -1;
				this.rows = null;
				base.Close();
			}
		}

		public override ColumnInfo[] GetMetadata()
		{
			return this.columns;
		}

		public override object GetValue(int column)
		{
			return this.GetConvertedValue(column, -99, -1);
		}

		public override object GetValue(int column, int dataType)
		{
			return this.GetConvertedValue(column, dataType, -1);
		}

		public override int GetColumnCount()
		{
			if (this.rows == null)
			{
				return 0;
			}
			return this.rows.S(this.rowIndex).f();
		}

		public override int GetRowsAffected()
		{
			return this.rowsAffected;
		}

		public override void AddNextPageWatcher(INextPageWatcher nextPageWatcher)
		{
		}

		public override int GetRow()
		{
			return this.rowIndex;
		}

		// Methods
		public void SetRowsAffected(int count)
		{
			this.rowsAffected = count;
		}

		private object GetConvertedValue(int column, int dataType, int scale)
		{
			if (this.rows == null)
			{
				return null;
			}

			object value = this.rows.S(this.rowIndex).f(column);
			if (value == null)
				return value;

            ColumnInfo metaInfo = this.columns[column];
			// The marker -99 from the single-argument GetValue, or a request matching the column's
			// own type, returns the raw stored value.
			if (dataType == -99 || dataType == this.columns[column].GetDataType())
				return value;
			
			// For data type codes 7, 8 and 15, an unspecified scale (-1) is taken from the column
			// metadata. Every caller here passes -1.
			if (dataType == 7 || dataType == 8 || dataType == 15)
			{
                if ( scale == -1 )
					scale = metaInfo.GetScale();
            }

            try
            {
				// The stored value is converted from its string form by the column's converter.
				object converted = this.converters[column].rN(Convert.ToString(value), dataType, scale);
                return converted;
            }
            catch (Exception e)
            {
                string text = Convert.ToString(value);
				TextBuffer message = new TextBuffer();
                // When hideCustomerData is set, the raw value and the inner exception are left out
                // of the message and the thrown exception.
                if (this.hideCustomerData)
                {
                    message.Append("Error obtaining value for column '" + metaInfo.GetColumnName() + "'. ");
                }
                else
                {
                    message.Append("Error obtaining value '" + text + "' for column '" + metaInfo.GetColumnName() + "'. ");
                }
                message.Append("Failed to convert  to datatype: '" + TypeNames.f(dataType) + "'. The original datatype of the column is: '" + TypeNames.f(metaInfo.GetDataType()) + "'.");
                if (!this.hideCustomerData)
                {
                    message.Append(" Original Exception: " + StringUtil.sw(e));
                }

                // For a requested type where IsColumnIgnored is true, the error is logged at level
                // 0 when a logger exists, and null is returned instead of throwing.
                if (IsColumnIgnored(dataType))
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(0, LogEntry2.Blank, message.ToString(), new object[0]);
                    }
                    return null;
                }
                if (this.hideCustomerData)
                {
                    throw new ProviderException("ValueResultSet", message.ToString());
                }
                throw new ProviderException("ValueResultSet", message.ToString(), e);
            }
        }
	}
}
