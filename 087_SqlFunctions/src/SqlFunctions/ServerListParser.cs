using System;

namespace SqlFunctions
{
    /// <summary>
    /// Parses a comma-separated server list. Each entry is host, host:port or [host]:port, and
    /// entries without a port take the default port.
    /// </summary>
    internal sealed class ServerListParser
    {
        private ServerEndpoint[] endpoints;

        private readonly string serverList;

        private readonly int defaultPort;

    public ServerListParser(string serverList, int defaultPort)
    {
      this.serverList = serverList;
      this.defaultPort = defaultPort;
    }

        public void Parse()
        {
            // Each comma-separated entry gives exactly one endpoint in the output, in the same
            // order.
            string[] array = StringUtil2.Split(this.serverList, ",");
            this.endpoints = new ServerEndpoint[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                string text = array[i];
                // States: 0 is before the first character, 1 is inside brackets, 2 is a plain host
                // and 3 is the port part.
                int state = 0;
                int j = 0;
                TextBuilder hostBuilder = new TextBuilder();
                TextBuilder portBuilder = new TextBuilder();
                while (j < text.Length)
                {
                    char c = text[j];
                    int currentState = state;
                    if (currentState != 0)
                    {
                        if (currentState != 1)
                        {
                            if (currentState != 2)
                            {
                                // In the port state, colons are skipped and digits are kept. Any
                                // other character makes the whole entry invalid.
                                if (currentState == 3)
                                {
                                    bool notColon = c != ':';
                                    if (notColon)
                                    {
                                        bool isDigit = char.IsDigit(c);
                                        if (isDigit)
                                        {
                                            portBuilder.Append(c);
                                        }
                                        else
                                        {
                                            throw new Exception(StringUtil2.Format("The server setting '{0}' is invalid.", text));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                bool isColon = c == ':';
                                if (isColon)
                                {
                                    // Only the last colon can start a port, and only when the host
                                    // has no colon yet. Otherwise the colon stays in the host, so
                                    // an unbracketed IPv6 address keeps all its colons and uses
                                    // the default port.
                                    bool isLastColon = true;
                                    for (int k = j + 1; k < text.Length; k++)
                                    {
                                        bool laterColon = text[k] == ':';
                                        if (laterColon)
                                        {
                                            isLastColon = false;
                                            break;
                                        }
                                    }
                                    bool hostHasColon = hostBuilder.ToString().IndexOf(':') != -1;
                                    if (isLastColon && !hostHasColon)
                                    {
                                        state = 3;
                                    }
                                    else
                                    {
                                        hostBuilder.Append(c);
                                    }
                                }
                                else
                                {
                                    hostBuilder.Append(c);
                                }
                            }
                        }
                        else
                        {
                            bool isClosingBracket = c == ']';
                            if (isClosingBracket)
                            {
                                // Anything after ']' is read as the port, so "[::1]:5000" gives
                                // host "::1" and port 5000.
                                state = 3;
                            }
                            else
                            {
                                hostBuilder.Append(c);
                            }
                        }
                    }
                    else
                    {
                        bool isOpeningBracket = c == '[';
                        if (isOpeningBracket)
                        {
                            state = 1;
                        }
                        else
                        {
                            state = 2;
                            hostBuilder.Append(c);
                        }
                    }
                    j++;
                }
                ServerEndpoint endpoint;
                bool hasPort = portBuilder.GetLength() > 0;
                if (hasPort)
                {
                    // int.Parse can still overflow on a very long digit run, which throws here.
                    endpoint = new ServerEndpoint(hostBuilder.ToString(), int.Parse(portBuilder.ToString()));
                }
                else
                {
                    endpoint = new ServerEndpoint(hostBuilder.ToString(), this.defaultPort);
                }
                this.endpoints[i] = endpoint;
            }
        }

        internal ServerEndpoint[] GetEndpoints()
        {
            return this.endpoints;
        }
    }
}
