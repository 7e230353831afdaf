/*
 * Holds one name and value string pair as a BaseCommand. The default constructor uses empty
 * strings, and Clone makes a shallow copy.
 */
namespace DataAccess
{
	internal sealed class KeyValue : BaseCommand
	{
		// the item name

		internal string Key;

		// the item value

		internal string Value;

		public KeyValue() : this("", "")
		{
		}
		public KeyValue(string key, string value)
		{
			this.Key = key;
			this.Value = value;
		}
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
