namespace DataAccess
{
	/// <summary>
	/// SftpFileAttributes' fields under the short names MultiplexedChannel's Attr* settings read (MultiplexedChannel.cs), paired by
	/// what each setting names and the type it formats.
	/// </summary>
	internal sealed partial class SftpFileAttributes
	{
		// AttrAccessTime: AccessTime
		internal long grd { get { return AccessTime; } }
		// AttrCreationTime: CreateTime
		internal long c { get { return CreateTime; } }
		// AttrFileType: FileType
		internal int i { get { return FileType; } }
		// AttrGroupId: Group (the group's id or name as the server sends it)
		internal string grb { get { return Group; } }
		// AttrLinkCount: ExtensionTag, the uint32 read under flag 0x2000 (SFTP v6's link count)
		internal int E { get { return ExtensionTag; } }
		// AttrOwnerId: Owner (the owner's id or name as the server sends it)
		internal string gra { get { return Owner; } }
		// AttrPermission: Permissions
		internal int grc { get { return Permissions; } }
	}
}
