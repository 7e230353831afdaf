// FileTransferSession, an XMPP in-band file transfer (XEP-0047/0096) as XmppAgent keeps it, like its readable twin 088's FileTransfer (FileTransfer.cs) over ProgressTracker: V its
// direction (0 send, 1 receive), r the iq id and S the stream session id, p/h/P the file's name, date and size, dpj the bytes
// transferred, dpk the next block's sequence number, dpl whether the stream is open, I the output and the input it reads.
using System.IO;

namespace ODataProvider {
    internal sealed class FileTransferSession {
        internal readonly int V;
        internal string r = "";
        internal string S = "";
        internal string p = "";
        internal string h = "";
        internal long P;
        internal long dpj;
        internal int dpk;
        internal bool dpl;
        internal ByteSink I;
        private bool ownsOutput;
        private ByteSink input;
        private bool ownsInput;

        internal FileTransferSession(int direction) { V = direction; }

        // 088's FileTransfer.Attach: the input of a sent file, a caller's stream (named by name, else "unnamedfile") or the file
        // at path (its name, its modification time in UTC); its length is the size
        public void A(string path, ByteSink stream, string name) {
            if (stream != null) {
                ownsInput = false;
                input = stream;
                p = name != null && name.Length > 0 ? name : "unnamedfile";
            }
            else if (path != null && path.Length > 0) {
                ownsInput = true;
                input = new FileReadStream(path);
                FileInfo info = new FileInfo(path);
                p = info.Name;
                h = info.LastWriteTimeUtc.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
            }
            Stream inner = (Stream)input;
            if (inner != null && inner.CanSeek) {
                P = inner.Length;
            }
        }

        // 088's FileTransfer.OpenFile: the output of a received file, a caller's stream or the file of its name in the directory
        // (an existing one only with overwrite: 613)
        public void B(string directory, ByteSink stream, bool overwrite) {
            if (stream != null) {
                ownsOutput = false;
                I = stream;
                return;
            }
            if (directory != null && directory.Length > 0 && p != null && p.Length > 0) {
                string path = Path.Combine(directory, p);
                if (!overwrite && File.Exists(path)) {
                    throw new ProtocolException(613, "LocalFile exists and Overwrite is set to False.");
                }
                try {
                    I = new FileOutputStream(path);
                    ownsOutput = true;
                }
                catch (IOException ex) {
                    throw new ProtocolException(ex);
                }
            }
        }

        // 088's FileTransfer.WriteChunk: received bytes counted and written to the output, if any
        public void i(byte[] chunk) {
            if (chunk != null && chunk.Length != 0) {
                dpj += chunk.Length;
                if (I != null) {
                    I.Write(chunk, 0, chunk.Length);
                }
            }
        }

        // 088's FileTransfer.ReadChunk: the next bytes of the input, counted
        public int t(byte[] buffer) {
            int count = input.Read(buffer, 0, buffer.Length);
            if (count > 0) {
                dpj += count;
            }
            return count;
        }

        // 088's FileTransfer.FlushStreams: the streams closed, a caller's only with all
        public void K(bool all) {
            if (I != null && (ownsOutput || all)) {
                I.Close();
            }
            if (input != null && (ownsInput || all)) {
                input.Close();
            }
        }

        // 088's FileTransfer.TryFlush: K, an I/O error ignored
        public void E(bool all) {
            try {
                K(all);
            }
            catch (IOException) {
            }
        }

        // 088's ProgressTracker.UpdatePercent: the percentage of the size that so many bytes are (0 for an unknown size)
        public int C(long done) { return P > 0 ? (int)(done * 100 / P) : 0; }

        // 088's FileTransfer.GetPercent
        public int i() { return C(dpj); }
    }
}
