using System.Globalization;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The rewrite that InsertCommand and zJD run before a statement goes out: EvdeFen.Sql's LiteralNormalizer
	/// (common/LiteralNormalizer.cs, one copy for 087 and 089, like their twin 088's SqlLiteralNormalizer) over this
	/// driver's data context: its AllowNormalizeBitAsBool option, its provider options' culture (a data context of another
	/// kind reads numbers invariantly), a table's columns as it prepares the statement, and f the columns whose types the
	/// bit conversion reads (none given, no column is a bit column).
	/// </summary>
	internal sealed class BitNormalizer : LiteralNormalizer
	{
		private readonly IDataContext host;
		private ColumnInfo[] columnInfos;

		public BitNormalizer(IDataContext host)
		{
			this.host = host;
		}

		public void f(ColumnInfo[] columnInfos)
		{
			this.columnInfos = columnInfos;
		}

		protected override bool NormalizesBitAsBool()
		{
			return this.host.GetBoolOption("AllowNormalizeBitAsBool", false);
		}

		protected override CultureInfo GetCulture()
		{
			ProviderConnection2 connection = this.host as ProviderConnection2;
			return connection == null ? CultureInfo.InvariantCulture : connection.GetProviderOptions().GetCulture();
		}

		protected override int GetTableColumnType(string tableName, string columnName)
		{
			ColumnInfoCollection columns = this.host.Prepare(this._statement).Get(tableName.ToLower());
			return columns == null || columns.GetCount() <= 0 || !columns.ContainsColumn(columnName) ? -1 : columns.GetDataTypeByName(columnName);
		}

		protected override int GetGivenColumnType(string columnName)
		{
			ColumnInfoCollection columns = this.columnInfos == null ? new ColumnInfoCollection() : new ColumnInfoCollection(this.columnInfos);
			return columns.ContainsColumn(columnName) ? columns.GetDataTypeByName(columnName) : -1;
		}
	}
}
