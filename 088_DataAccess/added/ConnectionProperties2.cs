namespace DataAccess
{
	/// <summary>
	/// A row of attribute names and values (one or several values per name), as the handlers and
	/// scripts read and write it. MirorelItemView implements it over a DataItem.
	/// </summary>
	internal interface ConnectionProperties2
	{
		void SetValue(string a, string b);
		void SetValues(string a, ObjectList b);
		void SetValueList(string a, System.Collections.ArrayList b);
		void RemoveAttribute(string a);
		void CopyFrom(ConnectionProperties2 a);
		int GetValueCount(string a);
		string GetValue(string a);
		string GetValueAt(string a, int b);
		string GetValueByIndex(int a);
		string GetValueAtIndex(int a, int b);
		int GetCount(string a);
		int GetCountAt(int a);
		string GetDisplayValue(string a);
		bool IsWritable();
		string[] GetNames();
		string[] GetNamesMatching(string a);
		void SetAttribute(string a, string b);
		void SetValueAt(string a, string b, int e);
		void SetValueByIndex(int a, string b);
		void SetValueAtIndex(int a, string b, int e);
		void SetNamespace(string a);
		void SetDirect(string a, string b);
		void SetWritable(bool a);
		void SetCaseSensitivity(bool a);
		bool IsCaseSensitive();
		System.Collections.Hashtable GetAttributes();
		void SetAttributes(System.Collections.Hashtable a);
		System.Collections.ArrayList GetItems();
		void SetItems(System.Collections.ArrayList a);
	}
}
