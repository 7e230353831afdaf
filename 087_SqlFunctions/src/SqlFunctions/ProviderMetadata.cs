/*
 * Holds a provider's enabled flag, name, description, alias and tags through plain getter and
 * setter pairs with no validation.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ProviderMetadata
	{

		private bool enabled;

		private string name;

		private string description;

		private string alias;

		/// <summary>
		/// GetTags and SetTags pass the array reference straight through, so a caller's later
		/// changes to that array show up in later GetTags calls.
		/// </summary>
		private string[] tags;

		public bool IsEnabled()
		{
			return this.enabled;
		}

		public string GetName()
		{
			return this.name;
		}

		public string GetDescription()
		{
			return this.description;
		}

		public string GetAlias()
		{
			return this.alias;
		}

		public string[] GetTags()
		{
			return this.tags;
		}

		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public void SetDescription(string value)
		{
			this.description = value;
		}

		public void SetAlias(string value)
		{
			this.alias = value;
		}

		public void SetTags(string[] value)
		{
			this.tags = value;
		}
	}
}
