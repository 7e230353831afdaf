namespace DataAccess
{
	internal static partial class StringUtil2
	{
		/// <summary>A text's coded form by kind, as a(kind, text) gives it (CertificateManager.SetPasswordHash keeps the hex, kind 8).</summary>
		public static string Encode(int kind, string text) { return a(kind, text); }
	}
}
