/*
 * Serves the rows of an inline VALUES list as a forward-only result set. The constructor evaluates
 * every expression up front, so Next and GetValue only index into stored object arrays. The first
 * row sets the column count, data types and names. Each later value is converted to the type and
 * scale of its column from that first row. Only Absolute(-1) rewinds, and Previous always returns
 * false.
 */
using System;
using EvdeFen.Sql;
namespace DataAccess {
internal class ValuesResultSet : IResultSet
{
	private ItemList2<object[]> rows;

	private readonly SqlCollection<SqlExpression> columnExpressions;

	private ColumnInfo[] columns;

	private readonly ValueConverterAdapter converter;

	private int position = -1;

	private ValuesResultSet(SqlCollection<SqlExpression> columnList, SqlCollection<SqlExpression> values)
	{
		converter = new ValueConverterAdapter();
		// A missing column list is treated as empty, so the generated names are used.
		columnExpressions = (columnList != null) ? columnList : new SqlCollection<SqlExpression>();
		LoadRows(values);
	}

	private void LoadRows(SqlCollection<SqlExpression> values)
	{
		int rowCount = values.Size();
		rows = new ItemList2<object[]>(rowCount);
		for (int rowIndex = 0;(rowIndex < rowCount);rowIndex++)
		{
			SqlExpression expression = values.Get(rowIndex);
			object[] row = null;
			if (expression is SqlExpressionList)
			{
				SqlExpression[] items = ((SqlExpressionList)expression).GetExprList();
				row = new object[items.Length];
				if ((rowIndex == 0))
				{
					columns = new ColumnInfo[items.Length];
				}
				for (int index = 0;(index < items.Length);index++)
				{
					if (rowIndex == 0)
					{
						int dataType = items[index].Evaluate().GetDataType();
						// The generated name is used unless the column list has an entry at this
						// index. For example, VALUES (1,'a'),(2,'b') with no column list gives
						// Column0 and Column1.
						string name = "Column" + index;
						if (index < columnExpressions.Size())
						{
							name = ((SqlGeneralColumn)columnExpressions.Get(index)).GetColumnName();
						}
						columns[index] = MetaInfo.CreateFrom(index, null, null, name, name, new ColumnInfo(name, dataType, index));
					}
					object value = items[index].Evaluate().GetOriginalValue();
					try
					{
						// If conversion throws, the exception is swallowed and the cell stays
						// null.
						row[index] = converter.GetValueAsObject(value, columns[index].GetDataType(), columns[index].GetScale(), "");
					}
					catch (Exception)
					{ }
				}
			}
			else if (expression != null)
			{
				// A single expression that is not a list becomes a one-column row.
				if ((rowIndex == 0))
				{
					string name = "Column0";
					if (columnExpressions.Size() > 0)
					{
						name = ((SqlGeneralColumn)columnExpressions.Get(0)).GetColumnName();
					}
					columns = new ColumnInfo[]{MetaInfo.CreateFrom(0, null, null, name, name, new ColumnInfo(name, expression.Evaluate().GetDataType(), 0))};
				}
				row = new object[1];
				object value = expression.Evaluate().GetOriginalValue();
				try
				{
					row[0] = converter.GetValueAsObject(value, columns[0].GetDataType(), columns[0].GetScale(), "");
				}
				catch (Exception)
				{}
			}
			// A null expression adds a null row, and GetValue then returns null for every column
			// of it.
			rows.Add(row);
		}
	}

	public static bool IsValuesDerivedTable(SqlTable table)
	{
		// The table name is compared case-insensitively.
		return (table.IsFunctionValueTable() && SqlNames.NamesEqual(table.GetName(), "VALUES_DERIVED_TABLE"));
	}

	public static IResultSet Create(SqlTableValues table)
	{
		return new ValuesResultSet(table.GetColumns(), table.GetValues());
	}

	public bool Previous()
	{
		return false;
	}

	public bool Next()
	{
		// The position moves even past the end, and the comparison against the row count reports
		// the end.
		position++;
		return (position < rows.GetCount());
	}

	public bool Absolute(int row)
	{
		if (row == -1)
		{
			position = -1;
			return true;
		}
		return false;
	}

	public void Close()
	{}

	public ColumnInfo[] GetMetadata()
	{
		return columns;
	}

	public object GetValue(int index)
	{
		if ((index < 0 || index >= GetColumnCount()))
		{
			return null;
		}
		// The index is checked against the column count, and again against this row's own length,
		// before the value is read.
		object[] row = rows.GetAt(position);
		return (row == null || index >= row.Length) ? null : row[index];
	}

	public object GetValue(int index, int dataType)
	{
		return GetValue(index);
	}

	public int GetColumnCount()
	{
		return columns.Length;
	}

	public int GetRowsAffected()
	{
		return -1;
	}

	public void AddNextPageWatcher(INextPageWatcher watcher)
	{}
}
}
