/*
 * Splits a comma-separated server list into ServerEndpoint values, reading each entry as a host
 * with an optional port. ParseServers must run before GetEndpoints, which returns null until then.
 * A small state machine walks each entry one character at a time, so it handles bracketed hosts
 * such as "[::1]:5000" and also bare hosts that contain colons themselves.
 */
using System;

namespace DataAccess
{
	internal sealed class AlternateServerParser
	{
		private ServerEndpoint[] endpoints;

		private readonly string servers;

		private readonly int defaultPort;

		public AlternateServerParser(string servers, int defaultPort)
		{
			this.servers = servers;
			this.defaultPort = defaultPort;
		}

		public void ParseServers()
		{
			string[] array = StringUtil.Split(servers, ",");
			endpoints = new ServerEndpoint[array.Length];
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				// States: 0 at the start of the entry, 1 inside brackets, 2 in an unbracketed
				// host, 3 reading the port.
				int state = 0;
				int pos = 0;
				TextBuffer host = new TextBuffer();
				TextBuffer port = new TextBuffer();
				while (pos < text.Length)
				{
					char c = text[pos];
					switch (state)
					{
					case 0:
						if (c == '[')
						{
							state = 1;
						}
						else
						{
							state = 2;
							host.Append(c);
						}
						break;
					case 1:
						if (c == ']')
						{
							state = 3;
						}
						else
						{
							host.Append(c);
						}
						break;
					case 2:
						if (c == ':')
						{
							// A colon ends the host only if it is the entry's last colon and the
							// host so far has none, so "db1:5000" splits into db1 and 5000 while
							// "fe80::1" stays whole and takes the default port.
							bool flag = true;
							for (int j = pos + 1; j < text.Length; j++)
							{
								if (text[j] == ':')
								{
									flag = false;
									break;
								}
							}
							bool flag2 = host.ToString().IndexOf(':') != -1;
							if (flag && !flag2)
							{
								state = 3;
							}
							else
							{
								host.Append(c);
							}
						}
						else
						{
							host.Append(c);
						}
						break;
					case 3:
						// Colons are skipped here, so the ':' after ']' is accepted; any other
						// non-digit rejects the whole entry.
						if (c != ':')
						{
							if (!char.IsDigit(c))
							{
								throw new Exception(StringUtil.Format("The server setting '{0}' is invalid.", text));
							}
							port.Append(c);
						}
						break;
					}
					pos++;
				}
				ServerEndpoint endpoint;
				// With no port digits the constructor's default port is used; a port beyond int
				// range makes int.Parse throw OverflowException.
				if (port.GetLength() > 0)
				{
					endpoint = new ServerEndpoint(host.ToString(), int.Parse(port.ToString()));
				}
				else
				{
					endpoint = new ServerEndpoint(host.ToString(), defaultPort);
				}
				endpoints[i] = endpoint;
			}
		}

		internal ServerEndpoint[] GetEndpoints()
		{
			return endpoints;
		}
	}
}
