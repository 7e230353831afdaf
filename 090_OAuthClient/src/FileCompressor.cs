/*
 * Compresses one source file or stream into an archive and extracts entries back out, in one of
 * two modes chosen by SetMode. Mode 0 goes through ArchiveWriter and ArchiveReader, and mode 1
 * goes through the LzwCodec stream codec below. Extraction runs HasNextEntry, Prepare and
 * DecompressNext in a loop: Prepare fills comment, targetName, sourceName and compressedSize from
 * the current entry, and DecompressNext writes that entry out and advances entryIndex.
 * EnsureReader creates the reader lazily from gnw, the file C or archiveData, and ResetArchive and
 * Cleanup drop it. LzwCodec.Decompress pulls its variable-width codes through BitBuffer.
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;

namespace OAuthClient
{
	internal sealed class FileCompressor : ArchiveStreamBase, IReadableBuffer
	{
		/// <summary>
		/// Zero-based count of entries already decompressed from the current reader; it is reset
		/// when EnsureReader runs with no reader, passed to P and x, and used to number default
		/// output names.
		/// </summary>
		private int entryIndex;
		/// <summary>
		/// Set once Prepare has read the current entry's header or derived the mode 1 names;
		/// DecompressNext clears it so the next Prepare reads the following entry.
		/// </summary>
		private bool prepared;
		private ArchiveReader reader;
		/// <summary>
		/// 0 selects the archive writer/reader path and 1 the LzwCodec path; SetMode ignores any
		/// other value.
		/// </summary>
		private int mode;
		private DataStream sourceStream;
		/// <summary>
		/// In-memory archive, used as the third input source when gnw is null and C is empty;
		/// ResetArchive clears it.
		/// </summary>
		private byte[] archiveData;
		/// <summary>
		/// When set, Prepare replaces a stored entry name for which StringUtil.al is true with
		/// GetDefaultTargetName.
		/// </summary>
		private bool suggestName;
		/// <summary>
		/// Filled from reader.M() in Prepare and returned through SizeHelper.g.
		/// </summary>
		private long compressedSize;
		private string comment = "";
		private string targetName = "";
		private string sourceName = "";

		/// <summary>
		/// The listener is kept in gny only when it implements IFileSource; gny is later handed to
		/// LzwCodec as the progress receiver.
		/// </summary>
		public FileCompressor(object listener, object owner) : base(owner)
		{
			if (listener is IFileSource) gny = (IFileSource) listener;
		}

		protected internal string prefix = "";

		/// <summary>
		/// Compress passes this object to ArchiveWriter only when d is true; otherwise Compress
		/// calls c itself with null data after each chunk. A nonzero offset is first folded away
		/// through StringUtil.P, because c takes no offset argument.
		/// </summary>
		public void ReadBuffer(byte[] data, int offset, int count)
		{
			if (offset != 0)
			{
				data = StringUtil.P(data, offset, count);
			}
			c(data, count, C, I);
		}

		public void SetTargetName(string name)
		{
			if (u()) M(125, "Component is busy.");
			targetName = LF(name);
		}

		public string GetSourceName()
		{
			return sourceName;
		}

		public void SetSourceName(string name)
		{
			if (q == 2) M(125, "Component is busy.");
			sourceName = o(name);
		}

		/// <summary>
		/// Once an entry is prepared, the size comes from the reader; otherwise it falls back to
		/// the source file on disk, and -1 is returned when FileInfoPath.q() is false.
		/// </summary>
		public long GetUncompressedSize()
		{
			if (prepared && reader != null) return reader.P();
			FileInfoPath file = new FileInfoPath(GetSourceName());
			if (file.q()) return file.k(); else return -1;
		}

		public void SetMode(int value)
		{
			if (value == 0 || value == 1) mode = value;
		}

		/// <summary>
		/// Input precedence is gnw, then the file C, then archiveData. When none is present, reader
		/// stays null and HasNextEntry reports no entries. If an IOException arises after reader
		/// was assigned, An() is called on it before the exception is rethrown wrapped in
		/// CryptoException.
		/// </summary>
		private void EnsureReader()
		{
			if (reader == null)
			{
				try
				{
					if (gnw != null)
					{
						reader = new ArchiveReader(gnw);
						reader.t(gnt);
					}
					else if (C.Length > 0) reader = new ArchiveReader(new FileReaderStream(C));
					else if (archiveData != null && archiveData.Length != 0) reader = new ArchiveReader(new ByteArraySource(archiveData));
				}
				catch (System.IO.IOException ex)
				{
					if (reader != null) 
					{
						try
						{
							reader.An();
						}
						catch (System.IO.IOException) 
						{
						}
					}

					throw new CryptoException(ex);
				}

				// This runs whenever reader was null on entry, even if no source was available, so
				// repeated calls on an open reader keep the current position.
				entryIndex = 0;
				prepared = false;
			}
		}

		/// <summary>
		/// A CryptoException from EnsureReader is swallowed, so a missing or unreadable archive
		/// leaves reader null and this returns false instead of throwing.
		/// </summary>
		public bool HasNextEntry()
		{
			try
			{
				if (reader == null) EnsureReader();
			}
			catch (CryptoException)
			{
			}

			if (reader == null || ((IEndOfStream) reader).c()) return false;
			return reader.c();
		}

		/// <summary>
		/// Each option name is both getter and setter: when option.P() is true the current value is
		/// returned as a string; otherwise the value is stored and "" is returned.
		/// FileDecompressedSize has only the getter, so a set falls through to base.GetOption, as
		/// unknown names do.
		/// </summary>
		protected internal override string GetOption(SettingReader option)
		{
			if (option.a("writetoprogressevent"))
			{
				if (option.P())
				{
					return Convert.ToString(sj());
				}
				else
				{
					S(option.l());
					return "";
				}
			}
			else if (option.a("FileComment"))
			{
				if (option.P())
				{
					return comment;
				}
				else
				{
					comment = option.H();
					return "";
				}
			}
			else if (option.a("FileDecompressedSize"))
			{
				if (option.P())
				{
					return Convert.ToString(GetUncompressedSize());
				}
			}
			else if (option.a("SuggestCompressedName"))
			{
				if (option.P())
				{
					return Convert.ToString(suggestName);
				}
				else
				{
					suggestName = option.l();
					return "";
				}
			}
			return base.GetOption(option);
		}


		/// <summary>
		/// The base reset runs first, then archiveData and the reader are dropped; the finally
		/// clears reader even when An() throws, so the next EnsureReader builds a fresh one.
		/// </summary>
		public override void ResetArchive(string value)
		{
			base.ResetArchive(value);
			archiveData = null;
			if (reader != null)
			{
				try
				{
					reader.An();
				}
				catch (System.IO.IOException ex)
				{
					throw new CryptoException(ex);
				}
				finally 
				{
					reader = null;
				}
			}
		}

		/// <summary>
		/// n is appended unless the path is empty or already ends in a slash or backslash; for
		/// example "out" becomes "out" + n, while "out/" is kept as it is. IsDirectoryPath tests
		/// the raw argument, not the o() result.
		/// </summary>
		public void SetPrefix(string path)
		{
			prefix = o(path);
			if (!(path.Equals("") || IsDirectoryPath(path)))
			{
				prefix += n;
			}
		}

		/// <summary>
		/// An empty string gives false; only the final character is examined.
		/// </summary>
		protected internal bool IsDirectoryPath(string path)
		{
			if (path.Length == 0) return false;
			char last = path[path.Length - 1];
			return (last == '/' || last == '\\');
		}

		public long GetCompressedSize()
		{
			return SizeHelper.g(compressedSize);
		}

		public void SetSourceStream(DataStream stream)
		{
			sourceStream = stream;
		}

		/// <summary>
		/// Mode 1 goes straight to CompressLzw and skips the busy check and the IC() gate.
		/// Otherwise the source (sourceStream, or the file sourceName) is copied in chunks of
		/// ArchiveStreamBase.T bytes into an ArchiveWriter built on y or on a new file sink for C.
		/// Any exception makes it call An() on whatever was opened, ignoring errors, and then
		/// passes the exception to F; the finally resets q to 1 on every exit.
		/// </summary>
		public void Compress()
		{
			if (mode == 1)
			{
				CompressLzw();
				return;
			}

			if (u()) M(125, "Component is busy.");
			DataStream output = y;
			ArchiveWriter writer = null;
			DataStream source = sourceStream;
			try
			{
				if (!IC()) return;
				// With a caller-supplied stream the EU() path of C is compared against "", so in
				// practice only file sources are checked against the archive path.
				if (!C.Equals("") && new FileInfoPath(C).EU().Equals(source == null ? new FileInfoPath(sourceName).EU() : ""))
				{
					M(112, "File cannot be compressed to itself.");
				}

				// P is called with index 0 and may set cancel[0], which ends Compress before any
				// output is opened.
				bool[] cancel = new bool[1];
				P(0, cancel);
				if (cancel[0]) return;
				// goc receives the input length used as the progress total; a stream whose vz()
				// throws gives 0.
				if (source == null) goc = new FileInfoPath(sourceName).k();
				else
				{
					try
					{
						goc = source.vz();
					}
					catch (System.Exception)
					{
						goc = 0;
					}
				}
					
				// q stays 2 for the whole copy, and SetSourceName checks for that value.
				q = 2;
				// When y was not supplied and C is empty, output stays null and the writer is
				// built on null.
				if (output == null) output = C.Equals("") ? null : new FileByteSink(C);
				writer = new ArchiveWriter(output, w, (d ? (IReadableBuffer) this : null));
				if (source == null) source = new FileReaderStream(sourceName);
				if (targetName.Equals("")) targetName = GetDefaultTargetName();
				writer.j(comment);
				writer.i(targetName);
				if (sourceStream == null) writer.V(new FileInfoPath(sourceName).F());
				writer.g(gob);
				byte[] buffer = new byte[ArchiveStreamBase.T];
				int read;
				while ((read = source.mT(buffer, 0, ArchiveStreamBase.T)) > 0 && !h)
				{
					I += read;
					if (!d) c(null, 0, C, I);
					writer.ms(buffer, 0, read);
					Ts(0);
				}

				source.An();
				writer.An();
				// output has An() called here only when this method created it (y was null) or
				// when L is set.
				if (y == null || L) output.An();
				// remove the compressed archive
				// because the operation was cancelled
				if (h && k)
				{
					new FileInfoPath(C).N();
					h = false;
				}
				q = 1;
				x(0);
				Ts(0);
				return;
			}
			catch (System.Exception ex)
			{
				// Errors while calling An() are ignored so that F receives the original exception.
				try
				{
					if (source != null)
					{
						source.An();
					}
					if (writer != null)
					{
						writer.An();
					}
					if (output != null)
					{
						output.An();
					}
					if (reader != null)
					{
						reader.An();
					}
				}
				catch (System.Exception)
				{
				}

				F(ex);
				return;
			}
			finally 
			{
				q = 1;
			}
		}

		/// <summary>
		/// Uses y, or a new sink for C, and sourceStream, or the file sourceName; an open failure
		/// becomes code 112 or 111. LzwCodec.Compress then runs with gny as receiver and goc as the
		/// percent total. Both streams get An() in the finally, including a caller-supplied y or
		/// sourceStream, and codec IOExceptions become code 150.
		/// </summary>
		private void CompressLzw()
		{
			DataStream output = y;
			if (output == null)
			{
				try
				{
					output = new FileByteSink(C);
				}
				catch (System.IO.IOException)
				{
					throw new CryptoException(112, "Unable to write to specified archive file.");
				}
			}

			DataStream source = sourceStream;
			if (source == null)
			{
				try
				{
					source = new FileReaderStream(sourceName);
				}
				catch (System.IO.IOException)
				{
					throw new CryptoException(111, "File " + sourceName + " not found.");
				}
			}

			try
			{
				try
				{
					goc = source.vz();
				}
				catch (System.Exception)
				{
					goc = 0;
				}

				LzwCodec.Compress(source, output, gny, goc);
			}
			catch (System.IO.IOException ex)
			{
				throw new CryptoException(150, ex.Message);
			}
			finally
			{
				try
				{
					if (output != null) output.An();
					if (source != null) source.An();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}

		/// <summary>
		/// Mode 1 decodes the whole input once through DecompressLzw. Otherwise entries are
		/// prepared and written until HasNextEntry is false. A CryptoException with code 102 after
		/// at least one entry was written is passed to E as code 154 and not rethrown, so bytes
		/// that follow the last valid entry do not fail the extraction.
		/// </summary>
		public void Extract()
		{
			((ConfigBase) this).P();
			if (mode == 1)
			{
				DecompressLzw();
				return;
			}
			
			EnsureReader();
			((ConfigBase) this).P();
			try
			{
				while (HasNextEntry())
				{
					Prepare();
					DecompressNext();
				}
			}
			catch (CryptoException ex)
			{
				if (entryIndex > 0 && ex.H() == 102)
				{
					E("Trailing garbage data detected.", 154, entryIndex, "");
				}
				else throw ex;
			}

			try
			{
				if (reader != null) reader.An();
			}
			catch (System.IO.IOException)
			{
			}
		}

		/// <summary>
		/// Writes one entry. Prepare loads its header, and P may set skip. If not skipped, S writes
		/// the reader's data to prefix + sourceName. When the entry is skipped or S returns false,
		/// the entry is still drained so the reader is positioned at the next entry. Only when h is
		/// false are eT and x called on the reader and entryIndex advanced; prepared is then
		/// cleared.
		/// </summary>
		public void DecompressNext()
		{
			h = false;
			if (u()) M(125, "Component is busy.");
			if (Equals(gnw, null))
			{
				if (Equals(C, ""))
				{
					if (archiveData == null || archiveData.Length == 0)
					{
						M(119, "A valid archive stream or filename must be specified.");
					}
				}
			}

			if (mode == 1)
			{
				DecompressLzw();
				return;
			}

			try
			{
				I = 0;
				// goc takes the length of the file C even when the data comes from gnw or
				// archiveData.
				goc = new FileInfoPath(C).k();
				EnsureReader();
				Prepare();
				q = 3;
				bool[] skip = new bool[1];
				P(entryIndex, skip);
				if (skip[0])
				{
					DrainStream((DataStream) reader, 0);
				}
				else
				{
					if (!prefix.Equals("")) new FileInfoPath(prefix).EN();
					string path = prefix.Length > 0 ? prefix + sourceName : sourceName;
					if (!S(path, targetName, (DataStream) reader, reader.M(), 0, false, (DataStream) null))
					{
						DrainStream((DataStream) reader, 0);
					}
				}

				if (!h)
				{
					reader.eT();
					reader.x();
					x(entryIndex++);
					Ts(0);
				}

				q = 1;
				prepared = false;
			}
			catch (System.Exception ex)
			{
				try
				{
					if (reader != null) reader.An();
				}
				catch (System.Exception)
				{
				}

				F(ex);
				return;
			}
			finally
			{
				// q ends at 0 here, while Compress leaves it at 1.
				q = 0;
			}
		}

		private void DrainStream(DataStream stream, int offset)
		{
			byte[] buffer = new byte[ArchiveStreamBase.T];
			while (stream.mT(buffer, 0, buffer.Length) > 0 && !h)
			{
				I = ((ArchiveReader)(object) stream).Ih();
				Ts(0);
			}
		}

		/// <summary>
		/// Does nothing further while prepared is true. Mode 1 has no header, so names are derived
		/// instead: archiveData alone gives "temp.uncompressed"; if Lr(C) is "data.Z" the name
		/// becomes "data"; any other name gets ".uncompressed" appended. Both targetName and
		/// sourceName take that name. Mode 0 reads comment, name and size from the entry header. An
		/// IOException nulls reader so that the next call reopens.
		/// </summary>
		public void Prepare()
		{
			if (u()) M(125, "Component is busy.");
			if (Equals(gnw, null))
			{
				if (Equals(C, ""))
				{
					if (archiveData == null || archiveData.Length == 0)
					{
						M(119, "A valid archive filename must be specified.");
					}
				}
			}

			try
			{
				if (!prepared)
				{
					if (mode == 1)
					{
						string name = "";
						if (C.Equals(""))
						{
							if (archiveData == null || archiveData.Length == 0)
							{
								// With no C and no archiveData, prepared stays false and the names
								// are left unchanged.
								return;
							}

							name = "temp.uncompressed";
						}
						else
						{
							name = Lr(C);
							if (name.EndsWith(".Z", StringComparison.Ordinal))
							{
								name = StringUtil.c(name, 0, name.LastIndexOf(".Z", StringComparison.Ordinal));
							}
							else name += ".uncompressed";
						}

						targetName = name;
						sourceName = name;
						prepared = true;
						return;
					}

					EnsureReader();
					if (HasNextEntry())
					{
						reader.eb(w);
						reader.H();
						comment = reader.S();
						targetName = reader.g();
						if (StringUtil.al(targetName) && suggestName) targetName = GetDefaultTargetName();
						// sourceName is derived after targetName is set, so it is Lr(targetName)
						// whenever targetName is non-empty.
						sourceName = GetDefaultSourceName();
						compressedSize = reader.M();
					}

					prepared = true;
				}
			}
			catch (System.IO.IOException ex)
			{
				try
				{
					if (reader != null) reader.An();
				}
				catch (System.IO.IOException)
				{
				}

				reader = null;
				throw new CryptoException(ex);
			}
		}

		/// <summary>
		/// Precedence is sourceName, then C without a trailing .gz (checked case-insensitively, and
		/// only when C is longer than 4 characters), then C + ".zipped". For example, C = "log.GZ"
		/// with no sourceName gives "log".
		/// </summary>
		private string GetDefaultTargetName()
		{
			string name = C + ".zipped";
			if (!sourceName.Equals("")) name = sourceName;
			else if (C.Length > 4 && C.ToLower(CultureInfo.InvariantCulture).EndsWith(".gz", StringComparison.Ordinal))
			{
				name = StringUtil.c(C, 0, C.Length - 3);
			}

			return Lr(name);
		}

		/// <summary>
		/// Precedence is targetName, then C without .gz plus "." + entryIndex for entries after the
		/// first, then C + "." + entryIndex + ".unzipped". For example, C = "ab.gz" with an empty
		/// targetName gives "ab" for entry 0 and "ab.2" for entry 2.
		/// </summary>
		private string GetDefaultSourceName()
		{
			string name = C + "." + Convert.ToString(entryIndex) + ".unzipped";
			if (!targetName.Equals("")) name = targetName;
			else if (C.Length > 4 && C.ToLower(CultureInfo.InvariantCulture).EndsWith(".gz", StringComparison.Ordinal))
			{
				name = StringUtil.c(C, 0, C.Length - 3) + (entryIndex > 0 ? "." + Convert.ToString(entryIndex) : "");
			}

			name = Lr(name);
			return name;
		}

		/// <summary>
		/// Input precedence is gnw, then the file C, then archiveData; gnw has An() skipped when
		/// gnt is false. Output goes to prefix + sourceName, which Prepare fills in when q is not
		/// 1. An IOException while opening either stream is reported as code 119 naming the archive
		/// file.
		/// </summary>
		private void DecompressLzw()
		{
			if (u()) M(125, "Component is busy.");
			if (C.Equals(""))
			{
				if (archiveData == null || archiveData.Length == 0)
				{
					M(119, "A valid archive filename must be specified.");
				}
			}

			if (q != 1) Prepare();
			DataStream input = null;
			DataStream output = null;
			bool closeInput = true;
			try
			{
				if (gnw != null)
				{
					input = gnw;
					closeInput = gnt;
				}
				else if (!C.Equals("")) input = new FileReaderStream(C);
				else input = new ByteArraySource(archiveData);
				output = new FileByteSink(prefix + sourceName);
			}
			catch (System.IO.IOException)
			{
				throw new CryptoException(119, "Archive file " + C + " was not found.");
			}
			try
			{
				try
				{
					goc = input.vz();
				}
				catch (System.Exception)
				{
					goc = 0;
				}

				LzwCodec.Decompress(input, output, gny, goc);
			}
			catch (System.IO.IOException ex)
			{
				throw new CryptoException(ex);
			}
			finally
			{
				try
				{
					if (closeInput && input != null) input.An();
					if (output != null) output.An();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}

		/// <summary>
		/// reader is cleared in the finally even when An() throws; that exception is rethrown as
		/// CryptoException.
		/// </summary>
		protected internal override void Cleanup()
		{
			if (reader != null)
			{
				try
				{
					reader.An();
				}
				catch (System.Exception ex)
				{
					throw new CryptoException(ex);
				}
				finally 
				{
					reader = null;
				}
			}
		}
	}

	/// <summary>
	/// Stream LZW codec. Compress writes the bytes 31, 157 and 144, then codes of 9 up to 16 bits
	/// packed least significant bit first. Decompress requires those first two bytes and reads
	/// codes back through BitBuffer.
	/// </summary>
	internal sealed class LzwCodec
	{
		/// <summary>
		/// The dictionary is an open-addressed table of 69019 slots keyed by (next byte, prefix
		/// code), with -1 marking empty slots in hashKeys. Codes start at 257, and tableFull stops
		/// new entries once 16 bits are exhausted. The flag byte 144 sets bit 7 (block mode) and a
		/// maximum width of 16, which Decompress reads from the header.
		/// </summary>
		public static void Compress(DataStream input, DataStream output, IDataReceiver receiver, long total)
		{
			output.KJ(31);
			output.KJ(157); // Magic numbers.
			output.KJ(144); // Flags.

			int bits, maxCode, nextCode;
			bool tableFull;
			long bytesRead, shifted, accumulator;
			int bitCount, prefixCode, value;
			byte[] chunk;
			int[] hashKeys = new int[69019];
			int[] hashCodes = new int[69019];
			for (int index = 0; index < 69019; index++)
			{
				hashKeys[index] = -1;
			}

			bits = 9; // Start at 9 bits/code.
			maxCode = 1 << bits;
			nextCode = 257; // First free entry.
			tableFull = false; // flag indicating max code limit has been reached.
			bytesRead = 0;
			shifted = 0;
			accumulator = 0; // byte accumulator
			bitCount = 0;
			prefixCode = 0;
			while ((value = input.AQ()) != -1)
			{
				short current = (short)(value & (0xff));
				bytesRead++;
				// First character is always output "as-is"
				if (bytesRead <= 1)
				{
					// Seed "last" index.
					prefixCode = current;
				}
				else
				{
					// If the max code has been reached, reset the bits boolean and
					// increment the bit size. If all bits have been used up through
					// 16 bits, set reset since this is the max the algorithm allows.
					if (!tableFull && nextCode > maxCode)
					{
						// At 16 bits, maxCode becomes 65535 rather than 65536. For example, bits
						// grows 9→10 when nextCode reaches 513, and after 15→16 the next overflow
						// sets tableFull.
						if (bits < 16)
						{
							if (++bits >= 16)
							{
								maxCode = (1 << bits) - 1;
							}
							else
							{
								maxCode = (1 << bits);
							}
						}
						else
						{
							tableFull = true;
						}
					}

					int hash = (current << 8) ^ prefixCode; // NB. This only works for 16 bit codes or better

					// Now we've read secondary character, look up 2-byte code in dictionary computed from (first character,new character).
					int key = (current << 16) | (prefixCode & 0xffff);

					// Lookup in hash.
					int entry = hashKeys[hash];

					if (entry != -1 && entry != key)
					{
						int step = 69019 - hash - 1; // guaranteed to be a decent secondary hash step length
						int probe;
						do
						{
							if ((hash -= step) < 0) hash += 69019;
							probe = hashKeys[hash];
							entry = probe;
						}
						while (probe != key && entry != -1);
					}

					// If no match, add outfile, output the code associated with the previous code.
					if (entry == -1)
					{
						// On a miss, the previous prefix code is ORed into the accumulator above
						// the bitCount bits already held. When more than 32 bits are pending, the
						// low 32 bits go out as four bytes and are shifted away; for example, 27
						// held bits plus a 9-bit code gives 36, so 4 bytes are written and 4 bits
						// remain.
						shifted = (long)prefixCode << bitCount;
						accumulator |= shifted;
						bitCount += bits;
						if (bitCount > 32)
						{
							chunk = ToBytes(accumulator);
							if (receiver != null)
							{
								// The percentage is 100 * bytesRead / total, or 0 when total is 0;
								// for example, 500 of 2000 bytes gives 25.
								int percent = 0;
								if (total != 0)
								{
									percent = (int)(100 * bytesRead / total);
								}

								receiver.wU(chunk, "", bytesRead, percent);
							}

							output.ms(chunk, 0, chunk.Length);
							accumulator >>= 32;
							bitCount -= 32;
						}

						// The new pair goes into the empty slot where the probe stopped, unless
						// the table is full; current then becomes the next prefix.
						if (!tableFull)
						{
							hashKeys[hash] = key;
							hashCodes[hash] = nextCode++;
						}

						prefixCode = current;
					}
					else
					{
						// Match found so look up in table to set index pointer for next pass.
						prefixCode = hashCodes[hash];
					}
				}
			}

			// dump remaining bits.
			if (bytesRead > 0)
			{
				// The code still in prefixCode is emitted last, using the same 32-bit flush rule.
				shifted = (long)prefixCode << bitCount;
				accumulator |= shifted;
				bitCount += bits;
				if (bitCount > 32)
				{
					chunk = ToBytes(accumulator);
					if (receiver != null)
					{
						int percent = 0;
						if (total != 0)
						{
							percent = (int)(100 * bytesRead / total);
						}

						receiver.wU(chunk, "", bytesRead, percent);
					}

					output.ms(chunk, 0, chunk.Length);
					accumulator >>= 32;
					bitCount -= 32;
				}

				// Leftover bits go out one byte at a time, at most four bytes; for example, 12
				// bits give two bytes.
				for (int count = 0; bitCount > 0 && count < 4; bitCount -= 8, count++)
				{
					byte last = (byte)(accumulator & (0xff));
					if (receiver != null)
					{
						int percent = 0;
						if (total != 0)
						{
							percent = (int)(100 * bytesRead / total);
						}

						receiver.wU(new byte[] { last }, "", bytesRead, percent);
					}

					output.KJ(last);
					accumulator >>= 8;
				}
			}
		}

		/// <summary>
		/// Returns the low 32 bits of value, least significant byte first; the caller shifts away
		/// what was taken.
		/// </summary>
		private static byte[] ToBytes(long value)
		{
			byte[] result = new byte[4];
			for (int index = 0; index < 4; index++)
			{
				byte current = (byte)(value & (0xff));
				result[index] = current;
				value >>= 8;
			}

			return result;
		}

		/// <summary>
		/// The two magic bytes must form 0x1f9d (31 * 256 + 157). In the header byte, bit 7 is
		/// block mode and the low five bits are the maximum width, which may not exceed 16; bits 5
		/// and 6 must be clear. A short read or any violation throws code 102. Codes are then
		/// expanded through a table of byte strings indexed by code.
		/// </summary>
		public static void Decompress(DataStream input, DataStream output, IDataReceiver receiver, long total)
		{
			// position counts the input bytes consumed, including the three header bytes, and
			// feeds the progress percentage.
			long position = 1L;
			int value = input.AQ();
			if (value < 0)
			{
				throw new CryptoException(102, "Unable to read magic number");
			}

			position++;
			int magic = (value & 0xff) << 8;
			value = input.AQ();
			if (value < 0)
			{
				throw new CryptoException(102, "Unable to read magic number");
			}

			if (magic + (value & 0xff) != 0x1f9d)
			{
				throw new CryptoException(102, "Invalid input magic number.");
			}

			position++;
			int header = input.AQ();
			if (header < 0)
			{
				throw new CryptoException(102, "Unable to read header");
			}
			bool blockMode = (header & 0x80) > 0; // 'block mode' flag.
			int maxBits = header & 0x1f; // max bits per code.
			if (maxBits > 16)
			{
				throw new CryptoException(102, "Data compressed with " + maxBits + " but can only handle 16.");
			}

			if ((header & 0x20) > 0)
			{
				throw new CryptoException(102, "Header extension bit set");
			}

			if ((header & 0x40) > 0)
			{
				throw new CryptoException(102, "Header bit 6 set");
			}

			int bits = 9; // current code bits.
			int maxCode = 511; // max code for current code bits.
			bool moreInput = true; // Flag indicating whether or not to read a new symbol.
			byte[] previous = null; // Previous code sequence we outputted.

			// Code stack.
			byte[][] table = new byte[1 << maxBits][]; // Stack to build code strings from.
			// In block mode, code 256 is reserved as the clear code, so new entries start at 257.
			int nextCode = blockMode ? 257 : 256; // First free new symbol.

			// Input Buffer.
			BitBuffer buffer = new BitBuffer();

			// Decompress stream.
			while (moreInput || buffer.AvailableBits() >= bits) // Loop while we have input or enough bits left for a code.
			{
				// If the next code would be over the limit, align to the code group and widen the code.
				if (nextCode > maxCode && bits < maxBits)
				{
					// bitPosition is rounded up to the next multiple of bits * 8 and consumed
					// bytes are compacted away; maxCode then doubles plus one, for example 511 →
					// 1023.
					buffer.AlignToCode(bits);
					buffer.Compact();
					bits++;
					maxCode = ((1 + maxCode) << 1) - 1;
				}

				// Read in a new block.
				int code;
				// A refill is tried when CanReadCode is true; a read of zero or less ends
				// moreInput, and the loop then runs only while whole codes remain.
				if (moreInput && buffer.CanReadCode(bits))
				{
					int read = buffer.FillBuffer(input);
					position += read > 0 ? read : 0;
					moreInput = read > 0;
				}

				// Check for remaining input.
				if (!moreInput && buffer.AvailableBits() < bits)
				{
					break;
				}

				code = buffer.ReadCode(bits); // Next code after string.
				// If this is a block mode decompression and a clear code is encountered.
				if (blockMode && code == 256)
				{
					// A clear code also aligns to a group boundary and resets table, width and
					// nextCode; previous becomes null, so the next code is decoded as a literal
					// byte.
					buffer.AlignToCode(bits);
					buffer.Compact();

					// Clear the code stack and reset state vars.
					table = new byte[1 << maxBits][];
					nextCode = 257;
					bits = 9;
					maxCode = 511;
					previous = null;
				}
				else
				{
					byte[] current = null; // Current code sequence we are reading.

					if (code > 255 && table[code] != null && table[code].Length > 0)
					{
						// If we already have this code on the stack, use it.
						current = table[code];
					}
					else if (previous != null && code > 255)
					{
						// The code is not yet on the stack, so it is the previous
						// string followed by its own first character.
						current = N(previous, previous[0]);
					}
					else
					{
						// Finally, base case, code == character.
						current = new byte[] { (byte)(code & 0xff) };
					}

					// Output our string.
					if (receiver != null)
					{
						int percent = 0;
						if (total != 0)
						{
							percent = (int)(100 * position / total);
						}

						receiver.wU(current, "", position, percent);
					}

					if (output != null)
					{
						output.KJ(current);
					}

					// Update the code string stack if not reset.
					if (previous != null && nextCode < table.Length)
					{
						table[nextCode++] = N(previous, current[0]);
					}

					// Update our previous state variable.
					previous = current;
				}
			}
		}

		/// <summary>
		/// Builds a new array one byte longer with value appended; source is left unchanged, so
		/// table strings are never shared and mutated.
		/// </summary>
		private static byte[] N(byte[] source, byte value)
		{
			byte[] result = new byte[source.Length + 1];
			for (int index = 0; index < source.Length; index++)
			{
				result[index] = source[index];
			}

			result[source.Length] = value;
			return result;
		}
	}

	/// <summary>
	/// Compression / decompression buffer.
	/// </summary>
	internal sealed class BitBuffer
	{
		/// <summary>
		/// Raw input window: the first bytesBuffered bytes are valid, and bitPosition is the next
		/// unread bit counted from buffer[0].
		/// </summary>
		internal byte[] buffer = new byte[64 * 1024]; // Input buffer.
		internal int bitPosition;
		internal int bytesBuffered;

		/// <summary>
		/// Moves the unread bytes to the front and keeps only the bit offset inside the first byte.
		/// For example, bitPosition 21 with 10 bytes buffered shifts from byte 2, leaving 8 bytes
		/// and bitPosition 5.
		/// </summary>
		public void Compact()
		{
			int offset = bitPosition / 8;
			bytesBuffered -= offset;
			BufferCopier.H(buffer, offset, buffer, 0, bytesBuffered);
			bitPosition %= 8;
		}

		public bool CanReadCode(int bits)
		{
			// Operator precedence makes this bytesBuffered - ((bytesBuffered % bits) << 3); for
			// example, 100 bytes at 9 bits gives 100 - 8 = 92.
			int limit = bytesBuffered - bytesBuffered % bits << 3;
			return bitPosition >= limit;
		}

		/// <summary>
		/// Compacts first so the read lands after the unread bytes, asking for at most
		/// buffer.Length - bytesBuffered - 1 bytes; the stream's count is returned unchanged, so
		/// zero or less means end of input.
		/// </summary>
		public int FillBuffer(DataStream input)
		{
			Compact();
			int read = input.mT(buffer, bytesBuffered, buffer.Length - bytesBuffered - 1);
			if (read <= 0) return read;
			bytesBuffered += read;
			return read;
		}

		public int AvailableBits()
		{
			// For example, 10 bytes buffered with bitPosition 13 gives (10 - 1) * 8 - 5 = 67 bits.
			return (bytesBuffered - bitPosition / 8) * 8 - bitPosition % 8;
		}

		/// <summary>
		/// Joins three bytes, starting at the byte that holds bitPosition, into 24 bits, least
		/// significant first; it then shifts off the bit offset and masks to bits. A 16-bit code at
		/// offset 7 needs 23 bits, so it still fits.
		/// </summary>
		public int ReadCode(int bits)
		{
			int index = bitPosition / 8;
			int code = (int)(((long)((uint)buffer[index] & (uint)byte.MaxValue
				| ((uint)buffer[index + 1] & (uint)byte.MaxValue) << 8
				| ((uint)buffer[index + 2] & (uint)byte.MaxValue) << 16) >> bitPosition % 8) & ~(-1 << bits));
			bitPosition += bits;
			return code;
		}

		/// <summary>
		/// Rounds up to a multiple of bits * 8 and leaves exact multiples unchanged. With 9-bit
		/// codes (group 72), 100 becomes 144 while 0 and 72 stay the same.
		/// </summary>
		public void AlignToCode(int bits)
		{
			int groupBits = bits * 8;
			bitPosition = bitPosition - 1 + groupBits - (bitPosition - 1 + groupBits) % groupBits;
		}
	}
}
