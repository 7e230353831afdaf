/*
 * Base logger that turns the obsolete Log overloads into calls on the string-based ones and
 * filters each by the level in the inherited field a, which GetLogLevel returns. Byte buffers are
 * written as hex dumps split across several messages. String messages are joined with their uri
 * and passed to m when m is set, and errors while passing them are swallowed.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    partial class LegacyLogger : LogBase
    {
        public LegacyLogger(LogWriter root, string category) : base(root, category)
        {
        }

        public int GetLogLevel()
        {
            return this.a;
        }

        [System.Obsolete]
        public override void Log(int level, string message, string uri)
        {
            Log(level, message, uri, (string[]) null);
        }

        [System.Obsolete]
        public override void Log(int level, string message, string uri, string desc, string action)
        {
            Log(level, message, uri, (string[]) null, desc, action);
        }

        [System.Obsolete]
        public override void Log(int level, string message, byte[] buffer)
        {
            // Logs the whole buffer from offset 0; a null buffer throws here.
            Log(level, message, buffer, 0, buffer.Length);
        }

        [System.Obsolete]
        public override void Log(int level, string message, byte[] buffer, string desc, string action)
        {
            Log(level, message, buffer, 0, buffer.Length, desc, action);
        }

        /// <summary>
        /// Writes two hex digits and a space per byte, starting a new line every 16 bytes and
        /// sending a separate message every 4096 (1 &lt;&lt; 12) bytes. The first message uses the
        /// given text and later ones add " (Continued)". Example: 5000 bytes from offset 0 give one
        /// message of 4096 bytes and a second of 904.
        /// </summary>
        [System.Obsolete]
        public override void Log(int level, string message, byte[] buffer, int offset, int length)
        {
            if (level > this.a)
            {
                return;
            }

            SqlStringBuilder sbuf = new SqlStringBuilder();
            sbuf.OGI("\r\n");
            bool firstmsg = true;

            string stdmessage = message;
            // length is compared directly with the running index, which starts at offset.
            int idx = offset;
            while(idx < length)
            {
                for(int seg = 1; (idx < length) && (seg <= 1 << 12); ++idx, ++seg)
                {
                    byte b = buffer[idx];

                    // The two characters come from LogBase.H, indexed by the high and then the low
                    // four bits of the byte.
                    sbuf.OGI(LogBase.H[(b >> 4) & 0x0F]);
                    sbuf.OGI(LogBase.H[b & 0x0F]);
                    sbuf.OGI(" ");

                    if ((seg % 16) == 0)
                    {
                        sbuf.OGI("\r\n");
                    }
                }

                Log(level, stdmessage, sbuf.ToString());
                sbuf.C(0);
                sbuf.OGI("\r\n");

                // Only the first chunk keeps the plain message; the suffix is added once, not once
                // per chunk.
                if (firstmsg)
                {
                    stdmessage = message + " (Continued)";
                }
                firstmsg = false;
            }
        }

        /// <summary>
        /// Same dump as the overload above, with desc and action passed along with each message.
        /// </summary>
        [System.Obsolete]
        public override void Log(int level, string message, byte[] buffer, int offset, int length, string desc, string action)
        {
            if (level > this.a)
            {
                return;
            }
            
            SqlStringBuilder sbuf = new SqlStringBuilder();
            sbuf.OGI("\r\n");
            bool firstmsg = true;

            string stdmessage = message;
            int idx = offset;
            while (idx < length)
            {
                for (int seg = 1; (idx < length) && (seg <= 1 << 12); ++idx, ++seg)
                {
                    byte b = buffer[idx];

                    sbuf.OGI(LogBase.H[(b >> 4) & 0x0F]);
                    sbuf.OGI(LogBase.H[b & 0x0F]);
                    sbuf.OGI(" ");

                    if ((seg % 16) == 0)
                    {
                        sbuf.OGI("\r\n");
                    }
                }

                Log(level, stdmessage, sbuf.ToString(), desc, action);
                sbuf.C(0);
                sbuf.OGI("\r\n");

                if (firstmsg)
                {
                    stdmessage = message + " (Continued)";
                }
                firstmsg = false;
            }
        }

        [System.Obsolete]
        public override void Log(int level, string message, string uri, string[] args, string desc, string action)
        {
            if (level > this.a)
            {
                return;
            }

            try
            {
                // A null message leaves just the uri as the text.
                if (m != null)
                {
                    string joinMessage = (message == null) ? uri : ((message) + (uri));

                    m.P(level, joinMessage, args, desc, action);
                }
            }
            catch (System.Exception)
            {
                //Ignore exception.
            }
        }

        [System.Obsolete]
        public override void Log(int level, string message, string uri, string[] args)
        {
            if (level > this.a)
            {
                return;
            }

            try
            {
                // Nothing is logged when m is null.
                if (m != null)
                {
                    string joinMessage = (message == null) ? uri : ((message) + (uri));
                    
                    m.v(level, joinMessage, args);
                }
            }
            catch (System.Exception)
            {
                //Ignore exception.
            }
        }

        [System.Obsolete]
        public override void LogException(int level, string message, System.Exception t)
        {
            // Level 0 passes even when it is above the configured level, and a null exception logs
            // nothing.
            if ((level > this.a) && (level != 0))
            {
                return;
            }

            if (t == null)
            {
                return;
            }

            // The text is ExceptionFormatter.N(t), then the exception's full type name, then A(t),
            // one per line.
            string firstmessage = t.GetType().FullName;

            Log(level, message, ExceptionFormatter.N(t) + "\r\n" + firstmessage + "\r\n" + A(t));
        }
    }
}
