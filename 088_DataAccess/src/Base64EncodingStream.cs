/*
 * Encodes the bytes of a wrapped DataStream as Base64 text and serves that text through the
 * DataStream read calls. Every read goes through ud, which calls FillOutput to refill the shared
 * output buffer once readPos catches up with writePos. FillOutput reads up to 196608 source bytes,
 * encodes each whole 3-byte group, and carries the 0 to 2 remaining bytes in leftover into the
 * next call, so a group never straddles a refill. lineLength also survives refills, so a two-byte
 * line break lands after every 76 characters no matter where refills fall.
 */
using System;
using System.IO;

namespace DataAccess
{
	internal sealed class Base64EncodingStream : DataStream
	{

		private static char[] Alphabet;

		static Base64EncodingStream()
		{
			Alphabet = new char[64];
			int i = 0;

			Alphabet[i++] = 'A'; Alphabet[i++] = 'B'; Alphabet[i++] = 'C'; Alphabet[i++] = 'D';
			Alphabet[i++] = 'E'; Alphabet[i++] = 'F'; Alphabet[i++] = 'G'; Alphabet[i++] = 'H';
			Alphabet[i++] = 'I'; Alphabet[i++] = 'J'; Alphabet[i++] = 'K'; Alphabet[i++] = 'L';
			Alphabet[i++] = 'M'; Alphabet[i++] = 'N'; Alphabet[i++] = 'O'; Alphabet[i++] = 'P';
			Alphabet[i++] = 'Q'; Alphabet[i++] = 'R'; Alphabet[i++] = 'S'; Alphabet[i++] = 'T';
			Alphabet[i++] = 'U'; Alphabet[i++] = 'V'; Alphabet[i++] = 'W'; Alphabet[i++] = 'X';
			Alphabet[i++] = 'Y'; Alphabet[i++] = 'Z'; Alphabet[i++] = 'a'; Alphabet[i++] = 'b';
			Alphabet[i++] = 'c'; Alphabet[i++] = 'd'; Alphabet[i++] = 'e'; Alphabet[i++] = 'f';
			Alphabet[i++] = 'g'; Alphabet[i++] = 'h'; Alphabet[i++] = 'i'; Alphabet[i++] = 'j';
			Alphabet[i++] = 'k'; Alphabet[i++] = 'l'; Alphabet[i++] = 'm'; Alphabet[i++] = 'n';
			Alphabet[i++] = 'o'; Alphabet[i++] = 'p'; Alphabet[i++] = 'q'; Alphabet[i++] = 'r';
			Alphabet[i++] = 's'; Alphabet[i++] = 't'; Alphabet[i++] = 'u'; Alphabet[i++] = 'v';
			Alphabet[i++] = 'w'; Alphabet[i++] = 'x'; Alphabet[i++] = 'y'; Alphabet[i++] = 'z';
			Alphabet[i++] = '0'; Alphabet[i++] = '1'; Alphabet[i++] = '2'; Alphabet[i++] = '3';
			Alphabet[i++] = '4'; Alphabet[i++] = '5'; Alphabet[i++] = '6'; Alphabet[i++] = '7';
			Alphabet[i++] = '8'; Alphabet[i++] = '9'; Alphabet[i++] = '+'; Alphabet[i++] = '/';
		}

		private DataStream source;


		/// <summary>
		/// Holds a full refill: 196608 input bytes give 65536 groups, or 262144 characters, plus 2
		/// break bytes per 19 groups (under 7000) and at most 4 padded characters.
		/// </summary>
		private byte[] output = new byte[0x50000];

		private int readPos = 0;

		private int writePos = 0;
		private byte[] leftover = new byte[0];

		private int lineLength = 0;

		public Base64EncodingStream(DataStream a)
		{
			this.source = a;
		}

		/// <summary>
		/// Returns -1 only when not even the first byte is available, otherwise the count copied,
		/// which falls short of len once the encoder runs dry; an IOException after the first byte
		/// ends the copy and keeps what was gathered.
		/// </summary>
		public override int NQ(byte[] b, int off, int len)
		{
			int rb = this.ud();

			if (rb == -1)
			{
				return -1;
			}

			b[off] = (byte)rb;
			int neededBytes;
			neededBytes = 1;
			try
			{
				for (; neededBytes < len; neededBytes++)
				{
					rb = this.ud();
					if (rb == -1)
					{
						break;
					}
					b[off + neededBytes] = (byte)rb;
				}
			}
			catch (IOException)
			{
			}
			return neededBytes;
		}

		public override int rG(byte[] buf)
		{
			return this.NQ(buf, 0, buf.Length);
		}

		public override int ud()
		{
			if (this.readPos >= this.writePos)
			{
				this.FillOutput();
				if (this.writePos == 0)
				{
					return -1;
				}
			}

			return this.output[this.readPos++];
		}
		public override void uZ()
		{
			this.source.uZ();
		}

		private void FillOutput()
		{
			byte[] binary = new byte[196608];
			Array.Copy(leftover, 0, binary, 0, leftover.Length);

			int numBytes = source.NQ(binary, leftover.Length, binary.Length - leftover.Length);

			// A negative count from the source counts as zero new bytes, so carried bytes are
			// still encoded at the end of input.
			int numBinaryBytes = (numBytes < 0 ? 0 : numBytes) + leftover.Length;

			int modDiv3;
			int thridDiv3;
			this.readPos = this.writePos = 0;
			thridDiv3 = numBinaryBytes / 3;

			modDiv3 = numBinaryBytes % 3;
			leftover = new byte[modDiv3];

			Array.Copy(binary, numBinaryBytes - leftover.Length, leftover, 0, leftover.Length);

			for (int pbb = 0; pbb < thridDiv3; pbb++)
			{
				int ch = pbb * 3;

				// Each 3-byte group becomes four 6-bit indexes into Alphabet; e.g. 0x4D 0x61 0x6E
				// gives 19, 22, 5, 46, which is "TWFu".
				output[this.writePos++] = (byte)Alphabet[((byte)binary[ch] >> 2) & 0x3f];
				output[this.writePos++] = (byte)Alphabet[((binary[ch] << 4) & 0x30) + (((byte)binary[ch + 1] >> 4) & 0x0f)];
				output[this.writePos++] = (byte)Alphabet[((binary[ch + 1] << 2) & 0x3c) + (((byte)binary[ch + 2] >> 6) & 0x03)];
				output[this.writePos++] = (byte)Alphabet[binary[ch + 2] & 0x3f];

				lineLength += 4;

				// 76 characters is 19 groups; the break bytes come from EmptyBytes.L[0] and
				// EmptyBytes.K[0].
				if (lineLength == 0x4c)
				{
					output[this.writePos++] = (byte)EmptyBytes.L[0];
					output[this.writePos++] = (byte)EmptyBytes.K[0];
					lineLength = 0;
				}
			}

			// The padded tail is only written when fewer than 3 bytes are in hand, as when the
			// source has no more data and 1 or 2 bytes remain; one byte 0x4D gives indexes 19 and
			// 16 plus two pad bytes.
			if (numBinaryBytes < 3 && leftover.Length != 0)
			{
				if (leftover.Length == 1)
				{
					this.output[this.writePos++] = (byte)Alphabet[((byte)leftover[0] >> 2) & 0x3f];
					this.output[this.writePos++] = (byte)Alphabet[(leftover[0] << 4) & 0x30];
					this.output[this.writePos++] = 0x3d;
					this.output[this.writePos++] = 0x3d;

				}
				else if (leftover.Length == 2)
				{
					this.output[this.writePos++] = (byte)Alphabet[((byte)leftover[0] >> 2) & 0x3f];
					this.output[this.writePos++] = (byte)Alphabet[((leftover[0] << 4) & 0x30) + (((byte)leftover[1] >> 4) & 0x0f)];
					this.output[this.writePos++] = (byte)Alphabet[(leftover[1] << 2) & 0x3c];
					this.output[this.writePos++] = 0x3d;
				}

				leftover = new byte[0];

				this.lineLength += 4;

				if (this.lineLength == 0x4c)
				{
					this.output[this.writePos++] = (byte)EmptyBytes.L[0];
					this.output[this.writePos++] = (byte)EmptyBytes.K[0];
					this.lineLength = 0;
				}
			}
		}
	}
}
