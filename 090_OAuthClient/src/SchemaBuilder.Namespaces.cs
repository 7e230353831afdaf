namespace OAuthClient
{
	/// <summary>
	/// The namespace declarations of HttpOperationHelper's CommonInputSchema, in the form of the ssl one written beside
	/// them (&lt;ns prefix='ssl' name='http://www.schema.example/ns?ssl/' /&gt;): c the declaration of a prefix, q that of
	/// a prefix whose name is its parent's with the prefix added (http/header/, http/cookie/).
	/// </summary>
	internal partial class SchemaBuilder
	{
		private const string NamespaceRoot = "http://www.schema.example/ns?";

		public static string c(string prefix) { return "<ns prefix='" + prefix + "' name='" + NamespaceRoot + prefix + "/' />"; }

		public static string q(string parent, string prefix) { return "<ns prefix='" + prefix + "' name='" + NamespaceRoot + parent + "/" + prefix + "/' />"; }
	}
}
