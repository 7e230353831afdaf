/*
 * Bounds reads from an IDataStream to a byte count, or passes them through unchanged when the
 * count is -1. Any failure from the constructor's xo call is held and thrown on the first read.
 */
using System.IO;


namespace SqlFunctions {
internal sealed class LimitedStream : IDataStream {
    private IDataStream source;
    private long remaining;
    private System.IO.IOException pendingError;
    private bool closeSource = true;

    internal LimitedStream(IDataStream b, long c, long d, bool e) {
        source = b;

        try {
            if(b.xo(c) != c) {
                pendingError = new System.IO.IOException();
            }
        } catch(System.IO.IOException f) {
            pendingError = f;
        }

        remaining = d;
        closeSource = e;
    }

    //
    // Public methods.
    //

    public override int Read(byte[] b, int c, int d) {
        // Clamps the count to the buffer: with a buffer of length 10, offset 8 and count 5, at
        // most 2 bytes are read.
        if (c + d > b.Length) {
            d = b.Length - c;
        }

        int e = 0;
        for (; e < d; e++) {
            int f = ReadByte();
            if (f == -1) {
                break;
            }
            b[c++] = (byte)f;
        }
        return e;
    }

    public override int ReadByte() {
        if (this.pendingError != null) {
            throw this.pendingError;
        }

        // -1 means no limit. Once a positive count reaches 0, -1 is returned as end of data.
        if (remaining == -1) {
            return source.ReadByte();
        } else if(remaining > 0) {
            --remaining;
            return source.ReadByte();
        }
        return -1;
    }
    public override void Close() { if (this.closeSource) { source.Close(); } }
}
}
