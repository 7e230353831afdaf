/*
 * Turns bytes that arrive in pieces into characters and hands them to an ICharWriter. It keeps the
 * decoder's state between calls, so a multi-byte sequence split across calls still decodes. Each
 * Decode first feeds any bytes held back from the previous call, then converts the new bytes
 * through the fixed char buffer in passes and stores any unconverted bytes for next time. Flush
 * ends the stream: it either drops the held bytes or lets the decoder emit what it still holds.
 * Invalid input throws unless a replacement string is given.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Text;

namespace OAuthClient
{
	internal sealed class StreamDecoder
	{
		//-------------------------------------------------------------------------
		//  Member variables
		//-------------------------------------------------------------------------

		private ICharWriter _dataConsumer;
		/// <summary>
		/// The decoder keeps an incomplete multi-byte sequence between Convert calls, which lets
		/// input be split at any byte.
		/// </summary>
		private Decoder _decoder;
		/// <summary>
		/// Input bytes the last Decode left unconverted; null when there are none.
		/// </summary>
		private byte[] _byteBuffer;
		/// <summary>
		/// Output chunk for each Convert pass; the first constructor makes it 4096 chars.
		/// </summary>
		private char[] _charBuffer;
		/// <summary>
		/// Zero means no substitution; see HasReplacementChar.
		/// </summary>
		private char _replaceNullChar;

		//-------------------------------------------------------------------------
		//  Constructors
		//-------------------------------------------------------------------------

		public StreamDecoder(string encoding, ICharWriter dataConsumer) : this(4096, encoding, null, dataConsumer) {
		}

		public StreamDecoder(int bufferSize, ICharWriter dataConsumer) : this(bufferSize, "utf-8", null, dataConsumer) {
		}

		public StreamDecoder(int bufferSize, string encoding, string replaceNullChar, ICharWriter dataConsumer) {
			_dataConsumer = dataConsumer;
			if (string.IsNullOrEmpty(replaceNullChar)) {
				// Exception fallbacks make malformed input throw from Convert instead of being
				// substituted.
				this._decoder = Encoding.GetEncoding(StringUtil2.jw(encoding), new EncoderExceptionFallback(), new DecoderExceptionFallback()).GetDecoder();
			}
			else {
				// With a replacement string, invalid byte sequences decode to that string instead
				// of throwing.
				this._decoder = Encoding.GetEncoding(StringUtil2.jw(encoding), new EncoderExceptionFallback(), new DecoderReplacementFallback(replaceNullChar)).GetDecoder();
			}

			this._charBuffer = new char[bufferSize];
			// Only when the ky check on the encoding and "utf-8" holds does the first character
			// also overwrite U+FFFD in Consume.
			if (StringUtil2.ky(encoding, "utf-8") && !string.IsNullOrEmpty(replaceNullChar)) {
				_replaceNullChar = replaceNullChar[0];
			}
		}

		//-------------------------------------------------------------------------
		//  Public methods
		//-------------------------------------------------------------------------

		public void Decode(byte[] bytes, int offset, int count) {
			if (this._byteBuffer != null) {
				DecodeRemainder();
			}

			int remainderSize = count;
			bool completed = false;

			while (!completed && (0 < remainderSize)) {
				// Convert byte array
				int usedBytes;
				int completedChars;
				// Passing flush false keeps a trailing incomplete sequence inside the decoder. The
				// buffer size caps each pass, hence the loop. Example: 10,000 ASCII bytes with a
				// 4096 buffer take passes of 4096, 4096 and 1808 chars.
				this._decoder.Convert(bytes, offset, remainderSize, _charBuffer, 0, _charBuffer.Length, false, out usedBytes, out completedChars, out completed);

				// Store remainder bytes
				offset += usedBytes;
				remainderSize -= usedBytes;

				// Consume generated chars
				Consume(completedChars);
			}

			if (remainderSize > 0) {
				_byteBuffer = new byte[remainderSize];
				Array.Copy(bytes, offset, _byteBuffer, 0, remainderSize);
			}
			else {
				this._byteBuffer = null;
			}
		}

		public void Flush(bool ignoreRemainder) {
			if (ignoreRemainder) {
				_byteBuffer = null;
			}
			else {
				// By calling the convert method whose parameter flush is true, "remainder" is decoded.
				byte[] waste = new byte[0];
				bool completed = false;

				// Convert byte array
				int usedBytes;
				int completedChars;
				// An empty input with flush true makes the decoder emit, or reject under the
				// exception fallback, any sequence it still holds.
				this._decoder.Convert(waste, 0, waste.Length, _charBuffer, 0, _charBuffer.Length, true, out usedBytes, out completedChars, out completed);

				// Consume generated chars
				Consume(completedChars);
			}
		}

		private bool HasReplacementChar() {
			return _replaceNullChar != (char)0;
		}

		//-------------------------------------------------------------------------
		//  Private methods
		//-------------------------------------------------------------------------

		private void DecodeRemainder() {

			// Decode if remainder buffer has a value
			byte[] waste = this._byteBuffer;
			bool completed = false;

			// Convert byte array
			int usedBytes;
			int completedChars;
			this._decoder.Convert(waste, 0, waste.Length, _charBuffer, 0, _charBuffer.Length, false, out usedBytes, out completedChars, out completed);

			// Consume generated chars
			Consume(completedChars);
		}

		private void Consume(int completedChars) {
			if (this._dataConsumer != null && 0 < completedChars) {
				// The loop condition rechecks HasReplacementChar, so without a replacement
				// character it stops at once.
				for (int sp = 0; HasReplacementChar() && sp < completedChars; sp++) {
					if (_charBuffer[sp] == (char)0xfffd) {
						_charBuffer[sp] = _replaceNullChar;
					}
				}
				// The chars are written from the shared buffer, which the next Convert call fills
				// again.
				this._dataConsumer.WriteChars(_charBuffer, 0, completedChars);
			}
		}
	}
}
