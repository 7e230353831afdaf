namespace DataAccess
{
	/// <summary>
	/// One entry of the Pseudo Columns connection option ("table=col1,col2;*=col3"), as PseudoColumnFilter reads and tests it:
	/// W the table name and a the column name, each null for "*" (any table, any column).
	/// </summary>
	internal sealed class PseudoColumn
	{
		public string W;
		public string a;
	}
}
