/*
 * Accepts every incoming connection and turns each GET request line into a call to
 * OAuthAuthorizer.HandleRedirect with the requesting connection's id. Incoming data is gathered in
 * one buffer shared by all connections until a chunk marks the end of a line, and it is processed
 * only while enabled is true. Start always runs Shutdown first. Shutdown keeps pumping the
 * authorizer and the receive timeouts until the base-class check succeeds, and only then
 * deactivates.
 */
namespace DataAccess
{
    internal sealed class HttpGetHandler : SecureServer
    {
        private OAuthAuthorizer authorizer;
        private bool enabled;
        private ByteBuffer2 buffer = new ByteBuffer2();

        public HttpGetHandler(OAuthAuthorizer owner, object syncRoot)
            : base(owner, syncRoot)
        {
            this.authorizer = owner;
            nA(true);
            this.Wt(65536);
        }

        public void SetEnabled(bool value)
        {
            enabled = value;
        }

        public bool IsEnabled()
        {
            return enabled;
        }

        public void Start(string localHost, int port)
        {
            Shutdown();
            uG();

            if (!StringUtil2.TQ(localHost))
            {
                eI(localHost);
            }

            SetPreservingState(true);
            SetActive(true);
            eF(true);
        }

        public void Shutdown()
        {
            // enabled is cleared first so that OnDataSent ignores any data that arrives while the
            // loop below drains the connections.
            enabled = false;
            eF(false);
            this.U(false, false);

            while (!this.VY())
            {
                this.authorizer.uA();
                CheckReceiveTimeouts(20);
            }

            SetActive(false);
        }

        protected internal override void OnDataSent(string connectionId, byte[] data, bool endOfLine)
        {
            if (enabled && data.Length != 0)
            {
                buffer.q(data);

                if (!endOfLine)
                {
                    return;
                }

                if (buffer.uq("GET "))
                {
                    // When either buffer.k check fails, the method returns before buffer.l() runs,
                    // so the gathered text is not passed to HandleRedirect.
                    if (buffer.k() > 5 && buffer.k(" ", 5) >= 0)
                    {
                        buffer.h(4, buffer.uT(" "));
                        this.authorizer.HandleRedirect(connectionId, buffer.f());
                    }
                    else
                    {
                        return;
                    }
                }

                buffer.l();
            }
        }


        protected internal override bool HasFreeSlot()
        {
            return true;
        }

        protected internal override void OnAccepting(string address, int port, bool[] accept)
        {
            accept[0] = true;
        }
    }
}
