/*
 * Holds the parts of a connection target: a host, path, user, password and domain, each in its own
 * TextBuilder, plus an integer port. Each value has one getter and one setter that go straight to
 * its buffer, with no checks and no link between the values.
 */
namespace OAuthClient
{
    internal class ConnectionSettings3
    {
        /// <summary>
        /// Starts at 0 and is stored exactly as given by SetPort, so a negative or out-of-range
        /// port is kept without complaint.
        /// </summary>
        private int port;
        private TextBuilder host = new TextBuilder();
        private TextBuilder path = new TextBuilder();
        private TextBuilder user = new TextBuilder();
        private TextBuilder password = new TextBuilder();
        private TextBuilder domain = new TextBuilder();

        public ConnectionSettings3()
        {
            port = 0;
        }

        public string GetHost()
        {
            return host.GetText();
        }

        public string GetPath()
        {
            return path.GetText();
        }

        public string GetUser()
        {
            return user.GetText();
        }

        public string GetPassword()
        {
            return password.GetText();
        }

        public string GetDomain()
        {
            return domain.GetText();
        }

        public int GetPort()
        {
            return port;
        }

        public void SetHost(string value)
        {
            host.SetText(value);
        }

        public void SetPath(string value)
        {
            path.SetText(value);
        }

        public void SetUser(string value)
        {
            user.SetText(value);
        }

        public void SetPassword(string value)
        {
            password.SetText(value);
        }

        public void SetDomain(string value)
        {
            domain.SetText(value);
        }

        public void SetPort(int value)
        {
            port = value;
        }
    }
}
