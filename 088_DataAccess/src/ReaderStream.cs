/*
 * Adapts the StreamWrapper held in source to a read-only, forward-only System.IO.Stream. Reads and
 * Flush are forwarded, while seeking, Length, Position and writing all throw
 * NotSupportedException. Close and Dispose release source once and then drop it.
 */
namespace DataAccess
{

using IOException = System.IO.IOException;
using Stream = System.IO.Stream;
using SeekOrigin = System.IO.SeekOrigin;

internal class ReaderStream : System.IO.Stream
{
    /// <summary>
    /// Set from outside; it is null after Close or Dispose, and then Read, ReadByte and Flush throw
    /// NullReferenceException.
    /// </summary>
    internal StreamWrapper source;

    public override bool CanRead
    {
        get
        {
	        return true;
        }
    }

    public override bool CanSeek
    {
        get
        {
	        return false;
        }
    }

    public override bool CanWrite
    {
        get
        {
	        return false;
        }
    }

    public override long Length
    {
        get
        {
            throw new System.NotSupportedException("Length property not supported.");
        }
    }

    public override long Position
    {
        get
        {
            throw new System.NotSupportedException("Position property not supported.");
        }
        set
        {
            throw new System.NotSupportedException("Length property not supported.");
        }
    }

    /// <summary>
    /// Does not call base.Close, so source is released here directly; a second call finds source
    /// null and does nothing.
    /// </summary>
    public override void Close()
    {
        if (this.source != null)
        {
            this.source.CloseStream();
            this.source = null;
        }
    }

    protected override void Dispose(bool a)
    {
        if (this.source != null)
        {
            this.source.CloseStream();
            this.source = null;
        }
        base.Dispose(a);
    }

    public override void Flush()
    {
        this.source.FlushStream();
    }

    public override int Read(byte[] a, int b, int d)
    {
	    int e = this.source.Read(a, b, d);
        // source.Read signals the end of data with -1, while callers of Stream.Read expect 0.
        if (e == -1)
        {
            return 0;
        }
        return e;
	}
    
    public override int ReadByte()
    {
	    // Passed through unchanged, since Stream.ReadByte also uses -1 for the end of data.
	    return this.source.ReadByte();
    }

    public override long Seek(long a, SeekOrigin b)
    {
        throw new System.NotSupportedException("Seeking not supported.");
    }

    public override void SetLength(long a)
    {
        throw new System.NotSupportedException("SetLength not supported.");
    }

    public override void Write(byte[] a, int b, int d)
    {
        throw new System.NotSupportedException("Write not supported.");
    }

    public override void WriteByte(byte a)
    {
        throw new System.NotSupportedException("Write not supported.");
    }
}

}
