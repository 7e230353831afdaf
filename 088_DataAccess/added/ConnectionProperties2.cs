namespace DataAccess
{
	/// <summary>
	/// A row of attribute names and values (one or several values per name), as the handlers and
	/// scripts read and write it. MirorelItemView implements it over a DataItem.
	/// </summary>
	internal partial interface ConnectionProperties2
	{
		void SetValue(string a, string b);
		void SetValues(string a, ObjectList b);
		int GetValueCount(string a);
		string GetValue(string a);
		string GetValueAt(string a, int b);
		int GetCount(string a);
		string[] GetNames();
		void SetAttribute(string a, string b);
		void SetWritable(bool a);
		bool IsCaseSensitive();
		System.Collections.Hashtable GetAttributes();
		System.Collections.ArrayList GetItems();
		void RemoveAttribute(string a);
		void SetAttributes(System.Collections.Hashtable a);
		void SetItems(System.Collections.ArrayList a);
		string[] GetNamesMatching(string a);
		void SetValueAt(string a, string b, int e);
		void CopyFrom(ConnectionProperties2 a);
		string GetValueByIndex(int a);

		// The short names under which the OAuth and script code reach the same operations.
		string dL(string a) { return GetValue(a); }
		string dL(int a) { return GetValueByIndex(a); }
		void cH(string a, string b) { SetValue(a, b); }
		void dG(string a) { RemoveAttribute(a); }
		int ds(string a) { return GetValueCount(a); }
		string cQ(string a, int b) { return GetValueAt(a, b); }
		void dm(bool a) { SetWritable(a); }
		string Get(string a) { return GetValue(a); }
		void Set(string a, string b) { SetValue(a, b); }
		string[] Ps() { return GetNames(); }
		System.Collections.Hashtable PG() { return GetAttributes(); }
		void dF(ColumnIndex a) { SetAttributes(a); }
		void SetColumnIndex(ColumnIndex a) { SetAttributes(a); }
		void dA(ObjectList a) { SetItems(a); }
		void SetRow(ObjectList a) { SetItems(a); }
		string GetProperty(string a) { return GetValue(a); }
		void SetProperty(string a, string b) { SetValue(a, b); }
		void cv(string a, ObjectList b) { SetValues(a, b); }
		void SetIndexedProperty(string a, string b, int e) { SetValueAt(a, b, e); }
		void Hj(string a, string b, int e) { SetValueAt(a, b, e); }
		string[] GetKeys(string a) { return GetNamesMatching(a); }
		string[] FindNames(string a) { return GetNamesMatching(a); }
		string[] dj(string a) { return GetNamesMatching(a); }
		void dI(ConnectionProperties2 a) { CopyFrom(a); }
		System.Collections.ArrayList PI() { return GetItems(); }
		void SetValues(ColumnIndex a) { SetAttributes(a); }
		bool HasValues() { return GetNames().Length > 0; }
		/// <summary>JsonStream's name of dm, which its subclass JsonToXmlHandler calls at the same place (a new row made writable).</summary>
		void SetInnerObject(bool a) { dm(a); }

		/// <summary>Removes the attributes whose names match the pattern.</summary>
		void RemoveAll(string a)
		{
			foreach (string name in GetNamesMatching(a))
				RemoveAttribute(name);
		}
		void RemoveProperties(string a) { RemoveAll(a); }
	}
}
