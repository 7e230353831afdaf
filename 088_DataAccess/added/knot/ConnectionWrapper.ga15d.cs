namespace DataAccess
{
	internal partial class ConnectionWrapper
	{
		// The attribute count beside a(i) and w(i) (ga12a): XmlStreamBase and XmlStreamAggregate loop a step's attributes to n().
		public int n() { return GetAttributeCount(); }
	}
}
