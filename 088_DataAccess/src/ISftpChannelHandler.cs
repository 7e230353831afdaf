namespace DataAccess
{
	/// <summary>
	/// The file system behind the server side of SftpChannel (its one caller, which takes the transport as its handler when it
	/// is one, and then acts as server): one member per SFTP request, the signatures those of the calls; results and the
	/// status code come back in the arrays. SftpSession implements it (src/SftpSession.Handler.cs).
	/// </summary>
	internal interface ISftpChannelHandler
	{
		// a packet sent (true) or received (false), for the log
		void eH(PacketBuffer3 packet, bool outgoing);

		// SSH_FXP_OPENDIR
		void KA(string path, string[] handle, int[] status);

		// SSH_FXP_CLOSE
		void ev(string handle, int[] status);

		// SSH_FXP_STAT / LSTAT / FSTAT
		void NB(string path, bool byHandle, int flags, SftpFileAttributes attributes, int[] status);

		// SSH_FXP_REMOVE
		void ee(string path, int[] status);

		// SSH_FXP_RENAME
		void tP(string oldPath, string newPath, int flags, int[] status);

		// SSH_FXP_RMDIR
		void er(string path, int[] status);

		// SSH_FXP_MKDIR
		void KF(string path, SftpFileAttributes attributes, int[] status);

		// SSH_FXP_SETSTAT / FSETSTAT
		void tm(string path, bool byHandle, SftpFileAttributes attributes, int[] status);

		// SSH_FXP_OPEN
		void XL(string path, int access, int flags, SftpFileAttributes attributes, string[] handle, int[] status);

		// SSH_FXP_READ: the count read into buffer
		int NK(string handle, long offset, int length, byte[] buffer, int[] status);

		// SSH_FXP_WRITE
		void tA(string handle, byte[] data, long offset, int[] status);
	}
}
