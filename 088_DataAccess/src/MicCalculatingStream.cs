/*
 * Reads a source stream while computing a message integrity check over a header block followed by
 * every byte read. The constructor hashes the headers and preloads them into buffer, so readers
 * receive them before the source data; FillBuffer hashes each chunk as it arrives. When the source
 * ends, Complete finalizes the hash once and, if MDN details were set, writes an XML descriptor
 * holding the MIC. GetMic returns the hash text plus the algorithm name, or an empty string before
 * that.
 */
using System;

namespace DataAccess
{
	internal sealed class MicCalculatingStream : DataStream
	{
		/// <summary>
		/// Hash selector: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512; any other
		/// value leaves hasher and hash null.
		/// </summary>
		private int algorithm;

		private int position;

		/// <summary>
		/// Count of valid bytes in buffer; a value of zero or below after a refill marks the end of
		/// the source.
		/// </summary>
		private int length;

		private bool finished;

		private byte[] buffer = new byte[65536];

		private byte[] hash;

		private DataStream source;

		private HashComputer hasher;

		private string mdnPath = "";

		private string mdnOptions = "";

		private string mdnFile = "";

		private string customData = "";

		public MicCalculatingStream(DataStream stream, string headers, int hashAlgorithm)
		{
			source = stream;
			algorithm = hashAlgorithm;
			InitializeHash();

			// Non-empty headers are made to end in a blank line: "A: b" gets CRLF CRLF added and
			// "A: b" plus CRLF gets one more CRLF; empty headers add nothing.
			if (headers.Length > 0 && !headers.EndsWith("\r\n\r\n", StringComparison.Ordinal))
			{
				if (headers.EndsWith("\r\n", StringComparison.Ordinal))
				{
					headers += "\r\n";
				}
				else
				{
					headers += "\r\n\r\n";
				}
			}

			byte[] headerBytes = StringUtil2.xu(headers);
			UpdateHash(headerBytes);
			ArrayUtil.C(headerBytes, 0, buffer, 0, headerBytes.Length);
			length = headerBytes.Length;
		}

		public void SetMdnDetails(string path, string options, string file, string data)
		{
			mdnPath = path;
			mdnOptions = options;
			mdnFile = file;
			customData = data;
		}

		public byte[] GetHash()
		{
			return hash;
		}

		public byte[] GetHashCopy()
		{
			if (hash != null)
			{
				byte[] bytes = StringUtil2.x(hash, false);
				return bytes;
			}
			return null;
		}

		public override int ReadByte()
		{
			if (position >= length)
			{
				FillBuffer();
			}

			if (length <= 0)
			{
				return -1;
			}

			return buffer[position++] & 255;
		}

		public override int Read(byte[] data)
		{
			return Read(data, 0, data.Length);
		}

		/// <summary>
		/// Returns -1 only when no byte is available at all; otherwise it copies up to count bytes,
		/// refilling from the source as needed, and returns the number copied.
		/// </summary>
		public override int Read(byte[] data, int offset, int count)
		{
			int value = ReadByte();
			if (value == -1)
			{
				return -1;
			}
			data[offset] = (byte)value;
			int total = 1;
			while (total < count)
			{
				if (position >= length)
				{
					FillBuffer();
				}

				if (length <= 0)
				{
					break;
				}
				int chunk = Math.Min(count - total, length - position);
				DictionaryUtil.C(buffer, position, data, offset + total, chunk);
				total += chunk;
				position += chunk;
			}
			return total;
		}

		public override int Available()
		{
			return source.Available();
		}

		public override void Close()
		{
			source.Close();
		}

		/// <summary>
		/// End of source triggers Complete; repeated end-of-source reads do no harm because
		/// Complete runs only once.
		/// </summary>
		private void FillBuffer()
		{
			length = source.Read(buffer, 0, buffer.Length);
			position = 0;
			if (length <= 0)
			{
				Complete();
			}
			else
			{
				UpdateHashRange(buffer, 0, length);
			}
		}

		private void InitializeHash()
		{
			try
			{
				// md5 is not created while EmptyBytes.hmp is set, which leaves algorithm 2 without
				// a hasher.
				if (algorithm == 2 && !EmptyBytes.hmp)
				{
					hasher = new HashComputer("md5");
				}
				if (algorithm == 1)
				{
					hasher = new HashComputer("sha1");
				}
				if (algorithm == 4)
				{
					hasher = new HashComputer("sha-256");
				}
				if (algorithm == 5)
				{
					hasher = new HashComputer("sha-384");
				}
				if (algorithm == 6)
				{
					hasher = new HashComputer("sha-512");
				}
				if (algorithm == 3)
				{
					hasher = new HashComputer("sha-224");
				}
				if (hasher != null)
				{
					hasher.Initialize();
				}
			}
			catch (Exception ex)
			{
				throw new EdiException(10220, "Unknown crypto error: " + EdiException.J(ex));
			}
		}

		private void UpdateHash(byte[] data)
		{
			if (hasher != null)
			{
				hasher.Update(data);
			}
		}

		private void UpdateHashRange(byte[] data, int offset, int count)
		{
			if (hasher != null)
			{
				hasher.UpdateRange(data, offset, count);
			}
		}

		private void Complete()
		{
			if (finished)
			{
				return;
			}
			finished = true;
			if (hasher != null)
			{
				hash = hasher.Finish();
			}
			// With an MDN path set, the MIC, MDN options and any custom data go as XML to the file
			// given by mdnPath and mdnFile. IO errors become EdiException 10614, and uZ is called
			// on the stream in every case.
			if (!mdnPath.Equals(""))
			{
				TextBuffer2 descriptor = new TextBuffer2();
				descriptor.Py("<AsyncMDNVerificationData>\n");
				descriptor.Py("<OriginalContentMIC>" + GetMic() + "</OriginalContentMIC>\n");
				descriptor.Py("<OriginalMDNOptions>" + mdnOptions + "</OriginalMDNOptions>\n");
				if (!StringUtil2.TQ(customData))
				{
					descriptor.Py("<CustomData>" + customData + "</CustomData>\n");
				}
				descriptor.Py("</AsyncMDNVerificationData>\n");
				TempFile dao = new TempFile(mdnPath, mdnFile);
				byte[] content = StringUtil2.xu(descriptor.S());
				FileByteStream output = null;
				try
				{
					output = new FileByteStream(dao);
					output.Nu(content, 0, content.Length);
				}
				catch (System.IO.IOException ex)
				{
					throw new EdiException(ex, 10614, EdiException.J(ex));
				}
				finally
				{
					try
					{
						output?.uZ();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Example: algorithm 4 gives the xh text of the hash followed by ", sha-256" and CRLF; an
		/// unlisted algorithm yields the hash text alone.
		/// </summary>
		public string GetMic()
		{
			string mic = "";
			if (hash != null)
			{
				mic += StringUtil2.xh(GetHashCopy());
				if (algorithm == 2)
				{
					mic += ", md5\r\n";
				}
				else if (algorithm == 1)
				{
					mic += ", sha1\r\n";
				}
				else if (algorithm == 4)
				{
					mic += ", sha-256\r\n";
				}
				else if (algorithm == 5)
				{
					mic += ", sha-384\r\n";
				}
				else if (algorithm == 6)
				{
					mic += ", sha-512\r\n";
				}
				else if (algorithm == 3)
				{
					mic += ", sha-224\r\n";
				}
			}
			return mic;
		}
	}
}
