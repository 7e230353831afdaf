/*
 * Holds at most one deferred callback for an FtpClient. Each Queue method stores its arguments and
 * an action number. Execute later replays that call on the client and then calls DictionaryUtil.Y
 * on the shared lock object. Queuing again before Execute overwrites the earlier request.
 */
namespace DataAccess {
	using System.Net.Sockets;
	internal sealed class PendingAction {
		private FtpClient client;
		private object syncRoot;
		private int action;
		private int code;
		private bool flag;
		private long size;
		private long position;
		private string name = "";
		private string details = "";
		private byte[] data = TransferConstants.hmj;
		private string extra = "";
		internal PendingAction(FtpClient owner, object lockObject) {
			client = owner;
			syncRoot = lockObject;
		}
		internal void Execute() {
			int current = action;
			// The slot is cleared before the callback, so anything the callback queues stays
			// pending instead of being wiped.
			action = 0;
			switch(current) {
				case 1:
				client.OnStarted(code);
				break;
				case 2:
				client.AddEntry(name, details, flag, size, extra);
				break;
				case 3:
				client.OnChunkReceived(code, position, data);
				break;
				case 4:
				client.OnFinished(code);
				break;
			}
			// This runs even when nothing was pending.
			DictionaryUtil.Y(syncRoot);
		}
		internal bool IsIdle() {
			return action == 0;
		}
		internal void QueueCode(int value) {
			code = value;
			action = 1;
		}
		/// <summary>
		/// Despite its name, this queues a client.AddEntry call with these five values.
		/// </summary>
		internal void QueueLogin(string first, string second, bool isSet, long length, string text) {
			name = first;
			details = second;
			flag = isSet;
			size = length;
			extra = text;
			action = 2;
		}
		internal void QueueWrite(int value, long offset, byte[] bytes) {
			code = value;
			position = offset;
			data = bytes;
			action = 3;
		}
		internal void QueueAbort(int value) {
			code = value;
			action = 4;
		}
	}
}
