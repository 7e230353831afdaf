/*
 * Base for built-in items that hold at most one value per attribute, read through GetFirstValue
 * and written through AddAttribute. The other AttributeItem operations either derive from these
 * two, do nothing, or throw ProviderException naming ItemName. Subclasses override GetFirstValue,
 * AddAttribute, SelectAttributes and MatchKeys as needed.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal class SettingsBase : AttributeItem {
	public override void MergeFrom(AttributeItem a, bool d) {
		throw new ProviderException("mirorel:item", "CopyFrom operation is not supported by " + this.ItemName);
	}

	/// <summary>
	/// Only index 1 exists; any other index throws.
	/// </summary>
	public override string GetIndexedValue(string a, bool d, int l) {
		if (l == 1) {
			return this.GetFirstValue(a, d);
		}
		throw new ProviderException("mirorel:item", "Invalid index, there is only a single value for the attribute " + a + " in item " + this.ItemName);
	}

	/// <summary>
	/// Gives 0 when the value is null and 1 otherwise. Unlike FindValues, exceptions from
	/// GetFirstValue propagate.
	/// </summary>
	public override int CountValuesIn(string a, bool d) {
		int num = 1;
		if (this.GetFirstValue(a, d) == null) {
			num = 0;
		}
		return num;
	}

	public override string GetFirstValue(string a, bool d) {
		throw new ProviderException("mirorel:item", "getAttr operation is not supported by " + this.ItemName);
	}

	/// <summary>
	/// Exceptions are swallowed, and no value yields null rather than an empty list.
	/// </summary>
	public override ObjectList FindValues(string a, bool d) {
		ObjectList values = new ObjectList();
		string text = null;
		try {
			text = this.GetFirstValue(a, d);
		} catch (Exception) {
		}
		if (text != null) {
			values.Add(text);
		} else {
			values = null;
		}
		return values;
	}

	/// <summary>
	/// Only the first value is written, and failures are swallowed.
	/// </summary>
	public override void ReplaceAttributeValues(string a, ObjectList d) {
		if (d != null && d.GetCount() > 0) {
			try {
				this.AddAttribute(a, (string)d.GetAt(0));
			} catch (Exception) {
			}
		}
	}

	public override void ReplaceAttribute(string a, string d) {
		try {
			this.AddAttribute(a, d);
		} catch (Exception) {
		}
	}

	public override ObjectList MatchKeys(string a, bool d) {
		return new ObjectList();
	}

	public override void AddNamespace(string a, string d) {
	}

	public override void RemoveNamespace(string a, string d) {
	}

	/// <summary>
	/// Success means AddAttribute did not throw; AboutItem, which discards all writes, therefore
	/// always reports true.
	/// </summary>
	public override bool TrySetAttribute(string a, string d) {
		try {
			this.AddAttribute(a, d);
			return true;
		} catch (Exception) {
		}
		return false;
	}

	public override void AddAttribute(string a, string d) {
		throw new ProviderException("mirorel:item", "setAttr operation is not supported by " + this.ItemName);
	}

	public override void SetAttribute(string a, string d) {
		throw new ProviderException("mirorel:item", "AppendAttr operation is not supported by " + this.ItemName);
	}

	public override string GetNamespaceUri(string a) {
		return null;
	}

	public override void RemoveAttributes(string a) {
		throw new ProviderException("mirorel:item", "ClearAttr operation is not supported by " + this.ItemName);
	}

	public override SynchronizedHashtable GetNamespaces() {
		return new SynchronizedHashtable();
	}

	/// <summary>
	/// Default name used in error messages when a subclass does not set its own.
	/// </summary>
	public String ItemName = "_dyntemp";
}
}
