/*
 * Declares an empty class whose only member is a no-argument constructor.
 */
using System.Xml.XPath;

namespace DataAccess {
internal class ListenerConfig {
	public ListenerConfig() {
	}
}
}
