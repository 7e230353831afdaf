/*
 * Runs an SFTP client over an SSH session channel. Callers set fields through setters or
 * `HandleProperty` and then start a numbered action. `PerformAction` admits one action at a time
 * under `syncRoot` and records it in `currentAction`, which other methods read to choose their
 * behaviour. Requests are built as typed messages and sent by `SendPacket`, which writes the
 * length and a fresh request id. `ReceiveResponse` then takes the reply from `responses`, a list
 * that `ProcessIncomingData` fills by reassembling length-prefixed packets from channel data.
 * Transfers and listings loop over these calls and report progress through the `listener` events.
 * When `useSftpChannel` is set, many operations go to a separate `SftpChannel` instead.
 */
using System;
using System.IO;

namespace DataAccess {
	internal sealed partial class SftpFileSystem : ChannelSession, IChannelContext {
		/// <summary>
		/// Filled by action 1 as the smaller of `maxProtocolVersion` and the version the server
		/// reports. Many requests change their layout at version 4 and above, and at version 3 and
		/// below.
		/// </summary>
		public int NegotiatedVersion;
		/// <summary>
		/// Highest version offered in the init message. It can be changed through the
		/// `ProtocolVersion` property.
		/// </summary>
		int maxProtocolVersion = 3;
		/// <summary>
		/// `SetTransferMode` accepts only 0 or 1. With 1, transfers replace `localEol` with
		/// `serverEol` on upload and the reverse on download, when `FileHelpers.CanReplace` allows
		/// it.
		/// </summary>
		int transferMode;
		/// <summary>
		/// Set while one thread is writing a packet in `SendPacket`, so a second sender waits its
		/// turn.
		/// </summary>
		bool sending;
		bool waitingForResponse;
		/// <summary>
		/// Set by `Disconnect`. It is cleared when a new action starts. Transfer loops move their
		/// files toward closing while it is set, and `CheckInterrupt` throws error 301 when it sees
		/// it.
		/// </summary>
		bool interrupted;
		/// <summary>
		/// Status code of the last STATUS reply read by `ReceiveResponse`. Callers that accept one
		/// non-zero status check it afterwards, for example 1 ending a read or listing, 2 in
		/// `CanonicalizePath`, and 5 in `ReadLink`.
		/// </summary>
		int lastStatus;
		int lastResponseId;
		/// <summary>
		/// 0 means idle. `PerformAction` refuses to start while it is non-zero. `IsTransferring`,
		/// `OpenRemoteFile` and the upload code read it to choose their behaviour.
		/// </summary>
		int currentAction;
		bool resolveRemotePath = true;
		string remotePath = "";
		string remoteFile = "";
		/// <summary>
		/// Path argument for actions 6, 7, 9, 10, 11 and 14. `PerformAction` clears it after every
		/// action except action 1.
		/// </summary>
		string pendingPath = "";
		string localFile = "";
		bool ignoreMaskCase = true;
		SshChannel sessionChannel;
		DataStream downloadStream;
		/// <summary>
		/// Complete incoming packets, with the type byte already consumed. `ProcessIncomingData`
		/// inserts them through `FileHelpers.InsertByPriority`, and `ReceiveResponse` always takes
		/// index 0.
		/// </summary>
		ObjectList3 responses = new ObjectList3();
		DataStream uploadStream;
		long startOffset;
		long transferLimit;
		/// <summary>
		/// Largest read or write chunk. `SetMaxDataSize` keeps it between 4096 and 131072.
		/// </summary>
		int maxDataSize;
		/// <summary>
		/// Four-byte buffer that collects a packet's length prefix, which may arrive split over
		/// several data calls.
		/// </summary>
		byte[] lengthBuffer;
		int lengthBytesRead;
		int packetLength;
		/// <summary>
		/// Holds the body of the packet being reassembled. `EnsurePacketCapacity` grows it when a
		/// packet is larger.
		/// </summary>
		byte[] packetBuffer;
		int packetBytesRead;
		/// <summary>
		/// 0 while the length prefix is being read, 1 while the body is being read.
		/// </summary>
		int readState;
		/// <summary>
		/// Incremented for every outgoing packet except the init message. `SendRequest` and the
		/// transfer state machines match replies against it.
		/// </summary>
		int requestId;
		/// <summary>
		/// Handle from the last OPENDIR reply. It is reset to `EmptyBytes.hmj` after closing, a
		/// value that `CloseHandle` skips.
		/// </summary>
		byte[] directoryHandle = EmptyBytes.hmj;
		string fileTimeFormat = "";
		ObjectList3 directoryEntries = new ObjectList3();
		/// <summary>
		/// Attributes for action 12 to write and action 13 to read. They are cleared whenever the
		/// remote file or the `GetSymLinkAttrs` setting changes.
		/// </summary>
		SftpFileAttributes fileAttributes;
		bool overwrite;
		bool allowBackslash;
		bool asyncTransfer = true;
		bool preserveFileTime;
		IFileSystemEvents listener;
		int maxOutstandingPackets = 8;
		byte[] serverEol = EmptyBytes.hml;
		byte[] localEol = EmptyBytes.r;
		bool realTimeUpload;
		bool checkInterrupt = true;
		int realTimeUploadAgeLimit = 1;
		/// <summary>
		/// Flat list of name pairs: the remote name at an even index, followed by its local name.
		/// The transfer code always removes two entries at a time.
		/// </summary>
		ObjectList3 transferQueue = new ObjectList3();
		/// <summary>
		/// Upper bound on how many queued files a transfer keeps in its working list at once.
		/// </summary>
		int simultaneousTransferLimit = 5;
		/// <summary>
		/// Sent as an extra byte in REALPATH requests only when it is 2 or 3.
		/// </summary>
		int realPathControlFlag = 1;
		long freeSpace;
		long totalSpace;
		/// <summary>
		/// When true, `PerformAction` still reports a failed action through `OnError` but does not
		/// rethrow it.
		/// </summary>
		bool suppressErrors;
		SftpChannel sftpChannel;
		bool getSymLinkAttrs;
		int cacheLifetime = 2000;
		bool useSftpChannel;
		/// <summary>
		/// Error of the action running in `PerformAction`. It is cleared at the start of each
		/// action and rethrown in its `finally` block.
		/// </summary>
		EdiException pendingError;
		string[] ignoreEntries = new string[0];
		string fileMaskDelimiter = "";
		string excludeFileMask = "";
		string sftpServerExec = "";
		/// <summary>
		/// Set while `EnsureSftpChannel` builds a channel, so concurrent callers wait instead of
		/// opening a second one.
		/// </summary>
		bool openingChannel;
		/// <summary>
		/// When true, an action that needs a session first runs action 1 itself. Otherwise it fails
		/// with error 32000.
		/// </summary>
		bool autoConnect = true;
		/// <summary>
		/// Chooses how attributes are fetched. When true they come from STAT/LSTAT requests; when
		/// false they are found by scanning a directory listing.
		/// </summary>
		bool useFxpStat = true;
		bool normalizeRemotePath = true;
		bool useServerFileTime;
		string copyDestination = "";
		long copyLength;
		long copyWriteOffset;
		bool ignoreMkdirErrors;
		/// <summary>
		/// Holds the attributes of the entry being listed, and only while `ListDirectory` handles
		/// that entry. This lets the `Attr*` properties return values from inside the listener
		/// callback.
		/// </summary>
		SftpFileAttributes currentAttributes;

		/// <summary>
		/// Takes the owner as event listener when it implements `IFileSystemEvents`, then resets
		/// all transfer state to defaults.
		/// </summary>
		public SftpFileSystem(object owner, object context) : base(owner, context) {
			if (owner is IFileSystemEvents) {
				listener = (IFileSystemEvents)owner;
			}
			this.ResetState();
			((SshTransport)this).SetLogChannelData(false);
		}

		/// <summary>
		/// Returns fields to their defaults and closes any download or upload stream, ignoring
		/// `IOException` on close. Settings not named here, such as `useSftpChannel`, `useFxpStat`
		/// or `getSymLinkAttrs`, keep their values. The packet buffer is rebuilt through
		/// `SetMaxDataSize(32768)`.
		/// </summary>
		void ResetState() {
			NegotiatedVersion = 0;
			maxProtocolVersion = 3;
			transferMode = 0;
			sending = false;
			waitingForResponse = false;
			interrupted = false;
			lastStatus = 0;
			lastResponseId = 0;
			currentAction = 0;
			sessionChannel = null;
			resolveRemotePath = true;
			remotePath = "";
			remoteFile = "";
			pendingPath = "";
			localFile = "";
			ignoreMaskCase = true;
			startOffset = 0L;
			transferLimit = 0L;
			maxDataSize = 0;
			freeSpace = 0L;
			totalSpace = 0L;
			lengthBuffer = null;
			lengthBytesRead = 0;
			packetLength = 0;
			packetBuffer = null;
			packetBytesRead = 0;
			responses = new ObjectList3();
			readState = 0;
			requestId = 0;
			directoryHandle = EmptyBytes.hmj;
			fileAttributes = null;
			fileTimeFormat = "";
			directoryEntries = new ObjectList3();
			overwrite = false;
			allowBackslash = false;
			asyncTransfer = true;
			preserveFileTime = false;
			maxOutstandingPackets = 8;
			this.serverEol = EmptyBytes.hml;
			localEol = EmptyBytes.r;
			realTimeUpload = false;
			checkInterrupt = true;
			realTimeUploadAgeLimit = 1;
			transferQueue = new ObjectList3();
			simultaneousTransferLimit = 5;
			realPathControlFlag = 1;
			ignoreEntries = new string[0];
			fileMaskDelimiter = "";
			// Streams are closed before the fields are cleared, so a reset does not leave a stream
			// open after its reference is gone.
			if (downloadStream != null) {
				try {
					downloadStream.uZ();
				} catch (System.IO.IOException) {
				}
				downloadStream = null;
			}
			if (uploadStream != null) {
				try {
					uploadStream.uZ();
				} catch (System.IO.IOException) {
				}
				uploadStream = null;
			}
			// Allocated here because reassembly in `ProcessIncomingData` writes into it by index.
			lengthBuffer = new byte[4];
			base.M(true);
			((ConnectionBase)this).f(true);
			this.SetMaxDataSize(32768);
			((EmptyBytes)this).a("UTF-8");
		}

		public override void AttachListener(object owner) {
			if (owner is IFileSystemEvents) {
				listener = (IFileSystemEvents)owner;
			}
			base.AttachListener(owner);
		}

		public void RequestAction(int action) {
			this.PerformAction(action);
		}

		public void SetPendingPath(string path) {
			pendingPath = path;
		}

		public void SetIgnoreMaskCase(bool value) {
			ignoreMaskCase = value;
		}

		public bool GetIgnoreMaskCase() {
			return ignoreMaskCase;
		}

		/// <summary>
		/// Clamps the chunk size and sizes the packet buffer to the chunk size plus 256 bytes, but
		/// never below 32768. Example: 200000 becomes 131072 with a 131328-byte buffer; 1000
		/// becomes 4096 with a 32768-byte buffer.
		/// </summary>
		public void SetMaxDataSize(int size) {
			maxDataSize = System.Math.Max(4096, System.Math.Min(size, 131072));
			int bufferSize = System.Math.Max(maxDataSize + 256, 32768);
			packetBuffer = new byte[bufferSize];
		}

		public int GetMaxDataSize() {
			return maxDataSize;
		}

		string GetLocalEol() {
			return StringUtil2.xh(localEol);
		}

		void SetLocalEol(string value) {
			localEol = StringUtil2.xu(value);
		}

		string GetServerEol() {
			return StringUtil2.xh(this.serverEol);
		}

		void SetServerEol(string value) {
			this.serverEol = StringUtil2.xu(value);
		}

		/// <summary>
		/// Rejects every value except 0 and 1 with error 202, leaving the mode unchanged.
		/// </summary>
		public void SetTransferMode(int mode) {
			if (mode != 0 && mode != 1) {
				throw new EdiException(202, "TransferMode must be either tmBinary or tmASCII.");
			} else {
				transferMode = mode;
			}
		}

		public int GetTransferMode() {
			return transferMode;
		}

		/// <summary>
		/// Passes the value on to an existing channel. A channel created later receives it in
		/// `EnsureSftpChannel`.
		/// </summary>
		public void SetOverwriteFiles(bool value) {
			overwrite = value;
			if (sftpChannel != null) {
				sftpChannel.SetOverwriteExisting(value);
			}
		}

		public void SetLocalPath(string path) {
			localFile = path;
		}

		/// <summary>
		/// Clears `fileAttributes`, so action 12 fails until attributes for the new file are set
		/// again.
		/// </summary>
		public void SetRemoteFile(string path) {
			if (useSftpChannel) {
				sftpChannel.SetTargetPath(path);
			} else {
				remoteFile = path;
			}
			fileAttributes = null;
		}

		public long GetStartOffset() {
			return startOffset;
		}

		public void SetStartOffset(long offset) {
			startOffset = offset;
		}

		public long GetTransferLimit() {
			return transferLimit;
		}

		public void SetTransferLimit(long limit) {
			transferLimit = limit;
		}

		/// <summary>
		/// Without a dedicated channel, runs action 11 while holding `syncRoot`, so setting
		/// `pendingPath` and using it cannot be split by another thread.
		/// </summary>
		public void ChangeDirectory(string path) {
			if (useSftpChannel) {
				sftpChannel.ChangeDirectory(path);
			} else {
				lock (syncRoot) {
					this.SetPendingPath(path);
					PerformAction(11);
				}
			}
		}

		public void SetResolveRemotePath(bool value) {
			resolveRemotePath = value;
		}

		public bool GetResolveRemotePath() {
			return resolveRemotePath;
		}

		/// <summary>
		/// Resets the base state first, then this class's own fields.
		/// </summary>
		public override void Reset() {
			base.Reset();
			this.ResetState();
		}

		/// <summary>
		/// Action 0 is handled in `PerformAction` as a call to `Disconnect`.
		/// </summary>
		public override void CloseConnection() {
			PerformAction(0);
		}

		/// <summary>
		/// With `useSftpChannel`, replaces any old channel with a fresh one and changes it to the
		/// empty path. Otherwise runs action 1 on this object.
		/// </summary>
		protected internal override void StartSftpSession() {
			if (useSftpChannel) {
				base.StartSftpSession();
				uG();
				sftpChannel = null;
				this.EnsureSftpChannel();
				sftpChannel.ChangeDirectory("");
			} else {
				PerformAction(1);
			}
		}

		/// <summary>
		/// Action 26 is one of the actions `PerformAction` runs even when `Wd()` is false.
		/// </summary>
		public override void SendKeepAlive() {
			PerformAction(26);
		}

		/// <summary>
		/// Each branch matches a property name. When `request.S()` is true the branch returns the
		/// current value as a string; otherwise it stores the request's value and the method
		/// returns "". Some names work only one way, for example `NegotiatedProtocolVersion` only
		/// returns and `ReadLink` only acts. Names matched by no branch go to the base class.
		/// </summary>
		protected internal override string HandleProperty(SettingRequest request) {
			if (request.a("FileTimeFormat")) {
				if (request.S()) {
					return fileTimeFormat;
				}
				fileTimeFormat = request.T();
			} else if (request.a("TransferMode")) {
				if (request.S()) {
					return "" + this.GetTransferMode();
				}
				SetTransferMode(request.J());
			} else if (request.a("DisableRealPath")) {
				if (request.S()) {
					return "" + !GetResolveRemotePath();
				}
				SetResolveRemotePath(!request.b());
			} else if (request.a("MaxFileData")) {
				if (request.S()) {
					return "" + GetMaxDataSize();
				}
				SetMaxDataSize(request.J());
			} else if (request.a("ProtocolVersion")) {
				if (request.S()) {
					return "" + maxProtocolVersion;
				}
				maxProtocolVersion = request.J();
			} else if (request.a("IgnoreFileMaskCasing")) {
				if (request.S()) {
					return "" + GetIgnoreMaskCase();
				}
				SetIgnoreMaskCase(request.b());
			} else if (request.a("StartByte")) {
				if (request.S()) {
					return "" + GetStartOffset();
				}
				SetStartOffset(request.R());
			} else if (request.a("TransferredDataLimit")) {
				if (request.S()) {
					return "" + this.GetTransferLimit();
				}
				SetTransferLimit(request.R());
			} else if (request.a("ResetRemotePath")) {
				if (request.S()) {
					return remotePath;
				}
				SetRemotePath(request.T());
			} else if (request.a("LocalEOL")) {
				if (request.S()) {
					return GetLocalEol();
				}
				SetLocalEol(request.T());
			} else if (request.a("ServerEOL")) {
				if (request.S()) {
					return GetServerEol();
				}
				SetServerEol(request.T());
			} else if (request.a("RealTimeUpload")) {
				if (request.S()) {
					return "" + realTimeUpload;
				}
				realTimeUpload = request.b();
			} else if (request.a("CheckInterrupt")) {
				if (request.S()) {
					return "" + checkInterrupt;
				}
				checkInterrupt = request.b();
			} else if (request.a("RealTimeUploadAgeLimit")) {
				if (request.S()) {
					return "" + realTimeUploadAgeLimit;
				}
				realTimeUploadAgeLimit = request.J();
			} else if (request.a("IgnoreEntries")) {
				if (request.S()) {
					return StringUtil2.GT(ignoreEntries, ",");
				}
				ignoreEntries = StringUtil2.E(request.T(), ",", true, false);
			} else if (request.a("SimultaneousTransferLimit")) {
				if (request.S()) {
					return "" + simultaneousTransferLimit;
				}
				simultaneousTransferLimit = request.J();
			} else if (request.a("NegotiatedProtocolVersion") && request.S()) {
				return "" + NegotiatedVersion;
			} else if (request.a("RealPathControlFlag")) {
				if (request.S()) {
					return "" + realPathControlFlag;
				}
				realPathControlFlag = request.J();
			} else if (request.a("AllowBackslashInName")) {
				if (request.S()) {
					return "" + allowBackslash;
				}
				allowBackslash = request.b();
			} else if (request.a("ReadLink") && !request.S()) {
				return this.ReadLink(request.T());
			} else if (request.a("SendSFTPPacket") && !request.S()) {
				return SendRawPacket(request.T());
			} else if (request.a("AsyncTransfer")) {
				if (request.S()) {
					return "" + asyncTransfer;
				}
				asyncTransfer = request.b();
			} else if (request.a("PreserveFileTime")) {
				if (request.S()) {
					return "" + preserveFileTime;
				}
				preserveFileTime = request.b();
			} else if (request.a("MaxOutstandingPackets")) {
				if (request.S()) {
					return "" + maxOutstandingPackets;
				}
				maxOutstandingPackets = request.J();
			} else if (request.a("FileMaskDelimiter")) {
				if (request.S()) {
					return fileMaskDelimiter;
				}
				fileMaskDelimiter = request.p();
			} else if (request.a("ExcludeFileMask")) {
				if (request.S()) {
					return excludeFileMask;
				}
				excludeFileMask = request.p();
			} else if (request.a("CheckFileHash") && request.S()) {
				PerformAction(15);
				return "True";
			} else if (request.a("FreeSpace") && request.S()) {
				return "" + freeSpace;
			} else if (request.a("TotalSpace") && request.S()) {
				return "" + totalSpace;
			} else if (request.a("GetSpaceInfo") && request.S()) {
				if (useSftpChannel) {
					sftpChannel.CanonicalizeCurrentDirectory(false);
					freeSpace = sftpChannel.GetTotalSpace();
					totalSpace = sftpChannel.GetFreeSpace();
				} else {
					PerformAction(16);
				}
			} else if (request.a("GetSymLinkAttrs")) {
				if (request.S()) {
					return "" + getSymLinkAttrs;
				}
				// `fileAttributes` is cleared only when the setting actually changes, because the
				// choice between LSTAT and STAT affects which attributes are fetched.
				if (getSymLinkAttrs != request.b()) {
					getSymLinkAttrs = request.b();
					fileAttributes = null;
				}
			} else if (request.a("NormalizeRemotePath")) {
				if (request.S()) {
					return "" + normalizeRemotePath;
				}
				normalizeRemotePath = request.b();
			} else if (request.a("AttrAccessTime") && request.S()) {
				if (currentAttributes != null) {
					return this.FormatTime(currentAttributes.AccessTime);
				}
				return "";
			} else if (request.a("AttrCreationTime") && request.S()) {
				if (currentAttributes != null) {
					return this.FormatTime(currentAttributes.ChangeTime);
				}
				return "";
			} else if (request.a("AttrFileType") && request.S()) {
				if (currentAttributes != null) {
					return "" + currentAttributes.FileType;
				}
				return "-1";
			} else if (request.a("AttrGroupId") && request.S()) {
				if (currentAttributes != null) {
					return currentAttributes.Group;
				}
				return "";
			} else if (request.a("AttrLinkCount") && request.S()) {
				if (currentAttributes != null) {
					return "" + currentAttributes.ExtensionTag;
				}
				return "-1";
			} else if (request.a("AttrOwnerId") && request.S()) {
				if (currentAttributes != null) {
					return currentAttributes.Owner;
				}
				return "";
			} else if (request.a("AttrPermission") && request.S()) {
				if (currentAttributes != null) {
					return "" + currentAttributes.Permissions;
				}
				return "-1";
			} else if (request.a("SftpServerExec")) {
				if (request.S()) {
					return sftpServerExec;
				}
				sftpServerExec = request.T();
			} else if (request.a("UseFxpStat")) {
				if (request.S()) {
					return "" + useFxpStat;
				}
				useFxpStat = request.b();
			} else if (request.a("UseServerFileTime")) {
				if (request.S()) {
					return "" + useServerFileTime;
				}
				useServerFileTime = request.b();
			} else if (request.a("OpenFile") && request.S()) {
				return StringUtil2.xd(OpenFileHandle(sftpChannel.GetCurrentDirectory(), sftpChannel.GetBufferedBytes(), true));
			} else if (request.a("CloseFile") && !request.S()) {
				this.CloseRemoteHandle(StringUtil2.xj(request.p()));
			} else if (request.a("SendFileData") && !request.S()) {
				byte[] data = StringUtil2.xj(request.p());
				sftpChannel.ExecuteRequest(sftpChannel.GetCurrentDirectory(), sftpChannel.GetBufferedBytes(), startOffset, data.Length, data);
			} else if (request.a("UseSFTPChannel") || request.a("EnableDirectUpload")) {
				if (request.S()) {
					return "" + useSftpChannel;
				}
				useSftpChannel = request.b();
			} else if (request.a("IgnoreMkdirPathErrors")) {
				if (request.S()) {
					return "" + ignoreMkdirErrors;
				}
				ignoreMkdirErrors = request.b();
			} else if (request.a("CopyRemoteFile") && !request.S()) {
				copyDestination = request.p();
				PerformAction(27);
			} else if (request.a("CopyRemoteData") && !request.S()) {
				copyLength = 0L;
				copyWriteOffset = 0L;
				string[] pairs = StringUtil2.M(request.p(), ";", true);
				for (int index = 0; index < pairs.Length; index++) {
					int separator = pairs[index].IndexOf("=", StringComparison.Ordinal);
					if (separator > 0) {
						string key = StringUtil2.o(pairs[index], 0, separator);
						string value = StringUtil2.GO(pairs[index], separator + 1);
						if (StringUtil2.Gd(key, "destfile")) {
							copyDestination = value;
						} else if (StringUtil2.Gd(key, "length")) {
							try {
								copyLength = long.Parse(value);
							} catch (Exception) {
								copyLength = 0L;
							}
						} else if (StringUtil2.Gd(key, "writeoffset")) {
							try {
								copyWriteOffset = long.Parse(value);
							} catch (Exception) {
								copyWriteOffset = 0L;
							}
						}
					}
				}
				PerformAction(28);
			} else {
				return base.HandleProperty(request);
			}
			return "";
		}

		/// <summary>
		/// Builds one log line for a packet. Outgoing packets still carry their 4-byte length
		/// prefix, so reading starts at offset 4; incoming packets start at 0. The request id is
		/// shown for every type except 1 and 2. For OPEN, STAT, LSTAT, READ, WRITE, DATA and
		/// HANDLE, the main fields are decoded from a copy, leaving the caller's read position
		/// untouched.
		/// </summary>
		public static string DescribePacket(PacketBuffer3 packet, bool outgoing, bool includeData, bool includeFileData) {
			TextBuffer2 description = new TextBuffer2();
			description.Py("[SFTP] ");
			description.Py(outgoing ? "Outgoing" : "Incoming");
			description.Py(" packet type ");
			int offset = outgoing ? 4 : 0;
			string typeName = "------";
			int type = packet.GetByte(offset) & 255;
			description.Py("(" + type + ")");
			// Pads the separator so names line up for 1-, 2- and 3-digit type numbers. Example:
			// type 5 gives "(5)  : " and type 103 gives "(103): ".
			description.Py(type >= 100 ? ": " : type >= 10 ? " : " : "  : ");
			switch ((byte)type) {
			case 1:
				typeName = "SSH_FXP_INIT";
				break;
			case 2:
				typeName = "SSH_FXP_VERSION";
				break;
			case 3:
				typeName = "SSH_FXP_OPEN";
				break;
			case 4:
				typeName = "SSH_FXP_CLOSE";
				break;
			case 5:
				typeName = "SSH_FXP_READ";
				break;
			case 6:
				typeName = "SSH_FXP_WRITE";
				break;
			case 7:
				typeName = "SSH_FXP_LSTAT";
				break;
			case 8:
				typeName = "SSH_FXP_FSTAT";
				break;
			case 9:
				typeName = "SSH_FXP_SETSTAT";
				break;
			case 10:
				typeName = "SSH_FXP_FSETSTAT";
				break;
			case 11:
				typeName = "SSH_FXP_OPENDIR";
				break;
			case 12:
				typeName = "SSH_FXP_READDIR";
				break;
			case 13:
				typeName = "SSH_FXP_REMOVE";
				break;
			case 14:
				typeName = "SSH_FXP_MKDIR";
				break;
			case 15:
				typeName = "SSH_FXP_RMDIR";
				break;
			case 16:
				typeName = "SSH_FXP_REALPATH";
				break;
			case 17:
				typeName = "SSH_FXP_STAT";
				break;
			case 18:
				typeName = "SSH_FXP_RENAME";
				break;
			case 19:
				typeName = "SSH_FXP_READLINK";
				break;
			case 20:
				typeName = "SSH_FXP_SYMLINK";
				break;
			case 101:
				typeName = "SSH_FXP_STATUS";
				break;
			case 102:
				typeName = "SSH_FXP_HANDLE";
				break;
			case 103:
				typeName = "SSH_FXP_DATA";
				break;
			case 104:
				typeName = "SSH_FXP_NAME";
				break;
			case 105:
				typeName = "SSH_FXP_ATTRS";
				break;
			case 200:
				typeName = "SSH_FXP_EXTENDED";
				break;
			case 201:
				typeName = "SSH_FXP_EXTENDED_REPLY";
				break;
			}
			description.Py(typeName);
			// The copy is advanced past the prefix. Each case below then skips the type byte and
			// the request id before reading its fields.
			PacketBuffer3 reader = new PacketBuffer3(packet.ToArray());
			reader.ReadBytes(offset);
			if (packet.GetByte(offset) != 1 && packet.GetByte(offset) != 2) {
				description.Py(", RequestId: " + packet.GetInt32(offset + 1));
			}
			description.Py(", Size: " + (packet.GetDataLength() - offset));
			long length = 0L;
			long fileOffset = 0L;
			byte[] handle = EmptyBytes.hmj;
			switch (packet.GetByte(offset)) {
			case 5:
				reader.ReadByte();
				reader.ReadInt32();
				handle = reader.ReadBlock();
				fileOffset = reader.ReadInt64();
				// The 32-bit length is masked to an unsigned value, so a length with the top bit
				// set prints as a large positive number.
				length = reader.ReadInt32() & 4294967295L;
				description.Py(" (Offset=" + fileOffset + " Len=" + length + " Handle=" + StringUtil2.xd(handle) + ")");
				break;
			case 6:
				reader.ReadByte();
				reader.ReadInt32();
				handle = reader.ReadBlock();
				fileOffset = reader.ReadInt64();
				length = reader.ReadInt32() & 4294967295L;
				description.Py(" (Offset=" + fileOffset + " Len=" + length + " Handle=" + StringUtil2.xd(handle) + ")");
				// File payloads are dumped only when `includeFileData` is set, even if
				// `includeData` asked for a dump.
				if (!includeFileData) {
					includeData = false;
				}
				break;
			case 17:
				reader.ReadByte();
				reader.ReadInt32();
				description.Py(" (Path=" + reader.ReadEncodedString("UTF-8") + ")");
				break;
			case 7:
				reader.ReadByte();
				reader.ReadInt32();
				description.Py(" (Path=" + reader.ReadEncodedString("UTF-8") + ")");
				break;
			case 103:
				reader.ReadByte();
				reader.ReadInt32();
				description.Py(" (Len=" + reader.ReadInt32() + ")");
				if (!includeFileData) {
					includeData = false;
				}
				break;
			case 102:
				reader.ReadByte();
				reader.ReadInt32();
				handle = reader.ReadBlock();
				description.Py(" (Handle=" + StringUtil2.xd(handle) + ")");
				break;
			case 3:
				reader.ReadByte();
				reader.ReadInt32();
				description.Py(" (Path=" + reader.ReadEncodedString("UTF-8") + ")");
				break;
			}
			if (includeData) {
				ByteBuffer2 dump = new ByteBuffer2();
				dump.x("\r\n");
				dump.qC(packet.GetSlice(offset, packet.GetDataLength() - offset));
				description.Py(dump.f());
			}
			return description.S();
		}

		/// <summary>
		/// Logs a header from log level 2 upward and adds a dump of the packet bytes from level 3
		/// upward.
		/// </summary>
		public void LogPacket(PacketBuffer3 packet, bool outgoing) {
			if (GetLogLevel() > 1) {
				XA(GetLogLevel(), DescribePacket(packet, outgoing, GetLogLevel() > 2, GetLogSftpFileData()), "Info");
			}
		}

		void SetRemotePath(string path) {
			remotePath = path;
		}

		/// <summary>
		/// Actions 3, 4 and 8 are the download, upload and directory listing loops, which check
		/// `interrupted` themselves.
		/// </summary>
		bool IsTransferring() {
			lock (syncRoot) {
				return currentAction == 3 || currentAction == 4 || currentAction == 8;
			}
		}

		/// <summary>
		/// Does nothing if `Wd()` is false or an interrupt is already pending. When idle it
		/// disconnects at once. During a transfer it only sets `interrupted` and waits for the
		/// running action to finish, because the transfer loop does its own cleanup.
		/// </summary>
		public override void Disconnect() {
			if (!Wd()) {
				return;
			}
			bool idle = !IsTransferring();
			lock (syncRoot) {
				if (interrupted) {
					return;
				}
				interrupted = true;
				DictionaryUtil.Y(syncRoot);
			}
			if (idle) {
				base.Disconnect();
				U(false, false);
			} else {
				// Returns without waiting when `DictionaryUtil.n()` equals `g()`; in that case the
				// loop below would wait on an action that cannot finish while this call is
				// blocking.
				if (DictionaryUtil.n() == ((ConnectionBase)this).g()) {
					return;
				}
				// Waits until `PerformAction` restores `currentAction` in its `finally` block,
				// which is the point at which the transfer has closed its files.
				int action = currentAction;
				while (currentAction == action) {
					uA();
				}
			}
		}

		/// <summary>
		/// Opens at most one `SftpChannel`. Callers wait while another thread is opening one, and
		/// the null check is repeated after taking the flag. A free channel id is found by probing
		/// upward from `nextChannelId`, wrapping modulo `GetMaxChannelCount()`. Example: with next
		/// id 5, a maximum of 8, and ids 5 and 6 in use, id 7 is chosen. Error 1020 is thrown if
		/// the search returns to its start.
		/// </summary>
		void EnsureSftpChannel() {
			lock (syncRoot) {
				while (openingChannel) {
					uA();
				}
				if (sftpChannel != null) {
					return;
				}
				openingChannel = true;
				try {
					if (sftpChannel != null) {
						return;
					}
					int channelId = base.nextChannelId;
					while (DictionaryUtil.Y(channels, "" + channelId) != null) {
						channelId = (channelId + 1) % GetMaxChannelCount();
						if (channelId == base.nextChannelId) {
							throw new EdiException(1020, "No channels available.");
						}
					}
					base.nextChannelId = channelId;
					LogInfo("Attempting to open \"session\" channel [" + channelId + "].");
					sftpChannel = new SftpChannel(this, "session", "" + channelId);
					sftpChannel.SetWindow(channelId, GetMaxWindowSize(), GetMaxPacketSize());
					DictionaryUtil.h(channels, "" + channelId, sftpChannel);
					// Copies the current settings onto the new channel before the version
					// negotiation that follows.
					sftpChannel.SetOverwriteExisting(overwrite);
					sftpChannel.SetPendingWindow(transferMode);
					sftpChannel.SetWindowsPaths(allowBackslash);
					sftpChannel.Consume(maxDataSize);
					sftpChannel.SetPrefixBytes(localEol);
					sftpChannel.SetMaxProtocolVersion(maxProtocolVersion);
					sftpChannel.SetCacheLifetime(cacheLifetime);
					sftpChannel.SetShellCommand(sftpServerExec);
					sftpChannel.NegotiateVersion(this);
				} finally {
					openingChannel = false;
				}
			}
		}

		/// <summary>
		/// Runs one action at a time. Action 0 disconnects; any other action fails with error 143
		/// while another is running. Errors are reported through `OnError` and rethrown from the
		/// `finally` block unless `suppressErrors` is set. Because C# `lock` is reentrant, the
		/// automatic connect below can call `PerformAction(1)` from inside this lock;
		/// `currentAction` is still 0 at that point, so the nested call passes the busy check.
		/// </summary>
		void PerformAction(int action) {
			int previousAction = currentAction;
			lock (syncRoot) {
				if (action == 0) {
					Disconnect();
					return;
				}
				if (currentAction != 0) {
					throw new EdiException(143, "Busy performing current action.");
				}
				// Actions 1, 2, 11 and 26 are allowed when `Wd()` is false; every other action
				// needs a session first.
				if (action != 1 &&
					action != 2 &&
					action != 11 &&
					action != 26 &&
					!Wd()) {
					if (autoConnect) {
						RequestAction(1);
					} else {
						throw new EdiException(32000, "Connection disconnected.");
					}
				}
				currentAction = action;
				interrupted = false;
			}
			uG();
			pendingError = null;
			try {
				PacketBuffer3 request = null;
				PacketBuffer3 response = null;
				string path = null;
				switch (action) {
				case 1:
					// Opens a new session channel. It asks for `sftpServerExec` with "exec" when
					// that is set, otherwise for the "sftp" subsystem. If that request throws, it
					// falls back to a plain shell.
					base.StartSftpSession();
					uG();
					sftpChannel = null;
					sessionChannel = OpenChannel("session");
					try {
						if (!StringUtil2.TQ(sftpServerExec)) {
							Y(sessionChannel, "exec", sftpServerExec);
						} else {
							Y(sessionChannel, "subsystem", "sftp");
						}
					} catch (EdiException) {
						LogInfo("Request for sftp subsystem failed; attempting fallback.");
						Y(sessionChannel, "shell", null);
					}
					// The init message carries `maxProtocolVersion`, and the reply's version
					// decides `NegotiatedVersion`. Example: offering 3 to a server that reports 6
					// gives 3.
					request = FileHelpers.CreateTypedMessage(1);
					request.WriteInt32(maxProtocolVersion);
					response = SendRequest(request, 2, 0, "FXP initialization");
					int serverVersion = response.ReadInt32();
					NegotiatedVersion = System.Math.Min(maxProtocolVersion, serverVersion);
					// Only versions above 3 carry extension pairs that this code reads. It scans
					// them for "newline" to learn the server's line ending.
					if (NegotiatedVersion > 3) {
						while (response.GetPosition() < response.GetDataLength()) {
							string extensionName = response.ReadString();
							string extensionData = response.ReadString();
							if (extensionName.Equals("newline")) {
								serverEol = StringUtil2.xu(extensionData);
								break;
							}
						}
					}
					LogInfo("Negotiated SFTP protocol draft version: " + NegotiatedVersion);
					// The starting remote path is turned into an absolute directory. A failure is
					// rethrown with the same code but a message that names the path.
					if (resolveRemotePath) {
						try {
							remotePath = CanonicalizePath(EnsureTrailingSlash(remotePath));
						} catch (EdiException resolveError) {
							string message = "Could not resolve initial remote path \"" + remotePath + "\": " + resolveError.q();
							throw new EdiException(resolveError.n(), message);
						}
					}
					break;
				case 26:
					base.SendKeepAlive();
					break;
				case 3:
					// `asyncTransfer` chooses between the pipelined state machines and the
					// one-request-at-a-time loops. Actions 4 and 5 both upload; with action 5 the
					// remote file is stat'ed first and writing starts at its current size.
					if (asyncTransfer) {
						DownloadPipelined();
					} else {
						DownloadSequential();
					}
					break;
				case 4:
				case 5:
					if (asyncTransfer) {
						UploadPipelined();
					} else {
						UploadSequential();
					}
					break;
				case 14:
					// A `pendingPath` that does not start with
					// `FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn)` is treated
					// as relative and joined to `remotePath`. The same rule is used for every path
					// in this class.
					path = ((!pendingPath.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal))
						? FileHelpers.CombineWithSeparator(allowBackslash, remotePath, pendingPath) : pendingPath);
					LocalFileOpener createdFile = null;
					try {
						// Opens the path with `currentAction` 14, which selects the open flags in
						// `FileHelpers.CreateFileMessage`, and then closes the handle at once.
						createdFile = OpenRemoteFile(path, 0L);
					} finally {
						if (createdFile != null) {
							CloseRemoteHandle(createdFile.M());
						}
					}
					break;
				case 6:
					path = ((!pendingPath.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal))
						? FileHelpers.CombineWithSeparator(allowBackslash, remotePath, pendingPath) : pendingPath);
					request = FileHelpers.CreateTypedMessage(13);
					request.WriteEncoded(path, LX());
					SendRequest(request, 101, 0, "File delete");
					break;
				case 7:
					string newPath = pendingPath;
					if (!pendingPath.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal)) {
						newPath = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, newPath);
					}
					// Version 1 servers are refused before any request is sent. The rename source
					// is `remoteFile` under `remotePath`, and the target is `pendingPath`.
					if (NegotiatedVersion == 1) {
						string message = "Server does not support renaming (version " + NegotiatedVersion + ").";
						throw new EdiException(1104, message);
					}
					path = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, remoteFile);
					request = FileHelpers.CreateTypedMessage(18);
					request.WriteEncoded(path, LX());
					request.WriteEncoded(newPath, LX());
					SendRequest(request, 101, 0, "File rename");
					break;
				case 8:
					ListDirectory();
					break;
				case 9:
					string directory = null;
					if (pendingPath.StartsWith(AlgorithmNames.Separator, StringComparison.Ordinal)) {
						directory = "/";
					} else {
						directory = remotePath;
					}
					// `pendingPath` is split into parts and each prefix is joined in turn.
					// Example: with remotePath "/home/u/", "a/b/c" makes "/home/u/a",
					// "/home/u/a/b" and "/home/u/a/b/c".
					string[] parts = StringUtil2.Gx(pendingPath, AlgorithmNames.Separator);
					// When `ignoreMkdirErrors` is set, every parent is created blindly and any
					// failure is ignored; only the last directory's failure is raised. Otherwise
					// each prefix is stat'ed and only missing ones are created, so any failure is
					// raised.
					if (ignoreMkdirErrors) {
						for (int index = 0; index < parts.Length - 1; index++) {
							directory = FileHelpers.CombineWithSeparator(allowBackslash, directory, parts[index]);
							request = FileHelpers.CreateTypedMessage(14);
							request.WriteEncoded(directory, LX());
							request.WriteInt32(0);
							// Version 4 and later attributes carry a file-type byte after the
							// flags; 2 is the directory type.
							if (NegotiatedVersion >= 4) {
								request.WriteInt8(2);
							}
							try {
								SendRequest(request, 101, 0, "Make directory");
							} catch (EdiException) {
							}
						}
						directory = FileHelpers.CombineWithSeparator(allowBackslash, directory, parts[parts.Length - 1]);
						request = FileHelpers.CreateTypedMessage(14);
						request.WriteEncoded(directory, LX());
						request.WriteInt32(0);
						if (NegotiatedVersion >= 4) {
							request.WriteInt8(2);
						}
						SendRequest(request, 101, 0, "Make directory");
						break;
					}
					for (int index = 0; index < parts.Length; index++) {
						directory = FileHelpers.CombineWithSeparator(allowBackslash, directory, parts[index]);
						if (!FileExists(directory)) {
							request = FileHelpers.CreateTypedMessage(14);
							request.WriteEncoded(directory, LX());
							request.WriteInt32(0);
							if (NegotiatedVersion >= 4) {
								request.WriteInt8(2);
							}
							SendRequest(request, 101, 0, "Make directory");
						}
					}
					break;
				case 10:
					path = ((!pendingPath.StartsWith(AlgorithmNames.Separator, StringComparison.Ordinal))
						? FileHelpers.CombineWithSeparator(allowBackslash, remotePath, pendingPath) : pendingPath);
					request = FileHelpers.CreateTypedMessage(15);
					request.WriteEncoded(path, LX());
					SendRequest(request, 101, 0, "Remove directory");
					break;
				case 11:
					path = pendingPath;
					// An empty path means the current directory. A relative path is joined to
					// `remotePath`, but "." is kept as it is.
					if (path == null || path.Length == 0) {
						path = ".";
					}
					if (remotePath != null && remotePath.Length > 0 && !path.Equals(".")) {
						path = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, path);
					}
					// Resolves through REALPATH only when `Wd()` is true and `resolveRemotePath`
					// is set; otherwise the joined path is stored as given. Old listing entries
					// are dropped because they belong to the previous directory.
					if (Wd() && resolveRemotePath) {
						path = CanonicalizePath(EnsureTrailingSlash(path));
					}
					remotePath = path;
					directoryEntries.Clear();
					break;
				case 12:
					// Action 12 writes `fileAttributes`, so they must be fetched or set first.
					if (fileAttributes == null) {
						string message = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
						throw new EdiException(1100, message);
					}
					LocalFileOpener attributeTarget = null;
					try {
						if (sftpChannel != null) {
							sftpChannel.InvalidateCacheForPath(remotePath, remoteFile);
						}
						// From version 4 the attributes are set through a file handle with
						// FSETSTAT; older versions use SETSTAT by path. The handle is closed in
						// the `finally` block, and the attributes are then read back so
						// `fileAttributes` shows the server's result.
						if (NegotiatedVersion >= 4) {
							attributeTarget = OpenRemoteFile(remoteFile, startOffset);
						}
						if (attributeTarget != null) {
							request = FileHelpers.CreateTypedMessage(10);
							request.WriteBlock(attributeTarget.M());
						} else {
							path = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, remoteFile);
							request = FileHelpers.CreateTypedMessage(9);
							request.WriteEncoded(path, LX());
						}
						fileAttributes.Serialize(request, NegotiatedVersion);
						SendRequest(request, 101, 0, "Set file properties");
					} finally {
						if (NegotiatedVersion >= 4 && Wd() && attributeTarget != null) {
							CloseRemoteHandle(attributeTarget.M());
						}
					}
					fileAttributes = GetFileAttributes(remoteFile, getSymLinkAttrs);
					break;
				case 13:
					fileAttributes = GetFileAttributes(remoteFile, getSymLinkAttrs);
					break;
				case 15:
					VerifyFileHash();
					break;
				case 16:
					QuerySpaceInfo();
					break;
				case 27:
					CopyRemoteFile();
					break;
				case 28:
					CopyRemoteData();
					break;
				}
			} catch (EdiException actionError) {
				OnError(actionError.n(), actionError.q());
				pendingError = actionError;
				return;
			} finally {
				us();
				lock (syncRoot) {
					// `pendingPath` is kept after action 1. Without this, the connect that
					// `autoConnect` runs inside another action would clear the path before the
					// outer action reads it.
					if (currentAction != 1) {
						pendingPath = "";
					}
					currentAction = previousAction;
					if (pendingError != null && !suppressErrors) {
						throw pendingError;
					}
					((EmptyBytes)this).J();
				}
				if (sftpChannel != null) {
					sftpChannel.OnClosed();
				}
			}
		}

		/// <summary>
		/// With `useFxpStat`, sends LSTAT when `useLstat` is set, otherwise STAT, and from version
		/// 4 asks for all attributes with flags 65535. Without it, reads the listing of
		/// `remotePath` and returns the entry whose name equals the field `remoteFile`, not the
		/// path argument. It returns null when no entry matches.
		/// </summary>
		SftpFileAttributes GetFileAttributes(string path, bool useLstat) {
			if (!path.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal)) {
				path = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, path);
			}
			if (useFxpStat) {
				PacketBuffer3 request = FileHelpers.CreateTypedMessage(useLstat ? (byte)7 : (byte)17);
				request.WriteEncoded(path, LX());
				if (NegotiatedVersion >= 4) {
					request.WriteInt32(65535);
				}
				return new SftpFileAttributes(SendRequest(request, 105, 0, "Get file properties"), NegotiatedVersion);
			}
			OpenDirectory(remotePath);
			bool done = false;
			try {
				do {
					CheckInterrupt();
					PacketBuffer3 readRequest = FileHelpers.CreateTypedMessage(12);
					readRequest.WriteBlock(directoryHandle);
					PacketBuffer3 response = SendRequest(readRequest, 104, 1, "Read remote directory");
					// A NAME reply holds a batch of entries. A STATUS reply, accepted here only
					// for status 1, ends the listing.
					if (SshTransport.GetMessageType(response) == 104) {
						int count = response.ReadInt32();
						for (int index = 0; index < count; index++) {
							string fileName = response.ReadEncodedString(LX());
							// Version 3 and earlier send a long name after each file name, which
							// must be read past to reach the attributes.
							if (NegotiatedVersion <= 3) {
								response.ReadEncodedString(LX());
							}
							SftpFileAttributes attributes = new SftpFileAttributes(response, NegotiatedVersion);
							if (fileName.Equals(remoteFile)) {
								return attributes;
							}
						}
					} else if (SshTransport.GetMessageType(response) == 101) {
						done = true;
					}
				} while (!done);
			} finally {
				CloseDirectory();
			}
			return null;
		}

		/// <summary>
		/// Asks the server to hash the open remote file with the check-file-handle extension,
		/// offering a list of algorithms. The server's chosen algorithm is then used to hash
		/// `localFile` locally. Any exception while hashing locally is swallowed, and the
		/// byte-by-byte comparison decides the result. A length or byte mismatch throws error 1109.
		/// The remote handle is always closed.
		/// </summary>
		void VerifyFileHash() {
			LocalFileOpener file = null;
			try {
				file = OpenRemoteFile(remoteFile, startOffset);
				PacketBuffer3 request = FileHelpers.CreateTypedMessage(200);
				request.WriteString("check-file-handle");
				request.WriteBlock(file.M());
				request.WriteString(EmptyBytes.hmp ? "sha256,sha224,sha384,sha512,sha1" : "sha256,sha224,sha384,sha512,sha1,md5");
				request.WriteInt64(0L);
				request.WriteInt64(0L);
				request.WriteInt32(0);
				PacketBuffer3 response = SendRequest(request, 201, 0, "Check file hash");
				string algorithm = response.ReadString();
				byte[] remoteHash = response.ReadBytes(response.GetRemaining());
				ByteBuilder localHash = new ByteBuilder();
				try {
					long length = new TempFile(localFile).a();
					localHash.C(FileHelpers.ComputeHash(localFile, 0L, length, algorithm));
				} catch (Exception) {
				}
				if (localHash.U() == remoteHash.Length) {
					bool matches = true;
					for (int index = 0; index < remoteHash.Length; index++) {
						if (localHash.z(index) != remoteHash[index]) {
							matches = false;
							break;
						}
					}
					if (matches) {
						return;
					}
				}
				throw new EdiException(1109, "Hashes do not match. The remote file is different from the localfile.");
			} finally {
				if (file != null) {
					CloseRemoteHandle(file.M());
				}
			}
		}

		void QuerySpaceInfo() {
			PacketBuffer3 request = FileHelpers.CreateTypedMessage(200);
			request.WriteString("statvfs@openssh.com");
			request.WriteString(remotePath);
			PacketBuffer3 response = new PacketBuffer3();
			try {
				response = SendRequest(request, 201, 0, "Statvfs");
				long blockSize = 0L;
				long totalBlocks = 0L;
				long freeBlocks = 0L;
				blockSize = response.ReadInt64();
				response.ReadInt64();
				totalBlocks = response.ReadInt64();
				freeBlocks = response.ReadInt64();
				response.ReadInt64();
				response.ReadInt64();
				response.ReadInt64();
				response.ReadInt64();
				response.ReadInt64();
				response.ReadInt64();
				response.ReadInt64();
				freeSpace = freeBlocks * blockSize;
				totalSpace = totalBlocks * blockSize;
				return;
			} catch (Exception statvfsError) {
				freeSpace = (totalSpace = 0L);
				OnError(statvfsError.GetHashCode(), EdiException.J(statvfsError));
			}
			request = FileHelpers.CreateTypedMessage(200);
			request.WriteString("space-available");
			request.WriteString(remotePath);
			response = new PacketBuffer3();
			try {
				response = SendRequest(request, 201, 0, "Query avaliable space");
			} catch (Exception spaceError) {
				freeSpace = (totalSpace = 0L);
				OnError(spaceError.GetHashCode(), EdiException.J(spaceError));
				return;
			}
			try {
				long bytesOnDevice = 0L;
				long unusedBytesOnDevice = 0L;
				long bytesAvailableToUser = 0L;
				long unusedBytesAvailableToUser = 0L;
				bytesOnDevice = response.ReadInt64();
				unusedBytesOnDevice = response.ReadInt64();
				bytesAvailableToUser = response.ReadInt64();
				unusedBytesAvailableToUser = response.ReadInt64();
				response.ReadInt32();
				// Whole-device figures are preferred. The per-user figures are used when the
				// device figure is 0 or less; a parse failure leaves both at 0.
				freeSpace = ((unusedBytesOnDevice > 0) ? unusedBytesOnDevice : unusedBytesAvailableToUser);
				totalSpace = ((bytesOnDevice > 0) ? bytesOnDevice : bytesAvailableToUser);
			} catch (Exception) {
				freeSpace = (totalSpace = 0L);
			}
		}

		/// <summary>
		/// Sends a server-side copy-file request. Relative source and destination paths are joined
		/// to `remotePath`, and `overwrite` is passed as the replace flag.
		/// </summary>
		public void CopyRemoteFile() {
			string source = remoteFile;
			if (!source.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal)) {
				source = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, remoteFile);
			}
			string destination = copyDestination;
			if (!destination.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal)) {
				destination = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, copyDestination);
			}
			PacketBuffer3 request = FileHelpers.CreateTypedMessage(200);
			request.WriteString("copy-file");
			request.WriteString(source);
			request.WriteString(destination);
			request.WriteBool(overwrite);
			SendRequest(request, 101, 0, "Copy remote file");
		}

		/// <summary>
		/// Copies bytes between two remote files on the server with the copy-data extension: source
		/// handle, `startOffset`, `copyLength`, destination handle and `copyWriteOffset`. Both
		/// handles are closed in the `finally` block.
		/// </summary>
		public void CopyRemoteData() {
			LocalFileOpener sourceFile = null;
			LocalFileOpener destinationFile = null;
			try {
				string source = remoteFile;
				if (!source.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal)) {
					source = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, remoteFile);
				}
				// `currentAction` is switched to 3 and then 4 around each open, because
				// `OpenRemoteFile` chooses its open flags and its stat step from that value. It is
				// restored to 28 afterwards.
				try {
					currentAction = 3;
					sourceFile = OpenRemoteFile(source, 0L);
				} finally {
					currentAction = 28;
				}
				string destination = copyDestination;
				if (!destination.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal)) {
					destination = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, copyDestination);
				}
				try {
					currentAction = 4;
					destinationFile = OpenRemoteFile(destination, copyWriteOffset);
				} finally {
					currentAction = 28;
				}
				PacketBuffer3 request = FileHelpers.CreateTypedMessage(200);
				request.WriteString("copy-data");
				request.WriteBlock(sourceFile.M());
				request.WriteInt64(startOffset);
				request.WriteInt64(copyLength);
				request.WriteBlock(destinationFile.M());
				request.WriteInt64(copyWriteOffset);
				SendRequest(request, 101, 0, "Copy remote data");
			} finally {
				if (sourceFile != null) {
					CloseHandle(sourceFile.M());
				}
				if (destinationFile != null) {
					CloseHandle(destinationFile.M());
				}
			}
		}

		/// <summary>
		/// Sends one packet and waits for the reply carrying the id that `SendPacket` has just
		/// stamped into `requestId`. The flag is cleared in the `finally` block even when sending
		/// or receiving throws.
		/// </summary>
		PacketBuffer3 SendRequest(PacketBuffer3 packet, byte expectedType, int acceptedStatus, string operation) {
			try {
				lock (syncRoot) {
					waitingForResponse = true;
					lastStatus = 0;
				}
				SendPacket(packet);
				return ReceiveResponse(expectedType, acceptedStatus, requestId, operation);
			} finally {
				lock (syncRoot) {
					waitingForResponse = false;
					DictionaryUtil.Y(syncRoot);
				}
			}
		}

		/// <summary>
		/// Sends caller-supplied bytes after a 4-byte placeholder that `SendPacket` fills with the
		/// length. An `acceptedStatus` of -1 skips the status and type checks in `ReceiveResponse`,
		/// although the request id is still checked. The reply bytes are converted back to a
		/// string.
		/// </summary>
		string SendRawPacket(string hex) {
			byte[] data = ConvertStringToBytes(hex);
			PacketBuffer3 packet = new PacketBuffer3();
			packet.WriteInt32(0);
			packet.WriteBytes(data);
			PacketBuffer3 response = this.SendRequest(packet, 0, -1, "");
			return ConvertBytesToString(response.ToArray());
		}

		/// <summary>
		/// Sending is held back while a rekey is in progress.
		/// </summary>
		protected internal override bool CanSend() {
			return base.CanSend() && !rekeyInProgress;
		}

		/// <summary>
		/// Waits until no other thread is sending and `CanSend()` is true. It then writes the body
		/// length (total minus the 4 prefix bytes) at offset 0 and, for every type except init, a
		/// new request id at offset 5. Example: a 13-byte packet gets length 9.
		/// </summary>
		void SendPacket(PacketBuffer3 packet) {
			lock (syncRoot) {
				while (sending) {
					uA();
				}
				if (!sending) {
					while (!CanSend()) {
						uA();
					}
				}
				sending = true;
			}
			try {
				packet.SetInt32(0, packet.GetDataLength() - 4);
				if (packet.GetByte(4) != 1) {
					requestId = requestId + 1;
					packet.SetInt32(5, requestId);
				}
				sessionChannel.SendExtendedData(packet.GetBuffer(), 0, packet.GetDataLength());
			} finally {
				// The packet is logged and the `sending` flag released even when the channel write
				// throws.
				LogPacket(packet, true);
				lock (syncRoot) {
					sending = false;
					DictionaryUtil.Y(syncRoot);
				}
			}
		}

		/// <summary>
		/// Waits until a packet is queued and fails with error 1001 if `Wd()` turns false while
		/// waiting. The first queued packet is taken, and its id must match `expectedId` (the
		/// VERSION reply carries none). A STATUS reply passes when its code is 0 or
		/// `acceptedStatus`, so callers must check the type of what they get. Any other type must
		/// equal `expectedType`.
		/// </summary>
		protected internal PacketBuffer3 ReceiveResponse(int expectedType, int acceptedStatus, int expectedId, string operation) {
			lock (syncRoot) {
				waitingForResponse = true;
				try {
					while (responses.Count == 0) {
						uA();
						if (!Wd()) {
							string message = "Encountered error while waiting for packet: server disconnected.";
							throw new EdiException(1001, message);
						}
					}
				} finally {
					waitingForResponse = false;
					DictionaryUtil.Y(syncRoot);
				}
			}
			PacketBuffer3 response = (PacketBuffer3)responses[0];
			responses.RemoveAt(0);
			int type = SshTransport.GetMessageType(response);
			try {
				if (type != 2) {
					lastResponseId = response.ReadInt32();
					if (lastResponseId != expectedId) {
						string message = operation + " failed: received invalid response from server (expected response id " + expectedId + "; received " + lastResponseId + ").";
						throw new EdiException(1105, message);
					}
				}
				if (acceptedStatus != -1) {
					if (type == 101) {
						lastStatus = response.ReadInt32();
						// Example: a READ sent with `acceptedStatus` 1 returns the status 1 packet
						// to the caller instead of throwing, so the caller can treat it as end of
						// file.
						if (lastStatus != 0 && lastStatus != acceptedStatus) {
							string reason = null;
							// Servers at version 2 or below send no message text, so the reason
							// comes from the table in `FileHelpers.GetErrorMessage`.
							reason = ((NegotiatedVersion <= 2) ? FileHelpers.GetErrorMessage(lastStatus) : response.ReadEncodedString(LX()));
							string message = operation + " failed [" + lastStatus + "]";
							if (reason != null && reason.Length > 0) {
								message = message + ": " + reason;
							}
							if (!message.EndsWith(".", StringComparison.Ordinal)) {
								message += ".";
							}
							throw new EdiException(1103, message);
						}
					} else if (type != expectedType) {
						string message = operation + " failed: received invalid response from server (expected response type " + expectedType + "; received " + type + ").";
						throw new EdiException(1105, message);
					}
				}
				// Before returning, waits until the session channel's window is above zero.
				while (sessionChannel.GetWindowSize() <= 0L) {
					uA();
				}
			} finally {
				LogPacket(response, false);
			}
			return response;
		}

		/// <summary>
		/// Skips the close when `Wd()` is false or the handle equals `EmptyBytes.hmj`, the value
		/// `directoryHandle` holds when nothing is open.
		/// </summary>
		void CloseHandle(byte[] handle) {
			if (Wd() && !ByteBuilder.bP(handle, EmptyBytes.hmj)) {
				PacketBuffer3 request = FileHelpers.CreateTypedMessage(4);
				request.WriteBlock(handle);
				SendRequest(request, 101, 0, "Close file handle");
			}
		}

		/// <summary>
		/// Cleanup for all files in a transfer list. Each file's `Y()` is called unless `l()`
		/// holds, and its remote handle is closed when it is non-empty and `Wd()` is true.
		/// </summary>
		void CloseAllFiles(ObjectList3 files) {
			for (int index = 0; index < files.Count; index++) {
				LocalFileOpener file = (LocalFileOpener)files[index];
				if (!file.l()) {
					file.Y();
				}
				if (file.M() != null && file.M().Length != 0 && Wd()) {
					CloseRemoteHandle(file.M());
				}
			}
		}

		public void OpenDirectory(string path) {
			if (useSftpChannel) {
				sftpChannel.BeginOpenDirectory(path);
				return;
			}
			PacketBuffer3 request = FileHelpers.CreateTypedMessage(11);
			request.WriteEncoded(path, LX());
			PacketBuffer3 response = SendRequest(request, 102, 0, "Open remote directory");
			directoryHandle = response.ReadBlock();
		}

		public void CloseDirectory() {
			if (useSftpChannel) {
				sftpChannel.GetDirectoryHandle();
				return;
			}
			CloseHandle(directoryHandle);
			directoryHandle = EmptyBytes.hmj;
		}

		/// <summary>
		/// Lists `remotePath` page by page until a STATUS reply (only status 1 is accepted) or an
		/// empty NAME reply. Each entry is filtered against the include masks in `remoteFile` and
		/// the exclude masks in `excludeFileMask`, and a kept entry goes to `AddDirectoryEntry`.
		/// The directory handle is closed in the `finally` block.
		/// </summary>
		void ListDirectory() {
			directoryEntries.Clear();
			if (remotePath == null || remotePath.Length == 0) {
				string message = "You must set RemotePath before attempting to list the directory.";
				throw new EdiException(1106, message);
			}
			OpenDirectory(remotePath);
			bool done = false;
			try {
				NotifyTransferStart(1, "", remotePath);
				do {
					CheckInterrupt();
					PacketBuffer3 request = FileHelpers.CreateTypedMessage(12);
					request.WriteBlock(directoryHandle);
					PacketBuffer3 response = SendRequest(request, 104, 1, "Read remote directory");
					if (SshTransport.GetMessageType(response) == 104) {
						int count = response.ReadInt32();
						if (count == 0) {
							XA(1, "Empty directory listing packet. Aborting read remote directory.", "Info");
							done = true;
						}
						for (int index = 0; index < count; index++) {
							string fileName = response.ReadEncodedString(LX());
							string longName = fileName;
							if (NegotiatedVersion <= 3) {
								longName = response.ReadEncodedString(LX());
							}
							SftpFileAttributes attributes = new SftpFileAttributes(response, NegotiatedVersion);
							currentAttributes = attributes;
							DnsRecord entry = new DnsRecord(longName, fileName, attributes.IsDirectory, attributes.IsSymbolicLink, attributes.Size, FormatTime(attributes.ModifiedTime));
							// When `StringUtil2.TQ` holds for both `remoteFile` and
							// `excludeFileMask`, every entry is kept without matching.
							bool include = StringUtil2.TQ(remoteFile) && StringUtil2.TQ(excludeFileMask);
							if (!include) {
								// With a delimiter, each field is split into several masks: any
								// include mask that matches keeps the entry, and any exclude mask
								// that matches drops it. Without a delimiter, each field is used
								// as a single mask. Matching goes through `WildcardMatcher2.a`
								// with `ignoreMaskCase`.
								if (!StringUtil2.TQ(fileMaskDelimiter)) {
									if (!StringUtil2.TQ(remoteFile)) {
										string[] masks = StringUtil2.M(remoteFile, fileMaskDelimiter, true);
										for (int maskIndex = 0; maskIndex < masks.Length && !include; maskIndex++) {
											include = WildcardMatcher2.a(fileName, masks[maskIndex], ignoreMaskCase);
										}
									} else {
										include = true;
									}
									if (!StringUtil2.TQ(excludeFileMask)) {
										string[] excludeMasks = StringUtil2.M(excludeFileMask, fileMaskDelimiter, true);
										bool excluded = false;
										for (int maskIndex = 0; maskIndex < excludeMasks.Length && !excluded; maskIndex++) {
											excluded = WildcardMatcher2.a(fileName, excludeMasks[maskIndex], ignoreMaskCase);
										}
										if (excluded) {
											include = false;
										}
									}
								} else {
									if (!StringUtil2.TQ(remoteFile)) {
										include = WildcardMatcher2.a(fileName, remoteFile, ignoreMaskCase);
									} else {
										include = true;
									}
									if (!StringUtil2.TQ(excludeFileMask) && WildcardMatcher2.a(fileName, excludeFileMask, ignoreMaskCase)) {
										include = false;
									}
								}
							}
							if (include) {
								AddDirectoryEntry(entry);
							}
							// Cleared after each entry, so the `Attr*` properties return their
							// empty values outside the callback.
							currentAttributes = null;
						}
					} else if (SshTransport.GetMessageType(response) == 101) {
						done = true;
					}
				} while (!done);
			} finally {
				CloseDirectory();
			}
			NotifyStatus(1, "", remotePath);
		}

		/// <summary>
		/// Returns the raw handle from an OPEN request, flag value 4 when writing and 3 otherwise,
		/// or from the dedicated channel when `useSftpChannel` is set.
		/// </summary>
		public byte[] OpenFileHandle(string directory, string fileName, bool forWriting) {
			if (useSftpChannel) {
				return sftpChannel.OpenFileHandle(directory, fileName, forWriting);
			}
			PacketBuffer3 request = FileHelpers.CreateFileMessage(directory, fileName, (byte)(forWriting ? 4 : 3), 0L, NegotiatedVersion, transferMode, overwrite, allowBackslash, EmptyBytes.hmn, LX());
			return SendRequest(request, 102, 0, "Open remote file").ReadBlock();
		}

		/// <summary>
		/// Opens a remote file for the running action. An empty path fails with error 1107. For
		/// downloads (action 3), and for action 5 when the file exists, the current attributes are
		/// fetched first. With action 5 the start offset becomes the remote size, so writing
		/// continues at the end. Otherwise it is the given offset. `transferLimit` and the fetched
		/// times are copied onto the returned object.
		/// </summary>
		LocalFileOpener OpenRemoteFile(string path, long offset) {
			if (path.Length == 0) {
				string message = "You must set RemoteFile before attempting a download or upload.";
				throw new EdiException(1107, message);
			}
			SftpFileAttributes attributes = null;
			if (currentAction == 3 || (currentAction == 5 && FileExists(path))) {
				attributes = GetFileAttributes(path, false);
			}
			PacketBuffer3 request = FileHelpers.CreateFileMessage(remotePath, path, currentAction, offset, NegotiatedVersion, transferMode, overwrite, allowBackslash, EmptyBytes.hmn, LX());
			PacketBuffer3 response = SendRequest(request, 102, 0, "Open remote file");
			LocalFileOpener file = new LocalFileOpener(path, response.ReadBlock());
			if (currentAction == 5 && attributes != null) {
				file.E(attributes.Size);
			} else {
				file.E(offset);
			}
			file.O = transferLimit;
			if (attributes != null) {
				file.g(attributes.Size);
				file.R(attributes.ModifiedTime);
				file.w(attributes.AccessTime);
				file.n(attributes.ChangeTime);
			}
			return file;
		}

		public void CloseRemoteHandle(byte[] handle) {
			if (useSftpChannel) {
				sftpChannel.CloseHandleAsync(handle);
			} else {
				CloseHandle(handle);
			}
		}

		/// <summary>
		/// Moves name pairs from `transferQueue` into `files` while fewer than
		/// `simultaneousTransferLimit` are open. For a download (`currentAction` 3) it opens the
		/// remote file and then the local target. Otherwise it opens the local source first and the
		/// remote file second. A failure for one pair is reported through `NotifyError` and the
		/// loop continues; only `Wd()` being false stops it with error 32000.
		/// </summary>
		void StartQueuedTransfers(ObjectList3 files) {
			lock (syncRoot) {
				while (transferQueue.Count >= 2 && files.Count < simultaneousTransferLimit) {
					if (!Wd()) {
						string message = "Connection closed unexpectedly.";
						throw new EdiException(32000, message);
					}
					string remoteName = (string)transferQueue[0];
					string localName = (string)transferQueue[1];
					transferQueue.RemoveAt(0);
					transferQueue.RemoveAt(0);
					try {
						LocalFileOpener file = null;
						if (currentAction == 3) {
							file = OpenRemoteFile(remoteName, 0L);
							file.C(localName, overwrite);
							NotifyTransferStart(1, file.U(), file.a());
						} else {
							long[] size = new long[1];
							DataStream input = null;
							try {
								input = LocalFileOpener.f(localName, size, 0L);
								file = OpenRemoteFile(remoteName, 0L);
								file.M(localName, input, true);
								file.g(size[0]);
								NotifyTransferStart(0, file.U(), file.a());
							} catch (EdiException openError) {
								if (input != null) {
									try {
										input.uZ();
									} catch (System.IO.IOException) {
									}
								}
								throw openError;
							}
						}
						if (file != null) {
							files.Add(file);
						}
					} catch (EdiException transferError) {
						NotifyError(transferError.n(), transferError.q(), localName, remoteName);
					}
				}
			}
		}

		/// <summary>
		/// Refused below version 3. Status 5 is accepted by `ReceiveResponse` and then turned into
		/// error 1106. The count field is skipped and the first returned name is the link target.
		/// </summary>
		string ReadLink(string path) {
			if (NegotiatedVersion < 3) {
				throw new EdiException(1103, "Not supported for SFTP version " + NegotiatedVersion);
			}
			PacketBuffer3 request = FileHelpers.CreateTypedMessage(19);
			request.WriteEncoded(path, LX());
			PacketBuffer3 response = SendRequest(request, 104, 5, "Read link.");
			if (lastStatus == 5) {
				string message = "Cannot resolve symbol link \"" + path + "\": link target does not exist.";
				throw new EdiException(1106, message);
			}
			response.ReadInt32();
			path = response.ReadEncodedString(LX());
			return path;
		}

		/// <summary>
		/// Pipelined download. Each file moves through numbered states held in `gms`. State 0 sends
		/// STAT, and its reply in state 2 leads to state 3. State 3 sends OPEN, and its reply in
		/// state 4 leads to state 5. State 5 keeps READ requests going. State 6 sends CLOSE, and
		/// state 7 leads to state 10, which is done. Sending and receiving alternate inside one
		/// loop, so several files and requests are in flight at once.
		/// </summary>
		void DownloadPipelined() {
			ObjectList3 files = new ObjectList3();
			bool singleFile = false;
			lock (syncRoot) {
				// With an empty queue, a single file is built from `remoteFile`, `localFile` and
				// `startOffset`. Without `useFxpStat` it starts at state 3 and skips STAT.
				// `startOffset` is then reset to 0 so it is not reused by the next transfer.
				if (transferQueue.Count <= 0) {
					singleFile = true;
					LocalFileOpener file = new LocalFileOpener(remoteFile, null);
					file.O = transferLimit;
					file.E(startOffset);
					file.V(startOffset);
					file.h(localFile);
					file.b(remoteFile);
					file.gms.k(maxOutstandingPackets);
					if (useFxpStat) {
						file.gms.l(0);
					} else {
						file.gms.l(3);
					}
					try {
						if (downloadStream != null) {
							file.i(downloadStream, ((ChannelBase)this).N);
						} else {
							file.C(localFile, overwrite);
						}
					} catch (EdiException openError) {
						try {
							file.Y();
						} catch (EdiException) {
						}
						throw openError;
					}
					files.Add(file);
					NotifyTransferStart(1, file.U(), file.a());
					startOffset = 0L;
				}
			}
			if (!Wd()) {
				string message = "Connection closed unexpectedly.";
				throw new EdiException(32000, message);
			}
			lock (syncRoot) {
				try {
					while (transferQueue.Count > 0 || files.Count > 0) {
						if (transferQueue.Count > 0) {
							// An interrupt stops new files from being taken from the queue, and
							// the method returns once all open files are gone.
							if (interrupted && files.Count == 0) {
								return;
							}
							while (!interrupted && transferQueue.Count >= 2 && files.Count < simultaneousTransferLimit) {
								if (!Wd()) {
									string message = "Connection closed unexpectedly.";
									throw new EdiException(32000, message);
								}
								string remoteName = (string)transferQueue[0];
								string localName = (string)transferQueue[1];
								transferQueue.RemoveAt(0);
								transferQueue.RemoveAt(0);
								try {
									LocalFileOpener queuedFile = new LocalFileOpener(remoteName, null);
									queuedFile.h(localName);
									queuedFile.b(remoteName);
									queuedFile.gms.k(maxOutstandingPackets);
									if (useFxpStat) {
										queuedFile.gms.l(0);
									} else {
										queuedFile.gms.l(3);
									}
									queuedFile.C(localName, overwrite);
									NotifyTransferStart(1, queuedFile.U(), queuedFile.a());
									if (queuedFile != null) {
										files.Add(queuedFile);
									}
								} catch (EdiException queueError) {
									NotifyError(queueError.n(), queueError.q(), localName, remoteName);
								}
							}
						}
						for (int index = 0; index < files.Count; index++) {
							if (!Wd()) {
								string message = "Connection closed unexpectedly.";
								throw new EdiException(32000, message);
							}
							LocalFileOpener current = (LocalFileOpener)files[index];
							if (current.l()) {
								current.gms.l(1);
								continue;
							}
							// On interrupt, a file in state 4 or 5 with nothing outstanding is
							// moved to state 6 to close its handle. A file at state 3 or below has
							// no handle yet, so it goes straight to 10.
							if (interrupted &&
								!current.gms.f() &&
								current.gms.M() > 3 &&
								current.gms.M() < 6) {
								current.gms.l(6);
							} else if (interrupted &&
								!current.gms.f() &&
								current.gms.M() <= 3) {
								current.gms.l(10);
							}
							if (current.gms.M() == 0 && !current.gms.f()) {
								if (current.a().Length == 0) {
									string message = "You must set RemoteFile before attempting a download or upload.";
									throw new EdiException(1107, message);
								}
								string statPath = current.a();
								if (!statPath.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal)) {
									statPath = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, current.a());
								}
								PacketBuffer3 request = FileHelpers.CreateTypedMessage(17);
								request.WriteEncoded(statPath, LX());
								if (NegotiatedVersion >= 4) {
									request.WriteInt32(65535);
								}
								SendPacket(request);
								current.gms.f(requestId);
								current.gms.l(2);
							} else if (current.gms.M() == 3 && !current.gms.f()) {
								PacketBuffer3 request = FileHelpers.CreateFileMessage(remotePath, current.a(), currentAction, startOffset, NegotiatedVersion, transferMode, overwrite, allowBackslash, EmptyBytes.hmn, LX());
								SendPacket(request);
								current.gms.f(requestId);
								current.gms.l(4);
							} else if (current.gms.M() == 5 && !current.gms.f()) {
								// `outstanding` is `current.f()` minus `current.J()`. A READ is
								// sent only while `outstanding` stays below the remote window, or
								// when the size in `current.S()` is unknown or exceeded and
								// nothing is outstanding.
								long outstanding = current.f() - current.J();
								long readOffset = current.f();
								if ((current.S() == 0L || readOffset > current.S()) && current.gms.n() == 0 ||
									readOffset <= current.S() && outstanding < sessionChannel.GetRemoteWindow()) {
									PacketBuffer3 request = FileHelpers.CreateTypedMessage(5);
									request.WriteBlock(current.M());
									request.WriteInt64(readOffset);
									// Asks only for what the window can still take. Example:
									// window 40000, outstanding 20000 and maxDataSize 32768 give a
									// request for 20000 bytes, and the next offset advances by
									// 20000.
									if (sessionChannel.GetRemoteWindow() < outstanding + maxDataSize && outstanding < sessionChannel.GetRemoteWindow()) {
										request.WriteUInt32(sessionChannel.GetRemoteWindow() - outstanding);
										current.V(readOffset + sessionChannel.GetRemoteWindow() - outstanding);
									} else {
										request.WriteInt32(maxDataSize);
										current.V(readOffset + maxDataSize);
									}
									SendPacket(request);
									current.gms.f(requestId);
								}
							} else if (current.gms.M() == 6 && !current.gms.f()) {
								PacketBuffer3 request = FileHelpers.CreateTypedMessage(4);
								request.WriteBlock(current.M());
								SendPacket(request);
								current.gms.f(requestId);
								current.gms.l(7);
							}
							uA();
							EdiException failure = null;
							try {
								if (responses.Count > 0) {
									// Finds the file with the oldest outstanding request and waits
									// if the first queued reply carries a newer id. This means
									// replies are handled in the order they are matched by id.
									int lowestId = requestId;
									for (int candidateIndex = 0; candidateIndex < files.Count; candidateIndex++) {
										LocalFileOpener candidate = (LocalFileOpener)files[candidateIndex];
										if (candidate.gms.n() > 0 && candidate.gms.E() < lowestId) {
											current = candidate;
											lowestId = candidate.gms.E();
										}
									}
									if (((PacketBuffer3)responses[0]).GetInt32(1) > lowestId) {
										continue;
									}
									if (current.gms.M() == 2) {
										PacketBuffer3 response = ReceiveResponse(105, 0, lowestId, "Get file properties");
										current.gms.G = new SftpFileAttributes(response, NegotiatedVersion);
										current.gms.M(lowestId);
										current.gms.l(3);
									} else if (current.gms.M() == 4) {
										PacketBuffer3 response = ReceiveResponse(102, 0, lowestId, "Open remote file");
										current.Y(response.ReadBlock());
										if (current.gms.G != null) {
											current.g(current.gms.G.Size);
											current.R(current.gms.G.ModifiedTime);
											current.w(current.gms.G.AccessTime);
											current.n(current.gms.G.ChangeTime);
										}
										current.gms.M(lowestId);
										current.gms.l(5);
									} else if (current.gms.M() == 5) {
										PacketBuffer3 response = null;
										try {
											response = ReceiveResponse(103, 1, lowestId, "Read remote file");
										} catch (EdiException readError) {
											// Status 23 on a read past the known size is handled
											// as end of file by making a STATUS packet in place of
											// the reply.
											if (lastStatus == 23 &&
												current.f() > current.S()) {
												response = new PacketBuffer3();
												response.WriteByte(101);
											} else {
												throw readError;
											}
										}
										current.gms.M(lowestId);
										if (SshTransport.GetMessageType(response) == 103) {
											bool stop = false;
											byte[] data = response.ReadBlock();
											// With a transfer limit, a chunk that would pass it is
											// cut. Example: limit 100, 90 already received and a
											// 32-byte chunk keeps 10 bytes and sets `stop`, which
											// sends the file to state 6.
											if (current.O > 0) {
												int dataLength = data.Length;
												if (current.w() + dataLength > current.O) {
													data = StringUtil2.a(data, 0, (int)(current.O - current.w()));
													stop = true;
												}
											}
											current.E(current.J() + data.Length);
											if (current.J() == current.S()) {
												current.V(current.S());
											}
											current.U(data.Length);
											DataStream output = current.i();
											if (output != null) {
												if (transferMode == 1 && FileHelpers.CanReplace(localEol, serverEol)) {
													FileHelpers.WriteWithReplacement(output, data, serverEol, localEol);
												} else {
													output.vr(data);
												}
											}
											// Progress in percent is the received total over
											// `current.S()`. Example: 512 of 2048 gives 25; an
											// unknown size gives -1. A listener that sets
											// `cancel[0]` moves the file to state 6.
											int percent = ((current.S() != 0) ? ((int)((double)current.J() / (double)current.S() * 100d)) : (-1));
											bool[] cancel = new[] { stop };
											NotifyTransferProgress(1, current.U(), current.a(), current.J(), percent, data, cancel);
											if (cancel[0]) {
												current.gms.l(6);
											}
										} else if (SshTransport.GetMessageType(response) == 101 &&
											(lastStatus == 1 || (lastStatus == 23 && current.f() > current.S()))) {
											current.gms.l(6);
										}
									} else if (current.gms.M() == 7) {
										PacketBuffer3 response = null;
										try {
											response = ReceiveResponse(103, 1, lowestId, "Close file handle");
										} catch (EdiException closeError) {
											OnError(closeError.n(), EdiException.J(closeError));
											response = new PacketBuffer3();
											response.WriteByte(101);
										}
										current.gms.M(lowestId);
										if (SshTransport.GetMessageType(response) == 101 && current.gms.n() == 0) {
											current.gms.l(10);
										}
									}
								}
							} catch (EdiException responseError) {
								failure = responseError;
							} catch (System.IO.IOException writeError) {
								string message = "Cannot write LocalFile: " + EdiException.J(writeError);
								failure = new EdiException(304, message);
							}
							bool finished = false;
							// A file that is done or failed is ended through `current.Y()`. When
							// the failure has code 1103, `TempFile(current.U()).M()` is called on
							// the local file.
							if (current.gms.M() == 10 || failure != null) {
								current.Y();
								if (failure != null && failure.n() == 1103) {
									TempFile partialFile = new TempFile(current.U());
									partialFile.M();
								}
								finished = true;
							}
							if (failure != null) {
								// A single-file download rethrows its failure; from the queue, the
								// failure is reported and the other files continue.
								if (singleFile) {
									throw failure;
								}
								NotifyError(failure.n(), failure.q(), current.U(), current.a());
							} else if (finished) {
								NotifyStatus(1, current.U(), current.a());
								if (preserveFileTime) {
									SetLocalFileTimes(current.U(), current.b(), current.R(), current.g());
								}
							}
						}
						// Removes files for which `l()` holds or that are in state 10 or 1; the
						// outer loop stops when no files and no queued pairs remain.
						int position = 0;
						while (position < files.Count) {
							LocalFileOpener candidate = (LocalFileOpener)files[position];
							if (!candidate.l() && candidate.gms.M() != 10 && candidate.gms.M() != 1) {
								position++;
								continue;
							}
							files.RemoveAt(position);
						}
					}
				} finally {
					// Runs even on error: the interrupt check comes first, then every remaining
					// file is closed.
					CheckInterrupt();
					CloseAllFiles(files);
				}
			}
		}

		/// <summary>
		/// Sequential download. In each round every file gets one READ, and the reply is awaited
		/// before the next file is served. A reply with status 1, or a cancel from the listener,
		/// completes a file. Only the single-file case throws errors, and `throwErrors` stays set
		/// only while at most one file remains. Queued pairs refill `files` after each round.
		/// </summary>
		void DownloadSequential() {
			ObjectList3 files = new ObjectList3();
			bool throwErrors = false;
			bool singleFile = false;
			lock (syncRoot) {
				if (transferQueue.Count > 0) {
					StartQueuedTransfers(files);
				} else {
					singleFile = true;
					throwErrors = true;
					LocalFileOpener file = OpenRemoteFile(remoteFile, startOffset);
					file.O = transferLimit;
					try {
						if (downloadStream != null) {
							file.i(downloadStream, ((ChannelBase)this).N);
						} else {
							file.C(localFile, overwrite);
						}
					} catch (EdiException openError) {
						try {
							file.Y();
							CloseRemoteHandle(file.M());
						} catch (EdiException) {
						}
						throw openError;
					}
					files.Add(file);
					NotifyTransferStart(1, file.U(), file.a());
					startOffset = 0L;
				}
			}
			if (!Wd()) {
				string message = "Connection closed unexpectedly.";
				throw new EdiException(32000, message);
			}
			lock (syncRoot) {
				try {
					while (true) {
						bool removeFinished = false;
						for (int index = 0; index < files.Count; index++) {
							if (!Wd()) {
								string message = "Connection closed unexpectedly.";
								throw new EdiException(32000, message);
							}
							CheckInterrupt();
							((EmptyBytes)this).J();
							LocalFileOpener current = (LocalFileOpener)files[index];
							if (current.l()) {
								removeFinished = true;
								continue;
							}
							EdiException failure = null;
							bool completed = false;
							try {
								PacketBuffer3 request = FileHelpers.CreateTypedMessage(5);
								request.WriteBlock(current.M());
								request.WriteInt64(current.J());
								// The read size is the smaller of the remote window and
								// `maxDataSize`.
								if (sessionChannel.GetRemoteWindow() < maxDataSize) {
									request.WriteInt32(sessionChannel.GetRemoteWindow());
								} else {
									request.WriteInt32(maxDataSize);
								}
								PacketBuffer3 response = SendRequest(request, 103, 1, "Read remote file");
								if (SshTransport.GetMessageType(response) == 103) {
									bool stop = false;
									byte[] data = response.ReadBlock();
									if (current.O > 0L) {
										int dataLength = data.Length;
										if (current.w() + dataLength > current.O) {
											data = StringUtil2.a(data, 0, (int)(current.O - current.w()));
											stop = true;
										}
									}
									current.E(current.J() + data.Length);
									current.U(data.Length);
									DataStream output = current.i();
									if (output != null) {
										if (transferMode == 1 && FileHelpers.CanReplace(localEol, serverEol)) {
											FileHelpers.WriteWithReplacement(output, data, serverEol, localEol);
										} else {
											output.vr(data);
										}
									}
									int percent = ((current.S() != 0) ? ((int)((double)current.J() / (double)current.S() * 100d)) : (-1));
									bool[] cancel = new[] { stop };
									NotifyTransferProgress(1, current.U(), current.a(), current.J(), percent, data, cancel);
									completed = cancel[0];
								} else if (SshTransport.GetMessageType(response) == 101) {
									completed = (lastStatus == 1);
								}
							} catch (EdiException readError) {
								failure = readError;
							} catch (System.IO.IOException writeError) {
								string message = "Cannot write LocalFile: " + EdiException.J(writeError);
								failure = new EdiException(304, message);
							}

							if (completed || failure != null) {
								removeFinished = true;
								current.Y();
								// The remote close is skipped only for failures with code 201. A
								// close error becomes the failure if there was none; otherwise it
								// is reported separately.
								if (failure == null || failure.n() != 201) {
									try {
										CloseRemoteHandle(current.M());
									} catch (EdiException closeError) {
										if (failure == null) {
											failure = closeError;
										} else {
											NotifyError(closeError.n(),
												"Failed to close remote file: " +
												closeError.q(),
												current.U(), current.a());
										}
									}
								}
							}
							if (failure != null) {
								if (throwErrors) {
									throw failure;
								}
								NotifyError(failure.n(), failure.q(), current.U(), current.a());
							} else if (completed) {
								NotifyStatus(1, current.U(), current.a());
								if (preserveFileTime) {
									SetLocalFileTimes(current.U(), current.b(), current.R(), current.g());
								}
							}
						}
						int position = 0;
						while (removeFinished && position < files.Count) {
							if (((LocalFileOpener)files[position]).l()) {
								files.RemoveAt(position);
							} else {
								position++;
							}
						}
						if (!singleFile) {
							OnIdleTick(0);
							StartQueuedTransfers(files);
						}
						if (files.Count <= 0) {
							return;
						}
						throwErrors = throwErrors && files.Count <= 1;
					}
				} finally {
					CloseAllFiles(files);
				}
			}
		}

		/// <summary>
		/// Pipelined upload, using the same numbered states as the pipelined download. Action 4
		/// starts at state 3 (OPEN). Action 5 starts at state 0 (STAT), so after the open its
		/// offset can be set to the remote size. In state 5, local data is read and WRITE requests
		/// are sent. The close reply in state 7 leads to state 8 for setting file times when
		/// `preserveFileTime` is set and there is no interrupt, and then through state 9 to 10.
		/// </summary>
		void UploadPipelined() {
			ObjectList3 files = new ObjectList3();
			bool throwErrors = false;
			bool singleFile = false;
			lock (syncRoot) {
				uG();
				if (transferQueue.Count <= 0) {
					throwErrors = true;
					singleFile = true;
					long[] size = new long[1];
					DataStream input = null;
					try {
						if (uploadStream == null) {
							input = LocalFileOpener.f(localFile, size, startOffset);
						}
					} catch (EdiException openError) {
						if (input != null) {
							try {
								input.uZ();
							} catch (System.IO.IOException) {
							}
						}
						throw openError;
					}

					LocalFileOpener file = new LocalFileOpener(remoteFile, null);
					file.O = transferLimit;
					file.E(startOffset);
					file.h(localFile);
					file.b(remoteFile);
					file.gms.k(maxOutstandingPackets);
					if (currentAction == 4) {
						file.gms.l(3);
					} else if (currentAction == 5) {
						file.gms.l(0);
					}
					try {
						if (uploadStream != null) {
							try {
								// An upload stream is advanced by `startOffset` before use. A
								// failure there is only reported as error 305, and the upload
								// continues.
								if (startOffset > 0L) {
									uploadStream.uy(startOffset);
								}
							} catch (IOException) {
								OnError(305, "Failed to skip '" + startOffset +
									"' bytes for upload stream.");
							}
							file.M("", uploadStream, ((ChannelBase)this).N);
							try {
								// For action 4 the expected size includes the skipped offset,
								// because the offset counts toward the total; for action 5 it does
								// not.
								file.g(uploadStream.uP() + ((currentAction == 4) ? startOffset : 0L));
							} catch (Exception) {
							}

						} else {
							file.M(localFile, input, true);
							file.g(size[0] - ((currentAction == 4) ? 0L : startOffset));
						}
						if (currentAction == 4) {
							file.x(startOffset);
						}
					} catch (EdiException prepareError) {
						try {
							file.Y();
							CloseRemoteHandle(file.M());
						} catch (EdiException) {
						}
						throw prepareError;
					}
					files.Add(file);
					NotifyTransferStart(0, file.U(), file.a());
				}
			}
			if (!Wd()) {
				string message = "Connection closed unexpectedly.";
				throw new EdiException(32000, message);
			}
			byte[] buffer = new byte[maxDataSize];
			byte[] sentData = null;
			EdiException failure = null;
			lock (syncRoot) {
				try {
					while (transferQueue.Count > 0 || files.Count > 0) {
						if (transferQueue.Count > 0) {
							if (interrupted && files.Count == 0) {
								return;
							}
							while (!interrupted && transferQueue.Count >= 2 && files.Count < simultaneousTransferLimit) {
								if (!Wd()) {
									string message = "Connection closed unexpectedly.";
									throw new EdiException(32000, message);
								}
								string remoteName = (string)transferQueue[0];
								string localName = (string)transferQueue[1];
								transferQueue.RemoveAt(0);
								transferQueue.RemoveAt(0);
								try {
									LocalFileOpener queuedFile = new LocalFileOpener(remoteName, null);
									queuedFile.h(localName);
									queuedFile.b(remoteName);
									queuedFile.gms.k(maxOutstandingPackets);
									if (currentAction == 4) {
										queuedFile.gms.l(3);
									} else if (currentAction == 5) {
										queuedFile.gms.l(0);
									}
									long[] queuedSize = new long[1];
									DataStream queuedInput = null;
									try {
										queuedInput = LocalFileOpener.f(localName, queuedSize, 0L);
										queuedFile.M(localName, queuedInput, true);
										queuedFile.g(queuedSize[0]);
										NotifyTransferStart(0, queuedFile.U(), queuedFile.a());
									} catch (EdiException openError) {
										if (queuedInput != null) {
											try {
												queuedInput.uZ();
											} catch (System.IO.IOException) {
											}
										}
										throw openError;
									}
									if (queuedFile != null) {
										files.Add(queuedFile);
									}
								} catch (EdiException queueError) {
									NotifyError(queueError.n(), queueError.q(), localName, remoteName);
								}
							}
						}
						for (int index = 0; index < files.Count; index++) {
							if (!Wd()) {
								string message = "Connection closed unexpectedly.";
								throw new EdiException(32000, message);
							}
							LocalFileOpener current = (LocalFileOpener)files[index];
							if (current.l()) {
								current.gms.l(1);
								continue;
							}
							failure = null;
							if (interrupted &&
								!current.gms.f() &&
								current.gms.M() > 3 &&
								current.gms.M() < 6) {
								current.gms.l(6);
							} else if (interrupted &&
								!current.gms.f() &&
								current.gms.M() <= 3) {
								current.gms.l(10);
							}
							if (current.gms.M() == 0 && !current.gms.f()) {
								// Only action 5 needs the STAT; other uploads jump to state 3
								// without sending anything this pass.
								if (currentAction == 5) {
									if (current.a().Length == 0) {
										string message = "You must set RemoteFile before attempting a download or upload.";
										throw new EdiException(1107, message);
									}
									string statPath = current.a();
									if (!statPath.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal)) {
										statPath = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, current.a());
									}
									PacketBuffer3 request = FileHelpers.CreateTypedMessage(17);
									request.WriteEncoded(statPath, LX());
									if (NegotiatedVersion >= 4) {
										request.WriteInt32(65535);
									}
									SendPacket(request);
									current.gms.f(requestId);
									current.gms.l(2);
								} else {
									current.gms.l(3);
									continue;
								}
							} else if (current.gms.M() == 3 && !current.gms.f()) {
								if (current.a().Length == 0) {
									string message = "You must set RemoteFile before attempting a download or upload.";
									throw new EdiException(1107, message);
								}
								PacketBuffer3 request = FileHelpers.CreateFileMessage(remotePath, current.a(), currentAction, startOffset, NegotiatedVersion, transferMode, overwrite, allowBackslash, EmptyBytes.hmn, LX());
								SendPacket(request);
								current.gms.f(requestId);
								current.gms.l(4);
							} else if (current.gms.M() == 5 && !current.gms.f()) {
								// In real-time mode, an empty local read does not end the file
								// while `current.D().J(DateFormatter.U())` is positive. The file
								// stays in state 5 and is polled again, and `current.p` renews the
								// value after each acknowledged write.
								if (realTimeUpload && current.D() == null) {
									current.p(new DateFormatter().M(realTimeUploadAgeLimit));
								}
								try {
									int read = current.T().NQ(buffer, 0, buffer.Length);
									if (read <= 0) {
										if (realTimeUpload && current.D().J(DateFormatter.U()) > 0) {
											continue;
										}
										if (current.gms.n() == 0) {
											current.gms.l(6);
										}
									} else {
										PacketBuffer3 request = FileHelpers.CreateTypedMessage(6);
										request.WriteBlock(current.M());
										request.WriteInt64(current.J());
										// Line-ending replacement can change the byte count, so
										// the expected total is adjusted by the difference.
										// Example: 1000 bytes read that become 1010 raise the
										// total by 10. The write offset advances by the converted
										// length.
										if (transferMode == 1 && FileHelpers.CanReplace(localEol, serverEol)) {
											int originalLength = read;
											sentData = FileHelpers.ReplaceBytesInArray(buffer, localEol, serverEol, read);
											read = sentData.Length;
											request.WriteLengthPrefixed(sentData, 0, read);
											if (!realTimeUpload) {
												current.g(current.S() + (read - originalLength));
											}
										} else {
											request.WriteLengthPrefixed(buffer, 0, read);
											sentData = new byte[read];
											ArrayUtil.C(buffer, 0, sentData, 0, read);
										}
										SendPacket(request);
										current.gms.f(requestId);
										current.E(current.J() + read);
										current.x(read);
									}
								} catch (EdiException readError) {
									failure = readError;
								} catch (IOException ioError) {
									string message = "Cannot read LocalFile: " + EdiException.J(ioError);
									failure = new EdiException(305, message);
								}
							} else if (current.gms.M() == 6 && !current.gms.f()) {
								PacketBuffer3 request = FileHelpers.CreateTypedMessage(4);
								request.WriteBlock(current.M());
								SendPacket(request);
								current.gms.f(requestId);
								current.gms.l(7);
							} else if (current.gms.M() == 8 && !current.gms.f()) {
								PacketBuffer3 request = CreateSetTimesRequest(current);
								SendPacket(request);
								current.gms.f(requestId);
								current.gms.l(9);
							}
							uA();
							try {
								if (responses.Count > 0) {
									int lowestId = requestId;
									for (int candidateIndex = 0; candidateIndex < files.Count; candidateIndex++) {
										LocalFileOpener candidate = (LocalFileOpener)files[candidateIndex];
										if (candidate.gms.n() > 0 && candidate.gms.E() < lowestId) {
											current = candidate;
											lowestId = candidate.gms.E();
										}
									}
									if (((PacketBuffer3)responses[0]).GetInt32(1) > lowestId) {
										continue;
									}
									if (current.gms.M() == 2) {
										try {
											PacketBuffer3 response = ReceiveResponse(105, 0, lowestId, "Get file properties");
											current.gms.G = new SftpFileAttributes(response, NegotiatedVersion);
										} catch (EdiException) {
										}
										current.gms.M(lowestId);
										current.gms.l(3);
									} else if (current.gms.M() == 4) {
										PacketBuffer3 response = null;
										// A single-file open failure is thrown. From the queue,
										// the local stream is closed, the file is marked done
										// (state 10), and the error is reported so the other files
										// continue.
										if (singleFile) {
											response = ReceiveResponse(102, 0, lowestId, "Open remote file");
										} else {
											try {
												response = ReceiveResponse(102, 0, lowestId, "Open remote file");
											} catch (EdiException openError) {
												if (current.T() != null) {
													try {
														current.T().uZ();
													} catch (System.IO.IOException) {
													}
												}
												current.gms.M(lowestId);
												current.gms.l(10);
												NotifyError(openError.n(), openError.q(), current.U(), current.a());
												continue;
											}
										}
										if (failure == null) {
											current.Y(response.ReadBlock());
											// For action 5 the write offset jumps to the remote
											// size from the earlier STAT, which makes the upload
											// append.
											if (currentAction == 5 && current.gms.G != null) {
												current.E(current.gms.G.Size);
											}
											current.gms.l(5);
										}
										startOffset = 0L;
										current.gms.M(lowestId);
									} else if (current.gms.M() == 5) {
										try {
											ReceiveResponse(101, 0, lowestId, "Write remote file");
										} catch (EdiException writeError) {
											// A write rejected with status error 1103 while other
											// requests are still outstanding is handled through
											// `gms.k(gms.n())` and the loop continues; otherwise
											// it is rethrown.
											if (writeError.n() == 1103) {
												current.gms.M(lowestId);
												if (current.gms.n() > 0) {
													current.gms.k(current.gms.n());
													continue;
												}
											}
											throw writeError;
										}
										current.gms.M(lowestId);
										// Percent is bytes sent over the expected total. It is -1
										// when the total is 0 or in real-time mode, where the
										// total keeps changing.
										int percent = ((current.S() != 0 && !realTimeUpload) ? ((int)((double)current.h() / (double)current.S() * 100d)) : (-1));
										bool[] cancel = new[] { false };
										NotifyTransferProgress(0, current.U(), current.a(), current.h(), percent, sentData, cancel);
										if (cancel[0]) {
											current.gms.l(6);
										}
										if (realTimeUpload) {
											current.p(new DateFormatter().M(realTimeUploadAgeLimit));
										}
									} else if (current.gms.M() == 7) {
										PacketBuffer3 response = ReceiveResponse(103, 1, lowestId, "Close file handle");
										current.gms.M(lowestId);
										if (SshTransport.GetMessageType(response) == 101 && current.gms.n() == 0) {
											if (preserveFileTime && !interrupted) {
												current.gms.l(8);
											} else {
												current.gms.l(10);
											}
										}
									} else if (current.gms.M() == 9) {
										PacketBuffer3 response = ReceiveResponse(101, 0, lowestId, "Set file properties");
										current.gms.M(lowestId);
										if (SshTransport.GetMessageType(response) == 101 && current.gms.n() == 0) {
											current.gms.l(10);
										}
									}
								}
							} catch (EdiException responseError) {
								failure = responseError;
							}

							bool finished = false;
							if (current.gms.M() == 10 || failure != null) {
								current.Y();
								finished = true;
							}
							if (failure != null) {
								if (throwErrors) {
									throw failure;
								}
								NotifyError(failure.n(), failure.q(), current.U(), current.a());
							} else if (finished) {
								NotifyStatus(1, current.U(), current.a());
							}
						}
						int position = 0;
						while (position < files.Count) {
							LocalFileOpener candidate = (LocalFileOpener)files[position];
							if (!candidate.l() && candidate.gms.M() != 10 && candidate.gms.M() != 1) {
								position++;
								continue;
							}
							files.RemoveAt(position);
						}
					}
				} finally {
					CheckInterrupt();
					CloseAllFiles(files);
				}
			}
		}

		/// <summary>
		/// Sequential upload. For a single file, writes are pipelined through `pendingWrites`: each
		/// WRITE is sent without waiting, its id is recorded, and replies that have already arrived
		/// are drained. The rest are drained before the handle closes. Files from the queue use
		/// `SendRequest` for every write. Remote times are set after a successful close when
		/// `preserveFileTime` is on.
		/// </summary>
		void UploadSequential() {
			ObjectList3 files = new ObjectList3();
			bool throwErrors = false;
			ObjectList3 pendingWrites = null;
			lock (syncRoot) {
				uG();
				if (transferQueue.Count > 0) {
					StartQueuedTransfers(files);
				} else {
					pendingWrites = new ObjectList3();
					throwErrors = true;
					long[] size = new long[1];
					DataStream input = null;
					try {
						if (uploadStream == null) {
							input = LocalFileOpener.f(localFile, size, startOffset);
						}
					} catch (EdiException inputError) {
						if (input != null) {
							try {
								input.uZ();
							} catch (System.IO.IOException) {
							}
						}
						throw inputError;
					}
					LocalFileOpener file = null;
					// If the remote open fails, the local input is closed, and so is
					// `uploadStream` when `N` is set.
					try {
						file = OpenRemoteFile(remoteFile, startOffset);
					} catch (EdiException openError) {
						if (input != null) {
							try {
								input.uZ();
							} catch (System.IO.IOException) {
							}
						}
						if (uploadStream != null && ((ChannelBase)this).N) {
							try {
								uploadStream.uZ();
							} catch (System.IO.IOException) {
							}
						}
						throw openError;
					}
					try {
						if (uploadStream != null) {
							try {
								if (startOffset > 0L) {
									uploadStream.uy(startOffset);
								}
							} catch (IOException) {
								OnError(305, "Failed to skip '" + startOffset + "' bytes for upload stream.");
							}
							file.M("", uploadStream, ((ChannelBase)this).N);
							try {
								file.g(uploadStream.uP() + ((currentAction == 4) ? startOffset : 0L));
							} catch (IOException) {
							}
						} else {
							file.M(localFile, input, true);
							file.g(size[0] - ((currentAction == 4) ? 0L : startOffset));
						}
						if (currentAction == 4) {
							file.x(startOffset);
						}
					} catch (EdiException prepareError) {
						try {
							file.Y();
							CloseRemoteHandle(file.M());
						} catch (EdiException) {
						}
						throw prepareError;
					}
					files.Add(file);
					NotifyTransferStart(0, file.U(), file.a());
					startOffset = 0L;
				}
			}
			if (!Wd()) {
				string message = "Connection closed unexpectedly.";
				throw new EdiException(32000, message);
			}
			lock (syncRoot) {
				try {
					byte[] buffer = new byte[maxDataSize];
					while (true) {
						bool removeFinished = false;
						for (int index = 0; index < files.Count; index++) {
							if (!Wd()) {
								string message = "Connection closed unexpectedly.";
								throw new EdiException(32000, message);
							}
							CheckInterrupt();
							((EmptyBytes)this).J();
							LocalFileOpener current = (LocalFileOpener)files[index];
							if (current.l()) {
								removeFinished = true;
								continue;
							}
							if (realTimeUpload && current.D() == null) {
								current.p(new DateFormatter().M(realTimeUploadAgeLimit));
							}
							EdiException failure = null;
							bool completed = false;
							byte[] sentData = null;
							try {
								int read = current.T().NQ(buffer, 0, buffer.Length);
								if (read <= 0) {
									if (realTimeUpload && current.D().J(DateFormatter.U()) > 0) {
										continue;
									}
									completed = true;
								}
								if (!completed) {
									PacketBuffer3 request = FileHelpers.CreateTypedMessage(6);
									request.WriteBlock(current.M());
									request.WriteInt64(current.J());
									if (transferMode == 1 && FileHelpers.CanReplace(localEol, serverEol)) {
										int originalLength = read;
										sentData = FileHelpers.ReplaceBytesInArray(buffer, localEol, serverEol, read);
										read = sentData.Length;
										request.WriteLengthPrefixed(sentData, 0, read);
										if (!realTimeUpload) {
											current.g(current.S() + (read - originalLength));
										}
									} else {
										request.WriteLengthPrefixed(buffer, 0, read);
										sentData = new byte[read];
										ArrayUtil.C(buffer, 0, sentData, 0, read);
									}
									// Cleared so that a status left by an earlier reply is not
									// mistaken for this write's result.
									lastStatus = 0;
									if (pendingWrites != null) {
										SendPacket(request);
										pendingWrites.Add(requestId);
										// `OnIdleTick` is called once `pendingWrites.Y()` is above
										// 200.
										if (pendingWrites.Y() > 200) {
											OnIdleTick(0);
										}
										while (responses.Count > 0) {
											try {
												ReceiveResponse(101, 0, (int)pendingWrites[0], "Write remote file");
											} catch (EdiException writeError) {
												if (failure == null) {
													failure = writeError;
												}
											} finally {
												pendingWrites.RemoveAt(0);
											}
										}
									} else {
										SendRequest(request, 101, 0, "Write remote file");
									}
									current.E(current.J() + read);
									current.x(read);
									int percent = ((current.S() != 0 && !realTimeUpload) ? ((int)((double)current.h() / (double)current.S() * 100d)) : (-1));
									bool[] cancel = new[] { false };
									NotifyTransferProgress(0, current.U(), current.a(), current.h(), percent, sentData, cancel);
									completed = cancel[0];
									if (realTimeUpload) {
										current.p(new DateFormatter().M(realTimeUploadAgeLimit));
									}
								}
							} catch (EdiException transferError) {
								failure = transferError;
							} catch (IOException ioError) {
								string message = "Cannot read LocalFile: " + EdiException.J(ioError);
								failure = new EdiException(305, message);
							}
							PacketBuffer3 setTimesRequest = null;
							if (completed || failure != null) {
								removeFinished = true;
								// The times request is built before `current.Y()` ends the file,
								// so `CreateSetTimesRequest` still has the handle and local path;
								// it is sent only after the close.
								if (failure == null && completed && preserveFileTime) {
									setTimesRequest = CreateSetTimesRequest(current);
								}
								current.Y();
								try {
									// Every outstanding write reply is drained before closing. The
									// first write error becomes the failure, and `pendingWrites`
									// is set to null, which lets the queue refill below.
									while (pendingWrites != null && pendingWrites.Count > 0) {
										try {
											ReceiveResponse(101, 0, (int)pendingWrites[0], "Write remote file");
										} catch (EdiException writeError) {
											if (failure == null) {
												failure = writeError;
											}
										} finally {
											pendingWrites.RemoveAt(0);
										}
									}
									pendingWrites = null;
									CloseRemoteHandle(current.M());
								} catch (EdiException closeError) {
									failure = closeError;
								}
							}
							if (failure != null) {
								if (throwErrors) {
									throw failure;
								}
								NotifyError(failure.n(), failure.q(), current.U(), current.a());
							} else if (completed) {
								if (setTimesRequest != null) {
									try {
										SendRequest(setTimesRequest, 101, 0, "Set file properties");
									} catch (Exception timesError) {
										OnError(1100, "Failed to set remote file times. (" + EdiException.J(timesError) + ")");
									}
								}
								NotifyStatus(1, current.U(), current.a());
							}
						}
						int position = 0;
						while (removeFinished && position < files.Count) {
							if (((LocalFileOpener)files[position]).l()) {
								files.RemoveAt(position);
							} else {
								position++;
							}
						}
						if (pendingWrites == null) {
							OnIdleTick(0);
							StartQueuedTransfers(files);
						}
						if (files.Count <= 0) {
							return;
						}
						throwErrors = (throwErrors && files.Count <= 1);
					}
				} finally {
					CloseAllFiles(files);
				}
			}
		}

		/// <summary>
		/// Builds a request that copies the local file's modified, access and change times to the
		/// remote file, with attribute flags 56. From version 4 it uses FSETSTAT with the handle,
		/// before that SETSTAT with the joined path. On any exception it reports error 1100 and
		/// returns the request as it stood, which is null if the failure came before creation.
		/// </summary>
		PacketBuffer3 CreateSetTimesRequest(LocalFileOpener file) {
			PacketBuffer3 request = null;
			try {
				if (NegotiatedVersion >= 4) {
					request = FileHelpers.CreateTypedMessage(10);
					request.WriteBlock(file.M());
				} else {
					string path = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, file.a());
					request = FileHelpers.CreateTypedMessage(9);
					request.WriteEncoded(path, LX());
				}
				SftpFileAttributes attributes = new SftpFileAttributes();
				TempFile localInfo = new TempFile(file.U());
				attributes.SetFlags(56);
				attributes.SetModifiedTime(localInfo.E());
				attributes.SetAccessTime(localInfo.g());
				attributes.SetChangeTime(localInfo.f());
				attributes.Serialize(request, NegotiatedVersion);
			} catch (Exception ex) {
				OnError(1100, "Failed to set remote file times. (" + EdiException.J(ex) + ")");
			}
			return request;
		}

		/// <summary>
		/// Calls `DictionaryUtil.V(syncRoot, 0)` and then throws error 301 if an interrupt is
		/// pending. It does nothing when `checkInterrupt` is false.
		/// </summary>
		void CheckInterrupt() {
			if (checkInterrupt) {
				lock (syncRoot) {
					DictionaryUtil.V(syncRoot, 0);
					if (interrupted) {
						throw new EdiException(301, "Interrupted.");
					}
				}
			}
		}

		/// <summary>
		/// Appends "/" unless `StringUtil2.TQ(path)` holds, `normalizeRemotePath` is off, or the
		/// path already ends in "/" or ".". Example: "/home/u" becomes "/home/u/", while "/home/.."
		/// is left as it is.
		/// </summary>
		string EnsureTrailingSlash(string path) {
			if (!StringUtil2.TQ(path) && normalizeRemotePath && !path.EndsWith("/", StringComparison.Ordinal) &&
				!path.EndsWith(".", StringComparison.Ordinal) && !path.EndsWith("..", StringComparison.Ordinal)) {
				return path + "/";
			}
			return path;
		}

		/// <summary>
		/// Sends REALPATH, with the control byte only for flag values 2 and 3. Status 2 is accepted
		/// so that it can be turned into error 1106 naming the path. The count is skipped, the
		/// first name is taken, and a separator is appended if it is missing.
		/// </summary>
		string CanonicalizePath(string path) {
			PacketBuffer3 request = FileHelpers.CreateTypedMessage(16);
			request.WriteEncoded(path, LX());
			if (realPathControlFlag == 2 || realPathControlFlag == 3) {
				request.WriteByte((byte)realPathControlFlag);
			}
			PacketBuffer3 response = SendRequest(request, 104, 2, "Canonicalize path");
			if (lastStatus == 2) {
				string message = "Cannot resolve path \"" + path + "\": path does not exist.";
				throw new EdiException(1106, message);
			}
			response.ReadInt32();
			path = response.ReadEncodedString(LX());
			if (!path.EndsWith(AlgorithmNames.Separator, StringComparison.Ordinal)) {
				path += AlgorithmNames.Separator;
			}
			return path;
		}

		/// <summary>
		/// Returns false when `Wd()` is false. STAT status 2 means the file is absent; an ATTRS
		/// reply or status 0 means it is present. Any other error status is thrown by
		/// `ReceiveResponse` with error 1103.
		/// </summary>
		public bool FileExists(string path) {
			if (!Wd()) {
				return false;
			}
			if (!path.StartsWith(FileHelpers.NormalizeSeparator(allowBackslash, EmptyBytes.hmn), StringComparison.Ordinal)) {
				path = FileHelpers.CombineWithSeparator(allowBackslash, remotePath, path);
			}
			PacketBuffer3 request = FileHelpers.CreateTypedMessage(17);
			request.WriteEncoded(path, LX());
			if (NegotiatedVersion >= 4) {
				request.WriteInt32(0);
			}
			PacketBuffer3 response = SendRequest(request, 105, 2, "Get file properties");
			if (SshTransport.GetMessageType(response) == 101) {
				return lastStatus != 2;
			}
			return SshTransport.GetMessageType(response) == 105;
		}

		/// <summary>
		/// Uses "MM/dd/yyyy HH:mm:ss" when `fileTimeFormat` gives none.
		/// </summary>
		public string FormatTime(long time) {
			return FileHelpers.FormatTimestampWith(time, fileTimeFormat, "MM/dd/yyyy HH:mm:ss", useServerFileTime);
		}

		/// <summary>
		/// Applies only times above zero. Each failure is reported as error 1100 on its own and
		/// does not stop the other settings.
		/// </summary>
		void SetLocalFileTimes(string path, long modifiedTime, long accessTime, long creationTime) {
			TempFile localInfo = new TempFile(path);
			if (modifiedTime > 0) {
				try {
					localInfo.M(modifiedTime);
				} catch (Exception) {
					OnError(1100, "Failed to set last modified time. (file: " + path + ")");
				}
			}
			if (accessTime > 0) {
				try {
					localInfo.i(accessTime);
				} catch (Exception) {
					OnError(1100, "Failed to set last accessed time. (file: " + path + ")");
				}
			}
			if (creationTime > 0) {
				try {
					localInfo.Y(creationTime);
				} catch (Exception) {
					OnError(1100, "Failed to set creation time. (file: " + path + ")");
				}
			}
		}

		public override void OnProtocolMessage(int code, string message) {
			if (listener != null) {
				listener.eA(code, message);
			}
		}

		/// <summary>
		/// Reassembles packets from channel data whose first int32 is the byte count. State 0
		/// collects the 4 length bytes, which may be split across calls; state 1 collects the body.
		/// Example: a prefix that arrives as 2 and then 2 bytes is completed on the second call,
		/// then the body is read. A complete packet has its type byte read and is queued in
		/// `responses`.
		/// </summary>
		protected internal override void ProcessIncomingData(SshChannel channel, PacketBuffer3 data) {
			int remaining = data.ReadInt32();
			int count = 0;
			while (remaining > 0) {
				if (readState == 0) {
					count = System.Math.Min(remaining, 4 - lengthBytesRead);
					data.ReadInto(lengthBuffer, lengthBytesRead, count);
					lengthBytesRead += count;
					remaining -= count;
					if (lengthBytesRead < 4) {
						continue;
					}
					packetLength = StringUtil2.GM(lengthBuffer, 0);
					packetBytesRead = 0;
					readState = 1;
				} else {
					count = System.Math.Min(remaining, packetLength - packetBytesRead);
					EnsurePacketCapacity(packetBytesRead + count);
					data.ReadInto(packetBuffer, packetBytesRead, count);
					packetBytesRead += count;
					remaining -= count;
					if (packetBytesRead != packetLength) {
						continue;
					}
					// The packet is built over `packetBuffer`, which the next packet overwrites.
					PacketBuffer3 packet = new PacketBuffer3(packetBuffer, 0, packetLength);
					packet.ReadByte();
					FileHelpers.InsertByPriority(packet, responses);
					lengthBytesRead = 0;
					readState = 0;
					DictionaryUtil.Y(syncRoot);
				}
			}
		}

		/// <summary>
		/// Grows the buffer to the larger of the required size and double the current size, but no
		/// further than the packet length, and keeps the bytes already read. Example: buffer 32768,
		/// packet 100000, required 40000 gives 65536.
		/// </summary>
		void EnsurePacketCapacity(int required) {
			if (required <= packetBuffer.Length) {
				return;
			}
			long grownSize = System.Math.Max((long)required, (long)packetBuffer.Length * 2);
			int newSize = (int)System.Math.Min((long)packetLength, grownSize);
			byte[] grown = new byte[newSize];
			Array.Copy(packetBuffer, 0, grown, 0, packetBytesRead);
			packetBuffer = grown;
		}

		public override void OnPrompt(string source, int code, string message, string detail) {
			if (listener != null) {
				listener.Qy(source, code, message);
			}
		}

		protected internal override void OnChannelClosed(SshChannel channel) {
			base.OnChannelClosed(channel);
			// `U(false, false)` runs after a channel closes only when `gwy` is false.
			if (!gwy) {
				U(false, false);
			}
		}

		/// <summary>
		/// Drops an entry whose `GetRecordType()` equals any `ignoreEntries` item in lower case.
		/// Otherwise it stores the entry and raises the listener event.
		/// </summary>
		public void AddDirectoryEntry(DnsRecord entry) {
			for (int index = 0; index < ignoreEntries.Length; index++) {
				if (entry.GetRecordType().Equals(ignoreEntries[index].ToLower(System.Globalization.CultureInfo.InvariantCulture))) {
					return;
				}
			}
			directoryEntries.Add(entry);
			if (listener != null) {
				listener.Xs(entry.GetName(), entry.GetRecordType(), entry.IsAuthoritative(), entry.GetTtl(), entry.GetData(), entry.IsCached());
			}
		}

		public override void OnWarning(int code, string message) {
			if (listener != null) {
				listener.eP(code, message);
			}
		}

		/// <summary>
		/// The Notify and On methods forward to `listener` when one is attached and do nothing
		/// otherwise.
		/// </summary>
		public void NotifyStatus(int direction, string localPath, string remotePath) {
			if (listener != null) {
				listener.Qt(direction, localPath, remotePath);
			}
		}

		public override void OnError(int code, string message) {
			NotifyError(code, message, "", "");
		}

		public void NotifyError(int code, string message, string localPath, string remotePath) {
			if (listener != null) {
				listener.Bt(code, message, localPath, remotePath);
			}
		}

		public void NotifyTransferStart(int direction, string localPath, string remotePath) {
			if (listener != null) {
				listener.QB(direction, localPath, remotePath);
			}
		}

		public void NotifyTransferProgress(int direction, string localPath, string remotePath, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) {
			if (listener != null) {
				listener.m(direction, localPath, remotePath, bytesTransferred, percentDone, data, cancel);
			}
		}

		public string GetSessionLabel() {
			return "";
		}

		/// <summary>
		/// `IChannelContext` callbacks from the dedicated channel are routed to the same listener
		/// events as this class's own, with the source and detail arguments dropped.
		/// </summary>
		public void ForwardError(string source, int code, string message, string localPath, string remotePath) {
			NotifyError(code, message, localPath, remotePath);
		}

		public void ForwardTransferProgress(string source, int direction, string localPath, string remotePath, string detail, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) {
			NotifyTransferProgress(direction, localPath, remotePath, bytesTransferred, percentDone, data, cancel);
		}

		public void ForwardTransferStart(string source, int direction, string localPath, string remotePath, string detail, string[] extra) {
			NotifyTransferStart(direction, localPath, remotePath);
		}

		public void ForwardStatus(string source, int direction, string localPath, string remotePath, string detail) {
			NotifyStatus(direction, localPath, remotePath);
		}

		public void ForwardDirectoryEntry(string source, DnsRecord entry) {
			AddDirectoryEntry(entry);
		}

		/// <summary>
		/// These prompt and notice callbacks from the channel are accepted and ignored.
		/// </summary>
		public void OnHostKeyPrompt(string source, int code, string message, string detail, string value, string extra) {
		}

		public void OnCertificatePrompt(string source, int code, string message, string detail, string value, string extra) {
		}

		public void OnPasswordPrompt(string source, int code, string message, string detail, string value, string extra) {
		}

		public void OnChannelData(string source, int code, string message, string detail, string value) {
		}

		public void OnAuthResult(string source, int code, string message, string detail, string value) {
		}

		public void OnDebugMessage(string source, int code, string message, string detail) {
		}

		public void OnPassiveEvent(string source, int code, string message, string detail) {
		}

		public void OnSessionNotice(string source, int code, string message, string detail, string value) {
		}

		public void OnTransferNotice(string source, int code, string message, string detail, string value, string extra) {
		}

		public void OnFileNotice(string source, int code, string message, string detail, string value) {
		}
	}
}
