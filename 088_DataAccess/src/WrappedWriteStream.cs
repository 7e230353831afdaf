/*
 * Presents a StreamWrapper as a write-only Stream: Write, WriteByte and Flush are forwarded to
 * Writer, while reading, seeking, Length and Position throw NotSupportedException. Writer has to
 * be assigned before any write or flush.
 */
using System;
using System.IO;
namespace DataAccess
{
	internal class WrappedWriteStream : System.IO.Stream 
	{
		/// <summary>
		/// Receives every forwarded call; null after closing.
		/// </summary>
		internal StreamWrapper Writer;
		public override bool CanRead {
			get {
				return false;
			}}
		public override bool CanSeek { 
			get {
				return false;
			}}
		public override bool CanWrite { 
			get {
				return true;}}
		public override long Length { 
			get {
				throw new NotSupportedException("Length property not supported."); }}
		public override long Position { 
			get {
				throw new NotSupportedException("Position property not supported."); }
			set {
				throw new NotSupportedException("Length property not supported."); }}				
		/// <summary>
		/// Clearing Writer makes a repeated Close, or a later Dispose, skip closing the wrapped
		/// stream again.
		/// </summary>
		public override void  Close()
		{	if (this.Writer != null)
			{
				this.Writer.CloseStream();
				this.Writer = null;
			}
		}
		/// <summary>
		/// Releases the wrapped stream like Close, then lets the base Stream finish disposing.
		/// </summary>
		protected override void  Dispose(bool disposing)
		{
			if (this.Writer != null)
			{
				this.Writer.CloseStream();
				this.Writer = null;
			}
			base.Dispose(disposing);
		}
		public override void  Flush()
		{	this.Writer.FlushStream();
		}
		public override int Read(byte[] buffer, int offset, int count)
		{	throw new NotSupportedException("Reading not supported.");
		}
		public override int ReadByte()
		{	throw new NotSupportedException("Reading not supported.");
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{	throw new NotSupportedException("Seeking not supported.");
		}
		public override void  SetLength(long value)
		{	throw new NotSupportedException("SetLength not supported.");
		}
		public override void  Write(byte[] buffer, int offset, int count)
		{	this.Writer.Write(buffer, offset, count);
		}
		/// <summary>
		/// The int cast selects the single-byte Write overload of StreamWrapper.
		/// </summary>
		public override void  WriteByte(byte value)
		{	this.Writer.Write((int) value);
		}	
	}
}
