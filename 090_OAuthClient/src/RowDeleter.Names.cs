namespace OAuthClient
{
	partial class RowDeleter
	{
		/// <summary>Reports the rows affected (UpdateOperation: one row for a DELETE without criteria that removed the files).</summary>
		public static void E(MelmeTro.MIRORELContext a, int b) { WriteAffectedRows(a, b); }
	}
}
