/*
 * Holds one provider type mapping that ResolveTypeDefinition compares by ColumnSize; both fixed
 * flags start true.
 */
using System.Data.Common;
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
internal partial class ColumnTypeInfo
{
	public string TypeName;

	public bool IsFixedLength = true;

	public bool IsFixedPrecisionScale = true;

	public int ProviderDbType;

	public int ColumnSize;

	public string CreateFormat;

	public string CreateParameters;

	public string DataType;

	public string Prefix;

	public string Suffix;

	public string[] Synonyms;
}
}
