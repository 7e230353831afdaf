/*
 * Encodes text into a named or given encoding and hands each filled byte block to an IByteSink,
 * reusing one byte buffer. flush is false, so the encoder keeps partial state, such as a pending
 * surrogate, between writes until ResetState clears it.
 */
using System;
using System.Text;

namespace DataAccess
{
	internal sealed class TextEncoderSink
	{
		private byte[] bytes;
		private char[] chars;
		private IByteSink sink;
		private Encoder encoder;

		public TextEncoderSink(String outEncode, IByteSink cb) : this(4096, outEncode, cb)
		{
		}
		
		public TextEncoderSink(int bufferSize, String outEncode, IByteSink cb) : 
			this(bufferSize, TextEncoderSink.ResolveEncoding(outEncode), cb)
		{
		}

		public TextEncoderSink(int bufferSize, Encoding cde, IByteSink cb)
		{
			bytes = new byte[bufferSize];
			encoder = cde.GetEncoder();
			sink = cb;
			
			chars = new char[256];
		}

		public void Write(String str)
		{
			WriteChars(str.ToCharArray(), 0, str.Length);
		}
		
		public void WriteChars(char[] buf, int offset, int length)
		{
			int len = length;
			bool over = false;
			
			// Convert is repeated until it reports completion; each pass fills at most
			// bytes.Length bytes, which are emitted before the next pass overwrites the buffer.
			while (!over) 
			{
				int readChars = 0;
				int translated = 0;
				
				encoder.Convert(buf, offset, len, bytes, 0, bytes.Length, 
					false, out readChars, out translated, out over);
				
				// offset and len advance by the characters consumed so that the next pass
				// continues where this one stopped.
				offset += readChars;
				len -= readChars;
				
				this.Emit(translated);
			}
		}

		public void ResetState()
		{
			encoder.Reset();
		}
		
		public void Reset()
		{
			ResetState();
		}

		private void Emit(int translated)
		{
			if (sink != null && translated > 0) 
			{
				sink.WriteBytes(bytes, 0, translated);
			}
		}
		
		/// <summary>
		/// Encoding.GetEncoding throws for a name it does not recognize.
		/// </summary>
		private static Encoding ResolveEncoding(String outEncode)
		{
			return Encoding.GetEncoding(StringUtil.NormalizeEncodingName(outEncode));
		}
	}
}
