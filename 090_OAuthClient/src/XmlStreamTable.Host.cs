namespace OAuthClient
{
	/// <summary>
	/// XmlStreamTable's names for the events of the StreamClient it reads with (IParserHost, XmlStream's names): an
	/// element's start is BeginElement, its end EndElement, text AppendText, all in the same argument order; the end of
	/// the document asks nothing more (XmlStream's OnEndDocument does nothing either; CloseText completes the table).
	/// </summary>
	internal partial class XmlStreamTable
	{
		public void OnStartElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) { this.BeginElement(namespaceUri, qualifiedName, elementName, isEmpty); }

		public void OnEndElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) { this.EndElement(namespaceUri, qualifiedName, elementName, isEmpty); }

		public void OnCharacters(string text) { this.AppendText(text); }

		public void OnEndDocument(string text) { }
	}
}
