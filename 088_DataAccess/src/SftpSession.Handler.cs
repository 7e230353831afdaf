namespace DataAccess
{
	/// <summary>
	/// SftpSession's members under the names SftpChannel calls through ISftpChannelHandler, paired by signature and by the
	/// request each of SftpChannel's Handle* members passes on (remove and remove directory, both (path, status), by theirs).
	/// </summary>
	internal sealed partial class SftpSession
	{
		void ISftpChannelHandler.eH(PacketBuffer3 packet, bool outgoing) { LogPacket(packet, outgoing); }

		void ISftpChannelHandler.KA(string path, string[] handle, int[] status) { ListDirectory(path, handle, status); }

		void ISftpChannelHandler.ev(string handle, int[] status) { CloseHandle(handle, status); }

		void ISftpChannelHandler.NB(string path, bool byHandle, int flags, SftpFileAttributes attributes, int[] status) { GetFileStat(path, byHandle, flags, attributes, status); }

		void ISftpChannelHandler.ee(string path, int[] status) { DeleteFile(path, status); }

		void ISftpChannelHandler.tP(string oldPath, string newPath, int flags, int[] status) { RenameFile(oldPath, newPath, flags, status); }

		void ISftpChannelHandler.er(string path, int[] status) { RemoveDirectory(path, status); }

		void ISftpChannelHandler.KF(string path, SftpFileAttributes attributes, int[] status) { CreateDirectory(path, attributes, status); }

		void ISftpChannelHandler.tm(string path, bool byHandle, SftpFileAttributes attributes, int[] status) { SetFileAttributes(path, byHandle, attributes, status); }

		void ISftpChannelHandler.XL(string path, int access, int flags, SftpFileAttributes attributes, string[] handle, int[] status) { OpenFile(path, access, flags, attributes, handle, status); }

		int ISftpChannelHandler.NK(string handle, long offset, int length, byte[] buffer, int[] status) { return ReadFileData(handle, offset, length, buffer, status); }

		void ISftpChannelHandler.tA(string handle, byte[] data, long offset, int[] status) { WriteFileData(handle, data, offset, status); }
	}
}
