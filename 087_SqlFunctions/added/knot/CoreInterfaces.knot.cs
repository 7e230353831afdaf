namespace SqlFunctions
{
	/// <summary>DataRow2's names that only files out of the build call (for the knot).</summary>
	internal partial interface DataRow2
	{
		void UF(bool vectorBased) { this.SetDirty(vectorBased); }

		void SetFlattened(bool vectorBased) { this.SetDirty(vectorBased); }

		void SetNewRowMode(bool vectorBased) { this.SetDirty(vectorBased); }

		void UN(System.Collections.Hashtable indexes) { this.SetAttributes(indexes); }

		void SetColumnIndexes(System.Collections.Hashtable indexes) { this.SetAttributes(indexes); }

		void UU(System.Collections.ArrayList values) { this.SetValues(values); }

		System.Collections.ArrayList gR() { return this.GetValueList(); }

		bool BA() { return this.IsRecord(); }

		System.Collections.Hashtable BZ() { return this.GetAttributes(); }

		string[] BV() { return this.GetNames(); }

		string[] UK(string pattern) { return this.GetNames(pattern); }

		string[] GetMatchingKeys(string pattern) { return this.GetNames(pattern); }

		string GetValue(string key) { return this.GetString(key); }

		void SetValue(string key, string value) { this.SetText(key, value); }

		void PutValue(string key, string value) { this.SetText(key, value); }

		void PutList(string key, ObjectList values) { this.SetValues(key, values); }

		void pg(string key, ObjectList values) { this.SetValues(key, values); }

		void UD(string schemaName) { this.SetContext(schemaName); }

		void SetTableName(string schemaName) { this.SetContext(schemaName); }

		void Ut(DataRow2 source) { this.CopyFrom(source); }

		void SetChild(DataRow2 source) { this.CopyFrom(source); }
	}

	/// <summary>ConnectionProperties's names that only files out of the build call (for the knot).</summary>
	internal partial interface ConnectionProperties
	{
		DataRow2 Bq() { return this.CreateItem(); }

		DataRow2 BB() { return this.GetInputItem(); }

		DataRow2 BI() { return this.GetOutputItem(); }

		DataRow2 Bg() { return this.GetScratchItem(); }

		DataRow2 GetRow() { return this.GetScratchItem(); }

		void BW() { this.Publish(); }

		void CommitRow() { this.Publish(); }

		void EmitRow() { this.Publish(); }

		/// <summary>A new item that a paged reader hands to its sink instead of the scratch item (JsonBase).</summary>
		DataRow2 CreateRow() { return this.CreateItem(); }

		/// <summary>A value of the scratch item (SetProperty), which the next push carries ("@affectedrows").</summary>
		void SetValue(string name, string value) { this.SetProperty(name, value); }

		DataRow2[] ho(string operation, DataRow2 inputItem, DataRow2 outputItem) { return this.QueryItemsWithInput(operation, inputItem, outputItem); }
	}

	/// <summary>IMarkupEventSink's names that only files out of the build call (for the knot).</summary>
	internal partial interface IMarkupEventSink
	{
		void Wp(string text) { this.Characters(text); }

		void xl(string prefix, string uri) { this.NamespaceDeclaration(prefix, uri); }

		void Wx(string uri) { this.NamespaceEnd(uri); }

		void WK(string text) { this.TextNode(text); }

		void xW(string name, string[] value) { this.EntityReference(name, value); }

		void yE(string namespaceUri, string localName, string rawName, bool isEmpty) { this.StartTag(namespaceUri, localName, rawName, isEmpty); }

		void yl(string namespaceUri, string localName, string rawName, bool isEmpty) { this.EndTag(namespaceUri, localName, rawName, isEmpty); }

		void Wt(string text) { this.XmlDeclaration(text); }

		void WM(string text) { this.Comment(text); }

		void xo(string name, string text) { this.Declaration(name, text); }

		void WD(string text) { this.DocType(text); }

		void xq(int code, string message) { this.Error(code, message); }
	}
}
