/*
 * Names one metadata column and stores its two integer codes as given, without checks.
 */
using SqlFunctions;

namespace SqlFunctions
{
internal class TypeColumnSpec
{
	public string TypeName;

	public int ProviderDbType;

	public int ColumnSize;

	public TypeColumnSpec(string typeName, int providerDbType, int columnSize)
	{
		TypeName = typeName;
		ProviderDbType = providerDbType;
		ColumnSize = columnSize;
	}
}
}
