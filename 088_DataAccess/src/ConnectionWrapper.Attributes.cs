namespace DataAccess
{
	internal partial class ConnectionWrapper
	{
		/// <summary>The i-th attribute's name and value under the XML stream readers' names: XmlStream and
		/// XmlStreamBase write a step's predicate as "[@" + a(i) + "=" + w(i) + "]", XmlStreamAggregate keeps a(i) among the
		/// attribute names and w(i) among their values.</summary>
		public string a(int index) { return GetAttributeName(index); }

		public string w(int index) { return GetAttributeText(index); }
	}
}
