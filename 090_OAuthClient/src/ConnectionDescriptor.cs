/*
 * Holds a name, a value and a kind as three public strings with no behaviour.
 */
using System;

namespace OAuthClient
{
	internal class ConnectionDescriptor {
		public String Name;

		public String Value;

		public String Kind;

		public ConnectionDescriptor() {
		}
	}
}
