/*
 * Unlocks a Box file by checking FileId and sending {"lock":null} through
 * LockFileOperation.SendLockRequest, which also writes the Success output.
 */
using MelmeTro;

namespace OAuthClient {
	internal class UnlockFileOperation : MIRORELOperation
	{
		public string Info()
		{
			return null;
		}

		public void Exec(MIRORELContext context)
		{
			string fileId = context.GetInput("FileId");
			if (StringUtil2.Tk(fileId))
				throw new MIRORELException("", "FileId is required.");
			LockFileOperation.SendLockRequest("{\"lock\":null}", context, fileId);
		}
	}
}
