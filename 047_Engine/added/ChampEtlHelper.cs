using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// What the CSV writer of the ETL (FileTableWriter) reads of a field: its column name in the
	/// destination, the NomSQL under which the warehouse writers create and fill the field's column, and its type.
	/// </summary>
	internal static class ChampEtlHelper
	{
		internal static string ToDataBaseExecution(this Champ champ) => champ.NomSQL;

		extension(Champ champ)
		{
			internal EnumChamp TypeData => champ.Type;
		}
	}
}
