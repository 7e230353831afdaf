namespace DataAccess
{
	internal partial class DataItem
	{
		/// <summary>A value of the item by name (the feed processors compare items by rss:guid and rss:link).</summary>
		public string V(string attribute, bool lookup) { return GetValue(attribute, lookup); }
		/// <summary>Sets an attribute's value (the enum loop sets _attr, _value and _index on each turn).</summary>
		public void jN(string attribute, string value) { SetValue(attribute, value); }
		/// <summary>Drops the item's values, keeping its names (the enum item and the validated input are emptied so, then
		/// filled again with a: MirorelItem.ClearValues of all).</summary>
		public void f() { item.ClearValues(null); }
		/// <summary>Adds the values of another item (CopyFrom): the enum item takes the current item's, the input the validated one's.</summary>
		public void a(DataItem source) { CopyFrom(source, false); }
	}
}
