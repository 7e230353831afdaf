/*
 * Pairs a name with a Channel; Clone builds a new holder with the same name and a reference to the
 * same Channel object.
 */
using MelmeTro;
using System.Runtime.CompilerServices;

namespace OAuthClient {
	internal sealed class ScpCommandHolder : PgpOperationBase {
		public Channel session;
		
		public string name = "";
		public ScpCommandHolder(string name, Channel session) {
			this.name = name;
			this.session = session;
		}
		
		public override object Clone() {
			return new ScpCommandHolder(name, session);
		}
	}
}
