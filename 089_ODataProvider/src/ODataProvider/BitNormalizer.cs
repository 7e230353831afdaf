using System.Globalization;
using EvdeFen.Sql;

namespace ODataProvider
{
	/// <summary>
	/// The rewrite that InsertCommand runs before a statement goes out: EvdeFen.Sql's LiteralNormalizer
	/// (common/LiteralNormalizer.cs, one copy for 087 and 089, like their twin 088's SqlLiteralNormalizer) over 089's
	/// connection: its AllowNormalizeBitAsBool option, its options' culture, a table's columns read as 088 reads them
	/// (PrepareStatement), and N the columns whose types the bit conversion reads (none given, no column is a bit column).
	/// </summary>
	internal sealed class BitNormalizer : LiteralNormalizer
	{
		private readonly ODataConnection2 host;
		private ColumnInfo[] columnInfos;

		public BitNormalizer(ODataConnection2 host)
		{
			this.host = host;
		}

		public void N(ColumnInfo[] columnInfos)
		{
			this.columnInfos = columnInfos;
		}

		protected override bool NormalizesBitAsBool()
		{
			return this.host.Vr("AllowNormalizeBitAsBool", false);
		}

		protected override CultureInfo GetCulture()
		{
			CultureInfo culture = this.host.GetConnectionOptions().GetCulture();
			return culture ?? CultureInfo.InvariantCulture;
		}

		protected override int GetTableColumnType(string tableName, string columnName)
		{
			ColumnSet columns = this.host.PrepareStatement(this._statement).Get(tableName.ToLower());
			return columns == null || columns.Size() <= 0 || columns.u(columnName) == null ? -1 : columns.u(columnName).GetDataType();
		}

		protected override int GetGivenColumnType(string columnName)
		{
			ColumnSet columns = this.columnInfos == null ? new ColumnSet() : new ColumnSet(this.columnInfos);
			return columns.u(columnName) == null ? -1 : columns.u(columnName).GetDataType();
		}
	}
}
