/*
 * Parses and writes SFTP file attribute records whose field layout depends on a flags word and the
 * negotiated protocol version, tracks per-handle state for open files and directory listings, and
 * runs an SSH server that accepts only SFTP sessions. SftpServer creates each SftpConnection with
 * the server's current settings and forwards connection, authentication, logging and
 * file-operation callbacks to an optional SSH2DataHandler. SftpHandle must have its base directory
 * set before Open, because Open works on that path and not on the requested one. Attribute objects
 * move between these parts: SftpHandle.Search fills them through FileUploader, and SftpServer's
 * notify methods pass their fields to the event handler.
 */
namespace OAuthClient {
    /// <summary>
    /// In-memory form of one SFTP attribute record; the same object is filled by the reading
    /// constructor, changed through the paired accessor overloads, and written back by Write for a
    /// chosen protocol version.
    /// </summary>
    internal sealed class SftpFileAttributes {
        /// <summary>
        /// Bitmask read first from the wire; each set bit means the matching field follows, so it
        /// decides both what the constructor consumes and what Write emits.
        /// </summary>
        internal int Flags;

        internal bool IsDirectory;

        internal bool IsSymbolicLink;

        internal long FileSize;

        internal long CreateTimeMs;

        /// <summary>
        /// Top bit of the 32-bit flags word; when it is set, the record ends with a count of
        /// extension string pairs.
        /// </summary>
        public static uint ExtendedFlagMask = 2147483648u;

        internal int PermissionBits;

        internal long AccessTimeMs;

        internal int AccessTimeFraction;

        internal long ModifyTimeMs;

        internal int ModifyTimeFraction;

        internal long ChangeTimeMs;

        internal int ChangeTimeFraction;

        internal int UserId;

        internal int GroupId;

        /// <summary>
        /// Times are kept in milliseconds while the wire carries whole seconds, so reading
        /// multiplies by this and writing divides by it.
        /// </summary>
        public static long MillisPerSecond = 1000L;

        internal int ExtensionKindCode;

        internal string LabelText = "";

        internal int RevisionCount;

        /// <summary>
        /// Defaults to 1; the constructor maps code 2 to IsDirectory and code 3 to IsSymbolicLink
        /// for version 4 and later.
        /// </summary>
        internal int FileTypeCode = 1;

        internal string CommentText = "";

        internal string OwnerText = "";

        internal string GroupText = "";

        internal string Tag = "";
        /// <summary>
        /// Each property is a pair of same-named overloads, the no-argument form returning the
        /// field and the one-argument form replacing it; setters do not touch Flags.
        /// </summary>
        public int Revision() {
            return this.RevisionCount;
        }
        public void Revision(int value) {
            this.RevisionCount = value;
        }
        public string Comment() {
            return this.CommentText;
        }
        public void Comment(string value) {
            this.CommentText = value;
        }
        public string Label() {
            return this.LabelText;
        }
        public void Label(string value) {
            this.LabelText = value;
        }
        public int ExtensionKind() {
            return this.ExtensionKindCode;
        }
        public void ExtensionKind(int value) {
            this.ExtensionKindCode = value;
        }
        public long ChangeTime() {
            return this.ChangeTimeMs;
        }
        public void ChangeTime(long value) {
            this.ChangeTimeMs = value;
        }
        public int ChangeTimeSubMs() {
            return this.ChangeTimeFraction;
        }
        public void ChangeTimeSubMs(int value) {
            this.ChangeTimeFraction = value;
        }
        public string Owner() {
            return this.OwnerText;
        }
        public void Owner(string value) {
            this.OwnerText = value;
        }
        public int Permissions() {
            return this.PermissionBits;
        }
        public void Permissions(int value) {
            this.PermissionBits = value;
        }
        /// <summary>
        /// Write only emits fields whose bit is present here, so a value set through an accessor is
        /// not sent unless its flag bit is also set.
        /// </summary>
        public void SetFlags(int value) {
            this.Flags = value;
        }
        public long AccessTime() {
            return this.AccessTimeMs;
        }
        public void AccessTime(long value) {
            this.AccessTimeMs = value;
        }
        public int AccessTimeSubMs() {
            return this.AccessTimeFraction;
        }
        public void AccessTimeSubMs(int value) {
            this.AccessTimeFraction = value;
        }
        public long CreateTime() {
            return this.CreateTimeMs;
        }
        public void CreateTime(long value) {
            this.CreateTimeMs = value;
        }
        public int UserNumber() {
            return this.UserId;
        }
        public void UserNumber(int value) {
            this.UserId = value;
        }
        public int GroupNumber() {
            return this.GroupId;
        }
        public void GroupNumber(int value) {
            this.GroupId = value;
        }
        public long ModifyTime() {
            return this.ModifyTimeMs;
        }
        public void ModifyTime(long value) {
            this.ModifyTimeMs = value;
        }
        public int ModifyTimeSubMs() {
            return this.ModifyTimeFraction;
        }
        public void ModifyTimeSubMs(int value) {
            this.ModifyTimeFraction = value;
        }
        public long Size() {
            return this.FileSize;
        }
        public void Size(long value) {
            this.FileSize = value;
        }
        public int FileType() {
            return this.FileTypeCode;
        }
        public void FileType(int value) {
            this.FileTypeCode = value;
        }
        public string Group() {
            return this.GroupText;
        }
        public void Group(string value) {
            this.GroupText = value;
        }
        public string ToModeString() {
            byte[] mode = StringUtil.GetBytes("");
            if (this.IsDirectory || this.FileType() == 2) {
                mode[0] = 100;
            }
            if (this.IsSymbolicLink || this.FileType() == 3) {
                mode[0] = 108;
            }
            int bit = 256;
            int index = 1;
            while (bit > 0) {
                if ((bit & this.PermissionBits) != bit) {
                    mode[index] = 45;
                }
                bit = bit / 2;
                index++;
            }
            return StringUtil.GetString(mode);
        }
        /// <summary>
        /// Empty record: all numeric fields zero, string fields empty and FileTypeCode 1, until
        /// accessors or SetFlags fill it.
        /// </summary>
        internal SftpFileAttributes() {
        }

        /// <summary>
        /// Reads fields in wire order, each gated by a flag bit and by the version; every gated
        /// field has to be consumed even if it is not kept, or every later read would start at the
        /// wrong position.
        /// </summary>
        internal SftpFileAttributes(ByteReader3 reader, int version) {
            this.Flags = reader.ReadInt();
            // Version 4 and later put a type byte right after the flags, and that byte alone sets
            // the directory and link booleans.
            if (version >= 4) {
                this.FileTypeCode = reader.ReadByte();
                this.IsDirectory = this.FileTypeCode == 2;
                this.IsSymbolicLink = this.FileTypeCode == 3;
            }
            // Flag 1 gates the 64-bit size at every version.
            if ((this.Flags & 1) == 1) {
                this.FileSize = reader.ReadLong();
            }
            // The creation time appears only from version 6 and only with flag 1024, and it is
            // stored as read, without the seconds-to-milliseconds scaling used for the other
            // times.
            if (version >= 6 && (this.Flags & 1024) == 1024) {
                this.CreateTimeMs = reader.ReadLong();
            }
            // Before version 4, flag 2 gives numeric owner and group ids, which are kept as
            // decimal text so one string field serves both layouts; from version 4 flag 128 gives
            // owner and group as strings.
            if (version < 4) {
                if ((this.Flags & 2) == 2) {
                    this.OwnerText = System.Convert.ToString((object)reader.ReadInt());
                    this.GroupText = System.Convert.ToString((object)reader.ReadInt());
                }
            } else if ((this.Flags & 128) == 128) {
                this.OwnerText = reader.ReadString();
                this.GroupText = reader.ReadString();
            }
            // Flag 4 gates the permission word.
            if ((this.Flags & 4) == 4) {
                this.PermissionBits = reader.ReadInt();
                // With no type byte before version 4, the type is taken from the bits under mask
                // 61440 of the permission word: 16384 marks a directory and 40960 a symbolic link.
                if (version < 4) {
                    this.IsDirectory = (this.PermissionBits & 61440) == 16384;
                    this.IsSymbolicLink = (this.PermissionBits & 61440) == 40960;
                }
            }
            // Before version 4 flag 8 covers a pair of 32-bit second counts, kept as access and
            // change time; from version 4 each time has its own flag and a 64-bit count.
            if (version < 4) {
                if ((this.Flags & 8) == 8) {
                    // Example: a wire value of 1000 seconds is stored as 1000000 ms.
                    this.AccessTimeMs = reader.ReadInt() * OAuthClient.SftpFileAttributes.MillisPerSecond;
                    this.ChangeTimeMs = reader.ReadInt() * OAuthClient.SftpFileAttributes.MillisPerSecond;
                }
            } else {
                if ((this.Flags & 8) == 8) {
                    this.AccessTimeMs = reader.ReadLong() * OAuthClient.SftpFileAttributes.MillisPerSecond;
                    // Flag 256 adds a sub-second int after each time present, and it is kept apart
                    // from the millisecond value.
                    if ((this.Flags & 256) == 256) {
                        this.AccessTimeFraction = reader.ReadInt();
                    }
                }
                if ((this.Flags & 16) == 16) {
                    this.ModifyTimeMs = reader.ReadLong() * OAuthClient.SftpFileAttributes.MillisPerSecond;
                    if ((this.Flags & 256) == 256) {
                        this.ModifyTimeFraction = reader.ReadInt();
                    }
                }
                if ((this.Flags & 32) == 32) {
                    this.ChangeTimeMs = reader.ReadLong() * OAuthClient.SftpFileAttributes.MillisPerSecond;
                    if ((this.Flags & 256) == 256) {
                        // The fraction after this time is read only to keep the position in the
                        // buffer.
                        reader.ReadInt();
                    }
                }
                // Flag 32768 adds one more time value with its optional fraction; both are
                // consumed and discarded so the fields after them still line up.
                if ((this.Flags & 32768) == 32768) {
                    reader.ReadLong();
                    if ((this.Flags & 256) == 256) {
                        reader.ReadInt();
                    }
                }
            }
            // Flag 64 gates a string kept in Tag, from version 4.
            if (version >= 4 && (this.Flags & 64) == 64) {
                this.Tag = reader.ReadString();
            }
            // Flag 512 gives one int from version 5 and a second one, the group number, from
            // version 6.
            if (version >= 5 && (this.Flags & 512) == 512) {
                this.UserId = reader.ReadInt();
                if (version >= 6) {
                    this.GroupId = reader.ReadInt();
                }
            }
            // Version 6 adds four optional fields in a fixed order: a kind byte, a label string, a
            // revision int and a comment string.
            if (version >= 6) {
                if ((this.Flags & 2048) == 2048) {
                    this.ExtensionKindCode = reader.ReadByte();
                }
                if ((this.Flags & 4096) == 4096) {
                    this.LabelText = reader.ReadString();
                }
                if ((this.Flags & 8192) == 8192) {
                    this.RevisionCount = reader.ReadInt();
                }
                if ((this.Flags & 16384) == 16384) {
                    this.CommentText = reader.ReadString();
                }
            }
            // Flags is widened to long so it can be masked with the uint top-bit constant; a
            // negative Flags sign-extends, but the AND still leaves only that one bit, so the test
            // holds whenever the top bit is set.
            if ((this.Flags & (long)OAuthClient.SftpFileAttributes.ExtendedFlagMask) == OAuthClient.SftpFileAttributes.ExtendedFlagMask) {
                // Each extension is a name string and a data string; both are read and dropped,
                // and a count of zero or less skips the loop.
                int count = reader.ReadInt();
                for (int i = 0; i < count; i++) {
                    reader.ReadString();
                    reader.ReadString();
                }
            }
        }

        /// <summary>
        /// Writes the record in the same field order the constructor reads for the given version,
        /// so a record written for version v can be read back by the constructor with version v.
        /// </summary>
        public void Write(ByteReader3 buffer, int version) {
            // Flags is cut down to a fixed subset for each version before use; the cut mask, not
            // Flags, is written as the header and tests every field, so the header always lists
            // exactly the fields that follow.
            int mask = 0;
            if (version >= 6) {
                mask = this.Flags & 31741;
            }
            else if (version >= 5) {
                mask = this.Flags & 1021;
            }
            else if (version >= 4) {
                mask = this.Flags & 509;
            }
            else {
                mask = this.Flags & 15;
            }
            buffer.WriteInt(mask);
            // The type byte is written from FileTypeCode even when the booleans say otherwise, so
            // callers must keep FileTypeCode in step with IsDirectory and IsSymbolicLink.
            if (version >= 4) {
                buffer.WriteByte(this.FileTypeCode);
            }
            if ((mask & 1) == 1) {
                buffer.WriteLong(this.FileSize);
            }
            // Before version 4 owner and group go out as ints parsed from their text; this is the
            // reverse of the constructor, which stored the ints as decimal text.
            if (version < 4) {
                if ((mask & 2) == 2) {
                    // Empty text is replaced by "0" in the object itself, so this side effect is
                    // still there after the write returns.
                    if (this.OwnerText.Length == 0) {
                        this.OwnerText = "0";
                    }
                    if (this.GroupText.Length == 0) {
                        this.GroupText = "0";
                    }
                    // Text that does not parse as an int, for example a user name, is sent as 0
                    // rather than failing the write.
                    try {
                        buffer.WriteInt(System.Convert.ToInt32(this.OwnerText));
                    }
                    catch (System.Exception) {
                        buffer.WriteInt(0);
                    }
                    try {
                        buffer.WriteInt(System.Convert.ToInt32(this.GroupText));
                    }
                    catch (System.Exception) {
                        buffer.WriteInt(0);
                    }
                }
            }
            else if ((mask & 128) == 128) {
                // From version 4 owner and group are sent as the stored strings with no
                // conversion.
                buffer.WriteString(this.OwnerText);
                buffer.WriteString(this.GroupText);
            }
            if ((mask & 4) == 4) {
                buffer.WriteInt(this.PermissionBits);
            }
            // As in the constructor, the version-3 layout writes access and change time under flag
            // 8 as two 32-bit second counts.
            if (version < 4) {
                if ((mask & 8) == 8) {
                    // Division drops the sub-second part: 1500 ms is written as 1, and the cast to
                    // int keeps only the low 32 bits of a larger count.
                    buffer.WriteInt((int)(this.AccessTimeMs / OAuthClient.SftpFileAttributes.MillisPerSecond));
                    buffer.WriteInt((int)(this.ChangeTimeMs / OAuthClient.SftpFileAttributes.MillisPerSecond));
                }
            }
            else {
                // From version 4 each time is written as a 64-bit second count, and with flag 256
                // its stored fraction follows.
                if ((mask & 8) == 8) {
                    buffer.WriteLong(this.AccessTimeMs / OAuthClient.SftpFileAttributes.MillisPerSecond);
                    if ((mask & 256) == 256) {
                        buffer.WriteInt(this.AccessTimeFraction);
                    }
                }
                if ((mask & 16) == 16) {
                    buffer.WriteLong(this.ModifyTimeMs / OAuthClient.SftpFileAttributes.MillisPerSecond);
                    if ((mask & 256) == 256) {
                        buffer.WriteInt(this.ModifyTimeFraction);
                    }
                }
                if ((mask & 32) == 32) {
                    buffer.WriteLong(this.ChangeTimeMs / OAuthClient.SftpFileAttributes.MillisPerSecond);
                    if ((mask & 256) == 256) {
                        buffer.WriteInt(this.ChangeTimeFraction);
                    }
                }
            }
            // The remaining blocks mirror the constructor's version gates for Tag, the user and
            // group numbers and the version 6 fields.
            if (version >= 4 && (mask & 64) == 64) {
                buffer.WriteString(this.Tag);
            }
            if (version >= 5 && (mask & 512) == 512) {
                buffer.WriteInt(this.UserId);
                if (version >= 6) {
                    buffer.WriteInt(this.GroupId);
                }
            }
            if (version >= 6) {
                if ((mask & 2048) == 2048) {
                    buffer.WriteByte(this.ExtensionKindCode);
                }
                if ((mask & 4096) == 4096) {
                    buffer.WriteString(this.LabelText);
                }
                if ((mask & 8192) == 8192) {
                    buffer.WriteInt(this.RevisionCount);
                }
                if ((mask & 16384) == 16384) {
                    buffer.WriteString(this.CommentText);
                }
            }
        }
    }

    /// <summary>
    /// State for one open SFTP handle: the requested and base paths, the stream of an open file or
    /// the entry list and cursor of an open directory, and OpenFlags bits for directory (4),
    /// readable (1), writable (2) and closed (128).
    /// </summary>
    internal sealed class SftpHandle {
        public string ShortNameText;

        public string OriginalPath;

        public string BaseDirectory;

        /// <summary>
        /// Bit set combining the directory, readable, writable and closed states read by the Is*
        /// methods.
        /// </summary>
        public int OpenFlags;

        public FileWriterStream Stream;

        /// <summary>
        /// File names of an open directory, with EntryIndex as the next one Search will return; the
        /// index survives between calls so a listing can be read over several requests.
        /// </summary>
        public string[] Entries;

        public int EntryIndex;

        /// <summary>
        /// Set by OpenFile when the open flags ask for append; Write then ignores the offset it is
        /// given and writes at the end.
        /// </summary>
        private bool appendMode;

        /// <summary>
        /// Recorded by Open and used later by Search when it reads entry attributes.
        /// </summary>
        private int protocolVersion;

        private SftpFileAttributes attributes;

        /// <summary>
        /// A directory handle is marked by OpenFlags bit 4 at once; a file handle starts with no
        /// bits set until OpenFile adds read and write bits.
        /// </summary>
        public SftpHandle(string path, bool isDirectory) {
            if (isDirectory) {
                this.OpenFlags = 4;
            }
            this.OriginalPath = path;
        }

        public string ShortName() {
            return this.ShortNameText;
        }

        public void ShortName(string value) {
            this.ShortNameText = value;
        }

        public string RequestedPath() {
            return this.OriginalPath;
        }

        public string BaseDirectoryPath() {
            return this.BaseDirectory;
        }

        public void SetBaseDirectory(string value) {
            this.BaseDirectory = value;
        }

        public void SetEntries(string[] entries) {
            this.Entries = entries;
        }

        public void Attributes(SftpFileAttributes value) {
            this.attributes = value;
        }

        public SftpFileAttributes Attributes() {
            return this.attributes;
        }
        /// <summary>
        /// Closed is only a flag; a closed handle keeps its stream and entries until CloseStream is
        /// called.
        /// </summary>
        public bool IsClosed() {
            return (this.OpenFlags & 128) != 0;
        }

        /// <summary>
        /// Marks the handle closed without releasing the stream; the stream is released only by
        /// CloseStream.
        /// </summary>
        public void Close() {
            this.OpenFlags = this.OpenFlags | 128;
        }

        public bool IsDirectory() {
            return (this.OpenFlags & 4) != 0;
        }

        public bool IsReadable() {
            return (this.OpenFlags & 1) != 0;
        }

        public bool IsWritable() {
            return (this.OpenFlags & 2) != 0;
        }

        public bool IsStreamMissing() {
            return this.Stream == null;
        }

        /// <summary>
        /// Opens what BaseDirectoryPath names, so SetBaseDirectory must be called first. Returns 0
        /// on success or a nonzero status code, and 0 as well for a handle already marked closed.
        /// </summary>
        public int Open(int access, int flags, SftpFileAttributes fileAttributes, int version) {
            this.protocolVersion = version;
            if (this.IsClosed()) {
                return 0;
            }
            // The path comes from BaseDirectory, not OriginalPath; with no base directory set, the
            // FileInfoPath is built from a null string.
            FileInfoPath file = new FileInfoPath(this.BaseDirectoryPath());
            if (this.IsDirectory()) {
                return this.OpenDirectory(file, flags);
            }
            // File opens at version 4 and below use OpenFile; later versions go to
            // OpenFileExtended.
            if (version <= 4) {
                return this.OpenFile(file, flags, fileAttributes);
            }
            return this.OpenFileExtended(file, access, flags, fileAttributes);
        }

        /// <summary>
        /// Reads from offset into data and returns what the stream read returns; with no stream or
        /// an offset at or past the end it returns 0 and leaves data unchanged.
        /// </summary>
        public int Read(byte[] data, long offset) {
            if (this.Stream == null) {
                return 0;
            }
            // Example: for a 100-byte file, offsets 100 and above return 0 without seeking.
            if (offset >= this.Stream.Length()) {
                return 0;
            }
            this.Stream.Seek(offset);
            return this.Stream.Read(data);
        }

        /// <summary>
        /// Writes all of data at offset; with no stream it returns without writing.
        /// </summary>
        public void Write(byte[] data, long offset) {
            if (this.Stream == null) {
                return;
            }
            // An offset past the end first grows the file to that length, so a write at 200 into a
            // 100-byte file leaves a 100-byte filled gap before the new data.
            if (offset > this.Stream.Length()) {
                this.Stream.SetLength(offset);
            }
            // In append mode the length is read again after any growth, so the data always goes at
            // the current end whatever offset was asked for.
            if (this.appendMode) {
                offset = this.Stream.Length();
            }
            this.Stream.Seek(offset);
            this.Stream.Write(data);
        }

        /// <summary>
        /// Returns the next directory entry in name[0] and fills fileAttributes for it, moving
        /// EntryIndex forward; returns false for a non-directory handle, a handle with no listing,
        /// or when the entries run out.
        /// </summary>
        public bool Search(string[] name, SftpFileAttributes fileAttributes, bool resolveOwner) {
            if (!this.IsDirectory()) {
                return false;
            }
            if (this.Entries == null) {
                return false;
            }
            // Entries whose attributes cannot be read are passed over, so one call may use up
            // several entries before it returns.
            while (this.EntryIndex < this.Entries.Length) {
                name[0] = this.Entries[this.EntryIndex++];
                // Once the handle is marked closed, the next entry is returned at once and
                // fileAttributes is not filled for it.
                if (this.IsClosed()) {
                    return true;
                }
                // The entry path is built from BaseDirectory and the short name, which is why
                // OpenDirectory reduced each entry to its name.
                if (FileUploader.ReadAttributes(new FileInfoPath(this.BaseDirectory, name[0]), fileAttributes, this.protocolVersion, resolveOwner)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Releases the stream, ignoring an IOException from Close; with Stream null afterwards,
        /// later Read and Write calls do nothing.
        /// </summary>
        public void CloseStream() {
            if (this.Stream != null) {
                try {
                    this.Stream.Close();
                } catch (System.IO.IOException) {
                }
                this.Stream = null;
            }
        }

        /// <summary>
        /// Handles the flag-based open of version 4 and below: bit 1 adds the readable state, bit 2
        /// writable and "w" mode, bit 8 allows opening a missing file, bit 16 deletes an existing
        /// file, bit 32 fails on an existing file and bit 4 turns on append.
        /// </summary>
        private int OpenFile(FileInfoPath file, int flags, SftpFileAttributes fileAttributes) {
            // The mode always includes "r", so a write-only request still opens with "rw".
            string mode = "r";
            if ((flags & 1) != 0) {
                this.OpenFlags |= 1;
            }
            if ((flags & 2) != 0) {
                mode = mode + "w";
                this.OpenFlags |= 2;
            }
            // Without bit 8 a missing file returns status 2 before anything on disk is changed.
            if ((flags & 8) == 0 && !file.Exists()) {
                return 2;
            }
            // The delete runs before the existence check below, so with bits 16 and 32 both set an
            // existing file has already been deleted when that check runs.
            if ((flags & 16) != 0 && file.Exists()) {
                file.Delete();
            }
            // Bit 32 returns status 11 while the file is still there, after the read and write
            // bits have been recorded on the handle.
            if ((flags & 32) != 0 && file.Exists()) {
                return 11;
            }
            // Append mode is set before the stream is opened, so it stays set even if opening the
            // stream throws.
            if ((flags & 4) != 0) {
                this.appendMode = true;
            }
            // Any stream error other than PathTooLongException passes to the caller unchanged.
            try {
                this.Stream = new FileWriterStream(file, mode);
            }
            catch (System.IO.PathTooLongException ex) {
                // Paths too long for the normal constructor get a second try through
                // FileInfoPath's own stream; if that yields null the first exception is thrown
                // again.
                System.IO.FileStream longPathStream = file.OpenFileStream(mode);
                if (longPathStream != null) {
                    this.Stream = new FileWriterStream(longPathStream);
                }
                else {
                    throw ex;
                }
            }
            return 0;
        }

        private int OpenFileExtended(FileInfoPath file, int access, int flags, SftpFileAttributes fileAttributes) {
            throw new CryptoException(-1, "Not supported yet");
        }

        /// <summary>
        /// Loads the directory listing into Entries and resets the cursor; returns 19 when the base
        /// path is not a directory and 3 when no listing can be read.
        /// </summary>
        private int OpenDirectory(FileInfoPath directory, int flags) {
            if (!directory.IsDirectory()) {
                return 19;
            }
            this.EntryIndex = 0;
            // EntryIndex is reset before Entries is replaced, so a reopened handle always lists
            // from the first entry.
            this.Entries = directory.List();
            if (this.Entries == null) {
                return 3;
            }
            // Listed paths are reduced to bare names in place; Search and the hidden check below
            // join them back to the base directory.
            for (int i = 0; i < this.Entries.Length; i++) {
                this.Entries[i] = this.GetFileName(this.Entries[i]);
            }
            // With flag bit 1 hidden entries are dropped and the array is rebuilt at its new
            // length, keeping the listing order.
            if ((flags & 1) == 1) {
                DirEntryList list = new DirEntryList();
                for (int i = 0; i < this.Entries.Length; i++) {
                    // The entry path is joined with a backslash here, while Search builds it from
                    // the two parts.
                    if (!FileUploader.IsHidden(new FileInfoPath(this.BaseDirectoryPath() + "\\" + this.Entries[i]))) {
                        list.Add((object)this.Entries[i]);
                    }
                }
                this.Entries = new string[list.Count];
                for (int i = 0; i < this.Entries.Length; i++) {
                    this.Entries[i] = (string)list[i];
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the last part of a path through FileInfoPath; used to turn listed paths into
        /// entry names.
        /// </summary>
        private string GetFileName(string path) {
            FileInfoPath file = new FileInfoPath(path);
            return file.GetName();
        }
    }

    /// <summary>
    /// SSH server that accepts only the user-auth service, session channels and the sftp subsystem,
    /// keeps SFTP settings to copy into each new connection, and passes events to an
    /// SSH2DataHandler when one is set, doing nothing otherwise.
    /// </summary>
    internal sealed class SftpServer : SshServerBase {
        private bool unixStyleDateFormat;

        private SSH2DataHandler eventHandler;

        /// <summary>
        /// SFTP version handed to each new connection; always between 1 and 6 when set through
        /// SetProtocolVersion.
        /// </summary>
        private int protocolVersion = 3;

        private string rootDirectory = "";

        private string serverEol = "\r\n";

        /// <summary>
        /// The owner becomes the event handler when it is an SSH2DataHandler; SetEventSink can set
        /// or replace it later.
        /// </summary>
        public SftpServer(object owner, object eventSink) : base(owner, eventSink) {
            if (owner is SSH2DataHandler) {
                this.eventHandler = (SSH2DataHandler)owner;
            }
            this.InitDefaults();
        }

        /// <summary>
        /// Shared by the constructor and Reset, so a reset puts back version 3, an empty root
        /// directory, CRLF line ends and the 262144 buffer sizes.
        /// </summary>
        private void InitDefaults() {
            this.protocolVersion = 3;
            this.rootDirectory = "";
            this.serverEol = "\r\n";
            base.SetReceiveBufferSize(262144);
            base.SetSendBufferSize(262144);
        }
        /// <summary>
        /// A request that matches the current state does nothing; a non-empty root directory is
        /// checked only when listening starts, and a bad one throws error 2001 before the base
        /// starts listening.
        /// </summary>
        public override void SetListening(bool listening) {
            if (listening == base.IsListening()) {
                return;
            }
            if (listening == true && this.rootDirectory != null && this.rootDirectory.Length > 0 && !FileUploader.IsValidDirectory(this.rootDirectory)) {
                throw new CryptoException(2001, "The path specified by RootDirectory is not valid: (" + this.rootDirectory + ").");
            }
            base.SetListening(listening);
        }

        /// <summary>
        /// A sink that is not an SSH2DataHandler is ignored and the current handler is kept.
        /// </summary>
        public override void SetEventSink(object eventSink) {
            if (eventSink is SSH2DataHandler) {
                this.eventHandler = (SSH2DataHandler)eventSink;
            }
        }

        public SftpConnection GetFileHandle(string connectionId) {
            return (SftpConnection)base.GetConnection(connectionId);
        }

        public int ProtocolVersion() {
            return this.protocolVersion;
        }

        /// <summary>
        /// Clamps out-of-range values: 0 or a negative value becomes 1, and 9 becomes 6.
        /// </summary>
        public void SetProtocolVersion(int version) {
            if (version <= 0) {
                version = 1;
            }
            else if (version > 6) {
                version = 6;
            }
            this.protocolVersion = version;
        }

        public string ServerEol() {
            return this.serverEol;
        }

        public void SetServerEol(string eol) {
            this.serverEol = eol;
        }

        public string RootDirectory() {
            return this.rootDirectory;
        }

        /// <summary>
        /// Null is stored as an empty string, which SetListening treats as no root directory to
        /// check.
        /// </summary>
        public void SetRootDirectory(string directory) {
            if (directory == null) {
                directory = "";
            }
            this.rootDirectory = directory;
        }

        public bool IsUnixStyleDateFormat() {
            return this.unixStyleDateFormat;
        }

        public override void Reset() {
            base.Reset();
            this.InitDefaults();
        }

        /// <summary>
        /// Handles one named setting: a query returns the current value as text, and an assignment
        /// sets it and returns an empty string. Names not listed go to the base class.
        /// </summary>
        protected internal override string Config(SettingReader setting) {
            if (setting.NameIs("ProtocolVersion")) {
                if (setting.IsQuery()) {
                    return System.Convert.ToString(this.ProtocolVersion());
                }
                this.SetProtocolVersion(setting.IntValue());
            }
            else if (setting.NameIs("ServerEOL")) {
                if (setting.IsQuery()) {
                    return this.ServerEol() ?? "";
                }
                this.SetServerEol(setting.Value());
            }
            else if (setting.NameIs("LongName")) {
                // Per-connection settings look up the connection named by the setting; for an
                // unknown id both query and assignment do nothing and the result is an empty
                // string.
                string connectionId = setting.ConnectionId();
                SftpConnection connection = this.GetFileHandle(connectionId);
                if (connection != null) {
                    if (setting.IsQuery()) {
                        return connection.LongName();
                    }
                    connection.SetLongName(setting.Value());
                }
            }
            else if (setting.NameIs("DirListBufferSize")) {
                string connectionId = setting.ConnectionId();
                SftpConnection connection = this.GetFileHandle(connectionId);
                if (connection != null) {
                    if (setting.IsQuery()) {
                        return System.Convert.ToString(connection.DirListBufferSize());
                    }
                    connection.SetDirListBufferSize(setting.IntValue());
                }
            }
            else if (setting.NameIs("SFTPErrorMessage") || setting.NameIs("StatusDescription")) {
                string connectionId = setting.ConnectionId();
                SftpConnection connection = this.GetFileHandle(connectionId);
                if (connection != null) {
                    if (setting.IsQuery()) {
                        return connection.ErrorMessage();
                    }
                    connection.SetErrorMessage(setting.Value());
                }
            }
            else if (setting.NameIs("RestrictUserToHomeDir")) {
                string connectionId = setting.ConnectionId();
                SftpConnection connection = this.GetFileHandle(connectionId);
                if (connection != null) {
                    if (setting.IsQuery()) {
                        return System.Convert.ToString(connection.RestrictUserToHomeDir());
                    }
                    connection.SetRestrictUserToHomeDir(setting.BoolValue());
                }
            }
            else if (setting.NameIs("RootDirectory") || setting.NameIs("UserRootDirectory")) {
                string connectionId = setting.ConnectionId();
                SftpConnection connection = this.GetFileHandle(connectionId);
                if (connection != null) {
                    if (setting.IsQuery()) {
                        return connection.RootDirectory();
                    }
                    connection.SetRootDirectory(setting.Value());
                }
            }
            else if (setting.NameIs("ResolveOwnerAndGroup")) {
                string connectionId = setting.ConnectionId();
                SftpConnection connection = this.GetFileHandle(connectionId);
                if (connection != null) {
                    if (setting.IsQuery()) {
                        return System.Convert.ToString(connection.ResolveOwnerAndGroup());
                    }
                    connection.SetResolveOwnerAndGroup(setting.BoolValue());
                }
            }
            else if (setting.NameIs("UnixStyleDateFormat")) {
                if (setting.IsQuery()) {
                    // The server-wide date-format flag is kept here and read through
                    // IsUnixStyleDateFormat.
                    return System.Convert.ToString(this.unixStyleDateFormat);
                }
                this.unixStyleDateFormat = setting.BoolValue();
            }
            else {
                return base.Config(setting);
            }
            return "";
        }

        /// <summary>
        /// Builds the connection for an accepted socket and gives it the server's current SSH,
        /// timeout, logging and SFTP settings, so settings changed on the server are used for
        /// connections created afterwards.
        /// </summary>
        protected internal override DataConnectionBase CreateConnection(System.Net.Sockets.Socket socket, string connectionId) {
            SftpConnection connection = new SftpConnection(this, socket, connectionId);
            connection.SetServerHostKey(this.ServerHostKey());
            connection.SetCompressionAlgorithms(this.CompressionAlgorithms());
            connection.SetEncryptionAlgorithms(base.EncryptionAlgorithms());
            connection.SetMacAlgorithms(this.MacAlgorithms());
            connection.SetKeyExchangeAlgorithms(this.KeyExchangeAlgorithms());
            connection.SetAuthMethods(this.AuthMethods());
            string[] publicKeyAlgorithms = this.SupportedPublicKeyAlgorithms();
            // With no public-key algorithm that the host key supports, the connection cannot work,
            // so error 1005 is thrown and the connection object is dropped.
            if (publicKeyAlgorithms.Length == 0) {
                throw new CryptoException(1005, "The specified certificate does not support any configured SSHPublicKeyAlgorithms.");
            }
            connection.SetPublicKeyAlgorithms(publicKeyAlgorithms);
            connection.SetTimeout(this.Timeout());
            connection.SetKeepAliveInterval(this.KeepAliveInterval());
            connection.SetMaxAuthAttempts(this.MaxAuthAttempts());
            connection.SetProtocolVersion(this.ProtocolVersion());
            connection.SetRootDirectory(this.RootDirectory());
            // Debug logging is passed as a "name=value" setting string, the same form Config
            // parses.
            connection.Config("LogDebug=" + System.Convert.ToString(this.LogDebug()));
            connection.SetLogLevel(this.LogLevel());
            ((SshConnectionBase)connection).SetIdleTimeout(this.IdleTimeout());
            connection.SetServerBanner(this.ServerBanner());
            connection.SetMaxPacketSize(this.MaxPacketSize());
            connection.SetWindowSize(this.WindowSize());
            ((SshSessionBase)connection).SetKeepAliveCount(this.KeepAliveCount());
            ((SshSessionBase)connection).SetFirewall(this.Firewall());
            connection.SetSessionOptions(this.SessionOptions());
            return connection;
        }

        /// <summary>
        /// With no event handler, accept keeps whatever value the caller put in it.
        /// </summary>
        protected internal override void OnConnectionRequest(string address, int port, bool[] accept) {
            if (this.eventHandler != null) {
                this.eventHandler.FireConnectionRequest(address, port, accept);
            }
        }

        protected internal override void OnError(string connectionId, int errorCode, string description) {
            if (this.eventHandler != null) {
                this.eventHandler.FireError(connectionId, errorCode, description);
            }
        }

        public override void OnServerHostKey(string connectionId, string hostKey) {
            base.OnServerHostKey(connectionId, hostKey);
            this.SetServerHostKey(hostKey);
        }

        /// <summary>
        /// The handler may set the home directory through a one-element array; the connection gets
        /// that directory and the user name only when the request is accepted.
        /// </summary>
        public override void OnUserAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm) {
            SftpConnection connection = (SftpConnection)base.Connections()[(object)connectionId];
            // Starts empty, so a handler that accepts without setting a home directory leaves the
            // connection with an empty one.
            string[] homeDirectory = new string[]{""};
            this.ForwardRequest(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
            if (accept[0]) {
                connection.SetHomeDirectory(homeDirectory[0]);
                connection.SetUser(user);
            }
        }

        public void ForwardRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string[] homeDirectory, string keyAlgorithm) {
            if (this.eventHandler != null) {
                this.eventHandler.FireUserAuthRequest(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
            }
        }

        /// <summary>
        /// Only "session" channels are accepted, in any letter case; all other channel types are
        /// refused.
        /// </summary>
        public override void OnChannelOpenRequest(string connectionId, string channelId, string service, byte[] parameters, bool[] accept) {
            this.LogInfo(connectionId, "Received open channel request for " + service + " service.");
            if (StringUtil.EqualsIgnoreCase(service, "session")) {
                accept[0] = true;
                return;
            }
            accept[0] = false;
        }

        public override void OnChannelData(string connectionId, string channelId, byte[] data) {
            base.OnChannelData(connectionId, channelId, data);
        }

        /// <summary>
        /// Accepts only a subsystem request naming "sftp" and refuses every other request type and
        /// subsystem.
        /// </summary>
        public override void OnChannelRequest(string connectionId, string channelId, string requestType, byte[] packet, bool[] accept) {
            if (StringUtil.EqualsIgnoreCase(requestType, "subsystem")) {
                // Before the subsystem name the packet holds a byte, an int, a string and a
                // boolean, which are read only to move past them.
                ByteReader3 reader = new ByteReader3(packet);
                reader.ReadByte();
                reader.ReadInt();
                reader.ReadString();
                reader.ReadBoolean();
                string subsystem = reader.ReadString();
                SftpConnection connection = this.GetFileHandle(connectionId);
                this.LogInfo(connectionId, "Received channel request for subsystem " + subsystem + ".");
                if (StringUtil.EqualsIgnoreCase(subsystem, "sftp")) {
                    // The first sftp channel on a connection becomes its SFTP channel; later sftp
                    // requests are accepted but keep that first id.
                    if (connection.SftpChannelId().Length == 0) {
                        connection.SetSftpChannelId(channelId);
                    }
                    accept[0] = true;
                    return;
                }
            }
            this.LogInfo(connectionId, "Received channel request for " + requestType + " .");
            accept[0] = false;
        }

        public override void OnChannelRequested(string connectionId, string channelId, string requestType, byte[] packet) {
            base.OnChannelRequested(connectionId, channelId, requestType, packet);
        }

        /// <summary>
        /// Only the "ssh-userauth" service is accepted.
        /// </summary>
        public override void OnServiceRequest(string connectionId, string service, bool[] accept) {
            this.LogInfo(connectionId, "Received request for service " + service + ".");
            if (StringUtil.EqualsIgnoreCase(service, "ssh-userauth")) {
                accept[0] = true;
                return;
            }
            accept[0] = false;
        }

        /// <summary>
        /// Sends the message both as a status event and as a level-1 "Info" log entry.
        /// </summary>
        public void LogInfo(string connectionId, string message) {
            this.OnStatus(connectionId, message);
            this.OnLog(connectionId, 1, message, "Info");
        }

        public override void OnStatus(string connectionId, string message) {
            if (this.eventHandler != null) {
                this.eventHandler.FireStatus(connectionId, message);
            }
        }

        public override void OnLog(string connectionId, int logLevel, string message, string logType) {
            if (this.eventHandler != null) {
                this.eventHandler.FireLog(connectionId, logLevel, message, logType);
            }
        }

        public override void OnChannelOpened(string connectionId, IChannel channel) {
            base.OnChannelOpened(connectionId, channel);
            base.UpdateReadyState(false, false);
        }

        public override void OnConnected(string connectionId, int statusCode, string description, int[] codes, string[] values1, string[] values2, string[] values3) {
            base.OnConnected(connectionId, statusCode, description, codes, values1, values2, values3);
            if (this.eventHandler != null) {
                this.eventHandler.FireConnected(connectionId, statusCode, description, codes, values1, values2, values3);
            }
        }

        protected internal override void OnDisconnected(string connectionId, int statusCode, string description) {
            base.OnDisconnected(connectionId, statusCode, description);
            if (this.eventHandler != null) {
                this.eventHandler.FireDisconnected(connectionId, statusCode, description);
            }
        }

        /// <summary>
        /// Each notify method passes its arguments to the matching handler event; the status and
        /// other array arguments let the handler send results back, and without a handler they are
        /// left unchanged.
        /// </summary>
        public void NotifyNames(string connectionId, string user, string path, int flags, string[] names, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireNames(connectionId, user, path, flags, names, status);
            }
        }

        public void NotifyBool(string connectionId, string user, string path, bool beforeExec, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireBool(connectionId, user, path, beforeExec, status);
            }
        }

        public void NotifyText(string connectionId, string user, string path, string text, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireText(connectionId, user, path, text, status);
            }
        }

        /// <summary>
        /// Lets the handler read and change ten attribute fields and the attribute text; each value
        /// travels in a one-element array, and changes are copied back only when the handler leaves
        /// status[0] at 0.
        /// </summary>
        public void ExchangeAttributes(string connectionId, string user, string path, int flags, SftpFileAttributes fileAttributes, int[] status) {
            if (this.eventHandler != null) {
                // The arrays start from the current attribute values, so fields the handler leaves
                // alone are copied back with the same values.
                int[] fileType = new int[]{fileAttributes.FileType()};
                long[] size = new long[]{fileAttributes.Size()};
                string[] owner = new string[]{fileAttributes.Owner()};
                string[] group = new string[]{fileAttributes.Group()};
                int[] permissions = new int[]{fileAttributes.Permissions()};
                long[] accessTime = new long[]{fileAttributes.AccessTime()};
                long[] modifyTime = new long[]{fileAttributes.ModifyTime()};
                long[] changeTime = new long[]{fileAttributes.ChangeTime()};
                int[] userNumber = new int[]{fileAttributes.UserNumber()};
                int[] groupNumber = new int[]{fileAttributes.GroupNumber()};
                string[] attributeText = new string[]{FileUploader.GetAttributeText(fileAttributes)};
                this.eventHandler.FireAttributesExchange(connectionId, user, path, flags, fileType, size, owner, group, permissions, accessTime, modifyTime, changeTime, userNumber, groupNumber, attributeText, status);
                // A nonzero status leaves the attributes exactly as they were, whatever the
                // handler wrote into the arrays.
                if (status[0] == 0) {
                    fileAttributes.FileType(fileType[0]);
                    fileAttributes.Size(size[0]);
                    fileAttributes.Owner(owner[0]);
                    fileAttributes.Group(group[0]);
                    fileAttributes.Permissions(permissions[0]);
                    fileAttributes.AccessTime(accessTime[0]);
                    fileAttributes.ModifyTime(modifyTime[0]);
                    fileAttributes.ChangeTime(changeTime[0]);
                    fileAttributes.UserNumber(userNumber[0]);
                    fileAttributes.GroupNumber(groupNumber[0]);
                    FileUploader.SetAttributeText(fileAttributes, attributeText[0]);
                }
            }
        }

        /// <summary>
        /// Sends the same ten fields and attribute text by value, so the handler cannot change the
        /// attributes through this call.
        /// </summary>
        public void NotifyAttributes(string connectionId, string user, string path, SftpFileAttributes fileAttributes, bool beforeExec, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireAttributes(connectionId, user, path, fileAttributes.FileType(), fileAttributes.Size(), fileAttributes.Owner(), fileAttributes.Group(), fileAttributes.Permissions(), fileAttributes.AccessTime(), fileAttributes.ModifyTime(), fileAttributes.ChangeTime(), fileAttributes.UserNumber(), fileAttributes.GroupNumber(), FileUploader.GetAttributeText(fileAttributes), beforeExec, status);
            }
        }

        public void NotifyFlag(string connectionId, string user, string path, bool beforeExec, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireFlag(connectionId, user, path, beforeExec, status);
            }
        }

        public void NotifyFileStatus(string connectionId, string user, string path, SftpFileAttributes fileAttributes, bool beforeExec, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireFileStatus(connectionId, user, path, fileAttributes.FileType(), fileAttributes.Size(), fileAttributes.Owner(), fileAttributes.Group(), fileAttributes.Permissions(), fileAttributes.AccessTime(), fileAttributes.ModifyTime(), fileAttributes.ChangeTime(), fileAttributes.UserNumber(), fileAttributes.GroupNumber(), FileUploader.GetAttributeText(fileAttributes), beforeExec, status);
            }
        }

        public void NotifyEntryAttributes(string connectionId, string user, string path, int flags, int access, SftpFileAttributes fileAttributes, string[] handle, bool beforeExec, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireEntryAttributes(connectionId, user, path, flags, access, fileAttributes.FileType(), fileAttributes.Size(), fileAttributes.Owner(), fileAttributes.Group(), fileAttributes.Permissions(), fileAttributes.AccessTime(), fileAttributes.ModifyTime(), fileAttributes.ChangeTime(), fileAttributes.UserNumber(), fileAttributes.GroupNumber(), FileUploader.GetAttributeText(fileAttributes), handle, beforeExec, status);
            }
        }

        public void NotifyNumber(string connectionId, string user, string path, long offset, int length, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireNumber(connectionId, user, path, offset, length, status);
            }
        }

        public void NotifyWithLong(string connectionId, string user, string path, long offset, bool beforeExec, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireWithLong(connectionId, user, path, offset, beforeExec, status);
            }
        }

        public void NotifyWithString(string connectionId, string user, string path, string text, int length, bool beforeExec, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireWithString(connectionId, user, path, text, length, beforeExec, status);
            }
        }

        public void NotifyAccess(string connectionId, string user, string path, bool beforeExec, int[] status) {
            if (this.eventHandler != null) {
                this.eventHandler.FireAccess(connectionId, user, path, beforeExec, status);
            }
        }

    }
}
