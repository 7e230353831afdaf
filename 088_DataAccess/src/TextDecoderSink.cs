/*
 * Decodes byte chunks into characters and passes each filled block of characters to an
 * ICharBlockSink. Bytes that a call leaves unconsumed are kept in pending and decoded first on the
 * next call. Without a replacement string, invalid input throws through DecoderExceptionFallback.
 * With one, invalid bytes become that string, and for UTF-8 any U+FFFD in the output is also
 * swapped for its first character.
 */
using System;

namespace DataAccess
{
	internal sealed class TextDecoderSink
	{
		private byte[] pending;
		private char[] chars;
		private ICharBlockSink sink;
		private System.Text.Decoder decoder;
		private char replacementChar;

		public TextDecoderSink(int bufferSize, ICharBlockSink cb) : this(bufferSize, "utf-8", null, cb)
		{
		}

		public TextDecoderSink(int bufferSize, String encode, String replace, ICharBlockSink cb)
		{
			sink = cb;
			
			if (string.IsNullOrEmpty(replace))
			{
				this.decoder = System.Text.Encoding.GetEncoding(StringUtil.NormalizeEncodingName(encode),
					new System.Text.EncoderExceptionFallback(), 
					new System.Text.DecoderExceptionFallback()).GetDecoder();
			}
			else 
			{
				this.decoder = System.Text.Encoding.GetEncoding(StringUtil.NormalizeEncodingName(encode), 
					new System.Text.EncoderExceptionFallback(), 
					new System.Text.DecoderReplacementFallback(replace)).GetDecoder();
			}
			
			this.chars = new char[bufferSize];
			
			// replacementChar stays '\0' unless the encoding is "utf-8" (in any case) and a
			// replacement is given, so HasReplacement is false in every other case.
			if (StringUtil.EqualsIgnoreCase(encode, "utf-8") && !string.IsNullOrEmpty(replace))
			{
				replacementChar = replace[0];
			}
		}

		public void Decode(byte[] buf, int offset, int length)
		{
			if (pending != null) 
			{
				this.FlushPending();
			}
			
			int len = length;
			bool over = false;
			
			while (!over && len > 0) 
			{
				int readBytes = 0;
				int written = 0;
				
				// flush is false so that an incomplete multi-byte sequence at the end of a chunk
				// stays in the decoder for the next call; the chars buffer is reused, so each pass
				// is emitted before the next one overwrites it.
				this.decoder.Convert(buf, offset, len, 
					this.chars, 0, this.chars.Length, false, 
					out readBytes, out written, out over);
				
				offset += readBytes;
				len -= readBytes;
				
				this.Emit(written);
			}
			
			// Bytes are copied into pending because buf belongs to the caller and may be reused
			// after this call.
			if (len > 0) 
			{
				pending = new byte[len];
				Array.Copy(buf, offset, pending, 0, len);
			}
			else 
			{
				pending = null;
			}
		}

		private bool HasReplacement()
		{
			return replacementChar != '\0';
		}
		
		private void FlushPending()
		{
			bool complete = false;
			
			int bytesUsed = 0;
			int charsUsed = 0;
				
			decoder.Convert(pending, 0, pending.Length, chars, 0, chars.Length, 
				false, out bytesUsed, out charsUsed, out complete);
				
			this.Emit(charsUsed);
		}
		
		private void Emit(int charsUsed)
		{
			if (sink != null && charsUsed > 0) 
			{
				// The HasReplacement test is part of the loop condition, so with no replacement
				// the loop never runs.
				for (int i = 0; this.HasReplacement() && i < charsUsed; i++) 
				{
					// 0xFFFD is the Unicode replacement character that decoders produce for
					// malformed input.
					if (this.chars[i] == (char)0xfffd) 
					{
						this.chars[i] = replacementChar;
					}
				}
				
				sink.WriteBlock(this.chars, 0, charsUsed);
			}
		}
	}
}
