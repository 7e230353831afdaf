/*
 * Produces a stream that places the zlib-compressed contents of a source DataStream, and
 * optionally a name, between a header and a footer cut from one encoded structure. FillChunk is a
 * state machine going from header (0) to name (1, skipped when name is empty) to data (2) to
 * footer (3) to end (4), each call replacing chunk with the next piece. NQ and ud call it only
 * when the current chunk is used up and treat chunkLength -1 as end of stream.
 */
using System;

namespace DataAccess
{
	internal sealed class EncodedContentStream : DataStream
	{


		private DataStream source;

		private int chunkLength = 0;

		private int chunkPosition = 0;
		private byte[] header;
		private byte[] footer;
		private int state = 0;
		private byte[] chunk = new byte[0];

		private ZlibCompressor compressor;

		private string name = "";

		private ILogger2 logger;

		internal EncodedContentStream(DataStream a, string b, ILogger2 d)
		{
			this.source = a;
			this.name = b;
			this.logger = d;

			// The object identifiers are the CMS ones for zlib compression, compressed-data
			// content and plain data content.
			TbsCertificate eb = new TbsCertificate();
			eb.SerialNumber.B.Y = "1.2.840.113549.1.9.16.3.8";

			eb.SerialNumber.f.g(false);
			eb.Extensions.T.A = new NullContent();
			eb.Extensions.f.Y = "1.2.840.113549.1.7.1";

			CertBundleBuilder comp = new CertBundleBuilder();
			comp.T.A = eb;
			comp.f.Y = "1.2.840.113549.1.9.16.1.9";
			SignedCms p = comp.R();

			// The header is the encoding before offset p.V and the footer the rest, so the
			// compressed chunks land at that split point.
			this.header = StringUtil2.a(p.Y, 0, p.V);
			this.footer = StringUtil2.a(p.Y, p.V, p.Y.Length - p.V);
			this.compressor = new ZlibCompressor();
		}

		/// <summary>
		/// Returns 0, not -1, at end of stream; a chunk of length 0 gives a count of 0 and the loop
		/// just asks for the next chunk.
		/// </summary>
		public override int NQ(byte[] inb, int off, int inlen)
		{
			int copied = 0;
			while (copied < inlen)
			{
				if (this.chunkPosition >= this.chunkLength)
				{
					this.FillChunk();
				}
				if (this.chunkLength < 0)
				{
					break;
				}
				int count = Math.Min(inlen - copied, this.chunkLength - this.chunkPosition);
				Array.Copy(this.chunk, this.chunkPosition, inb, off + copied, count);
				copied += count;
				this.chunkPosition += count;
			}
			return copied;
		}

		public override int rG(byte[] inb)
		{
			return this.NQ(inb, 0, inb.Length);
		}

		public override int ud()
		{
			while (this.chunkPosition >= this.chunkLength)
			{
				this.FillChunk();
				if (this.chunkLength < 0)
				{
					return -1;
				}
			}

			return this.chunk[this.chunkPosition++];
		}

		public override int uP()
		{
			int remMine = this.chunkLength - this.chunkPosition + this.source.uP();

			if (remMine <= 0)
			{
				return 0;
			}

			return remMine;
		}

		public override void uZ()
		{
			this.source.uZ();
		}

		private void FillChunk()
		{
			this.chunkLength = this.chunkPosition = 0;

			switch (this.state)
			{
				// Header
				case 0:
					this.chunk = StringUtil2.n(this.header);
					this.chunkLength = this.chunk.Length;

					if (this.name.Length > 0)
					{
						this.state = 1;
						return;
					}

					this.state = 2;
					return;

				// Name
				case 1:

					this.state = 2;

					byte[] nb = compressor.Compress(StringUtil2.xu(name));
					if (nb.Length != 0)
					{
						// Each piece is emitted as tag 4, an ASN.1 OCTET STRING, with its length;
						// 6 bytes covers the tag, the length marker and up to 4 length bytes.
						this.chunk = new byte[nb.Length + 6]; // Max Inc Length = 6;
						int ptr = EncodedContentStream.WriteLengthPrefix(this.chunk, nb.Length);

						Array.Copy(nb, 0, this.chunk, ptr, nb.Length);

						this.chunkLength = (nb.Length + ptr);
						return;
					}
					return;

				case 2:
					int bh = 65536;
					byte[] b = new byte[bh];
					int bytesread = this.source.rG(b);

					byte[] zb = null;

					if (bytesread > 0)
					{
						zb = this.compressor.CompressRange(b, 0, bytesread);
					}
					else
					{
						// A source read of 0 or less ends the data: Finish gives the compressor's
						// last output and the footer comes next.
						zb = this.compressor.Finish();
						this.state = 3;
					}

					if (zb.Length != 0)
					{

						this.chunk = new byte[zb.Length + 6];
						int zptr = EncodedContentStream.WriteLengthPrefix(this.chunk, zb.Length);

						Array.Copy(zb, 0, this.chunk, zptr, zb.Length);

						this.chunkLength = (zb.Length + zptr);
						return;
					}
					return;

				// Footer
				case 3:
					this.chunk = StringUtil2.n(this.footer);
					this.chunkLength = this.chunk.Length;
					this.state = 4;
					return;

				// Every call in this state, including repeated reads after the end, logs again.
				case 4:
					this.chunk = new byte[0];
					this.chunkLength = -1;
					EncodedContentStream.Log(this.logger, 1, "Compression complete", "INFO");
					return;

				default:
					return;
			}
		}

		/// <summary>
		/// Writes the tag and a DER definite length: one byte below 128, otherwise 0x80 plus the
		/// byte count, then the bytes big-endian; e.g. 300 gives 04 82 01 2C and returns 4.
		/// </summary>
		private static int WriteLengthPrefix(byte[] a, int b)
		{
			int res = 0;
			a[res++] = 4;

			if (b < 128)
			{ // 0 - 127
				a[res++] = (byte)b;
			}
			else
			{
				int sc = 0;
				for (int z = 0; z < 4; z++)
				{
					if (b >> ((8 * z)) != 0)
					{
						sc = z + 1;
					}
				}

				a[res++] = (byte)(sc | 128);
				for (int j = sc; j > 0; j--)
				{
					a[res++] = (byte)(((b >> ((8 * j) - 8))) & 255);
				}
			}
			return res;
		}

		private static void Log(ILogger2 a, int b, string d, string e)
		{
			if (a != null && a.GetLogLevel() >= b && a.IsLoggingEnabled())
			{
				a.WriteLogEntry(b, d, e);
			}
		}
	}
}
