namespace DataAccess
{
	/// <summary>The parser events of IXmlHandler on PathFilterWriter's own methods, one line each.</summary>
	internal partial class PathFilterWriter
	{
		void IXmlHandler.Pm(string text) => WriteEscapedText(text);
		void IXmlHandler.PF(string text) => WriteComment(text);
		void IXmlHandler.BG(string uri, string localName, string qualifiedName, bool isEmpty) => EndElement(uri, localName, qualifiedName, isEmpty);
		void IXmlHandler.PA(string prefix) => WriteCData(prefix);
		void IXmlHandler.Wj(int code, string message) => WriteCharEntity(code, message);
		void IXmlHandler.WG(string name, string[] replacement) => WriteDocType(name, replacement);
		void IXmlHandler.PP(string text) => WriteWhitespace(text);
		void IXmlHandler.Pd(string text) => WriteEntityReference(text);
		void IXmlHandler.PZ(string text) => WriteProcessingInstruction(text);
		void IXmlHandler.WI(string keyword, string text) => WriteRawValue(keyword, text);
		void IXmlHandler.BI(string uri, string localName, string qualifiedName, bool isEmpty) => StartElement(uri, localName, qualifiedName, isEmpty);
		void IXmlHandler.Wm(string prefix, string uri) => WriteAttributeValue(prefix, uri);
	}
}
