/*
 * Turns a comma-separated server setting into an array of ServerEndpoint values, one per entry
 * returned by StringUtil2.LN for the ',' separator. Each entry is scanned one character at a time
 * by a small state machine that splits host from port. A host in square brackets keeps everything
 * up to ']'. An unbracketed host treats a colon as the port separator only when it is the last
 * colon and the host text so far has none. ParseEndpoints must run before GetEndpoints; until then
 * GetEndpoints returns null.
 */
using System;

namespace OAuthClient
{
	internal sealed class AlternateServerParser {
		private ServerEndpoint[] endpoints;

		private readonly String servers;

		private readonly Int32 defaultPort;

		public AlternateServerParser(String servers, Int32 defaultPort) {
			this.servers = servers;
			this.defaultPort = defaultPort;
		}

		public void ParseEndpoints() {
			String[] strArrays = StringUtil2.LN(servers, ",");
			endpoints = new ServerEndpoint[strArrays.Length];
			for (Int32 j = 0; j < strArrays.Length; j++) {
				String str = strArrays[j];
				// Scan state: 0 before the first character, 1 inside brackets, 2 in a plain host,
				// 3 in the port. For "[::1]:8080", state 1 collects "::1", ']' moves to 3, and
				// "8080" fills the port. For "db1:5000", the colon moves to state 3. For
				// "fe80::1", each colon is kept in the host, so the default port applies.
				Int32 num = 0;
				Int32 position = 0;
				TextBuilder2 host = new TextBuilder2();
				TextBuilder2 port = new TextBuilder2();
				while (position < str.Length) {
					Char chr = str[position];
					switch (num) {
						case 0: {
							if (chr != '[') {
								num = 2;
								host.nwd(chr);
								break;
							}
							else {
								num = 1;
								break;
							}
						}
						case 1: {
							if (chr != ']') {
								host.nwd(chr);
								break;
							}
							else {
								num = 3;
								break;
							}
						}
						case 2: {
							if (chr != ':') {
								host.nwd(chr);
							}
							else {
								// flag stays true only when no later colon follows this one. flag1
								// is true when the host already holds a colon. Both tests make
								// IPv6-style hosts without brackets keep their colons.
								Boolean flag = true;
								Int32 length = position + 1;
								while (length < str.Length) {
									if (str[length] != ':') {
										length++;
									}
									else {
										flag = false;
										break;
									}
								}
								Boolean flag1 = host.ToString().IndexOf(':') != -1;
								if (flag && !flag1) {
									num = 3;
									break;
								}
								else {
									host.nwd(chr);
									break;
								}
							}
							break;
						}
						case 3: {
							if (chr != ':') {
								if (Char.IsDigit(chr)) {
									port.nwd(chr);
									break;
								}
								else {
									// Any character after the host that is neither a digit nor a
									// colon rejects the whole setting, and the message quotes the
									// offending entry.
									throw new System.Exception(StringUtil2.ui("The server setting '{0}' is invalid.", str));
								}
							}
							else {
								// Colons in the port state are skipped, which lets "[host]:80"
								// reach its digits.
								break;
							}
						}
						default: {
							break;
						}
					}
					position++;
				}
				ServerEndpoint endpoint = null;
				// Falls back to the constructor's default port when port.t() is zero or less.
				// Otherwise Int32.Parse reads the digits, and it throws OverflowException for a
				// value above Int32.MaxValue.
				if (port.t() <= 0) {
					endpoint = new ServerEndpoint(host.ToString(), defaultPort);
				}
				else {
					endpoint = new ServerEndpoint(host.ToString(), Int32.Parse(port.ToString()));
				}
				endpoints[j] = endpoint;
			}
		}

		internal ServerEndpoint[] GetEndpoints() {
			return endpoints;
		}
	}
}
