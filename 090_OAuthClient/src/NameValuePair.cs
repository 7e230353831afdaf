/*
 * Holds one name and its value as two public, mutable fields.
 */
namespace OAuthClient
{
	internal partial class NameValuePair
	{
		public string name;
		public string value;
		public NameValuePair(string a, string b) {
			name = a; value = b;
		}
	}
}
