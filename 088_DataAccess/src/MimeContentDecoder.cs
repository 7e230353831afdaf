/*
 * Decodes a compressed MIME body that arrives in chunks and forwards the decompressed bytes to a
 * ContentOutput. Decode strips framing with MimeHeaderScanner, Base64-decodes when the headers or
 * the scanner call for it, and feeds CertBundleBuilder, carrying unconsumed bytes in remainder.
 * Bytes received through Write are batched and passed to the Compressor. Finish flushes the
 * scanner and pending bytes, requires a complete parse and then calls compressor.U.
 */
using System;
using System.Globalization;

namespace DataAccess
{
	internal sealed class MimeContentDecoder : ContentSink
	{
		private ContentOutput output;

		private CertBundleBuilder parser;

		private int pendingLength;

		private byte[] remainder = new byte[0];

		private byte[] pending;

		private Compressor compressor;

		private MimeHeaderScanner headerScanner = new MimeHeaderScanner();

		private Base64Decoder base64Decoder;

		/// <summary>
		/// Selects output.tL instead of output.tW for decompressed chunks.
		/// </summary>
		private bool alternateOutput;

		internal MimeContentDecoder(ContentOutput contentOutput, string headers, bool useAlternateOutput)
		{
			pending = new byte[65536];
			compressor = new Compressor();
			output = contentOutput;
			alternateOutput = useAlternateOutput;
			parser = new CertBundleBuilder(this);
			// Headers are lowercased, so the Base64 check matches any letter case but still needs
			// exactly one space after the colon.
			headers = headers.ToLower(CultureInfo.InvariantCulture);
			if (headers.Contains("content-transfer-encoding: base64"))
			{
				base64Decoder = new Base64Decoder();
			}
		}

		public int Decode(byte[] data, int offset, int length)
		{
			try
			{
				if (headerScanner.C(data, offset, length))
				{
					data = headerScanner.f();
					offset = headerScanner.n();
					length = headerScanner.i();
					if (length == 0)
					{
						return 0;
					}
					if (base64Decoder == null && headerScanner.C())
					{
						base64Decoder = new Base64Decoder();
					}
				}
				if (base64Decoder != null)
				{
					data = base64Decoder.Y(data, offset, length);
					offset = 0;
					length = data.Length;
				}
				byte[] combined = new byte[remainder.Length + length];
				ArrayUtil.C(remainder, 0, combined, 0, remainder.Length);
				ArrayUtil.C(data, offset, combined, remainder.Length, length);
				int consumed = parser.DecodeFrom(combined, 0);
				remainder = new byte[combined.Length - consumed];
				ArrayUtil.C(combined, consumed, remainder, 0, combined.Length - consumed);
				return consumed;
			}
			catch (Exception ex)
			{
				// Error code 447 is reported as missing data; any other failure becomes 10501.
				if (ex is EdiException && ((EdiException)ex).n() == 447)
				{
					throw new ScpChannelException(ex, 447, "Missing data.");
				}
				throw new ScpChannelException(ex, 10501, "Decompression failed.");
			}
		}

		public void Write(byte[] data, int offset, int length)
		{
			// Data is decompressed only when the 65536-byte pending buffer would fill; smaller
			// chunks are only appended.
			if (pendingLength + length >= pending.Length)
			{
				byte[] combined = new byte[pendingLength + length];
				ArrayUtil.C(pending, 0, combined, 0, pendingLength);
				ArrayUtil.C(data, offset, combined, pendingLength, length);
				Decompress(combined, 0, combined.Length, false);
				pendingLength = 0;
			}
			else
			{
				ArrayUtil.C(data, offset, pending, pendingLength, length);
				pendingLength += length;
			}
		}

		private void Decompress(byte[] data, int offset, int length, bool last)
		{
			// Each batch goes to compressor.p, then output is drained in 64 KB pieces while D
			// returns a positive count; every piece carries the same last flag.
			compressor.p(data, offset, length);
			int count = 0;
			byte[] chunk = new byte[65536];
			while ((count = compressor.D(chunk, 0, chunk.Length)) > 0)
			{
				if (alternateOutput)
				{
					output.tL(chunk, 0, count, last);
				}
				else
				{
					output.tW(chunk, 0, count, last);
				}
			}
		}

		public void Finish()
		{
			byte[] trailing = headerScanner.a();
			if (trailing != null)
			{
				Decode(trailing, 0, trailing.Length);
			}
			if (pendingLength > 0)
			{
				Decompress(pending, 0, pendingLength, true);
			}
			if (!parser.Complete)
			{
				throw new ScpChannelException(447, "No more data.");
			}
			compressor.U();
		}
	}
}
