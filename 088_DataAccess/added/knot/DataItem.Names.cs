namespace DataAccess
{
	internal partial class DataItem
	{
		/// <summary>A value of the item by name (the feed processors compare items by rss:guid and rss:link).</summary>
		public string V(string attribute, bool lookup) { return GetValue(attribute, lookup); }
		/// <summary>Sets an attribute's value (the enum loop sets _attr, _value and _index on each turn).</summary>
		public void jN(string attribute, string value) { SetValue(attribute, value); }
	}
}
