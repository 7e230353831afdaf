/*
 * Serves rows added through AddRow from memory, with a cursor that starts at -1, before the first
 * row. Values are always read from the row at the cursor.
 */
using EvdeFen.Sql;
using SqlFunctions;
using System;

namespace SqlFunctions
{
internal sealed class MetadataResultSet2 : IResultSet
{
	private ColumnInfo[] columns;

	private ConnectionTypeConverter converter;

	private ItemList<object[]> rows = new ItemList<object[]>();

	private int position = -1;

	public MetadataResultSet2(ColumnInfo[] columns)
	{
		this.columns = columns;
		this.converter = ConnectionTypeConverter.Default;
	}

	public void AddRow(object[] row)
	{
		rows.Add(row);
	}

	public bool Previous()
	{
		if (this.position == 0)
		{
			return false;
		}
		this.position--;
		return true;
	}

	/// <summary>
	/// Advances unless the cursor equals rows.CM() - 1, so Next must be called before the first
	/// GetValue.
	/// </summary>
	public bool Next()
	{
		if (this.position == rows.CM() - 1)
		{
			return false;
		}
		this.position++;
		return true;
	}

	public bool Absolute(int row)
	{
		if (row < 0)
		{
			return false;
		}
		if (row >= this.position)
		{
			return false;
		}
		return true;
	}

	public void Close()
	{
		this.position = -1;
		rows = new ItemList<object[]>();
	}

	public ColumnInfo[] GetMetadata()
	{
		return columns;
	}

	public object GetValue(int index)
	{
		return rows.hx(this.position)[index];
	}

	/// <summary>
	/// Null comes back as is. When the requested type differs from the column's declared type, the
	/// value's string form is converted using the column's scale.
	/// </summary>
	public object GetValue(int index, int dataType)
	{
		object obj = rows.hx(this.position)[index];
		if (obj == null)
		{
			return obj;
		}
		if (dataType != columns[index].GetDataType())
		{
			int scale = columns[index].GetScale();
			return this.converter.ConvertValue(Convert.ToString(obj), dataType, scale);
		}
		return obj;
	}

	public int GetColumnCount()
	{
		return rows.hx(this.position).Length;
	}

	public int GetRowsAffected()
	{
		return -1;
	}

	public void AddNextPageWatcher(INextPageWatcher watcher)
	{
	}
}
}
