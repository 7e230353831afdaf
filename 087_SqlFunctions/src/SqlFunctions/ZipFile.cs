using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using SqlFunctions;
namespace SqlFunctions
{
	/// <summary>
	/// Zip input stream.
	/// </summary>
	internal class ZipFile
	{
		/// <summary>
		/// Indicates whether this input archive is in Zip64 format.
		/// </summary>
		protected internal bool IsZip64;

		/// <summary>
		/// Indicates whether this input archive supports spanning.
		/// </summary>
		private bool supportsSpanning;

		/// <summary>
		/// The AES key derivation shared by the encrypted entries.
		/// </summary>
		internal AesKeyDerivation AesContext;

		/// <summary>
		/// The underlying random access file.
		/// </summary>
		internal SeekableSource Reader;

		/// <summary>
		/// The array of zip entries.
		/// </summary>
		internal DataRecordSource[] Entries;

		/// <summary>
		/// The central directory position.
		/// </summary>
		internal long centralDirectoryOffset;

		/// <summary>
		/// Indicates whether to ignore central directory inconsistencies.
		/// </summary>
		private bool suppressErrors;

		/// <summary>
		/// The listener to notify of events.
		/// </summary>
		private IErrorCallback errorCallback;

		/// <summary>
		/// The array of zip entry extra fields.
		/// </summary>
		internal byte[] LocalExtra;

		private long archiveLastModified;

		private bool suspended;
        public virtual void SetPassword(byte[] password)
        {
            this.Password = password;
        }
		#region Constructors


		/// <summary>
		/// The encoding used for entry names and comments.
		/// </summary>
		internal string ArchiveEncoding = "";

		/// <summary>
		/// The archive comment.
		/// </summary>
		internal string ArchiveComment = "";

		/// <summary>
		/// The archive file path.
		/// </summary>
		internal string ArchiveFileName = "";

		/// <summary>
		/// The archive file password.
		/// </summary>
		protected internal byte[] Password = new byte[0];

		/// <summary>
		/// The number of entries in this archive, -1 if it is not known yet.
		/// </summary>
		public int EntryCount = -1;

		/// <summary>
		/// Indicates whether to read the central directory on creation.
		/// </summary>
		private bool readCentralDirectoryOnOpen = true;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ZipFile(IErrorCallback callback)
		{
            errorCallback = callback;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fileName">the file.</param>
		public ZipFile(string fileName, string encoding, IErrorCallback callback, bool allowSpanning) : this(callback)
		{
            this.supportsSpanning = allowSpanning;
			ArchiveEncoding = encoding;
			this.ArchiveFileName = fileName;
			JsonDocument file = new JsonDocument(fileName);
			// Files larger than 4294967295 bytes are marked Zip64 before any record is read.
			if (file.P() > 4294967295L)
			{
				IsZip64 = true;
			}
			this.Reader = new SeekableSource(file, "r");
			try
			{
				if (readCentralDirectoryOnOpen)
				{
					ReadCentralDirectory();
				}
			}
			catch (Exception ex)
			{
				// The reader is closed before rethrowing, so a failed open does not keep the file
				// open.
				this.Reader.r();
				throw ex;
			}
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="data">the archive data.</param>
		public ZipFile(byte[] data, string encoding, IErrorCallback callback, bool allowSpanning) : this(callback)
		{
            this.supportsSpanning = allowSpanning;
			ArchiveEncoding = encoding;
			this.ArchiveFileName = "";
			this.Reader = new SeekableSource(data);
			if (readCentralDirectoryOnOpen)
			{
				ReadCentralDirectory();
			}
		}
		/// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="stream">the data stream.</param>
        public ZipFile(IDataStream stream, string encoding, IErrorCallback callback, bool allowSpanning) : this(callback)
        {
            this.supportsSpanning = allowSpanning;
			ArchiveEncoding = encoding;
			this.ArchiveFileName = "";
			this.Reader = new SeekableSource(stream);
			if (readCentralDirectoryOnOpen)
			{
				ReadCentralDirectory();
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Determines whether to ignore central directory inconsistencies.
		/// </summary>
		/// <param name="value">true to ignore inconsistencies, false to throw exceptions.</param>
		public void SetSuppressErrors(bool value)
		{
			suppressErrors = value;
		}
		/// <summary>
		/// Parses a little endian integer from the specified array at the specified offset.
		/// </summary>
		/// <param name="data">the array to parse from.</param>
		/// <param name="offset">the position in the provided array of the first byte to parse.</param>
		/// <param name="count">the number of bytes to parse.</param>
		/// <returns>an integer.</returns>
		private static long ParseLittleEndian(byte[] data, int offset, int count)
		{
			// Bytes are combined from the highest offset down. Example: 0x34 0x12 gives 0x1234.
			if (offset > data.Length - (count - 1))
			{
				throw new IOException("Internal out of bounds error in ParseLeShort.");
			}
			long result = 0;
			for (int index = count - 1; index >= 0; index--)
			{
				result = (result << 8) | (data[offset + index] & 0xff);
			}
			return result;
		}
		/// <summary>
		/// Parses a little endian short integer from the specified array at the specified offset.
		/// </summary>
		/// <param name="data">the array.</param>
		/// <param name="offset">the position in the provided array of the first byte to parse.</param>
		/// <returns>a short integer.</returns>
		public static int ReadInt16(byte[] data, int offset)
		{
			return (int)ParseLittleEndian(data, offset, 2);
		}
		/// <summary>
		/// Parses a little endian long integer from the specified array at the specified offset.
		/// </summary>
		/// <param name="data">the array.</param>
		/// <param name="offset">the position in the provided array of the first byte to parse.</param>
		/// <returns>a long integer.</returns>
		public static long ReadInt64(byte[] data, int offset)
		{
			return ParseLittleEndian(data, offset, 8);
		}
		/// <summary>
		/// Reads a byte from the underlying file.
		/// </summary>
		/// <returns>a byte from the underlying file.</returns>
		internal int ReadByte()
		{
			return Reader.d() & 0xff;
		}
		/// <summary>
		/// Reads a little endian short integer from the underlying file.
		/// </summary>
		/// <returns>a short integer.</returns>
		internal int ReadUInt16()
		{
			return ReadByte() | (ReadByte() << 8);
		}
		/// <summary>
		/// Reads a little endian integer from the underlying file.
		/// </summary>
		/// <returns>an integer.</returns>
		internal int ReadUInt32()
		{
			// ReadUInt32 may return a negative int. Callers mask it with 0xFFFFFFFF to get 0 to
			// 4294967295.
			return (ReadUInt16() | (ReadUInt16() << 16));
		}
		/// <summary>
		/// Reads a little endian long integer from the underyling file.
		/// </summary>
		/// <returns>a long integer.</returns>
		internal long ReadUInt64()
		{
			// The low word is read first. Example: low 1 and high 2 give 0x200000001.
			return (ReadUInt32() & 0xFFFFFFFFL) + ((ReadUInt32() & 0xFFFFFFFFL) << 32);
		}
		/// <summary>
		/// Reads a string from the underlying file.
		/// </summary>
		/// <param name="length">the length of the string to read.</param>
		/// <param name="utf8">true to read as UTF-8, false to read using the archive encoding or the system code page.</param>
		/// <returns>a string.</returns>
		internal string ReadString(int length, bool utf8)
		{
			byte[] buffer = new byte[length];
			Reader.a(buffer, 0, buffer.Length);
			// Flag bit 11 selects UTF-8 over the archive encoding.
			if (utf8)
			{
				return ByteUtility.vn(buffer);
			}
			if (!this.ArchiveEncoding.Equals(""))
			{
				return ByteUtility.Qo(buffer, this.ArchiveEncoding);
			}
			else
			{
				return ByteUtility.vK(buffer);
			}
		}
		/// <summary>
		/// Locates and reads the Zip64 central directory from the specified position in the
		/// underlying file.
		/// </summary>
		/// <param name="endRecordPosition">the position to locate the Zip64 structures from.</param>
		internal void ReadZip64Directory(long endRecordPosition)
		{
			// The Zip64 locator is 20 bytes and lies right before the end record. The first pass
			// of the loop checks endRecordPosition - 20.
			long position = endRecordPosition - 20 + 1;
			do
			{
				position--;
				if (position < 0 || Reader.c() - position > 65557)
				{
					throw new CngException(101, "The central directory was not found.");
				}
				Reader.i(position);
			}
			while (ReadUInt32() != 0x07064b50);
			if (ReadUInt32() != 0x00)
			{
				throw new CngException(101, "Archives spanning multiple disks are not supported.");
			}
			long zip64EndPosition = ReadUInt64();
			if (!supportsSpanning && ReadUInt32() != 1)
			{
				throw new CngException(101, "Archives spanning multiple disks are not supported.");
			}
			Reader.i(zip64EndPosition);
			if (ReadUInt32() != 0x06064b50)
			{
				throw new CngException(101, "The Zip64 central directory was not found.");
			}
			// The 8-byte read skips the record size. The 16-bit read skips the version made by.
			ReadUInt64();
			ReadUInt16();
			int versionNeeded = ReadUInt16();
			if (!supportsSpanning && versionNeeded > 45)
			{
				throw new CngException(101, "The archive was created using an unsupported version of Zip.");
			}
			// This reads the two 4-byte disk numbers together; both must be 0.
			if (ReadUInt64() != 0)
			{
				throw new CngException(101, "Archives spanning multiple disks are not supported.");
			}
			ReadUInt64();
			long entryCount = ReadUInt64();
			// Each central header is at least 46 bytes, so a larger count cannot fit in the file.
			if (entryCount < 0 || entryCount > Reader.c() / 46)
			{
				throw new CngException(101, "Invalid number of entries in the Zip64 central directory.");
			}
			EntryCount = (int)entryCount;
			ReadUInt64();
			centralDirectoryOffset = ReadUInt64();
		}
		/// <summary>
		/// Returns the extra data with ID == 1 from the LocalExtra field of this input stream, if it
		/// exists.
		/// </summary>
		/// <returns>the extra data if it exists, otherwise an empty byte array.</returns>
		private byte[] GetZip64ExtraData()
		{
			return GetExtraField(LocalExtra, 1, true);
		}
		/// <summary>
		/// Returns the extra data stored in the provided array with the specified ID. If the
		/// extra ID is not found, then an empty byte array is returned.
		/// </summary>
		/// <param name="extra">the byte array containing the extra data for a zip entry.</param>
		/// <param name="id">the ID of the extra data to return.</param>
		/// <param name="remove">true to remove the structures from the provided array, false otherwise.</param>
		/// <returns>a byte array.</returns>
		private byte[] GetExtraField(byte[] extra, int id, bool remove)
		{
			if (extra.Length == 0)
			{
				return new byte[0];
			}
			if (extra.Length < 4)
			{
				throw new CngException(101, "Invalid format for extra data.");
			}
			int offset = 0;
			int size;
			while (true)
			{
				// Records are a 2-byte ID and a 2-byte size, then the data. Reaching the exact end
				// without a match returns an empty array.
				if (offset == extra.Length)
				{
					return new byte[0];
				}
				if (extra.Length < offset + 4)
				{
					throw new CngException(101, "Invalid format for extra data.");
				}
				int headerId = ReadInt16(extra, offset);
				size = ReadInt16(extra, offset + 2);
				if (headerId == id)
				{
					break;
				}
				offset += (4 + size);
			}
			byte[] result = new byte[size];
			if ((offset + 4 + size) > extra.Length)
			{
				throw new CngException(101, "Unexpected end to extra data.");
			}
			ArrayHelper.b(extra, offset + 4, result, 0, result.Length);
			if (!remove)
			{
				return result;
			}
			// Rebuild LocalExtra without the 4-byte header and data of the found record. Example:
			// 28 bytes holding a 16-byte record give 8 bytes.
			LocalExtra = new byte[extra.Length - (result.Length + 4)];
			ArrayHelper.b(extra, 0, LocalExtra, 0, offset);
			ArrayHelper.b(extra, offset + 4 + result.Length, LocalExtra, offset, LocalExtra.Length - offset);
			return result;
		}
		/// <summary>
		/// Gets the Zip64 extra data for a central directory entry.
		/// </summary>
		/// <param name="entry">the zip entry.</param>
		private void ApplyZip64ExtraData(DataRecordSource entry)
		{
			byte[] extra = entry.GetExtraData();
			LocalExtra = extra;
			byte[] zip64Data = GetZip64ExtraData();
			extra = LocalExtra;
			entry.SetExtraData(extra);
			if (zip64Data.Length != 0)
			{
				// IsDirectory marks an entry that carries a Zip64 extra field. The writer reserves
				// the 20-byte local Zip64 field and allows 64-bit sizes only when it is set.
				entry.SetDirectory(true);
			}
			int offset = 0;
			// Only fields whose 32-bit value is 0xFFFFFFFF are present in the Zip64 data, in this
			// order. The offset advances 8 bytes per field present.
			if (entry.GetUncompressedSize() == 4294967295L)
			{
				entry.SetUncompressedSize(ReadInt64(zip64Data, offset));
				offset += 8;
			}
			if (entry.GetDataOffset() == 4294967295L)
			{
				entry.SetDataOffset(ReadInt64(zip64Data, offset));
				offset += 8;
			}
			if (entry.GetLocalHeaderPosition() == 4294967295L)
			{
				entry.SetLocalHeaderPosition(ReadInt64(zip64Data, offset));
				offset += 8;
			}
		}
		/// <summary>
		/// Gets the Zip64 extra data for a local zip entry.
		/// </summary>
		/// <param name="extra">the extra data of the local header.</param>
		private DataRecordSource ParseLocalZip64ExtraData(byte[] extra)
		{
			DataRecordSource sizes = new DataRecordSource("dummy");
			LocalExtra = extra;
			byte[] zip64Data = GetZip64ExtraData();
			int offset = 0;
			sizes.SetUncompressedSize(ReadInt64(zip64Data, offset));
			offset += 8;
			sizes.SetDataOffset(ReadInt64(zip64Data, offset));
			offset += 8;
			// The local Zip64 field must hold exactly the two sizes, 16 bytes.
			if (offset != zip64Data.Length)
			{
				throw new CngException(101, "Invalid Zip64 Local Extra Data Header. [" + offset + "]");
			}
			return sizes;
		}
		/// <summary>
		/// Locates a central file header signature by searching backwards from a starting
		/// position in the file.
		/// </summary>
		/// <param name="position">the position to start searching from.</param>
		/// <returns>the position of the first byte of the central file header signature, or -1.</returns>
		internal long SeekCentralFileHeader(long position)
		{
			Reader.i();
			for (; position >= 0; position--)
			{
				Reader.i(position);
				if (ReadUInt32() == 0x02014b50)
				{
					return position;
				}
			}
			return -1;
		}
		/// <summary>
		/// Locates the local header of the entry with the given index.
		/// </summary>
		/// <param name="index">the entry index (0 based).</param>
		/// <returns>the position of the first byte of the local header.</returns>
		internal long FindLocalHeader(int index)
		{
			long length = Reader.i();
			int count = -1;
			for (long position = 0; position < length - 4; position++)
			{
				Reader.i(position);
				if (ReadUInt32() == 0x04034b50)
				{
					count++;
					if (count == index)
					{
						return position;
					}
					position += 4;
				}
			}
			return -1;
		}
		/// <summary>
		/// Reads the central directory of the given archive and populates the internal tables with
		/// ZipEntry objects.
		/// </summary>
		internal void ReadCentralDirectory()
		{
			// The end record is at least 22 bytes. The search goes back at most 65557 bytes, which
			// is 22 plus the largest 16-bit comment length.
			long position = Reader.c() - 22;
			do
			{
				if (position < 0 || Reader.c() - position > 65557)
				{
					throw new CngException(101, "The central directory was not found.");
				}
				// The post-decrement moves position one byte past the seek, so the record start is
				// taken from the reader below, not from position.
				Reader.i(position--);
			}
			while (ReadUInt32() != 0x06054b50);
			long endRecordPosition = Reader.i() - 4;
			if (ReadUInt16() != 0)
			{
				throw new CngException(101, "Archives spanning multiple disks are not supported.");
			}
			// End record layout: the total entry count is at offset 10, the directory offset at 16
			// and the comment length at 20.
			Reader.i(endRecordPosition + 10);
			EntryCount = ReadUInt16();
			Reader.i(endRecordPosition + 16);
			centralDirectoryOffset = ReadUInt32() & 0xFFFFFFFF;
			// Either field at its maximum means the real values are in the Zip64 records.
			if (centralDirectoryOffset == 0xFFFFFFFF || EntryCount == 0xFFFF)
			{
				IsZip64 = true;
				ReadZip64Directory(endRecordPosition);
			}
			Reader.i(endRecordPosition + 20);
			int commentLength = ReadUInt16();
			if (commentLength > 0)
			{
				ArchiveComment = ReadString(commentLength, false);
			}
			Reader.i(centralDirectoryOffset);
			Entries = new DataRecordSource[EntryCount];
			bool retried = false;
			for (int index = 0; index < EntryCount; index++)
			{
				long headerPosition = Reader.i();
				if (ReadUInt32() != 0x02014b50)
				{
					// Only one recovery is tried. It searches backwards for a central header
					// signature, and index-- repeats the current slot from the new offset.
					if (!retried)
					{
						retried = true;
						long recoveredOffset = SeekCentralFileHeader(position);
						if (recoveredOffset >= 0)
						{
							centralDirectoryOffset = recoveredOffset;
							Reader.i(centralDirectoryOffset);
							index--;
							continue;
						}
					}
					throw new CngException(101, "Wrong central directory signature.");
				}
				Reader.i(headerPosition + 6);
				int versionNeeded = ReadUInt16();
				Reader.i(headerPosition + 8);
				int flags = ReadUInt16();
				bool encrypted = (flags & 1) == 1;
				bool utf8 = (flags & 2048) == 2048;
				int method = ReadUInt16();
				int dosTime = ReadUInt32();
				int crc = ReadUInt32();
				long compressedSize = ReadUInt32() & 0xFFFFFFFF;
				long uncompressedSize = ReadUInt32() & 0xFFFFFFFF;
				int nameLength = ReadUInt16();
				int extraLength = ReadUInt16();
				int entryCommentLength = ReadUInt16();
				ReadUInt16();
				ReadUInt16();
				int externalAttributes = ReadUInt32();
				Reader.i(headerPosition + 42);
				long localHeaderOffset = ReadUInt32() & 0xFFFFFFFF;
				// Any 32-bit field at its maximum marks the archive as Zip64, so the extra data of
				// this and later entries is searched for Zip64 values.
				if (localHeaderOffset == 0xFFFFFFFF || compressedSize == 0xFFFFFFFF || uncompressedSize == 0xFFFFFFFF)
				{
					IsZip64 = true;
				}
				// Only the first entry may normally have its local header at 0. For later entries
				// the file is scanned for the index-th local header signature, and the read
				// position is restored afterwards.
				if (localHeaderOffset == 0)
				{
					if (retried || index > 0)
					{
						long savedPosition = Reader.i();
						long foundOffset = FindLocalHeader(index);
						if (foundOffset >= 0)
						{
							localHeaderOffset = foundOffset;
						}
						Reader.i(savedPosition);
					}
				}
				// The name, extra data and comment follow the 46-byte header in this order. They
				// are read sequentially, so the order of these reads must not change.
				DataRecordSource entry = new DataRecordSource(ReadString(nameLength, utf8));
				// Method 99 marks a WinZip AES entry. Its real method is carried in the AES extra
				// field, ID 39169.
				if (method != 99)
				{
					entry.SetCompressionMethod(method);
				}
				else
				{
					entry.SetEncrypted(true);
				}
				// Setters here are used by slot, not by name. SetCompressedSize holds the CRC,
				// SetDataOffset the compressed size, SetCrc32 the general purpose flags,
				// SetDiskStart the external attributes and SetExternalAttributes the entry index.
				// GetDataPosition, OpenEntry and ZipOutputStream read them back the same way, so
				// any change must be made in all of them.
				entry.SetCompressedSize(crc & 0xFFFFFFFF);
				entry.SetUncompressedSize(uncompressedSize);
				entry.SetDataOffset(compressedSize);
				entry.SetDosTime(dosTime);
				entry.SetPrepared(encrypted);
				entry.SetCrc32(flags);
				entry.SetVersionToExtract(versionNeeded);
				entry.SetDiskStart(externalAttributes);
				entry.SetExternalAttributes(index);
				entry.SetLocalHeaderPosition(localHeaderOffset);
				if (extraLength > 0)
				{
					byte[] extra = new byte[extraLength];
					Reader.a(extra, 0, extraLength);
					entry.SetExtraData(extra);
					if (IsZip64)
					{
						// The Zip64 record is removed from the entry's extra data so that writing
						// the entry again does not duplicate it.
						ApplyZip64ExtraData(entry);
					}
					// Flag bit 6 marks strong encryption, described by extra field 23.
					if ((flags & 64) != 0)
					{
						byte[] legacyData = GetExtraField(extra, 23, false);
						if (legacyData != null && legacyData.Length != 0)
						{
							entry.ReadLegacyExtraData(legacyData);
						}
					}
					if (entry.IsAesEncrypted())
					{
						byte[] aesData = GetExtraField(extra, 39169, false);
						entry.ReadAesExtraData(aesData);
						// One key derivation context is shared by all AES entries of the archive.
						if (AesContext == null)
						{
							AesContext = new AesKeyDerivation();
						}
					}
				}
				if (entryCommentLength > 0)
				{
					entry.SetComment(ReadString(entryCommentLength, utf8));
				}
				Entries[index] = entry;
			}
		}
		/// <summary>
		/// Returns the entry at the given index.
		/// </summary>
		/// <param name="index">the index of the entry.</param>
		/// <returns>the entry.</returns>
		public DataRecordSource GetEntry(int index)
		{
			return Entries[index];
		}
		/// <summary>
		/// Notifies the user of corrupt input and throws the exception if they don't respond.
		/// </summary>
		/// <param name="ignoreByDefault">true to ignore the error by default.</param>
		/// <param name="error">the exception to throw.</param>
		/// <param name="index">the index of the entry where the exception occured.</param>
		protected internal void ReportError(bool ignoreByDefault, CngException error, int index)
		{
			// The flag is passed as a one-element array so the callback can change it.
			bool[] ignore = new bool[1];
			ignore[0] = ignoreByDefault;
			errorCallback.q(error.Q(), 0, index, ArchiveFileName, ignore);
			if (ignore[0] == false)
			{
				throw error;
			}
		}
		/// <summary>
		/// Determines the position in the underlying file where the data of the entry
		/// can be found, checking the local file header.
		/// </summary>
		/// <param name="entry">the zip entry.</param>
		/// <param name="index">the index of the entry.</param>
		/// <returns>the position in the file where the data can be found.</returns>
		private long GetDataPosition(DataRecordSource entry, int index)
		{
			long headerPosition = entry.GetLocalHeaderPosition();
			Reader.i(headerPosition);
			if (ReadUInt32() != 0x04034b50)
			{
				// ReportError throws unless the callback sets the ignore flag, which starts as
				// false here.
				ReportError(false, new CngException(101, "Wrong local header signature"), index);
			}
			Reader.i(headerPosition + 6);
			int flags = ReadUInt16();
			if (entry.IsPrepared() != ((flags & 1) == 1))
			{
				ReportError(false, new CngException(101, "Encryption bit mismatch"), index);
			}
			if (entry.GetEffectiveMethod() != ReadUInt16())
			{
				ReportError(false, new CngException(101, "Compression method mismatch"), index);
			}
			long dosTime = ReadUInt32();
			// A local time of 0 is not compared. A time mismatch is ignored unless the callback
			// clears the flag.
			if (dosTime != 0 && entry.GetDosDateTime() != dosTime)
			{
				ReportError(true, new CngException(101, "Dos time mismatch"), index);
			}
			Reader.i(headerPosition + 26);
			int nameLength = ReadUInt16();
			int extraLength = ReadUInt16();
			// Example: a header at 100 with an 8-byte name and no extra data puts the data at 138.
			long dataPosition = headerPosition + 30 + nameLength + extraLength;
			long uncompressedSize = 0;
			long compressedSize = 0;
			// With flag bit 3 the local CRC and sizes are not filled in, so they are not compared.
			if ((flags & 0x0008) == 0x0008)
			{
				return dataPosition;
			}
			Reader.i(headerPosition + 14);
			if (entry.GetCompressedSize() != (ReadUInt32() & 0xFFFFFFFF))
			{
				ReportError(false, new CngException(101, "CRC mismatch"), index);
			}
			long storedCompressedSize = ReadUInt32() & 0xFFFFFFFF;
			long storedUncompressedSize = ReadUInt32() & 0xFFFFFFFF;
			if (storedCompressedSize != 0xFFFFFFFF)
			{
				compressedSize = storedCompressedSize;
			}
			if (storedUncompressedSize != 0xFFFFFFFF)
			{
				uncompressedSize = storedUncompressedSize;
			}
			if (storedCompressedSize == 0xFFFFFFFF || storedUncompressedSize == 0xFFFFFFFF)
			{
				Reader.i(headerPosition + 30 + nameLength);
				byte[] extra = new byte[extraLength];
				for (int position = 0; position < extraLength; position++)
				{
					extra[position] = Reader.d();
				}
				DataRecordSource sizes = ParseLocalZip64ExtraData(extra);
				compressedSize = sizes.GetDataOffset();
				uncompressedSize = sizes.GetUncompressedSize();
			}
			if (uncompressedSize != entry.GetUncompressedSize())
			{
				ReportError(false, new CngException(101, "Decompressed size mismatch in local header"), index);
			}
			if (compressedSize != entry.GetDataOffset())
			{
				ReportError(false, new CngException(101, "Compressed size mismatch in local header"), index);
			}
			return dataPosition;
		}
		/// <summary>
		/// Reads the zip entry at the given index and returns a stream to its data.
		/// </summary>
		/// <param name="index">the index of the entry.</param>
		/// <returns>a ReadStream of the data contained in the given zip entry.</returns>
		public IDataStream OpenEntry(int index)
		{
			if (Entries == null)
			{
				throw new CngException(199, "Zip file has closed");
			}
			DataRecordSource entry = GetEntry(index);
			long dataPosition = GetDataPosition(entry, index);
			int method = entry.GetCompressionMethod();
			// The data is limited to the compressed size, which is held in GetDataOffset.
			IDataStream stream = new SliceStream(Reader, dataPosition, entry.GetDataOffset());
			// Decryption wraps the raw data before decompression.
			if (entry.IsPrepared())
			{
				if (Password.Length == 0)
				{
					throw new CngException(105, "A password is required, but was not supplied.");
				}
				if (entry.IsAesEncrypted())
				{
					stream = new AesDecryptStream(stream, Password, entry.GetAesStrength(), entry.GetDataOffset(), AesContext);
				}
				else if (entry.IsLegacyEncrypted())
				{
					stream = new StrongEncryptionStream(stream, Password, entry.GetDataOffset(), entry.GetCompressedSize(), entry.GetUncompressedSize());
				}
				else
				{
					stream = new DecryptingStream(stream, Password, entry.GetCompressedSize(), entry.GetDosDateTime());
				}
			}
			// AES version 2 entries carry no CRC, so the check is skipped.
			bool checkCrc = !entry.IsAesVersion2();
			switch (method)
			{
				case 0:
					// The expected CRC is the value held in GetCompressedSize.
					return new CrcCheckStream(stream, (int)(entry.GetCompressedSize() & 0xFFFFFFFF), checkCrc);
				case 8:
					return new CrcStreamBase(stream, new DeflateDecoder(), 4096, (int)(entry.GetCompressedSize() & 0xFFFFFFFF), checkCrc);
				case 9:
					return new CrcStreamBase(stream, new Deflate64Decoder(), 4096, (int)(entry.GetCompressedSize() & 0xFFFFFFFF), checkCrc);
				case 98:
					return new CrcStreamBase(stream, new PpmdDecoder(entry.GetDataOffset()), 4096, (int)(entry.GetCompressedSize() & 0xFFFFFFFF), checkCrc);
				case 12:
					return new Bzip2Stream(stream, new Bzip2Decoder(), 4096, (int)(entry.GetCompressedSize() & 0xFFFFFFFF), checkCrc);
			}
			throw new CngException(199, "Unsupported compression method");
		}
		/// <summary>
		/// Closes this input archive.
		/// </summary>
		public virtual void Dispose()
		{
			// A suspended archive has already closed its reader.
			if (!suspended)
			{
				Reader.r();
			}
			Entries = null;
		}
		/// <summary>
		/// Prepares the input archive for splitting. The archive file is closed so that
		/// it can be replaced by a split input archive.
		/// </summary>
		public void Suspend()
		{
			Reader.r();
			suspended = true;
			if (!Reader.X())
			{
				return;
			}
			archiveLastModified = new JsonDocument(ArchiveFileName).n();
		}
		/// <summary>
		/// Cancels preparation for splitting. The archive file is closed if it had not been suspended.
		/// </summary>
		public void Resume()
		{
			if (suspended)
			{
				suspended = false;
			}
			else
			{
				Reader.r();
			}
			archiveLastModified = 0;
		}
		/// <summary>
		/// Reopens the archive file if it has been closed. This is typically called after the
		/// archive has been split so that it is valid again.
		/// </summary>
		public void Reopen()
		{
			if (!Reader.X())
			{
				return;
			}
			suspended = false;
			JsonDocument file = new JsonDocument(ArchiveFileName);
			this.Reader = new SeekableSource(file, "r");
			// The central directory is read again only when the modification time differs from the
			// one saved by Suspend.
			if (archiveLastModified != new JsonDocument(ArchiveFileName).n())
			{
				Entries = null;
				try
				{
					ReadCentralDirectory();
				}
				catch (IOException ex)
				{
					Reader.r();
					throw ex;
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// An input stream that checks the CRC-32 checksum of the contained data.
	/// </summary>
	internal sealed class CrcCheckStream : IDataStream
	{
		internal IDataStream Inner;

		/// <summary>
		/// The CRC-32 of the data read so far.
		/// </summary>
		internal Crc32Hash Crc;

		/// <summary>
		/// The expected CRC-32 checksum of the data.
		/// </summary>
		internal int ExpectedCrc;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="inner">the underlying InputStream.</param>
		/// <param name="expectedCrc">the expected CRC-32 checksum of the data.</param>
		/// <param name="verify">true to check the CRC-32 checksum of this InputStream.</param>
		public CrcCheckStream(IDataStream inner, int expectedCrc, bool verify)
		{
			Inner = inner;
			if (verify)
			{
				Crc = new Crc32Hash();
				ExpectedCrc = expectedCrc;
			}
		}
		public override int Length()
		{
			throw new IOException("Method not supported");
		}
		public override int ReadByte()
		{
			throw new IOException("Method not supported");
		}
        public override long Seek(long position)
        {
            return Inner.Seek(position);
        }
		/// <summary>
		/// Reads into the provided byte array.
		/// </summary>
		/// <param name="buffer">the array to read into.</param>
		/// <param name="offset">the starting position to write to in the array.</param>
		/// <param name="count">the number of bytes to read.</param>
		/// <returns>the number of bytes read, or zero at end of stream.</returns>
		public override int Read(byte[] buffer, int offset, int count)
		{
			int read = Inner.Read(buffer, offset, count);
			if (Crc != null)
			{
				Crc.yM(buffer, offset, read);
			}
			return read;
		}
		/// <summary>
		/// Closes the input stream.
		/// </summary>
		public override void Close()
		{
			Inner.Close();
			// The CRC is checked only on Close, after the inner stream is closed. The uint cast is
			// needed because the expected CRC may be negative as an int.
			if (Crc != null && ((uint)ExpectedCrc) != Crc.tI())
			{
				throw new CngException(127, "The CRC checksum is incorrect.");
			}
		}
	}

	/// <summary>
	/// An output stream that encrypts bytes the way WinZip AES does, appending an
	/// HMAC-SHA1 authentication code.
	/// </summary>
	internal sealed class AesEncryptStream : IConnectionState
	{
		/// <summary>
		/// The base OutputStream being filtered.
		/// </summary>
		internal IConnectionState Output;

		/// <summary>
		/// The encryption key, the HMAC key, the salt and the password verifier.
		/// </summary>
		internal byte[] EncryptionKey, HmacKey, Salt, PasswordVerifier;

		internal AesCtrKeystream Ctr;

		internal KeyedHashAlgorithm Hmac;

		internal int WrittenBytes;

		/// <summary>
		/// True if the encryption has been finished.
		/// </summary>
		internal bool Finished;

		/// <summary>
		/// The number of bytes held in the temporary block.
		/// </summary>
		internal int BlockFill;

		/// <summary>
		/// Derives the keys from the password and initializes the cipher and the HMAC.
		/// </summary>
		/// <param name="strength">the AES strength.</param>
		/// <param name="password">the password used to encrypt the data.</param>
		/// <param name="keyDerivation">the key derivation to use.</param>
		private void InitializeKeys(int strength, byte[] password, AesKeyDerivation keyDerivation)
		{
			AesStrength aesStrength = new AesStrength(strength);
			keyDerivation.DeriveKeysWithSalt(password, aesStrength);
			Salt = keyDerivation.GetSalt();
			EncryptionKey = keyDerivation.GetDerivedKey();
			HmacKey = keyDerivation.GetMacKey();
			PasswordVerifier = keyDerivation.GetVerifier();
			try
			{
			Ctr = new AesCtrKeystream(EncryptionKey);
			Hmac = AlgorithmFactory.Ry("hmacsha1");
			AlgorithmFactory.xx(Hmac, HmacKey);
			Hmac.Initialize();
			}
			catch (Exception ex)
			{
				throw new IOException(CngException.v(ex));
			}
		}

		internal byte[] Block = new byte[16];

		public AesEncryptStream(IConnectionState output, int strength, byte[] password, AesKeyDerivation keyDerivation)
		{
			Output = output;
			try
			{
				InitializeKeys(strength, password, keyDerivation);
			}
			catch (Exception ex)
			{
				throw new IOException(CngException.v(ex));
			}
			output.ProcessBytes(Salt, 0, Salt.Length);
			output.ProcessBytes(PasswordVerifier, 0, PasswordVerifier.Length);
			// WrittenBytes counts only the salt, the verifier and the 10-byte code, never the
			// data. CloseEntry adds it to the compressed data size to get the stored size.
			WrittenBytes += Salt.Length + PasswordVerifier.Length;
		}
		public int GetBytesWritten()
		{
			return WrittenBytes;
		}
		public void SetFlag(bool value)
		{

		}
		/// <summary>
		/// Encrypts the supplied byte range.
		/// </summary>
		/// <param name="data">the array of bytes to encrypt.</param>
		/// <param name="offset">the starting position to encrypt in the array.</param>
		/// <param name="count">the number of bytes to encrypt.</param>
		public void ProcessBytes(byte[] data, int offset, int count)
		{
			if (Finished)
			{
				throw new IOException("Zip AES output was already finished.");
			}
			try
			{
				// Pending bytes from an earlier call complete the 16-byte block first. The CTR
				// keystream is applied one whole block at a time, so only the trailer may encrypt
				// a short block.
				if (BlockFill > 0)
				{
					int fill = 0;
					fill = 16 - BlockFill;
					if (count < fill)
					{
						fill = count;
					}
					ArrayHelper.b(data, offset, Block, BlockFill, fill);
					BlockFill += fill;
					if (BlockFill == 16)
					{

						Ctr.ApplyKeystreamToBuffer(Block);
						byte[] unused = new byte[Block.Length];
						// The HMAC runs over the ciphertext, after the keystream is applied. Its
						// output buffer is only required by TransformBlock and is discarded.
						Hmac.TransformBlock(Block, 0, Block.Length, unused, 0);
						Output.ProcessBytes(Block, 0, 16);
						BlockFill = 0;
					}
					offset += fill;
					count -= fill;
				}
				if (count > 0)
				{
					// Round down to whole blocks. For example, count 37 encrypts 32 bytes now and
					// keeps 5 in Block for the next call or the trailer.
					int fullBlocks = count - (count % 16);
					if (fullBlocks > 0)
					{
						byte[] blocks = ByteUtility.H(data, offset, fullBlocks);
						Ctr.ApplyKeystreamToBuffer(blocks);
						Hmac.TransformBlock(blocks, 0, blocks.Length, blocks, 0);
						Output.ProcessBytes(blocks, 0, blocks.Length);
					}
					ArrayHelper.b(data, offset + fullBlocks, Block, 0, (count % 16));
					BlockFill = count % 16;
				}
			}
			catch (Exception ex)
			{
				throw new IOException(CngException.v(ex));
			}
		}
		/// <summary>
		/// Encrypts a byte.
		/// </summary>
		/// <param name="value">the byte to encrypt.</param>
		public void SetLimit(int value)
		{
			byte[] data = new byte[1];
			data[0] = (byte)value;
			this.ProcessBytes(data, 0, 1);
		}
		/// <summary>
		/// Finishes the encryption if needed and returns the underlying output stream.
		/// </summary>
		/// <returns>the underlying output.</returns>
		public IConnectionState EndEncryption()
		{
			if (!Finished)
			{
				WriteTrailer();
			}
			return Output;
		}
		/// <summary>
		/// Ends the encryption in the same way as WinZip when encrypting AES.
		/// </summary>
		private void WriteTrailer()
		{
			try
			{
				// The final partial block is encrypted whole, but only BlockFill bytes are
				// authenticated and written.
				if (BlockFill > 0)
				{
					Ctr.ApplyKeystreamToBuffer(Block);
					Hmac.TransformBlock(Block, 0, BlockFill, Block, 0);
					Output.ProcessBytes(Block, 0, BlockFill);
				}
				Hmac.TransformFinalBlock(ChannelBase.N, 0, 0);
				byte[] mac = AlgorithmFactory.O(Hmac);
				// Only the first 10 bytes of the HMAC-SHA1 value are written, as the WinZip AES
				// format requires.
				Output.ProcessBytes(mac, 0, 10);
				WrittenBytes += 10;
				Finished = true;
			}
			catch (Exception ex)
			{
				throw new IOException(CngException.v(ex));
			}
		}
		public void Begin()
		{
			if (!Finished)
			{
				WriteTrailer();
			}
			else
			{
				throw new IOException("Zip AES output was already finished.");
			}
		}
		public void Finish()
		{
			Output.Finish();
		}
		public void SetName(string name)
		{
			throw new IOException("Not supported.");
		}
		public bool HasOption(string name)
		{
			throw new IOException("Not supported.");
		}
		public void Reset()
		{
			throw new IOException("Not supported.");
		}
		public bool IsConnected()
		{
			return false;
		}

	}

	/// <summary>
	/// Zip output stream, which compresses data and then encrypts it if password protection
	/// is enabled.
	/// </summary>
	internal sealed class ZipOutputStream : ZipWriteStreamBase, IZipEntryWriter
	{
		/// <summary>
		/// Indicates whether central directory entries for files should be 64-bit ready.
		/// </summary>
		private bool useZip64;

		/// <summary>
		/// The ZipAES encryption settings.
		/// </summary>
		private AesKeyDerivation aesKeyDerivation;

		/// <summary>
		/// The 12 bytes used to construct the encryption initialization vector.
		/// </summary>
		internal byte[] CryptoHeader;

		/// <summary>
		/// The current zip entry being written to this stream.
		/// </summary>
		private DataRecordSource currentEntry;

		/// <summary>
		/// The number of bytes written to the current zip entry.
		/// </summary>
		internal long EntryBytes;

		/// <summary>
		/// The number of bytes written to this output archive.
		/// </summary>
		internal long BytesWritten;
			
		/// <summary>
		/// Sets the file comment for this output archive.
		/// </summary>
        public void SetComment(string comment)
        {
            this.comment = comment;
        }
		public void SetUseZip64(bool value)
		{
			useZip64 = value;
		}
		/// <summary>
		/// Initializes the traditional zip encryption keys and the encrypted 12-byte header.
		/// </summary>
		private void InitializeZipCrypto(byte[] password, long checkValue, int dosTime, bool useDosTime)
		{
			base.C = new ZipCryptoKeys(password);
			CryptoHeader = new byte[12];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(CryptoHeader);
			}
			// The last header bytes act as a password check. With useDosTime byte 11 is the high
			// byte of the DOS time. Otherwise bytes 10 and 11 are the top two bytes of checkValue,
			// which is the entry CRC held in GetCompressedSize.
			if (useDosTime)
			{
				CryptoHeader[11] = (byte)(dosTime >> 8);
			}
			else
			{
				CryptoHeader[10] = (byte)(checkValue >> 16);
				CryptoHeader[11] = (byte)(checkValue >> 24);
			}
			for (int index = 0; index < 12; index++)
			{
				// Take the keystream byte before UpdateKeys, and update with the plain byte.
				// ZipCrypto requires this order, and the reader must follow the same order.
				byte encrypted = (byte)(CryptoHeader[index] ^ base.C.GetKeyStreamByte());
				base.C.UpdateKeys(CryptoHeader[index]);
				CryptoHeader[index] = encrypted;
			}
		}
		#region Constructor and Methods

		private string comment = "";

		/// <summary>
		/// The entries written so far, kept until the central directory is written.
		/// </summary>
		private PathSegmentList entries = new PathSegmentList();

		/// <summary>
		/// The CRC of the current input file.
		/// </summary>
		private Crc32Hash entryCrc = new Crc32Hash();

		internal string EntryEncoding = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="output">the output stream to wrap.</param>
		/// <param name="settings">the compression settings.</param>
		/// <param name="encoding">the encoding of entry names and comments.</param>
		public ZipOutputStream(IConnectionState output, ICompressionSettings settings, string encoding) : base(output, settings)
		{
			EntryEncoding = encoding;
			if (settings is IStreamOwner)
			{
				((IStreamOwner)settings).FU(this);
			}
		}

		/// <summary>
		/// Sets the number of bytes already written to this output archive.
		/// </summary>
		/// <param name="offset">the size in bytes.</param>
		public void SetArchiveOffset(long offset)
		{
			BytesWritten = offset;
		}

		/// <summary>
		/// Gets the general purpose bit flags of the entry.
		/// </summary>
		/// <param name="entry">the entry.</param>
		/// <returns>the general purpose bit flags.</returns>
		private int GetGeneralPurposeFlags(DataRecordSource entry)
		{
			// A value other than -1 is the flags read from an existing archive, and it is reused
			// as is.
			if (entry.GetCrc32() != -1)
			{
				return entry.GetCrc32();
			}
			int flags = 0;
			if (entry.IsPrepared())
			{
				flags |= 1;
			}
			if (base.M.IsConnected())
			{
				flags |= 1 << 3; // The bit 3 of the general purpose flag
			}
			if (!ByteUtility.vp(EntryEncoding))
			{
				if (EntryEncoding.ToUpper(CultureInfo.InvariantCulture).Equals("UTF8") || EntryEncoding.ToUpper(CultureInfo.InvariantCulture).Equals("UTF-8"))
				{
					flags |= 1 << 11; // The bit 11 of the general purpose flag
				}
			}
			// For deflate, GetMinVersion sets option bits 1 and 2. 1 sets both, 2 sets bit 2, 6
			// sets bit 1, and any other value leaves both clear.
			if (entry.GetCompressionMethod() == 8 || entry.GetCompressionMethod() == 9)
			{
				if (entry.GetMinVersion() == 1)
				{
					flags |= (1 << 1) | (1 << 2);
				}
				else if (entry.GetMinVersion() == 2)
				{
					flags |= (1 << 2);
				}
				else if (entry.GetMinVersion() == 6)
				{
					flags |= (1 << 1);
				}
			}
			return flags;
		}

		/// <summary>
		/// Records a restore marker in the underlying <see cref="ZipDataSink"/>, if the output
		/// is written to one.
		/// </summary>
		public void MarkRestore()
		{
			if (base.M is ZipDataSink)
			{
				((ZipDataSink)base.M).SetName("restore");
			}
		}

		/// <summary>
		/// Prepares this output archive to accept data for a new file.
		/// </summary>
		/// <param name="entry">the file to be stored.</param>
		public void PutNextEntry(DataRecordSource entry)
		{
			if (entries == null)
			{
				throw new CngException(199, "Can't put another zip entry -- stream was finished!");
			}
			int method = entry.GetCompressionMethod();
			if (method == 0)
			{
				entry.SetDataOffset(entry.GetUncompressedSize());
			}
			// The previous entry must be closed first, because CloseEntry advances BytesWritten.
			// The local header position taken below depends on it.
			if (this.currentEntry != null)
			{
				CloseEntry();
			}
			entry.SetLocalHeaderPosition(BytesWritten);
			entry.SetCompressionMethod(method);
			// The local header is written with zero CRC and sizes. The "descriptor" marker records
			// where they start so WriteDataDescriptor can seek back and patch them. G writes 4
			// bytes, i writes 2 and v writes 8, which gives the 30-byte fixed header:
			// 4+2+2+2+4+12+2+2.
			G(0x04034b50);
			i(entry.GetVersionToExtract());
			i(GetGeneralPurposeFlags(entry));
			i(entry.GetEffectiveMethod());
			G(entry.GetDosDateTime());
			base.M.SetName("descriptor");
			G(0x00);
			G(0x00);
			G(0x00);
			byte[] name = EncodeName(entry.GetFileName());
			if (entry.IsAesEncrypted())
			{
				entry.AppendAesExtraField();
			}
			int extraLength = entry.GetExtraData().Length;
			int zip64Length = entry.IsDirectory() ? 20 : 0;
			i(name.Length);
			i(extraLength + zip64Length);
			base.M.ProcessBytes(name, 0, name.Length);
			// Reserve 20 bytes: a 4-byte ID/size pair and two 8-byte sizes, all zero for now.
			// WriteDataDescriptor fills them with ID 1, size 16, the uncompressed size and the
			// compressed size.
			if (entry.IsDirectory())
			{
				base.M.SetName("zip64header");
				G(0);
				v(0);
				v(0);
			}
			base.M.ProcessBytes(entry.GetExtraData(), 0, extraLength);
			EntryBytes = 0;
			this.currentEntry = entry;
			entryCrc.a();
			switch (method)
			{
				case 8:
				case 98:
				case 12:
					base.D.UZ();
					break;

			}
			if (entry.IsPrepared())
			{ // Start encryption if the entry needs to be encrypted.
				if (entry.IsAesEncrypted())
				{
					if (aesKeyDerivation == null)
					{
						aesKeyDerivation = new AesKeyDerivation();
						aesKeyDerivation.SetCacheEnabled(!entry.IsStreamed());
					}
					// A payload supplies a fixed salt and turns caching on.
					if (entry.GetPayload() != null && entry.GetPayload().Length != 0)
					{
						aesKeyDerivation.CachedSalt = entry.GetPayload();
						aesKeyDerivation.SetCacheEnabled(true);
					}
					// The AES stream wraps the output until CloseEntry unwraps it. The ZipCrypto
					// keys are cleared.
					base.M = new AesEncryptStream(base.M, entry.GetAesStrength(), entry.DerivePasswordBytes(), aesKeyDerivation);
					base.C = null;
				}
				else
				{
					InitializeZipCrypto(entry.DerivePasswordBytes(), entry.GetCompressedSize(), entry.GetDosDateTime(), entry.IsZip64());
					base.M.ProcessBytes(CryptoHeader, 0, CryptoHeader.Length);
				}

			}
			else
			{
				base.C = null;
			}
		}

		/// <summary>
		/// Closes the current entry.
		/// </summary>
		public void CloseEntry()
		{
			if (this.currentEntry == null)
			{
				throw new CngException(199, "current entry is null");
			}
			if (this.currentEntry.GetCompressionMethod() == 8 || this.currentEntry.GetCompressionMethod() == 98 || this.currentEntry.GetCompressionMethod() == 12)
			{
				base.FinishArchive();
			}
			long dataSize = (this.currentEntry.GetCompressionMethod() == 8 || this.currentEntry.GetCompressionMethod() == 98 || this.currentEntry.GetCompressionMethod() == 12) ? base.D.O() : EntryBytes;
			if (this.currentEntry.DerivePasswordBytes().Length != 0 && this.currentEntry.IsPrepared())
			{ // If the entry needs to be encrypted.
				if (!this.currentEntry.IsAesEncrypted())
				{
					if (this.currentEntry.IsZip64())
					{
						this.currentEntry.SetCompressedSize(entryCrc.tI());
					}
					// The ZipCrypto header is part of the stored data, so it adds 12 bytes to the
					// compressed size.
					dataSize += CryptoHeader.Length;
				}
				else
				{ // If using ZipAES the entry CRC must be 0.
					AesEncryptStream aesStream = (AesEncryptStream)base.M;
					base.M = aesStream.EndEncryption();
					dataSize += aesStream.GetBytesWritten();
					// AES entries store a CRC of 0.
					this.currentEntry.SetCompressedSize(0);
				}
			}
			else
			{
				this.currentEntry.SetCompressedSize(entryCrc.tI());

			}
			this.currentEntry.SetUncompressedSize(EntryBytes);
			this.currentEntry.SetDataOffset(dataSize);
			BytesWritten += dataSize;
			// Add the size of the local file header, the name and the extra data
			BytesWritten += 30 + EncodeName(this.currentEntry.GetFileName()).Length + this.currentEntry.GetExtraData().Length + (this.currentEntry.IsDirectory() ? 20 : 0);
			WriteDataDescriptor();
			entries.Add(this.currentEntry);
			this.currentEntry = null;
		}
		/// <summary>
		/// Writes the data descriptor, or completes the local file header, for the last file
		/// stored in this Zip output archive.
		/// </summary>
		public void WriteDataDescriptor()
		{
			bool foundMarker = base.M.HasOption("descriptor");
			long dataSize = this.currentEntry.GetDataOffset();
			EntryBytes = this.currentEntry.GetUncompressedSize();
			// A data descriptor is written when the header cannot be patched, because no
			// "descriptor" marker was found, or when IsZip64 is set. It is 16 bytes, or 24 when
			// useZip64 writes 8-byte sizes.
			if (this.currentEntry.IsZip64() || (!foundMarker))
			{
				if (foundMarker)
				{
					base.M.Reset();
				}
				G((int)0x08074b50);
				G((int)this.currentEntry.GetCompressedSize());
				if (useZip64)
				{
					v(dataSize);
					v(EntryBytes);
				}
				else
				{
					G((int)dataSize);
					G((int)EntryBytes);
				}
				BytesWritten += 16;
				if (useZip64)
				{
					BytesWritten += 8;
				}
				base.M.Begin();
				this.currentEntry.SetVersionNeeded((this.useZip64 ? 24 : 16));
			}
			else
			{
				// Patch the CRC and sizes in place. For entries with the reserved Zip64 field, the
				// 32-bit sizes become -1 and the real values go into that field.
				if (foundMarker)
				{
					G((int)this.currentEntry.GetCompressedSize());
					if (!this.currentEntry.IsDirectory())
					{
						G((int)dataSize);
						G((int)EntryBytes);
					}
					else
					{
						G(-1);
						G(-1);
						// Seek back to the end before the next lookup. HasOption saves the current
						// position as MarkPosition, so without this Reset the Reset below would
						// return into the local header instead of past the entry data.
						base.M.Reset();
						base.M.HasOption("zip64header");
						i(1);
						i(2 * 8);
						v(EntryBytes);
						v(dataSize);

					}
					base.M.Reset();
				}
			}
		}

		/// <summary>
		/// Writes an array of bytes to the current Zip entry data.
		/// </summary>
		/// <param name="data">the data to be written.</param>
		/// <param name="offset">the start offset of the data.</param>
		/// <param name="count">the length of the data.</param>
		public override void Write(byte[] data, int offset, int count)
		{
			if (this.currentEntry == null)
			{
				throw new CngException(199, "current entry is null");
			}
			if ((this.currentEntry.DerivePasswordBytes().Length == 0) || this.currentEntry.IsZip64())
			{ // Updating CRC before encrypting

				// The CRC is taken over the plain, uncompressed bytes before any encryption.
				entryCrc.yM(data, offset, count);
			}
			if (this.currentEntry.GetCompressionMethod() == 0)
			{
				if (this.currentEntry.IsPreparedUnencrypted())
				{
					for (int position = offset; position < offset + count; position++)
					{
						// Stored entries are encrypted in place, so the caller's array holds
						// ciphertext after this call.
						byte encrypted = (byte)(data[position] ^ base.C.GetKeyStreamByte());
						base.C.UpdateKeys(data[position]);
						data[position] = encrypted;
					}
				}
				base.M.ProcessBytes(data, offset, count);
			}
			else if (this.currentEntry.GetCompressionMethod() == 12)
			{
				WriteInChunks(data, offset, count);
			}
			else
			{
				base.Write(data, offset, count);
			}
			EntryBytes += count;

		}
		/// <summary>
		/// Compresses the data in chunks of at most 1000 bytes, flushing the compressor after
		/// each chunk.
		/// </summary>
		/// <param name="data">the data to be compressed.</param>
		/// <param name="offset">the offset into the data array.</param>
		/// <param name="count">the number of bytes to compress.</param>
		private void WriteInChunks(byte[] data, int offset, int count)
		{
			while (count > 0)
			{
				// Example: 2500 bytes go in as 1000, 1000 and 500, and hJ is called after each
				// chunk.
				int chunk = count < 1000 ? count : 1000;
				base.D.w(data, offset, chunk);
				base.D.hJ(null, 0, 0);
				offset += chunk;
				count -= chunk;
			}
		}
		/// <summary>
		/// Writes an array of bytes, ignoring any error.
		/// </summary>
		/// <param name="data">the data to be written.</param>
		public void TryWrite(byte[] data, int offset, int count)
		{
            try
            {
                m(data, count);
            }
            catch (Exception)
            {
            }
		}
		#region Utility methods
        /// <summary>
        /// Converts Unicode characters into a byte array based on code page.
        /// </summary>
        /// <param name="text">the string to be converted.</param>
        /// <returns>the converted bytes.</returns>
		private byte[] EncodeName(string text)
		{
            try
            {
                if (EntryEncoding.Equals(""))
                {
                    return ByteUtility.vf(text);
                }
                else
                {
                    return ByteUtility.Qm(text, EntryEncoding);
                }
            }
            catch (CngException)
            {
                throw new IOException("Invalid encoding " + EntryEncoding + ".");
            }
		}

		/// <summary>
		/// Tests to make sure the entry is ready for Zip64.
		/// </summary>
		/// <param name="entry">the entry.</param>
		private void EnsureZip64(DataRecordSource entry)
		{
			if (!entry.IsDirectory())
			{ // If the file size is stored in Zip64 format
				throw new IOException("Expected to be writing Zip64 format archive.");
			}
			if (!useZip64)
			{ // If the central directory is stored in Zip64 format
				throw new IOException("Expected to be writing Zip64 format archive.");
			}
		}
        #endregion

		/// <summary>
		/// Writes the Zip64 end of central directory record.
		/// </summary>
		/// <param name="entryCount">the number of entries in this Zip file.</param>
		/// <param name="directorySize">the size in bytes of the central directory.</param>
		public void WriteZip64EndOfCentralDirectory(int entryCount, int directorySize)
		{
			G((int)0x06064b50);
			// 44 is the size of the Zip64 end record after its first 12 bytes, which are the
			// signature and this size field.
			v(44);
			i(45);
			i(45);
			v(0);
			v(entryCount);
			v(entryCount);
			v(directorySize);
			v(BytesWritten);
			G((int)0x07064b50);
			G(0x00);
			// The locator points at the Zip64 end record, which starts directly after the central
			// directory.
			v(BytesWritten + directorySize);
			G((int)0x00000001);
		}
		/// <summary>
		/// Loops through the entries in this output archive to create the central
		/// directory.
		/// </summary>
		public override void FinishArchive()
		{
			if (entries == null)
			{
				return;
			}

			if (this.currentEntry != null)
			{
				CloseEntry();
			}
			byte[] commentBytes = EncodeName(comment);
			int directorySize = 0;
			for (int index = 0; index < entries.Y(); index++)
			{
				DataRecordSource entry = (DataRecordSource)entries.s(index);
				int zip64Length = 0;
				int method = entry.GetEffectiveMethod();
				G(0x02014b50);
				i(entry.GetVersionToExtract());
				i(entry.GetVersionToExtract());
				i(GetGeneralPurposeFlags(entry));
				i((short)method);
				G(entry.GetDosDateTime());
				G((int)entry.GetCompressedSize());
				long dataSize = entry.GetDataOffset();
				// Values above 0xFFFFFFFE are written as -1 and moved into the Zip64 extra field.
				// EnsureZip64 throws unless the entry reserved that field and useZip64 is on.
				if (dataSize > 0xFFFFFFFEL)
				{
					EnsureZip64(entry);
					G(-1);
					zip64Length += 8;
				}
				else
				{
					G((int)dataSize);
				}
				long uncompressedSize = entry.GetUncompressedSize();
				if (uncompressedSize > 0xFFFFFFFEL)
				{
					EnsureZip64(entry);
					G(-1);
					zip64Length += 8;
				}
				else
				{
					G((int)uncompressedSize);
				}
				long headerPosition = entry.GetLocalHeaderPosition();
				if (headerPosition > 0xFFFFFFFEL)
				{
					EnsureZip64(entry);
					zip64Length += 8;
				}
				// The extra field has 4 bytes of ID and size, then 8 per field. Example: both
				// sizes too large gives 4+16 = 20.
				if (zip64Length > 0)
				{
					zip64Length += 4;
				}
				byte[] name = EncodeName(entry.GetFileName());
				i(name.Length);
				byte[] extra = entry.GetExtraData();
				i(extra.Length + zip64Length);
				byte[] entryComment = EncodeName(entry.GetComment());
				i(entryComment.Length);
				i(0);
				i(entry.IsSplit() ? 1 : 0);
				// A name ending in '/' must have the directory attribute bit 0x10 set.
				if (entry.GetFileName().EndsWith("/", StringComparison.Ordinal) && (entry.GetDiskStart() & 0x10) == 0)
				{ // If the name ends with a '/', it's a directory
					// and therefore the directory bit of the external
					// file attributes must be 1
					throw new IOException("Mismatch in directory attribute.");

				}
				G(entry.GetDiskStart());

				if (headerPosition > 0xFFFFFFFEL)
				{ // Write an invalid value for rec offset
					// if zip64 format.
					G(-1);
				}
				else
				{
					G((int)headerPosition);
				}
				// Write the name of the entry
				base.M.ProcessBytes(name, 0, name.Length);
				if (zip64Length > 0)
				{ // Write the zip64 extended information
					i(0x0001);
					i(zip64Length - 4);
					// The fields are written in the order uncompressed size, compressed size,
					// header offset. ApplyZip64ExtraData reads them in that order.
					if (uncompressedSize > 0xFFFFFFFEL)
					{
						v(uncompressedSize);
					}
					if (dataSize > 0xFFFFFFFEL)
					{
						v(dataSize);
					}
					if (headerPosition > 0xFFFFFFFEL)
					{
						v(headerPosition);
					}
				}
				// Write the extra data of the entry
				base.M.ProcessBytes(extra, 0, extra.Length);
				base.M.ProcessBytes(entryComment, 0, entryComment.Length);
				// Each central header is 46 fixed bytes plus its variable parts. Example: a
				// 10-byte name with no extra or comment adds 56.
				directorySize += 46 + name.Length + zip64Length + extra.Length + entryComment.Length;
			}
			if (useZip64)
			{
				WriteZip64EndOfCentralDirectory(entries.Y(), directorySize);
			}
			G((int)0x06054b50);
			i(0);
			i(0);
			// Counts of 0xFFFE or more are written as -1, which is 0xFFFF in 16 bits. The reader
			// treats that value as the signal to read the Zip64 records.
			long entryCount = entries.Y() < 0xFFFE ? entries.Y() : -1;
			i((short)entryCount);
			i((short)entryCount);
			G(directorySize);
			// Offsets above 4,200,000,000 are written as -1, that is 0xFFFFFFFF, which also sends
			// the reader to the Zip64 records.
			long directoryOffset = BytesWritten > 4200000000L ? -1 : BytesWritten;
			G((int)directoryOffset);
			i(commentBytes.Length);
			base.M.ProcessBytes(commentBytes, 0, commentBytes.Length);
			base.M.Begin(); // Flush the stream now that all zip information is written
			// A null list makes later FinishArchive calls return at once and PutNextEntry throw.
			entries = null;
		}
		/// <summary>
		/// Finishes writing the stream and all underlying streams.
		/// </summary>
		public override void Close()
		{
			try
			{
				this.FinishArchive();
			}
			finally
			{ // Ensures that the underlying basestream is closed in case the above method throws an exception
				// The sink is finished even when writing the central directory throws.
				base.M.Finish();
			}
		}
		#endregion
	}

	/// <summary>
	/// An output stream that writes zip entries to an archive stream.
	/// </summary>
	internal sealed class ZipOutputWrapper : ISessionSettings
	{
		private ZipOutputStream output;
		public void SetEnabled(bool value)
		{
			output.SetUseZip64(value);
		}
		public void SetCount(long value)
		{
			output.SetArchiveOffset(value);
		}
		public void SetTimeout(int value)
		{
			output.m(value);
		}
		public void SetVerbose(bool value)
		{
			output.m().FV(value);
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public ZipOutputWrapper(IArchiveStream stream, ICompressionSettings settings, string encoding)
		{
			output = new ZipOutputStream(new ZipDataSink(stream), settings, encoding);
		}
		public void Apply(DataRecordSource entry)
		{
			output.PutNextEntry(entry);
		}
		public void Initialize()
		{
			output.CloseEntry();
		}
		public void WriteData(byte[] data, int offset, int count)
		{
			output.Write(data, offset, count);
		}
		public void SetPriority(int value)
		{
			byte[] data = new byte[1];
			data[0] = (byte)value;
			WriteData(data, 0, 1);
		}
		public void Close()
		{
			// Close writes only the central directory. Flush also finishes the underlying sink.
			output.FinishArchive();
		}
		public void Flush()
		{
			output.Close();
		}
		public void SetLabel(string label)
		{
			output.SetComment(label);
		}
		public void MarkRestore()
		{
			output.MarkRestore();
		}
	}
	internal sealed class ZipDataSink : IConnectionState
	{
		private bool closeOnFinish;
		internal long MarkPosition;

		private IArchiveStream stream;
		public void SetFlag(bool value)
		{
			closeOnFinish = value;
		}

		internal PathSegmentList Markers = new PathSegmentList();
		internal PathSegmentList MarkerPositions = new PathSegmentList();
		public ZipDataSink(IArchiveStream stream)
		{
			this.stream = stream;
		}
		public void ProcessBytes(byte[] data, int offset, int count)
		{
			stream.m(data, offset, count);
		}
		public void SetLimit(int value)
		{
			stream.i(value);
		}
		public void Begin()
		{
		}
		public void Finish()
		{
			try
			{
				stream.Q(stream.a());
			}
			finally
			{
				if (closeOnFinish)
				{
					stream.O();
				}
			}
		}
		public void SetName(string name)
		{
			Markers.Add(name);
			MarkerPositions.Add(stream.a());
		}
		public bool HasOption(string name)
		{
			MarkPosition = stream.a();
			// The newest marker with the name is found first, so each lookup finds the current
			// entry's header. The current position is saved for Reset.
			for (int index = Markers.Y() - 1; index >= 0; index--)
			{
				if (((string)Markers.s(index)).Equals(name))
				{
					stream.n((long)MarkerPositions.s(index));
					return true;
				}
			}
			return false;
		}
		public void Reset()
		{
			stream.n(MarkPosition);
		}
		public bool IsConnected()
		{
			return false;
		}

	}
}
