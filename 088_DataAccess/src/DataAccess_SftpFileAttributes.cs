/*
 * Holds one file's SFTP attribute set and converts it to and from the wire. The constructor reads
 * fields from a PacketBuffer3 in a fixed order, and reads each field only when its bit in the
 * leading flags word is set and the protocol version allows it. Serialize writes the fields back
 * in the same order, under a copy of those flags trimmed to the version. Both directions hold
 * stored times at 1000 times the wire value. ToPermissionString renders the type and the low nine
 * permission bits, and the getters and setters let other code read or replace single fields
 * between reading and writing.
 */
using System;
using System.Net.Sockets;

namespace DataAccess
{
    internal sealed partial class
    SftpFileAttributes	{
	/// <summary>
	/// Flag bit that announces trailing extension name/value pairs. Cast to int it becomes
	/// int.MinValue, so the constructor's test checks the sign bit of Flags.
	/// </summary>
	public static UInt32
	ExtendedFlagMask		= 0x80000000;

	/// <summary>
	/// Scale between wire times and stored times: the constructor multiplies by it and Serialize
	/// divides by it. A wire value of 5 is held as 5000 and written back as 5, and a stored 5999 is
	/// also written as 5.
	/// </summary>
	public static Int64
	TimeScale		= 1000;
	/// <summary>
	/// Bitmask read first from the wire, where each bit decides whether its field follows, so it
	/// has to match the fields actually present. Serialize writes a version-trimmed copy of it, not
	/// this value itself.
	/// </summary>
	internal int
	Flags		= 0;

	internal bool
	IsDirectory		= false;

	internal bool
	IsSymbolicLink		= false;

	internal long
	Size;

	/// <summary>
	/// Defaults to 1. From version 4 it is read from the wire, where 2 marks a directory and 3 a
	/// symbolic link. Below version 4 it keeps its default and the type is taken from Permissions
	/// instead.
	/// </summary>
	internal int
	FileType		= 1;

	internal string
	Owner		= "";

	internal string
	Group		= "";

	internal int
	Permissions		= 0;

	internal long
	AccessTime;

	internal int
	AccessTimeExtension		= 0;

	internal long
	CreateTime;

	internal long
	ChangeTime;

	internal int
	ChangeTimeExtension		= 0;

	internal long
	ModifiedTime;

	internal int
	ModifiedTimeExtension		= 0;

	internal string
	AclText		= "";

	internal string
	ExtendedName		= "";

	internal string
	ExtendedData		= "";

	internal int
	UserId		= 0;

	internal int
	GroupId		= 0;

	internal int
	StatusByte		= 0;

	internal int
	ExtensionTag		= 0;

	internal SftpFileAttributes()
	{
	}

	/// <summary>
	/// Reads strictly in the order the fields follow one another in the buffer, and every read
	/// advances the buffer, so moving or dropping a read shifts every later field. A field whose
	/// flag bit is clear keeps its initializer value.
	/// </summary>
	internal SftpFileAttributes(
	PacketBuffer3		buffer,
	int		version)
	{
		this.Flags = buffer.ReadInt32();
		if (version >= 4)
		{
			this.FileType = buffer.ReadByte();
			this.IsDirectory = (this.FileType == 2);
			this.IsSymbolicLink = (this.FileType == 3);
		}
		if ((this.Flags & 1) == 1)
		{
			this.Size = buffer.ReadInt64();
		}
		if (version >= 6 && (this.Flags & 1024) == 1024)
		{
			this.CreateTime = buffer.ReadInt64();
		}
		// Below version 4, owner and group arrive as two integers under bit 2 and are stored as
		// decimal text, so 1000 becomes "1000". From version 4 they arrive as strings under bit
		// 128 instead.
		if (version < 4)
		{
			if ((this.Flags & 2) == 2)
			{
				this.Owner = string.Concat(buffer.ReadInt32());
				this.Group = string.Concat(buffer.ReadInt32());
			}
		}
		else if ((this.Flags & 128) == 128)
		{
			this.Owner = buffer.ReadString();
			this.Group = buffer.ReadString();
		}
		if ((this.Flags & 4) == 4)
		{
			this.Permissions = buffer.ReadInt32();
			if (version < 4)
			{
				// Masks the type bits with 61440 (0xF000) and compares the result with 16384
				// (0x4000) for a directory or 40960 (0xA000) for a link. For mode 0x41ED the
				// masked value is 0x4000, so IsDirectory becomes true.
				this.IsDirectory = ((this.Permissions & 61440) == 16384);
				this.IsSymbolicLink = ((this.Permissions & 61440) == 40960);
			}
		}
		// Version 3 carries access and modified time together as 32-bit values under bit 8. Later
		// versions carry 64-bit values under separate bits, each followed by a 32-bit extension
		// when bit 256 is also set.
		if (version < 4)
		{
			if ((this.Flags & 8) == 8)
			{
				this.AccessTime = buffer.ReadInt32() * TimeScale;
				this.ModifiedTime = buffer.ReadInt32() * TimeScale;
			}
		}
		else
		{
			if ((this.Flags & 8) == 8)
			{
				this.AccessTime = buffer.ReadInt64() * TimeScale;
				if ((this.Flags & 256) == 256)
				{
					this.AccessTimeExtension = buffer.ReadInt32();
				}
			}
			if ((this.Flags & 16) == 16)
			{
				this.ChangeTime = buffer.ReadInt64() * TimeScale;
				if ((this.Flags & 256) == 256)
				{
					this.ChangeTimeExtension = buffer.ReadInt32();
				}
			}
			if ((this.Flags & 32) == 32)
			{
				this.ModifiedTime = buffer.ReadInt64() * TimeScale;
				if ((this.Flags & 256) == 256)
				{
					buffer.ReadInt32();
				}
			}
			// The 64-bit value under bit 32768, and its extension, are read and dropped so that
			// the buffer stays positioned for the fields after them.
			if ((this.Flags & 32768) == 32768)
			{
				buffer.ReadInt64();
				if ((this.Flags & 256) == 256)
				{
					buffer.ReadInt32();
				}
			}
		}
		if (version >= 4 && (this.Flags & 64) == 64)
		{
			this.AclText = buffer.ReadString();
		}
		if (version >= 5 && (this.Flags & 512) == 512)
		{
			this.UserId = buffer.ReadInt32();
			if (version >= 6)
			{
				this.GroupId = buffer.ReadInt32();
			}
		}
		if (version >= 6)
		{
			if ((this.Flags & 2048) == 2048)
			{
				this.StatusByte = buffer.ReadByte();
			}
			if ((this.Flags & 4096) == 4096)
			{
				this.ExtendedName = buffer.ReadString();
			}
			if ((this.Flags & 8192) == 8192)
			{
				this.ExtensionTag = buffer.ReadInt32();
			}
			if ((this.Flags & 16384) == 16384)
			{
				this.ExtendedData = buffer.ReadString();
			}
		}
		// When the sign bit is set, a count and that many string pairs follow. They are consumed
		// without being stored, so nothing is left unread; a count of 0 or less reads nothing
		// more.
		if ((this.Flags & (int)ExtendedFlagMask) == (int)ExtendedFlagMask)
		{
			int		count = buffer.ReadInt32();
			for (int index = 0; index < count; index++)
			{
				buffer.ReadString();
				buffer.ReadString();
			}
		}
	}

	/// <summary>
	/// Writes Flags trimmed to the bits this version may carry, then only the fields those bits
	/// select. It follows the constructor's read order, so a reader at the same version consumes
	/// exactly what is written.
	/// </summary>
	public void
	Serialize(
	PacketBuffer3		buffer,
	int		version)
	{
		// Masks per version: 15 keeps bits 1, 2, 4 and 8. 509 adds 16, 32, 64, 128 and 256 but
		// drops 2. 1021 adds 512, and 31741 adds 2048 through 16384. Bits 1024 and 32768 and the
		// sign bit are cleared at every version. Example: Flags 0x80000405 at version 6 gives a
		// mask of 5.
		int		mask = 0;
		if (version >= 6)
		{
			mask = (this.Flags & 31741);
		}
		else if (version >= 5)
		{
			mask = (this.Flags & 1021);
		}
		else if (version >= 4)
		{
			mask = (this.Flags & 509);
		}
		else
		{
			mask = (this.Flags & 15);
		}
		buffer.WriteInt32(mask);
		if (version >= 4)
		{
			buffer.WriteInt8(this.FileType);
		}
		if ((mask & 1) == 1)
		{
			buffer.WriteInt64(this.Size);
		}
		if (version < 4)
		{
			if ((mask & 2) == 2)
			{
				// An empty owner or group is replaced by "0" in the field itself, so the object
				// changes as a side effect. Text that Int32.Parse rejects, such as "admin", is
				// written as 0 instead of failing.
				if (this.Owner.Length == 0)
				{
					this.Owner = "0";
				}
				if (this.Group.Length == 0)
				{
					this.Group = "0";
				}
				try
				{
					buffer.WriteInt32(Int32.Parse(this.Owner));
				}
				catch (Exception)
				{
					buffer.WriteInt32(0);
				}
				try
				{
					buffer.WriteInt32(Int32.Parse(this.Group));
				}
				catch (Exception)
				{
					buffer.WriteInt32(0);
				}
			}
		}
		else if ((mask & 128) == 128)
		{
			buffer.WriteString(this.Owner);
			buffer.WriteString(this.Group);
		}
		if ((mask & 4) == 4)
		{
			buffer.WriteInt32(this.Permissions);
		}
		if (version < 4)
		{
			if ((mask & 8) == 8)
			{
				// Divides back to the wire scale. At version 3 the quotient is cast to int, so a
				// quotient outside Int32 range keeps only its low 32 bits.
				buffer.WriteInt32((int)(this.AccessTime / TimeScale));
				buffer.WriteInt32((int)(this.ModifiedTime / TimeScale));
			}
		}
		else
		{
			if ((mask & 8) == 8)
			{
				buffer.WriteInt64(this.AccessTime / TimeScale);
				if ((mask & 256) == 256)
				{
					buffer.WriteInt32(this.AccessTimeExtension);
				}
			}
			if ((mask & 16) == 16)
			{
				buffer.WriteInt64(this.ChangeTime / TimeScale);
				if ((mask & 256) == 256)
				{
					buffer.WriteInt32(this.ChangeTimeExtension);
				}
			}
			if ((mask & 32) == 32)
			{
				buffer.WriteInt64(this.ModifiedTime / TimeScale);
				if ((mask & 256) == 256)
				{
					buffer.WriteInt32(this.ModifiedTimeExtension);
				}
			}
		}
		if (version >= 4 && (mask & 64) == 64)
		{
			buffer.WriteString(this.AclText);
		}
		if (version >= 5 && (mask & 512) == 512)
		{
			buffer.WriteInt32(this.UserId);
			if (version >= 6)
			{
				buffer.WriteInt32(this.GroupId);
			}
		}
		if (version >= 6)
		{
			if ((mask & 2048) == 2048)
			{
				buffer.WriteInt8(this.StatusByte);
			}
			if ((mask & 4096) == 4096)
			{
				buffer.WriteString(this.ExtendedName);
			}
			if ((mask & 8192) == 8192)
			{
				buffer.WriteInt32(this.ExtensionTag);
			}
			if ((mask & 16384) == 16384)
			{
				buffer.WriteString(this.ExtendedData);
			}
		}
	}

	/// <summary>
	/// Starts from the bytes StringUtil2.xI returns. It sets position 0 to 100 for a directory and
	/// then to 108 for a symbolic link, so a link wins when both hold. It writes 45 at each of
	/// positions 1 to 9 whose permission bit is clear.
	/// </summary>
	public String
	ToPermissionString()
	{
		byte[] text = StringUtil2.xI("");
		if (this.IsDirectory || this.GetFileType() == 2)
		{
			text[0] = 100;
		}
		if (this.IsSymbolicLink || this.GetFileType() == 3)
		{
			text[0] = 108;
		}
		// The bit walks 256, 128 … 1 while the position walks 1 to 9, and halving past 1 gives 0
		// and ends the loop. For Permissions 420 (256+128+32+4), positions 3, 5, 6, 8 and 9 get
		// 45; bits above 256 are never examined.
		int bit = 1 << 8;
		int position = 1;
		while (bit > 0)
		{
			if ((bit & this.Permissions) != bit)
			{
				text[position] = 45;
			}
			bit /= 2;
			position++;
		}
		return (StringUtil2.xR(text));
	}

	public void
	SetFlags(
	int		value)
	{
		this.Flags = value;
	}

	public long
	GetAccessTime()
	{
		return this.AccessTime;
	}

	public void
	SetAccessTime(
	long		value)
	{
		this.AccessTime = value;
	}

	public int
	GetAccessTimeExtension()
	{
		return (this.AccessTimeExtension);
	}

	public void
	SetAccessTimeExtension(
	int		value)
	{
		this.AccessTimeExtension = value;
	}

	public long
	GetCreateTime()
	{
		return (this.CreateTime);
	}

	public void
	SetCreateTime(
	long		value)
	{
		this.CreateTime = value;
	}

	public int
	GetUserId()
	{
		return (this.UserId);
	}

	public void
	SetUserId(
	int		value)
	{
		this.UserId = value;
	}

	public int
	GetGroupId()
	{
		return (this.GroupId);
	}

	public void
	SetGroupId(
	int		value)
	{
		this.GroupId = value;
	}

	public long
	GetChangeTime()
	{
		return (this.ChangeTime);
	}

	public void
	SetChangeTime(
	long		value)
	{
		this.ChangeTime = value;
	}

	public int
	GetChangeTimeExtension()
	{
		return (this.ChangeTimeExtension);
	}

	public void
	SetChangeTimeExtension(
	int		value)
	{
		this.ChangeTimeExtension = value;
	}

	public long
	GetSize()
	{
		return (this.Size);
	}

	public void
	SetSize(
	long		value)
	{
		this.Size = value;
	}

	public int
	GetFileType()
	{
		return (this.FileType);
	}

	public void
	SetFileType(
	int		value)
	{
		this.FileType = value;
	}

	public String
	GetGroup()
	{
		return (this.Group);
	}

	public void
	SetGroup(
	String		value)
	{
		this.Group = value;
	}

	public int
	GetExtensionTag()
	{
		return (this.ExtensionTag);
	}

	public void
	SetExtensionTag(
	int		value)
	{
		this.ExtensionTag = value;
	}

	public String
	GetExtendedData()
	{
		return (this.ExtendedData);
	}

	public void
	SetExtendedData(
	String		value)
	{
		this.ExtendedData = value;
	}

	public String
	GetExtendedName()
	{
		return (this.ExtendedName);
	}

	public void
	SetExtendedName(
	String		value)
	{
		this.ExtendedName = value;
	}

	public long
	GetModifiedTime()
	{
		return this.ModifiedTime;
	}

	public void
	SetModifiedTime(
	long		value)
	{
		this.ModifiedTime = value;
	}

	public int
	GetModifiedTimeExtension()
	{
		return (this.ModifiedTimeExtension);
	}

	public void
	SetModifiedTimeExtension(
	int		value)
	{
		this.ModifiedTimeExtension = value;
	}

	public String
	GetOwner()
	{
		return (this.Owner);
	}

	public void
	SetOwner(
	String		value)
	{
		this.Owner = value;
	}

	public int
	GetPermissions()
	{
		return (this.Permissions);
	}

	public void
	SetPermissions(
	int		value)
	{
		this.Permissions = value;
	}

	public int
	GetStatusByte()
	{
		return (this.StatusByte);
	}

	public void
	SetStatusByte(
	int		value)
	{
		this.StatusByte = value;
	}
    }
}
