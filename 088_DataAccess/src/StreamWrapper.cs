using System;
using System.IO;
namespace DataAccess
{
	
	/// <summary>Read bytes from (or write bytes to) a source (or sink).</summary>
	/// <remarks>
	/// Read bytes from (or write bytes to) a source (or sink). Many other I/O classes are built upon
	/// this class. Instances of StreamWrapper are bound to an existing io stream, serving
	/// as a wrapper. 
	/// </remarks>
	public partial class StreamWrapper
	{
		/// <summary>The underlying stream.</summary>
		protected internal System.IO.Stream BaseStream;
		
		/// <summary>Create an instance from an existing stream.</summary>
		internal StreamWrapper(System.IO.Stream stream)
		{
			// The wrapper keeps the stream and closes it in CloseStream.
			BaseStream = stream;
		}
		
		/// <summary>Create an instance backed by a memory buffer owned by the instance.</summary>
		internal StreamWrapper():this(new System.IO.MemoryStream())
		{
		}
		
		/// <summary>Implicit conversion to the underlying stream.</summary>
		public static implicit operator System.IO.Stream(StreamWrapper wrapper)
		{
			if (wrapper == null)
				return null;
			// A null wrapper converts to a null stream, and a null stream to a null wrapper.
			return wrapper.BaseStream;
		}
			
		/// <summary>Implicit conversion from a stream.</summary>
		public static implicit operator StreamWrapper(System.IO.Stream stream)
		{
			return (stream != null) ? new StreamWrapper(stream) : null;
		}
		
		/// <summary>Return if we can seek or not.</summary>
		public virtual bool IsSeekable()
		{
			return (this.BaseStream).CanSeek;
		}
		
		/// <summary>Return the number of bytes between the current position and the end of the stream.</summary>
		public virtual int Remaining()
		{
			// A gap larger than int.MaxValue bytes yields int.MaxValue.
			return (int) Math.Min(this.BaseStream.Length - this.BaseStream.Position, (long) int.MaxValue);
		}
		
		/// <summary>Skip over data.</summary>
		public virtual long SeekRelative(long offset)
		{
			long start = this.BaseStream.Position;
			// Returns the distance actually moved, which may differ from offset.
			return this.BaseStream.Seek(offset, System.IO.SeekOrigin.Current) - start;
		}
		
		/// <summary>Read a byte.</summary>
		public virtual int ReadByte()
		{
			return (this.BaseStream).ReadByte();
		}
		
		/// <summary>Read bytes</summary>
		public virtual int Read(byte[] buffer)
		{
			return Read(buffer, 0, buffer.Length);
		}
		
		/// <summary>Read bytes; returns -1 when nothing was read.</summary>
		public virtual int Read(byte[] buffer, int offset, int count)
		{
			int read = (this.BaseStream).Read(buffer, offset, count);
			// Zero bytes read is reported as -1 at end of stream, not as 0.
			return (read == 0) ? -1 : read;
		}
		
		/// <summary>Write a string.</summary>
		public virtual void Write(System.String value)
		{
			this.Write(StringSlicer.b(value));
		}
		
		/// <summary>Write a byte.</summary>
		public virtual void Write(int value)
		{
			(this.BaseStream).WriteByte((byte) value);
		}
		
		/// <summary>Write a byte.</summary>
		public virtual void Write(long value)
		{
			(this.BaseStream).WriteByte((byte) value);
		}
		/// <summary>Write a byte.</summary>
		public virtual void Write(char value)
		{
			(this.BaseStream).WriteByte((byte) value);
		}
		
		/// <summary>Write bytes.</summary>
		public virtual void Write(byte[] buffer, int offset, int count)
		{
			(this.BaseStream).Write(buffer, offset, count);
		}
		
		/// <summary>Write bytes.</summary>
		public virtual void Write(byte[] buffer)
		{
			// A null buffer throws NullReferenceException here.
			this.Write(buffer, 0, buffer.Length);
		}

        /// <summary>Return contents of buffer when the instance is backed by memory.</summary>
        /// <remarks>
        /// Returns null if the underlying stream is not a memory stream.
        /// </remarks>
        public virtual byte[] ToArray2()
        {
            // ToArray copies the contents regardless of the current position.
            return (this.BaseStream is MemoryStream) ? ((MemoryStream)this.BaseStream).ToArray() : null;
        }
		
		/// <summary>Close the underlying stream.</summary>
		public virtual void  CloseStream()
		{
			if (this.BaseStream != null)
			{
				// Does not clear BaseStream; callers such as WrappedWriteStream drop their own
				// reference instead.
				this.BaseStream.Close();
			}
		}
		
		/// <summary>Force out any buffered output.</summary>
		public virtual void  FlushStream()
		{
			(this.BaseStream).Flush();
		}
	}
}
