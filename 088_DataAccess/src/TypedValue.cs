/*
 * A row value that carries a data type code. GetLength returns that code, which is -99 when no
 * type is given.
 */
namespace DataAccess {
internal class TypedValue : ColumnValueHelper, IRowItem
{
	private int dataType;

	public TypedValue(object value):this(value, -99, false)
	{
	}

	public TypedValue(object value, int type, bool mirorelTime):base(value, mirorelTime)
	{
		dataType = type;
	}

	public override int GetLength()
	{
		return dataType;
	}
}
}
