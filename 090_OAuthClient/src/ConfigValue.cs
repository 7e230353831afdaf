/*
 * Holds one key and its value, fixed at construction, as stored in a ConfigSection.
 */
namespace OAuthClient
{
	internal sealed class ConfigValue
	{
		private string key;
		private string value;
		public ConfigValue(string key, string value)
		{
			this.key = key;
			this.value = value;
		}
		public string GetKey()
		{
			return this.key;
		}
		public string GetValue()
		{
			return this.value;
		}
	}
}
