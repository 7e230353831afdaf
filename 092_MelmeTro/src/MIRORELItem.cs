using System;
using System.Collections;

namespace MelmeTro {

	///<summary>
	///MIROREL Item, internal item representation
	///</summary>
	public interface MIRORELItem {
		/// <summary>
		/// Attribute names use prefixes that map to namespaces set here.
		/// </summary>
		String GetNamespace(String prefix);

		void SetNamespace(String prefix, String ns);

		///<summary>
		///Gets the value of the specified attribute. The value could be the first value
		///when the attribute has multiple values
		///</summary>
		String GetAttr(String attr);

		/// <summary>
		/// Index picks one value of a multi-valued attribute.
		/// </summary>
		String GetAttr(String attr, int index);

		int GetAttrCount(String attr);

		String[] ListAttrs();

		String[] ListAttrs(String prefix);

		///<summary>
		///Sets the value to the specified attribute name. This may remove
		///previous values for that attribute
		///</summary>
		void SetAttr(String name, String value);

		void SetAttr(String name, String value, int index);

		/// <summary>
		/// These overloads take a position in the attribute index instead of a name.
		/// </summary>
		void SetAttr(int index, String value);

		void SetAttr(int index, String value, int arrayIndex);

		void ClearAttrs(String prefix);

		void CopyFrom(MIRORELItem item);

		/// <summary>
		/// Chooses the vector storage form, which uses the key index and values list.
		/// </summary>
		void UseVectorItem(Boolean type);

		Boolean IsVectorItem();

		/// <summary>
		/// The key index maps names to positions in the values list; set both together so they
		/// match.
		/// </summary>
		Hashtable GetKeyIndex();

		void SetKeyIndex(Hashtable h);

		ArrayList GetValues();

		void SetValues(ArrayList v);

		int GetAttrIndex(String attr);

		/// <summary>
		/// Adds one more value, unlike SetAttr, which may replace earlier values.
		/// </summary>
		void AppendAttr(String name, String value);

		void SetAttrValues(String name, ArrayList value);

		String GetAttr(int index);

		String GetAttr(int index, int arrayIndex);

		int GetAttrCount(int index);
	}
}
