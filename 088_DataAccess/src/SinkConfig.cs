/*
 * Declares an empty class whose sole member is a parameterless constructor.
 */
using System.Xml.XPath;

namespace DataAccess {
internal class SinkConfig {
	public SinkConfig() {
	}
}
}
