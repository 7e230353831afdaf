/*
 * Static helpers for a file transfer layer. They resolve client paths and keep them under a base
 * directory, format timestamps for listings, fill and serialize SftpFileAttributes from local
 * files, replace byte patterns in transferred data, and build request packets. CanonicalizePath is
 * the path entry point and relies on IsAbsolutePath, TempFile canonicalization and IsOutsideBase,
 * which in turn uses NormalizePath and JoinPathParts. Outgoing packets start with
 * CreateTypedMessage and are filled by BuildFileMessage, CreateDataMessage or CreateWriteMessage.
 * When transferMode is 1, CreateWriteMessage converts data through CanReplace and
 * ReplaceBytesInArray.
 */
namespace DataAccess
{
	using System;
	using System.IO;
	using System.Globalization;
	
	sealed partial class FileHelpers
	{
	    public static bool IsRootPath(TempFile path)
	    {
	        return path.IsRoot();
	    }
	    
	    /// <summary>
	    /// Resolves path against basePath and rejects any result that leaves it. A leading
	    /// separator is dropped, so "/x" is treated as relative to basePath. A base ending in ":"
	    /// such as "C:" becomes "C:/" before the two are combined. A failure to canonicalize and a
	    /// result outside the base both raise EdiException 2001, with the original path in the
	    /// message.
	    /// </summary>
	    public static string CanonicalizePath(string basePath, string path)
	    {
	        string result = path;

	        if (IsAbsolutePath(result))
	        {
	            // Only one character is removed, so a path like "//x" still keeps one leading
	            // separator.
	            result = StringUtil2.SubstringFrom(result, 1);
	        }
	        if (basePath.EndsWith(":", System.StringComparison.Ordinal))
	        {
	            basePath += "/";
	        }
	        TempFile file = new TempFile(basePath, result);
	        try
	        {
	            result = file.GetCanonicalPath();
	        }
	        catch (IOException ex)
	        {
	            string text = "Could not get canonical path for\"" +
	                                path + "\": " + EdiException.GetMessage(ex);
	            throw new EdiException(2001, text);
	        }
	        // The test runs on the canonicalized result, not on the raw path, and basePath here
	        // already includes any "/" added after ":".
	        if (IsOutsideBase(result, basePath))
	        {
	            string text2 = "Specified path is invalid (\"" +
	                                path + "\")";
	            throw new EdiException(
	                2001,
	                text2
	            );
	        }
	        return result;
	    }
	    
	    /// <summary>
	    /// Returns true unless path equals basePath or lies below it. Both sides are lowercased
	    /// with the invariant culture, so the test ignores case. Both are also normalized, so
	    /// backslashes count as separators and "." and ".." segments are resolved before the
	    /// comparison.
	    /// </summary>
	    public static bool IsOutsideBase(string path, string basePath)
	    {
	        // This length test runs on the raw strings before normalization, on the basis that a
	        // path shorter than its base cannot lie inside it.
	        if (path.Length < basePath.Length)
	        {
	            return true;
	        }
	        // The prefix test checks for a separator boundary: with base "/data",
	        // "/database" starts with "/data" but counts as outside.
	        path = NormalizePath(path.ToLower(System.Globalization.CultureInfo.InvariantCulture));
	        basePath = NormalizePath(basePath.ToLower(System.Globalization.CultureInfo.InvariantCulture));
	        return !(path.Equals(basePath) ||
	                 path.StartsWith(basePath.EndsWith("/", System.StringComparison.Ordinal) ? basePath : basePath + "/",
	                                 System.StringComparison.Ordinal));
	    }
	    
	    public static bool IsAbsolutePath(string path)
	    {
	        // Either separator style counts as absolute, so "\x" is absolute too.
	        return path.StartsWith(
	            "/", System.StringComparison.Ordinal) ||
	               path.StartsWith("\\", System.StringComparison.Ordinal);
	    }

	    public static bool IsExistingDirectory(string path)
	    {
	        TempFile file = new TempFile(path);
	        return (file.Exists() && file.IsDirectory());
	    }

	    /// <summary>
	    /// Joins path onto basePath with "/". An absolute path is returned unchanged unless
	    /// stripLeadingSeparator is set; then its first character is dropped and it is appended
	    /// like a relative one. Example: base "/a/" and path "/b" give "/a/b" with stripping and
	    /// "/b" without it.
	    /// </summary>
	    internal static string CombinePath(string basePath, string path, bool stripLeadingSeparator)
	    {
	        if (IsAbsolutePath(path))
	        {
	            if (stripLeadingSeparator)
	            {
	                path = StringUtil2.SubstringFrom(path, 1);
	            }
	            else
	            {
	                return path;
	            }
	        }
	        // Only one trailing separator is trimmed before "/" is added.
	        if (basePath.EndsWith("/", System.StringComparison.Ordinal) ||
	            basePath.EndsWith("\\", System.StringComparison.Ordinal))
	        {
	            basePath = StringUtil2.Substring(basePath, 0, basePath.Length - 1);
	        }
	        return basePath + "/" + path;
	    }
	    
	    /// <summary>
	    /// Every part is stripped, so each one is appended under the growing base even if it starts
	    /// with a separator. An empty parts array returns basePath unchanged.
	    /// </summary>
	    internal static string CombinePaths(string basePath, string[] parts)
	    {
	        for (int index = 0; index < parts.Length; index++)
	        {
	            basePath = CombinePath(basePath, parts[index], true);
	        }
	        return basePath;
	    }
	    
	    /// <summary>
	    /// Splits on both separators and resolves "." and ".." in place by nulling entries. A "."
	    /// nulls itself, and a ".." nulls itself and the nearest earlier entry still present.
	    /// Example: the parts a, b, .., c keep a and c. A ".." with no earlier entry left is simply
	    /// dropped, so the result cannot climb above the root.
	    /// </summary>
	    internal static string NormalizePath(string path)
	    {
	        string[] parts = StringUtil2.Split(path, "/\\",
	                                            false, false);
	        for (int index = 0; index < parts.Length; index++)
	        {
	            if (parts[index].Equals("."))
	            {
	                parts[index] = null;
	            }
	            else if (parts[index].Equals(".."))
	            {
	                parts[index] = null;

	                if (index > 0)
	                {
	                    for (int previous =
	                            index - 1; previous >= 0; previous--)
	                    {
	                        if (parts[previous] != null)
	                        {
	                            parts[previous] = null;
	                            break;
	                        }
	                    }
	                }
	            }
	        }
	        return JoinPathParts(parts);
	    }
	    
	    /// <summary>
	    /// Each remaining part gets a leading "/", so the result always starts with "/" and uses
	    /// only "/". When every part is null the result is "/".
	    /// </summary>
	    internal static string JoinPathParts(string[] parts)
	    {
	        TextBuffer2 builder = new TextBuffer2();
	        for (int index = 0; index < parts.Length; index++)
	        {
	            if (parts[index] != null)
	            {
	                builder.Append("/");
	                builder.Append(parts[index]);
	            }
	        }
	        if (builder.GetLength() == 0)
	        {
	            return "/";
	        }
	        return builder.GetText();
	    }

	    internal static string FormatTimestamp(long time, string format, string defaultFormat)
	    {
	        return FormatTimestampWith(time, format, defaultFormat, false);
	    }
	    
	    /// <summary>
	    /// Chooses the pattern in this order: a non-empty format, then a non-empty defaultFormat,
	    /// then a listing style. The listing style shows the year for stamps from an earlier year
	    /// than now, and the time otherwise. In each case universal picks FormatUniversal over
	    /// Format. format must not be null because its Length is read directly; defaultFormat may
	    /// be null.
	    /// </summary>
	    internal static string FormatTimestampWith(long time,
	                                string format,
	                                string defaultFormat, bool universal)
	    {
	        DateFormatter now = new DateFormatter();
	        DateFormatter stamp = new DateFormatter(time);
	        if (format.Length > 0)
	        {
	            if (universal)
	            {
	                return stamp.FormatUniversal(format);
	            }

	            return stamp.Format(format);
	        }

	        if (defaultFormat != null && defaultFormat.Length > 0)
	        {
	            if (universal)
	            {
	                return stamp.FormatUniversal(defaultFormat);
	            }

	            return stamp.Format(defaultFormat);
	        }

	        // now is used only for this year comparison, so a stamp from the current or a later
	        // year gets the time style.
	        if (stamp.GetYear() < now.GetYear())
	        {
	            if (universal)
	            {
	                return stamp.FormatUniversal("MMM dd  yyyy");
	            }

	            return stamp.Format("MMM dd  yyyy");
	        }

	        if (universal)
	        {
	            return stamp.FormatUniversal("MMM dd HH:mm");
	        }

	        return stamp.Format("MMM dd HH:mm");
	    }
	    
	    internal static bool FillAttributes(string path,
	                               SftpFileAttributes attributes, int version, bool flag)
	    {
	        return FillAttributesFromPath(new TempFile(path), attributes, version, flag);
	    }

	    /// <summary>
	    /// Hashes length bytes of the file at path, starting at offset and reading at most 4096
	    /// bytes per call. Example: a length of 10000 reads 4096, 4096 and then 1808 bytes. If the
	    /// file ends first, length stays positive and EdiException 305 is thrown, so no hash of
	    /// fewer bytes is returned.
	    /// </summary>
	    internal static byte[] ComputeHash(string path,
	                                 long offset,
	                                 long length,
	                                 string algorithm)
	    {
	        HashComputer hash = new HashComputer(algorithm);
	        FileReadStream2 stream = new FileReadStream2(path);
	        byte[] buffer = new byte[4096];
	        int read = 0;
	        stream.Seek(offset);
	        // The count passed is min(length, 4096), so the last read never asks for more than
	        // what remains.
	        while ((read =
	                stream.Read(buffer, 0,
	                                (int)System.Math.Min(length, 4096))) > 0)
	        {
	            hash.UpdateRange(buffer, 0, read);
	            length -= read;
	        }
	        stream.Close();
	        
	        if (length > 0)
	        {
	            throw new EdiException(
	                305, "Failed to calculator hash.");
	        }

	        return hash.Finish();
	    }
	    
	    /// <summary>
	    /// Returns false without touching attributes when the file does not exist. Directories get
	    /// file type 2 and base permissions 493. Files get type 1, base permissions 420 and their
	    /// size. For version 3 and below an extra bit is ORed into the permissions: 0x4000 for
	    /// directories and 0x8000 for files. All three timestamps come from the last-modified
	    /// value.
	    /// </summary>
	    internal static bool FillAttributesFromPath(TempFile file,
	                                 SftpFileAttributes attributes, int version, bool flag)
	    {
	        if (!file.Exists())
	        {
	            return false;
	        }
	        
	        int permissions = 0;
	        if (file.IsDirectory())
	        {
	            attributes.SetFileType(2);
	            permissions = 493;
	            if (version <= 3)
	            {
	                permissions |= 0x00004000;
	            }
	        }
	        else
	        {
	            attributes.SetFileType(1);
	            permissions = 420;
	            if (!file.CanWrite())
	            {
	                // Clears bit 0x80 for a file that cannot be written, so 420 becomes 292.
	                permissions &= ~0x00000080;
	            }
	            if (version <= 3)
	            {
	                permissions |= 0x00008000;
	            }
	            attributes.SetSize(file.GetLength());
	        }
	        attributes.SetPermissions(permissions);

	        long modified = file.GetLastModified();
	        // This is the remainder modulo 1000 scaled by one million: a modified value of 1234567
	        // gives 567000000. The same value fills all three time extensions.
	        int nanoseconds = (int)(((modified % 1000) * 1000000));

	        attributes.SetModifiedTime(modified);
	        attributes.SetModifiedTimeExtension(nanoseconds);
	        attributes.SetChangeTime((modified));
	        attributes.SetChangeTimeExtension(nanoseconds);
	        attributes.SetAccessTime((modified));
	        attributes.SetAccessTimeExtension(nanoseconds);
	        return true;
	    }

	    public static void SetModifiedTime(string path, SftpFileAttributes attributes)
	    {
	        TempFile file = new TempFile(path);
	        // Integer division applies here: an extension of 567000000 adds 567 to the modified
	        // time, and any extension below 1000000 adds nothing.
	        long modified = attributes.GetModifiedTime() + attributes.GetModifiedTimeExtension() / 1000000;
	        file.SetLastModified((modified));
	    }

	    /// <summary>
	    /// Reads ";"-separated name=value entries and maps each known name onto one setter of
	    /// attributes. Unknown names are ignored, and each entry is handled on its own.
	    /// </summary>
	    public static void ParseAttributes(SftpFileAttributes attributes,
	                                 string text)
	    {
	        string[] entries = StringUtil2.Split(text, ";", true, false);
	        foreach (var entry in entries)
	        {
	            SettingRequest setting = new SettingRequest(entry);

	            if (setting.IsName("MIMEType"))
	            {
	                attributes.SetExtendedName(setting.GetText());
	            }
	            else if (setting.IsName("AllocationSize"))
	            {
	                attributes.SetCreateTime(setting.GetLong());
	            }
	            else if (setting.IsName("ATimeNS"))
	            {
	                attributes.SetAccessTimeExtension(setting.GetInt());
	            }
	            else if (setting.IsName("MTimeNS"))
	            {
	                attributes.SetModifiedTimeExtension(setting.GetInt());
	            }
	            else if (setting.IsName("CreateTimeNS"))
	            {
	                attributes.SetChangeTimeExtension(setting.GetInt());
	            }
	            else if (setting.IsName("TextHint"))
	            {
	                attributes.SetStatusByte(setting.GetInt());
	            }
	            else if (setting.IsName("LinkCount"))
	            {
	                attributes.SetExtensionTag(setting.GetInt());
	            }
	            else if (setting.IsName("UntranslatedName"))
	            {
	                attributes.SetExtendedData(setting.GetText());
	            }
	        }
	    }

	    /// <summary>
	    /// Writes the same eight names that ParseAttributes reads, each paired with the getter that
	    /// matches that method's setter. Entries are separated by ";", with no separator after the
	    /// last one.
	    /// </summary>
	    public static string SerializeAttributes(SftpFileAttributes attributes)
	    {
	        TextBuffer2 builder = new TextBuffer2();
	        builder.Append("MIMEType").Append("=").
	            Append(attributes.GetExtendedName()).Append(";");
	        builder.Append("AllocationSize").Append("=").
	            Append(attributes.GetCreateTime()).Append(";");
	        builder.Append("ATimeNS").Append("=").
	            Append(attributes.GetAccessTimeExtension()).Append(";");
	        builder.Append("MTimeNS").Append("=").
	            Append(attributes.GetModifiedTimeExtension()).Append(";");
	        builder.Append("CreateTimeNS").Append("=").
	            Append(attributes.GetChangeTimeExtension()).Append(";");
	        builder.Append("TextHint").Append("=").
	            Append(attributes.GetStatusByte()).Append(";");
	        builder.Append("LinkCount").Append("=").
	            Append(attributes.GetExtensionTag()).Append(";");
	        builder.Append("UntranslatedName").Append("=").
	            Append(attributes.GetExtendedData());
	        return builder.GetText();
	    }
	    
	    /// <summary>
	    /// Codes without a case fall through to "Server error."; these include 4 and any negative
	    /// or larger value. Codes 25 and 26 share one message.
	    /// </summary>
	    public static string GetErrorMessage(int code)
	    {
	        switch (code)
	        {
	        case 0:
	            return "OK";
	        case 1:
	            return "End of file reached.";
	        case 2:
	            return "File does not exist.";
	        case 3:
	            return "Permission denied.";
	        case 5:
	            return "Bad message received.";
	        case 6:
	            return "No connection.";
	        case 7:
	            return "Connection lost";
	        case 8:
	            return "Operation not supported.";
	        case 9:
	            return "The handle value was invalid.";
	        case 10:
	            return "The file path does not exist or is invalid.";
	        case 11:
	            return "File already exists.";
	        case 12:
	            return "The file is on read-only media, or the media is write " +
	                "protected.";
	        case 13:
	            return "The requested operation cannot be completed because " +
	                "there is no" +
	                "media available in the drive.";
	        case 14:
	            return "Out of space.";
	        case 15:
	            return "Quota exceeded.";
	        case 16:
	            return "The principal specified is unknown.";
	        case 17:
	            return "The file could not be opened because it is locked by " +
	                "another process.";
	        case 18:
	            return "The directory is not empty.";
	        case 19:
	            return "The specified file is not a directory.";
	        case 20:
	            return "The filename is not valid.";
	        case 21:
	            return "Too many symbolic links.";
	        case 22:
	            return "The file cannot be deleted.";
	        case 23:
	            return "One of the parameters was invalid.";
	        case 24:
	            return "The specified file is a directory.";
	        case 25:
	        case 26:
	            return "The byte range could not be locked.";
	        case 27:
	            return "An operation was attempted on a file for which a " +
	                "delete operation is pending.";
	        case 28:
	            return "File is corrupt.";
	        case 29:
	            return "The specified owner is not valid.";
	        case 30:
	            return "The specified group is not valid.";
	        case 31:
	            return "The byte range lock could not be obtained.";
	        default:
	            return "Server error.";
	        }
	    }
	    
	    /// <summary>
	    /// Only in Unix style does a backslash separator become "/". Any other separator, and any
	    /// separator in the other style, comes back unchanged.
	    /// </summary>
	    public static string NormalizeSeparator(bool unixStyle, string separator)
	    {
	        if (unixStyle)
	        {
	            if (separator.Equals("\\"))
	            {
	                return "/";
	            }
	        }
	        return separator;
	    }

	    /// <summary>
	    /// In Unix style, null arguments become empty strings and a path starting with "/" is
	    /// returned as is. Otherwise a "/" is inserted between a non-empty basePath and path when
	    /// one is missing: "home" and "x" give "home/x", while "" and "x" give "x". The other style
	    /// combines through DictionaryUtil.CombinePath and then replaces backslashes with
	    /// AlgorithmNames.Separator.
	    /// </summary>
	    public static string CombineWithSeparator(bool unixStyle,
	                                 string basePath, string path)
	    {
	        if (unixStyle)
	        {
	            if (basePath == null)
	            {
	                basePath = "";
	            }
	            if (path == null)
	            {
	                path = "";
	            }
	            if (path.StartsWith("/", System.StringComparison.Ordinal))
	            {
	                return path;
	            }
	            if (basePath.Length > 0 &&
	                !basePath.EndsWith("/", System.StringComparison.Ordinal))
	            {
	                basePath += "/";
	            }
	            return basePath + path;
	        }

	        return DictionaryUtil.CombinePath(basePath, path).Replace("\\", AlgorithmNames.Separator);
	    }

	    /// <summary>
	    /// Returns true only when both arrays are non-null and non-empty and differ in content,
	    /// since a replacement equal to the pattern would change nothing.
	    /// </summary>
	    public static bool CanReplace(byte[] pattern, byte[] replacement)
	    {
	        return (pattern != null && pattern.Length > 0 &&
	            replacement != null && replacement.Length > 0)
	            && !StringUtil2.BytesEqual(pattern, replacement);
	    }

	    /// <summary>
	    /// Scans data from left to right. At each match of pattern it writes replacement and skips
	    /// past the match, so matches never overlap. Unmatched bytes are written one at a time, and
	    /// no match is possible once fewer than pattern.Length bytes remain. pattern must be
	    /// non-empty, as CanReplace requires, because an empty pattern matches without advancing
	    /// index.
	    /// </summary>
	    public static void WriteWithReplacement(DataStream stream,
	                                byte[] data, byte[] pattern,
	                                byte[] replacement)
	    {
	        for (int index = 0; index < data.Length;)
	        {
	            bool matched = true;
	            if ((index + pattern.Length) > data.Length)
	            {
	                matched = false;
	            }
	            else
	            {
	                for (int offset = 0; offset < pattern.Length; offset++)
	                {
	                    matched = (data[index + offset] == pattern[offset]);
	                    if (!matched)
	                    {
	                        break;
	                    }
	                }
	            }
	            if (matched)
	            {
	                stream.Write(replacement);
	                index += pattern.Length;
	            }
	            else
	            {
	                stream.Write(data, index, 1);
	                index++;
	            }
	        }
	    }

	    /// <summary>
	    /// Uses the same matching as WriteWithReplacement, but only the first length bytes can
	    /// start a match and the output is collected into an array. growth adds replacement.Length
	    /// minus pattern.Length for each match, so the result holds length + growth bytes. Example:
	    /// length 5 with two matches of a 1-byte pattern replaced by 2 bytes gives growth 2 and a
	    /// 7-byte result.
	    /// </summary>
	    public static byte[] ReplaceBytesInArray(byte[] data,
	                                    byte[] pattern,
	                                    byte[] replacement,
	                                    int length)
	    {
	        ByteBuilder builder = new ByteBuilder();
	        int index = 0;
	        int growth = 0;
	        while (index < length)
	        {
	            bool matched = true;
	            if ((index + pattern.Length) > data.Length)
	            {
	                matched = false;
	            }
	            else
	            {
	                for (int offset = 0; offset < pattern.Length; offset++)
	                {
	                    matched = (data[index + offset] == pattern[offset]);
	                    if (!matched)
	                    {
	                        break;
	                    }
	                }
	            }
	            if (matched)
	            {
	                for (int offset = 0; offset < replacement.Length; offset++)
	                {
	                    builder.Append(replacement[offset]);
	                }
	                growth += (replacement.Length - pattern.Length);
	                index += pattern.Length;
	            }
	            else
	            {
	                builder.Append(data[index]);
	                index++;
	            }
	        }
	        byte[] result = new byte[length + growth];
	        ArrayUtil.Copy(
	            builder.ToArray(), 0, result, 0, result.Length);
	        return result;
	    }
	    
	    /// <summary>
	    /// Keeps queue in ascending order of the int read by GetInt32(1). packet goes after every
	    /// entry whose value is less than or equal to its own, so equal values stay in arrival
	    /// order. An empty queue and a value of 2 both append directly. Example: with values 1, 3,
	    /// 3, a new 2 gives 1, 2, 3, 3, and a new 0 goes to index 0.
	    /// </summary>
	    public static void InsertByPriority(PacketBuffer3 packet, ObjectList3 queue)
	    {
	        if (queue.Count == 0)
	        {
	            queue.Add(packet);
	            return;
	        }
	        int priority = packet.GetInt32(1);
	        if (priority == 2)
	        {
	            queue.Add(packet);
	            return;
	        }
	        // Checking the last entry first appends in one step when the packet belongs at the
	        // end.
	        if (((PacketBuffer3)CollectionHelper.GetLast(queue)).GetInt32(1) <= priority)
	        {
	            queue.Add(packet);
	            return;
	        }
	        for (int index = queue.Count - 2; index >= 0; index--)
	        {
	            if (((PacketBuffer3)queue[index]).GetInt32(1) <= priority)
	            {
	                queue.InsertAt(packet, (index + 1));
	                return;
	            }
	        }
	        queue.InsertAt(packet, 0);
	    }
	    
	    /// <summary>
	    /// Writes an int 0, then the type byte, then a second int 0 for any type other than 1.
	    /// </summary>
	    public static PacketBuffer3 CreateTypedMessage(byte type)
	    {
	        PacketBuffer3 packet = new PacketBuffer3();
	        packet.WriteInt32(0);

	        packet.WriteByte(type);
	        if (type != 1)
	        {
	            packet.WriteInt32(0);
	        }
	        
	        return packet;
	    }

	    /// <summary>
	    /// Maps overwrite to disposition 1 or 0. Through this method, the version 5 branch of
	    /// BuildFileMessage yields flags 3 only when overwrite is set and offset is not zero.
	    /// </summary>
	    public static PacketBuffer3 CreateFileMessage(string basePath, string path,
	                                      int mode, long offset, int version,
	                                      int lockMode, bool overwrite,
	                                      bool unixStyle, string separator,
	                                      string encoding)
	    {
	        return BuildFileMessage(basePath, path, mode, offset, version, lockMode,
	                 (overwrite ? 1 : 0), unixStyle, separator, encoding);
	    }

	    /// <summary>
	    /// Builds an open request of type 3. The path is written in encoding, after being made
	    /// absolute against basePath when it does not start with the separator. For version 5 and
	    /// above, modes 3, 4, 5, 12, 14, 17 and 18 then write an extra int. Next comes the flags
	    /// int, whose value depends on mode and version; modes without a case, such as 13 and 16,
	    /// keep flags 0. Last comes an empty SftpFileAttributes with file type 1.
	    /// </summary>
	    public static PacketBuffer3 BuildFileMessage(string basePath, string path,
	                                      int mode, long offset, int version, int lockMode,
	                                      int disposition, bool unixStyle, string separator,
	                                      string encoding)
	    {
	        string remotePath = path;
	        // The separator is normalized first, so in Unix style a backslash separator still
	        // tests for a leading "/".
	        if (!remotePath.StartsWith(NormalizeSeparator(unixStyle, separator), System.StringComparison.Ordinal))
	        {
	            remotePath = CombineWithSeparator(unixStyle, basePath, path);
	        }
	        PacketBuffer3 packet = CreateTypedMessage(3);
	        packet.WriteEncoded(remotePath, encoding);

	        int flags = 0;
	        switch (mode)
	        {
	        case 3:
	        case 17:
	            if (version >= 5)
	            {
	                packet.WriteInt32(129);
	            }
	            if (version <= 4)
	            {
	                flags = 1;
	            }
	            else
	            {
	                flags = 2;
	            }
	            break;
	            
	        case 12:
	            if (version >= 5)
	            {
	                int access = 258;
	                packet.WriteInt32(access);
	                flags = 2;
	            }
	            else
	            {
	                flags = 2;
	            }
	            break;
	            
	        case 4:
	        case 14:
	        case 18:
	            // The extra int is 258, with 4 ORed in when offset > 0, which gives 262.
	            if (version >= 5)
	            {
	                int access = 258;
	                if (offset > 0)
	                {
	                    access |= 4;
	                }
	                packet.WriteInt32(access);
	            }
	            // Worked example for version 4 or below: offset 0 gives 2 | 8 | 16 = 26 with
	            // disposition 1 and 2 | 8 | 32 = 42 with disposition 0. Any nonzero offset leaves
	            // flags at 2.
	            if (version <= 4)
	            {
	                flags = 2;
	                if (offset == 0)
	                {
	                    flags |= 8;
	                    if (disposition == 1)
	                    {
	                        flags |= 16;
	                    }
	                    else if (disposition == 0)
	                    {
	                        flags |= 32;
	                    }
	                }
	            }
	            else
	            {
	                // For version 5 and above, disposition 1 gives 1 when offset is zero, 0 gives
	                // 0, and any other case gives 3.
	                if (disposition == 1 && offset == 0)
	                {
	                    flags = 1;
	                }
	                else if (disposition == 0)
	                {
	                    flags = 0;
	                }
	                else
	                {
	                    flags =
	                        (3);
	                }
	            }
	            break;

	        case 5:
	            if (version >= 5)
	            {
	                packet.WriteInt32(262);
	            }
	            if (version <= 4)
	            {
	                flags = 14;
	            }
	            else
	            {
	                flags = 11;
	            }
	            break;
	        case 15:
	            flags = 1;
	            break;

	        case 13:
	            break;
	            
	        case 16:
	            break;
	        }

	        // lockMode 1 adds 64 at version 4 and 32 at version 5 and above, and nothing below
	        // version 4. Example: mode 12 at version 5 with lockMode 1 gives 2 | 32 = 34.
	        if (lockMode == 1)
	        {
	            if (version >= 4)
	            {
	                if (version == 4)
	                {
	                    flags |= 64;
	                }
	                else
	                {
	                    flags |= 32;
	                }
	            }
	        }

	        packet.WriteInt32(flags);

	        SftpFileAttributes attributes = new SftpFileAttributes();
	        attributes.SetFileType(1);
	        attributes.SetFlags(0);
	        attributes.Serialize(packet, version);

	        return packet;
	    }

	    /// <summary>
	    /// Builds a type 5 request made of the handle block, the 64-bit offset and then the
	    /// requested length.
	    /// </summary>
	    public static PacketBuffer3 CreateDataMessage(byte[] handle, long offset, int length)
	    {
	        PacketBuffer3 packet = CreateTypedMessage(5);
	        packet.WriteBlock(handle);
	        packet.WriteInt64((offset));
	        packet.WriteInt32(length);

	        return packet;
	    }

	    public static PacketBuffer3 CreateWriteMessage(byte[] handle,
	                                 long offset,
	                                 byte[] data,
	                                 int start,
	                                 int length,
	                                 int transferMode,
	                                 byte[] pattern,
	                                 byte[] replacement)
	    {
	        PacketBuffer3 packet = CreateTypedMessage(6);
	        packet.WriteBlock(handle);
	        packet.WriteInt64((offset));

	        byte[] converted = null;
	        // Replacement is only used when transferMode is 1. length is then the size after
	        // conversion, and writing begins at 0 in the converted array.
	        if (transferMode == 1 && CanReplace(pattern, replacement))
	        {
	            // Copies the slice so the replacement scan works on a zero-based array of exactly
	            // length bytes.
	            byte[] source = new byte[length];
	            ArrayUtil.Copy(data, start, source, 0, length);
	            converted = ReplaceBytesInArray(source, pattern, replacement, length);
	            length = converted.Length;
	            packet.WriteLengthPrefixed(converted, 0, length);
	        }
	        else
	        {
	            packet.WriteLengthPrefixed(data, start, length);
	        }

	        return packet;
	    }
	}
}
