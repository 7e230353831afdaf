/*
 * Holds one header name and value pair, fixed at construction and read back through two getters.
 */
namespace DataAccess
{
	internal sealed class HeaderField
	{
		private string name = "";

		private string value = "";

		public HeaderField(string a, string d)
		{
			name = a;
			value = d;
		}

		public string GetName()
		{
			return name;
		}

		public string GetValue()
		{
			return value;
		}
	}
}
