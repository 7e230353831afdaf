/*
 * Tracks one open SFTP file or directory handle. The constructor records the path and whether it
 * is a directory. Open checks the Options bits and then either lists the directory into Entries or
 * opens a FileWriter2 stream on the file. ReadBlock and WriteBlock work on that stream at offsets
 * the caller gives, NextMatchingEntry walks Entries one name at a time while filling attributes,
 * and Close drops the stream. DirectoryPath must be set before Open, since both opening and
 * directory walking build their paths from it.
 */
using System.IO;

namespace DataAccess
{
    internal sealed class
    SftpHandle {
	public string
	RelativePath;

	public string
	FullPath;

	public string
	DirectoryPath;

	/// <summary>
	/// Bit set: 1 readable, 2 writable, 4 directory, 128 closed. The constructor sets only 4,
	/// OpenFile adds 1 and 2, and MarkAsClosed adds 128.
	/// </summary>
	public int
	Options;

	public FileWriter2
	Stream;

	public string[]
	Entries;

	/// <summary>
	/// Position of the next name NextMatchingEntry hands out; OpenDirectory resets it to 0.
	/// </summary>
	public int
	EntryIndex;

	private int
	protocolVersion;

	/// <summary>
	/// Set only by OpenFile when flag 4 is present. It makes WriteBlock ignore the offset the
	/// caller passes.
	/// </summary>
	private bool
	appendMode;

	private SftpFileAttributes
	attributes;

	public
	SftpHandle(
	string		path,
	bool		isDirectory)
	{
		if (isDirectory == true)
		{
			this.Options = 4;
		}
		this.FullPath = path;
	}
	public string
	GetRelativePath()
	{
		return (this.RelativePath);
	}

	public void
	SetRelativePath(
	string		value)
	{
		this.RelativePath = value;
	}

	public string
	GetFullPath()
	{
		return (this.FullPath);
	}

	public string
	GetDirectoryPath()
	{
		return (this.DirectoryPath);
	}

	public void
	SetDirectoryPath(
	string		value)
	{
		this.DirectoryPath = value;
	}

	public void
	SetEntries(
	string[]		value)
	{
		this.Entries = value;
	}

	public void
	SetAttributes(
	SftpFileAttributes		value)
	{
		this.attributes = value;
	}

	public SftpFileAttributes
	GetAttributes()
	{
		return attributes;
	}

	public bool
	IsClosed()
	{
		return ((this.Options & 128) != 0);
	}

	public void
	MarkAsClosed()
	{
		this.Options |= 128;
	}

	public bool
	IsDirectory()
	{
		return ((this.Options & 4) != 0);
	}

	public bool
	IsReadable()
	{
		return ((this.Options & 1) != 0);
	}

	public bool
	IsWritable()
	{
		return ((this.Options & 2) != 0);
	}

	public bool
	HasNoStream()
	{
		return (this.Stream == null);
	}

	/// <summary>
	/// Stores the version used later by NextMatchingEntry before anything else. It returns 0
	/// without opening when the handle is already marked closed. Otherwise it goes to
	/// OpenDirectory, to OpenFile for version 4 and below, or to OpenExtended.
	/// </summary>
	public int
	Open(
	int		desiredAccess,
	int		flags,
	SftpFileAttributes		fileAttributes,
	int		version)
	{
		this.protocolVersion = version;
		if (IsClosed() == true)
		{
			return 0;
		}
		TempFile		file = new TempFile(GetDirectoryPath());
		if (IsDirectory() == true)
		{
			return OpenDirectory(file, flags);
		}
		if (version <= 4)
		{
			return OpenFile(file, flags, fileAttributes);
		}
		return OpenExtended(file, desiredAccess, flags, fileAttributes);
	}

	/// <summary>
	/// Returns 0 both when no stream is open and when offset is at or past Stream.D(), so a caller
	/// sees these cases the same as a zero-length read.
	/// </summary>
	public int
	ReadBlock(
	byte[]		buffer,
	long		offset)
	{
		if (this.Stream == null)
		{
			return 0;
		}
		if (offset >= Stream.D())
		{
			return 0;
		}
		Stream.g(offset);
		return (Stream.a(buffer));
	}

	public void
	WriteBlock(
	byte[]		data,
	long		offset)
	{
		if (this.Stream == null)
		{
			return;
		}
		if (offset > Stream.D())
		{
			Stream.f(offset);
		}
		// In append mode the offset is replaced after the extension step, so every write lands at
		// the value of Stream.D(), whatever offset was sent.
		if (this.appendMode == true)
		{
			offset = Stream.D();
		}
		Stream.g(offset);
		Stream.q(data);
	}

	/// <summary>
	/// Writes the next entry into name, a one-element array. The index advances before any check,
	/// so an entry whose attributes FillAttributesFromPath rejects is skipped for good. On a closed
	/// handle the name is returned with attributes left unfilled. Returns false when the handle is
	/// not a directory, was never listed, or has run out of entries.
	/// </summary>
	public bool
	NextMatchingEntry(
	string[]		name,
	SftpFileAttributes		fileAttributes,
	bool		followLinks)
	{
		if (IsDirectory() == true && this.Entries != null)
		{
			while (this.EntryIndex < Entries.Length)
			{
				name[0] = this.Entries[this.EntryIndex++];
				if (IsClosed() == true)
				{
					return true;
				}
				if (FileHelpers.FillAttributesFromPath(new TempFile(DirectoryPath, name[0]), fileAttributes, protocolVersion, followLinks) == true)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void
	Close()
	{
		// An IOException from closing is swallowed and the stream is cleared anyway, so later
		// reads and writes return without effect. Close does not set the closed bit in Options.
		if (Stream != null)
		{
			try
			{
				Stream.T();
			}
			catch (IOException)
			{
			}
			Stream = null;
		}
	}

	/// <summary>
	/// The mode starts as "r" and becomes "rw" when flag 2 asks for writing. The method returns 2
	/// or 11 as status codes before any stream opens, and 0 once a stream exists.
	/// </summary>
	private int
	OpenFile(
	TempFile		file,
	int		flags,
	SftpFileAttributes		fileAttributes)
	{
		string		mode = "r";
		if ((flags & 1) != 0)
		{
			this.Options |= 1;
		}
		if ((flags & 2) != 0)
		{
			mode += "w";
			this.Options |= 2;
		}
		if ((flags & 8) == 0 && file.w() == false)
		{
			return 2;
		}
		if ((flags & 16) != 0 && file.w() == true)
		{
			file.M();
		}
		if ((flags & 32) != 0 && file.w() == true)
		{
			return 11;
		}
		if ((flags & 4) != 0)
		{
			this.appendMode = true;
		}
		try
		{
			Stream = new FileWriter2(file, mode);
		}
		catch (System.IO.PathTooLongException ex)
		{
			System.IO.FileStream		fileStream = file.E(mode);
			if (fileStream != null)
			{
				Stream = new FileWriter2(fileStream);
			}
			else
			{
				throw ex;
			}
		}
		return 0;
	}

	private int
	OpenExtended(
	TempFile		file,
	int		desiredAccess,
	int		flags,
	SftpFileAttributes		fileAttributes)
	{
		throw new EdiException(-1, "Not supported yet");
	}

	/// <summary>
	/// Returns 19 when directory.Pt() is false and 3 when the listing is null. Otherwise it
	/// replaces each entry with what GetFileName returns for it. With flag 1 it keeps only entries
	/// that FileHelpers.IsRootPath rejects, preserving their order.
	/// </summary>
	private int
	OpenDirectory(
	TempFile		directory,
	int		flags)
	{
		if (directory.Pt() == false)
		{
			return 19;
		}
		this.EntryIndex = 0;
		this.Entries = directory.Pa();
		if (this.Entries == null)
		{
			return 3;
		}
		for (int index = 0; index < this.Entries.Length; index++)
		{
			this.Entries[index] = GetFileName(this.Entries[index]);
		}
		if ((flags & 1) == 1)
		{
			ObjectList3		kept = new ObjectList3();
			for (int index = 0; index < Entries.Length; index++)
			{
				if (FileHelpers.IsRootPath(new TempFile(GetDirectoryPath() + "\\" + this.Entries[index]))
				== false)
				{
					kept.Add(this.Entries[index]);
				}
			}
			this.Entries = new string[kept.Count];
			for (int index = 0; index < this.Entries.Length; index++)
			{
				this.Entries[index] = (string)kept[index];
			}
		}
		return 0;
	}

	private string
	GetFileName(string path)
	{
		TempFile		file = new TempFile(path);
		return file.Y();
	}
    }
}
