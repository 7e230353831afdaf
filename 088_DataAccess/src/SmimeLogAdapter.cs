/*
 * Implements IProtocolContext logging by forwarding LogMessage, with an SMIME: prefix, to
 * whichever of the two session types the adapter was built with. LogHeader and LogBinary accept
 * their arguments and do nothing.
 */
namespace DataAccess
{
    sealed partial class SmimeLogAdapter : IProtocolContext
    {
        OftpSession2 session2;
        OftpSession session;
        //-------------------------------------------------------------------------------
        public SmimeLogAdapter(OftpSession2 a)
        {
            session2 = a;
            session = null;
        }
        public SmimeLogAdapter(OftpSession a)
        {
            session2 = null;
            session = a;
        }
        public void LogMessage(int a, string b)
        {
            // Each constructor sets one session field and nulls the other, so at most one of these
            // branches runs.
            if (session2 != null)
            {
                session2.OnStatusMessage(a, "SMIME: " + b);
            }

            if (session != null)
            {
                session.OnStatusMessage(a, "SMIME: " + b);
            }
        }

        public void LogHeader(string a, string b, string d, string e)
        {
        }

        public void LogBinary(string a, string b, string d, byte[] e)
        {
        }
    }
}
