using System.Collections;

namespace DataAccess
{
	/// <summary>
	/// A store of named values that AttributeAdapter shows as a script item (SqlQueryItem: the parts of a parsed query). Its
	/// implementer's four methods and AttributeAdapter's calls meet one to one by their shapes: dK the item's name
	/// (GetItemKeyPrefix), ZH the values of a name (GetItemValue), dB the names (GetItemNames), cc the write of a name's value
	/// (GetItemAttribute, the one method of two texts; AttributeAdapter writes and removes values through it).
	/// </summary>
	internal interface IAttributeStore
	{
		ArrayList GetItemValue(string name);
		string GetItemAttribute(string name, string value);
		string[] GetItemNames();
		string GetItemKeyPrefix();

		string dK() { return GetItemKeyPrefix(); }
		ArrayList ZH(string name) { return GetItemValue(name); }
		string[] dB() { return GetItemNames(); }
		string cc(string name, string value) { return GetItemAttribute(name, value); }
	}
}
