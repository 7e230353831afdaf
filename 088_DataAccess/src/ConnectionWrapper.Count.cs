namespace DataAccess
{
	internal partial class ConnectionWrapper
	{
		// the element's attribute count beside a(i) and w(i) (XmlStream, XmlStreamBase and XmlRecordParser loop i below n()): GetAttributeCount
		public int n() { return GetAttributeCount(); }
	}
}
