namespace DataAccess
{
	// The hooks OftpSession overrides (089's OftpSession overrides the same three on its ConnectionBase)
	internal partial class SecureConnection
	{
		// the stream a file to send is read from (OftpSession keeps it); the base sends no files
		public virtual void SetUploadStream(DataStream stream) { }

		// whether the session may send now (OftpSession: it is the speaker and set up); the base: while connected
		public virtual bool IsReadyToSend() { return Wd(); }

		// clears the per-file fields (OftpSession's constructor); the base keeps none
		public virtual void ResetSessionFields() { }
	}
}
