/*
 * Forwards XML navigation queries to the object held in Navigator. Each call casts that object to
 * ConnectionWrapper, so an object of any other type makes every call throw InvalidCastException.
 * Most methods pass straight through; a few map to different names: SetXPath calls SetLabel,
 * GetText and GetOffset return item names and item values, and GetNodeCount returns the item
 * count. Navigator is not assigned in this class and must be set before any call.
 */
namespace DataAccess {
internal class NavigatorWrapper {
	protected internal object Navigator;

	private string namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";

	protected internal NavigatorWrapper() {
	}

	public virtual int GetAttributeCount() {
		return ((ConnectionWrapper) Navigator).GetAttributeCount();
	}

	public virtual string GetAttributeName(int index) {
		return ((ConnectionWrapper) Navigator).GetAttributeName(index);
	}

	public virtual string GetAttributeNamespace(int index) {
		return ((ConnectionWrapper) Navigator).GetAttributeNamespace(index);
	}

	public virtual string GetAttributePrefix(int index) {
		return ((ConnectionWrapper) Navigator).GetAttributePrefix(index);
	}

	public virtual string GetAttributeValue(int index) {
		return ((ConnectionWrapper) Navigator).GetAttributeValue(index);
	}

	public virtual int GetChildCount() {
		return ((ConnectionWrapper) Navigator).GetChildCount();
	}

	public virtual string GetChildName(int index) {
		return ((ConnectionWrapper) Navigator).GetChildName(index);
	}

	public virtual string GetChildValue(int index) {
		return ((ConnectionWrapper) Navigator).GetChildValue(index);
	}

	public virtual string GetChildType(int index) {
		return ((ConnectionWrapper) Navigator).GetChildType(index);
	}

	public virtual string GetChildPath(int index) {
		return ((ConnectionWrapper) Navigator).GetChildPath(index);
	}

	public virtual string GetName() {
		return ((ConnectionWrapper) Navigator).GetName();
	}

	public virtual string GetPrefix() {
		return ((ConnectionWrapper) Navigator).GetPrefix();
	}

	public virtual string GetValue() {
		return ((ConnectionWrapper) Navigator).GetValue();
	}

	public virtual string GetNamespace() {
		return ((ConnectionWrapper) Navigator).GetNamespace();
	}

	public virtual void SetXPath(string xpath) {
		((ConnectionWrapper) Navigator).SetLabel(xpath);
	}

	public virtual bool HasXPath(string xpath) {
		// Sends "HasXPath=" plus the expression as a query and reads the reply with
		// StringUtil.ToBoolean, passing false as the fallback.
		return StringUtil.ToBoolean(((ConnectionWrapper) Navigator).Query("HasXPath=" + xpath), false);
	}

	public virtual string GetBaseUri() {
		return ((ConnectionWrapper) Navigator).GetBaseUri();
	}

	public virtual string GetLocalName() {
		return ((ConnectionWrapper) Navigator).GetLocalName();
	}

	public virtual string GetPath() {
		return ((ConnectionWrapper) Navigator).GetPath();
	}

	public virtual string GetText(int index) {
		return ((ConnectionWrapper) Navigator).GetItemName(index);
	}

	public virtual int GetNodeCount() {
		return ((ConnectionWrapper) Navigator).GetItemCount();
	}

	public virtual string GetOffset(int index) {
		return ((ConnectionWrapper) Navigator).GetItemValue(index);
	}

	/// <summary>
	/// Path separator string, kept as a writable static.
	/// </summary>
	public static string PathSeparator = "/";
}
}
