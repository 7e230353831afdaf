/*
 * Reads and writes text files at three protection levels. Level 2 is plain. Levels 0 and 1 write
 * the eight-byte magicHeader and then encrypt the rest with options.publicKey or
 * options.privateKey; reading skips the header and decrypts with the same key. Unprotected options
 * force level 2, and reading also drops to level 2 for any file lacking the header. The open
 * methods rethrow ProviderException as is and wrap other exceptions in TimeParseException. The
 * WriteText overloads default to UTF-8 and add a newline only when appending.
 */
using System;
using System.IO;
using System.Text;

namespace DataAccess
{
  internal partial class FileWriter
  {
    public static byte[] magicHeader = new byte[8]{ 0, 82, 83, 66, 69, 78, 67, 0 };
    private static object syncRoot = new object();

    public static bool VerifyProtection(string path)
    {
      StreamWrapper stream = null;
      try
      {
        stream = new FileReadStream(path);
        byte[] header = new byte[FileWriter.magicHeader.Length];
        int read;
        // Read may return fewer bytes than asked, so this loops until the whole header is in. A
        // file shorter than the header returns false.
        for (int index1 = 0; index1 < FileWriter.magicHeader.Length; index1 += read)
        {
          try
          {
            read = stream.Read(header, index1, FileWriter.magicHeader.Length - index1);
          }
          catch (Exception ex)
          {
            // This exception is itself caught by the outer handler below and wrapped a second
            // time.
            throw new TimeParseException(ex);
          }
          if (read <= 0)
            return false;
        }
        // Byte-by-byte comparison; any mismatch means the file is treated as unprotected.
        for (int index2 = 0; index2 < header.Length; ++index2)
        {
          if (FileWriter.magicHeader[index2] != header[index2])
            return false;
        }
        return true;
      }
      catch (Exception ex)
      {
        throw new TimeParseException(ex);
      }
      finally
      {
        // Errors from closing are ignored so they cannot replace the result or the exception
        // already on its way out.
        if (stream != null)
        {
          try
          {
            stream.CloseStream();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    private static Stream WrapForRead(Stream stream, FileUtilitiesOptions options, int level)
    {
      // For protected levels the stream is moved just past the header before decrypting; plain
      // files are read from their first byte.
      if (level != 2)
      {
        try
        {
          stream.Seek(FileWriter.magicHeader.Length, SeekOrigin.Begin);
        }
        catch (Exception ex)
        {
          throw new TimeParseException(ex);
        }
      }
      switch (level)
      {
        // Level 0 pairs with publicKey and level 1 with privateKey, both here and in WrapForWrite,
        // so a file must be read at the level it was written.
        case 0:
          return new DecryptingStream(stream, options.publicKey);
        case 1:
          return new DecryptingStream(stream, options.privateKey);
        case 2:
          return stream;
        // A level other than 0, 1 or 2 throws here, but only after the header seek above has run.
        default:
          throw new TimeParseException("Invalid file protection level");
      }
    }

    private static Stream WrapForWrite(Stream stream, FileUtilitiesOptions options, int level)
    {
      if (level != 2)
      {
        try
        {
          // The header is written before the encrypting wrapper is added, so it stays in plain
          // bytes where VerifyProtection can find it.
          stream.Write(FileWriter.magicHeader, 0, FileWriter.magicHeader.Length);
        }
        catch (Exception ex)
        {
          throw new TimeParseException(ex);
        }
      }
      switch (level)
      {
        case 0:
          return new EncryptingStream(stream, options.publicKey);
        case 1:
          return new EncryptingStream(stream, options.privateKey);
        case 2:
          return stream;
        default:
          throw new TimeParseException("Invalid file protection level");
      }
    }

    public static string ReadAllText(Stream stream, string charset)
    {
      StreamReader streamReader = null;
      try
      {
        // A null or empty charset uses the StreamReader default of UTF-8 with byte order mark
        // detection.
        streamReader = !string.IsNullOrEmpty(charset) ? new StreamReader(stream, Encoding.GetEncoding(charset)) : new StreamReader(stream);
        return streamReader.ReadToEnd();
      }
      catch (Exception ex)
      {
        throw new TimeParseException(ex);
      }
      finally
      {
        // Closing the reader also closes the underlying stream, which for an encrypted read closes
        // the DecryptingStream and its file.
        streamReader?.Close();
      }
    }

    public static void WriteAllText(Stream stream, string text, string charset)
    {
      StreamWriter streamWriter = null;
      try
      {
        if (string.IsNullOrEmpty(charset))
        {
          streamWriter = new StreamWriter(stream);
        }
        else
        {
          Encoding encoding = Encoding.GetEncoding(charset);
          // The encoding Encoding.GetEncoding returns for UTF-8 emits a byte order mark, so it is
          // replaced with one that writes none.
          if (encoding is UTF8Encoding)
            encoding = new UTF8Encoding(false);
          streamWriter = new StreamWriter(stream, encoding);
        }
        streamWriter.Write(text);
      }
      catch (Exception ex)
      {
        throw new TimeParseException(ex);
      }
      finally
      {
        // Closing the writer flushes it and closes the stream. For an EncryptingStream, this is
        // the Close that encrypts the final chunk, so the file is incomplete until this runs.
        streamWriter?.Close();
      }
    }

    public static Stream OpenProtectedRead(FileUtilitiesOptions options, string path, int level)
    {
      try
      {
        if (!options.IsProtected)
          level = 2;
        // A file with the header cannot be read at level 2 and throws. A file without it is always
        // read as plain, whatever level was asked; for example, level 1 on a plain file becomes
        // level 2.
        if (FileWriter.VerifyProtection(path))
        {
          if (level == 2)
            throw new TimeParseException("Cannot read protected file in public mode");
        }
        else
          level = 2;
        string fullPath = StringUtil.i(path);
        FileStream fileStream;
        try
        {
          // The file is opened read-only and others may also read it meanwhile.
          fileStream = File.Open(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
        catch (Exception ex)
        {
          throw new TimeParseException("Unable to open file for read: " + StringUtil.sw(ex));
        }
        return FileWriter.WrapForRead(fileStream, options, level);
      }
      catch (ProviderException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new TimeParseException(ex);
      }
    }

    public static Stream OpenProtectedAppend(CacheContext context, string path, int level, bool append)
    {
      try
      {
        // The append check uses the requested level before unprotected options force it to 2, so
        // appending at level 0 or 1 throws even with unprotected options.
        if (append && level != 2)
          throw new TimeParseException("Cannot append to protected files");
        FileUtilitiesOptions options = ProviderHelpers.GetFileUtil(context);
        if (!options.IsProtected)
          level = 2;
        return FileWriter.WrapForWrite(StringUtil.sJ(context).Hs(path, append ? "fw+" : "fw", !append), options, level);
      }
      catch (ProviderException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new TimeParseException(ex);
      }
    }

    public static Stream OpenProtectedWrite(FileUtilitiesOptions options, string path, int level, bool append)
    {
      try
      {
        // Same order as in OpenProtectedAppend: the requested level is checked before it can be
        // forced to 2.
        if (append && level != 2)
          throw new TimeParseException("Cannot append to protected files");
        if (!options.IsProtected)
          level = 2;
        string fullPath = StringUtil.i(path);
        // Without append the file is created or truncated; with append writing continues at its
        // end. FileShare.None keeps others from opening it until the stream closes.
        FileMode mode = !append ? FileMode.Create : FileMode.Append;
        return FileWriter.WrapForWrite(File.Open(fullPath, mode, FileAccess.Write, FileShare.None), options, level);
      }
      catch (ProviderException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new TimeParseException(ex);
      }
    }

    public static string ReadProtectedText(FileUtilitiesOptions options, string path, int level, string charset)
    {
      return FileWriter.ReadAllText(FileWriter.OpenProtectedRead(options, path, level), charset);
    }

    public static void WriteText(CacheContext context, string text, string path, int level, bool append, string charset, bool appendNewLine)
    {
      // The newline is added only when both appendNewLine and append are true, so a write that
      // replaces the file gets the text as given.
      string content = !appendNewLine || !append ? text : text + Environment.NewLine;
      FileWriter.WriteAllText(FileWriter.OpenProtectedAppend(context, path, level, append), content, charset);
    }

    public static void WriteText(FileUtilitiesOptions options, string text, string path, int level, bool append, string charset, bool appendNewLine)
    {
      string content = !appendNewLine || !append ? text : text + Environment.NewLine;
      FileWriter.WriteAllText(FileWriter.OpenProtectedWrite(options, path, level, append), content, charset);
    }

    public static string ReadProtectedText(FileUtilitiesOptions options, string path, int level)
    {
      return FileWriter.ReadProtectedText(options, path, level, null);
    }

    public static void WriteText(CacheContext context, string text, string path, int level, bool append)
    {
      // Delegates to the full CacheContext overload with UTF-8 and appendNewLine true.
      FileWriter.WriteText(context, text, path, level, append, "utf-8", true);
    }

    public static void WriteText(FileUtilitiesOptions options, string text, string path, int level, bool append)
    {
      FileWriter.WriteText(options, text, path, level, append, "utf-8", true);
    }

    public static void WriteText(FileUtilitiesOptions options, string text, string path, int level, bool append, string charset)
    {
      FileWriter.WriteText(options, text, path, level, append, charset, true);
    }

    public static void WriteUtf8Text(FileUtilitiesOptions options, string text, string path, int level, bool append)
    {
      // Same as the six-argument options overload with "utf-8", which in turn sets appendNewLine
      // to true.
      FileWriter.WriteText(options, text, path, level, append, "utf-8");
    }
  }
}
